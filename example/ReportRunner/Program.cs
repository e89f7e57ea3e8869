/*
 * Runs one report class against a SQLite database from the command line and prints what it hands
 * back. Main opens the database, running the schema script first when the file did not exist yet,
 * then either runs a SQL script or passes control to Run. Run builds the parameters from
 * Name=Value arguments, adds a CrystalReport as ReportObject, creates the report class by
 * reflection on a DataLib over the same connection and calls its ProcessData. It then prints each
 * distinct DataSet's tables, the report's field definitions and the parameters as they stand after
 * the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.Report.Crystal;
using Bralerio.Stubs;
using Microsoft.Data.Sqlite;

namespace ReportRunner
{
    /// <summary>
    /// Does the report host's part: opens the database, builds the parameters, creates the report
    /// class, calls ProcessData and prints what the renderer would receive.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ReportRunner <database> <ReportClass> [Name=Value ...]");
                Console.Error.WriteLine("       ReportRunner <database> --sql <file.sql>");
                // Exit codes: 2 for usage, 1 for any failure caught below, 0 on success.
                return 2;
            }
            try
            {
                // Checked before Open, because opening creates the file and the check would then
                // always find it.
                bool isNew = !File.Exists(args[0]);
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + args[0]))
                {
                    connection.Open();
                    if (isNew)
                        Execute(connection, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "DataAccess", "Schema.sql")));
                    if (args[1] == "--sql")
                    {
                        // Here args[2] is required; without it the index error goes to the catch
                        // and Main returns 1.
                        Execute(connection, File.ReadAllText(args[2]));
                        return 0;
                    }
                    Run(new DataLib(connection), args[1], args.Skip(2));
                }
                return 0;
            }
            catch (Exception exception)
            {
                // Invoke wraps the report's own exception in a TargetInvocationException, so that
                // layer is dropped before walking down to the innermost cause.
                Exception cause = exception is TargetInvocationException ? exception.InnerException : exception;
                Exception innermost = cause;
                while (innermost.InnerException != null)
                    innermost = innermost.InnerException;
                // TargetSite is null when no throwing method is known, and the location is then
                // left out.
                string where = innermost.TargetSite == null ? "" : " in " + innermost.TargetSite.DeclaringType.Name + "." + innermost.TargetSite.Name;
                string hint = innermost is NullReferenceException ? " (is a parameter missing?)" : "";
                Console.Error.WriteLine("error: " + innermost.GetType().Name + where + ": " + innermost.Message + hint);
                return 1;
            }
        }

        private static void Run(DataLib dataLib, string reportClass, IEnumerable<string> arguments)
        {
            // The class is looked up by exact, case-sensitive name in the assembly that holds
            // DataLib, under a fixed namespace.
            Type type = typeof(DataLib).Assembly.GetType("Bralerio.AppServices.BusinessLogic.VMGold.MF." + reportClass);
            if (type == null)
                throw new ArgumentException("no report class named " + reportClass);
            CrystalReport report = new CrystalReport();
            List<ProcessParameter> given = new List<ProcessParameter>();
            ProcessParameters parameters = new ProcessParameters();
            foreach (string argument in arguments)
            {
                int equals = argument.IndexOf('=');
                // Rejects both a missing '=' (-1) and an empty name (0); the value may be empty,
                // as "Name=" gives "".
                if (equals < 1)
                    throw new ArgumentException("a parameter is Name=Value, not " + argument);
                string value = argument.Substring(equals + 1);
                // Any value holding a semicolon becomes a DataTable, e.g. "A,B;1,2;3,4" gives
                // columns A and B with two rows.
                given.Add(new ProcessParameter(argument.Substring(0, equals), value.Contains(";") ? Table(value) : value));
            }
            // Added last, and lookups return the first parameter of a name, so a ReportObject
            // argument from the command line would be found instead.
            given.Add(new ProcessParameter("ReportObject", report));
            given.ForEach(parameters.Add);

            // The class needs a public constructor taking a DataLib, and ProcessData must return
            // DataMembers or the cast throws.
            object reportObject = Activator.CreateInstance(type, dataLib);
            DataMembers dataMembers = (DataMembers)type.GetMethod("ProcessData").Invoke(reportObject, new object[] { parameters });

            List<DataSet> printed = new List<DataSet>();
            foreach (DataMember dataMember in dataMembers)
            {
                Console.WriteLine("== " + dataMember.ReportName + " (" + dataMember.ReportObjectType + ")");
                // Several members can share one DataSet; comparing by reference prints its tables
                // once.
                if (dataMember.DataSource != null && !printed.Contains(dataMember.DataSource))
                {
                    printed.Add(dataMember.DataSource);
                    foreach (DataTable table in dataMember.DataSource.Tables)
                        Print(table);
                }
            }
            foreach (FieldDefinition field in report.ReportFieldDefinitions)
                Console.WriteLine("field " + field.ObjectName + "." + field.FieldName + " = " + field.Value);
            Console.WriteLine("-- parameters after the run");
            // These are the same objects the report class received, so values it set are shown
            // here; tables and the report are skipped.
            foreach (ProcessParameter parameter in given.Where(p => !(p.Value is DataTable) && p.Value != report))
                Console.WriteLine(parameter.Name + " = " + parameter.Value);
        }

        /// <summary>
        /// A table from "col,col;value,value;...": column names, then one row per part.
        /// </summary>
        private static DataTable Table(string value)
        {
            // Every column holds strings; a row with fewer fields leaves the rest null, and empty
            // parts are skipped, so a trailing semicolon adds no row.
            string[] parts = value.Split(';');
            DataTable table = new DataTable();
            foreach (string column in parts[0].Split(','))
                table.Columns.Add(column);
            foreach (string row in parts.Skip(1).Where(p => p != ""))
                table.Rows.Add(row.Split(','));
            return table;
        }

        private static void Print(DataTable table)
        {
            Console.WriteLine("-- table " + table.TableName + " (" + table.Rows.Count + " rows)");
            Console.WriteLine(string.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow row in table.Rows)
                Console.WriteLine(string.Join(" | ", row.ItemArray.Select(v => v is byte[] ? "<" + ((byte[])v).Length + " bytes>" : Convert.ToString(v))));
        }

        private static void Execute(DbConnection connection, string sql)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                // The whole script goes as one command, so every statement in it runs in this
                // single call.
                command.ExecuteNonQuery();
            }
        }
    }
}
