using System;
using System.Data;
using System.Data.Common;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.DAL.VMGold.MF
{
    /// <summary>
    /// The loading code the data access classes share: runs a query with parameters on the
    /// caller's connection and adds its rows, as a table with no constraints, to a DataSet.
    /// </summary>
    public abstract class MFDALBase
    {
        /// <summary>
        /// The data library whose connection the queries run on.
        /// </summary>
        protected DataLib dataLibrary = null;

        /// <summary>
        /// Creates the class on the caller's data library.
        /// </summary>
        protected MFDALBase(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Runs the query and adds its result to the DataSet under the table name. The parameters
        /// are name and value pairs; a date is passed as "yyyy-MM-dd", as the dates are stored.
        /// </summary>
        protected DataTable LoadTable(DataSet dataSet, string tableName, string sql, params object[] nameValuePairs)
        {
            DbCommand command = null;
            DataTable dataTable = null;
            try
            {
                command = dataLibrary.Connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < nameValuePairs.Length; i += 2)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@" + nameValuePairs[i];
                    object value = nameValuePairs[i + 1];
                    parameter.Value = value is DateTime ? DateLibrary.ConvertDateToInternational((DateTime)value) : (value ?? DBNull.Value);
                    command.Parameters.Add(parameter);
                }
                dataTable = dataSet.Tables.Add(tableName);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        dataTable.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                    }
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        dataTable.Rows.Add(values);
                    }
                }
                return dataTable;
            }
            catch
            {
                throw;
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }
        }

        /// <summary>
        /// The value of the first parameter of that name.
        /// </summary>
        protected static object Value(ProcessParameters processParameters, string name)
        {
            return processParameters[name].Value;
        }
    }
}
