using System.Collections.Generic;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.DAL.VMGold.MF
{
    /// <summary>
    /// The tables of one saved record (a quotation or a counselling record): each named table's
    /// rows for the record's key, in the order they were saved.
    /// </summary>
    public class MFRecordDAL : MFDALBase, IProcessReportData, IProcessReportDataEx
    {
        private string keyName = null;
        private Dictionary<string, string[]> queries = null;

        /// <summary>
        /// Creates the class for a record whose tables carry the key column, with the tables each
        /// query name returns.
        /// </summary>
        public MFRecordDAL(DataLib dataLib, string key, Dictionary<string, string[]> tablesByQueryName) : base(dataLib)
        {
            keyName = key;
            queries = tablesByQueryName;
        }

        /// <summary>
        /// Returns the record's tables for the unnamed query.
        /// </summary>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            return ProcessReportDataEx(processParameters, "");
        }

        /// <summary>
        /// Returns the record's tables for the named query.
        /// </summary>
        public DataSet ProcessReportDataEx(ProcessParameters processParameters, string queryName)
        {
            DataSet dataSet = new DataSet();
            object key = Value(processParameters, keyName);
            foreach (string tableName in queries[queryName])
            {
                LoadTable(dataSet, tableName, "SELECT * FROM " + tableName + " WHERE " + keyName + " = @" + keyName + " ORDER BY rowid", keyName, key);
            }
            return dataSet;
        }
    }
}
