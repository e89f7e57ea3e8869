/*
 * Builds throwaway SQLite databases in memory from the schema script, along with helpers that fill
 * them and build report parameters from flat name and value lists. Tests call Open for a fresh
 * database, add rows with Insert or NAVs, and hand the DataLib to the class under test.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Microsoft.Data.Sqlite;

namespace Bralerio.AppServices.Tests
{
    /// <summary>
    /// An in-memory SQLite database made from Schema.sql, as the report host would open it.
    /// </summary>
    internal static class TestDatabase
    {
        public static DataLib Open()
        {
            // An in-memory SQLite database lasts only while its connection is open, so the
            // connection stays open and is handed to DataLib; each call starts empty.
            SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            // Schema.sql is read from the DataAccess folder under the test output directory, so it
            // must be copied there on build.
            Execute(connection, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "DataAccess", "Schema.sql")));
            return new DataLib(connection);
        }

        /// <summary>Inserts one row given as column name and value pairs.</summary>
        public static void Insert(this DataLib dataLib, string table, params object[] nameValuePairs)
        {
            // Names sit at even positions and values at odd ones; a trailing unpaired name is
            // dropped by the integer division.
            string[] names = Enumerable.Range(0, nameValuePairs.Length / 2).Select(i => (string)nameValuePairs[2 * i]).ToArray();
            using (DbCommand command = dataLib.Connection.CreateCommand())
            {
                // Table and column names go into the SQL text as given; only the values travel as
                // parameters, each named after its column.
                command.CommandText = "INSERT INTO " + table + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", names.Select(n => "@" + n)) + ")";
                for (int i = 0; i < names.Length; i++)
                    command.Parameters.Add(new SqliteParameter("@" + names[i], nameValuePairs[2 * i + 1]));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>Inserts a fund's NAVs given as date and NAV pairs.</summary>
        public static void NAVs(this DataLib dataLib, int fundID, params object[] dateNAVPairs)
        {
            for (int i = 0; i < dateNAVPairs.Length; i += 2)
                dataLib.Insert("NAV", "FundID", fundID, "NAVDate", Date(dateNAVPairs[i]), "NAV", dateNAVPairs[i + 1]);
        }

        /// <summary>A date as the database stores it.</summary>
        public static string Date(object date)
        {
            // DateTime values become yyyy-MM-dd strings; any other value must already be a string,
            // or the cast throws.
            return date is DateTime ? ((DateTime)date).ToString("yyyy-MM-dd") : (string)date;
        }

        /// <summary>Parameters from name and value pairs.</summary>
        public static ProcessParameters Parameters(params object[] nameValuePairs)
        {
            ProcessParameters parameters = new ProcessParameters();
            for (int i = 0; i < nameValuePairs.Length; i += 2)
                parameters.Add(new ProcessParameter((string)nameValuePairs[i], nameValuePairs[i + 1]));
            return parameters;
        }

        private static void Execute(DbConnection connection, string sql)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }
}
