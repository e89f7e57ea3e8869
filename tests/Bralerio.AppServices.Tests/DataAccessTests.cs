/*
 * Tests the data-access objects that MFREPreSaleDALFactory returns for several REPreSale kinds.
 * The fund has NAVs of 10 on 2024-01-10 and 20 on 2024-02-10. Query builds the DAL for a kind,
 * turns name-value pairs into process parameters and returns one named table. The Type byte picks
 * which query runs, and for some kinds the same code yields a different table, as the
 * swapped-codes test shows. The tests cover on-or-before NAV lookup, inclusive dividend ranges and
 * empty named tables when nothing matches.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class DataAccessTests
    {
        private static DataLib Database()
        {
            DataLib db = TestDatabase.Open();
            db.NAVs(1, "2024-01-10", 10, "2024-02-10", 20);
            return db;
        }

        /// <summary>
        /// nameValuePairs alternate parameter name and value; parameter names are passed exactly as
        /// each DAL expects them, in mixed or upper case.
        /// </summary>
        private static DataTable Query(DataLib db, REPreSale kind, string table, params object[] nameValuePairs)
        {
            return new MFREPreSaleDALFactory(db).GetMFREPreSaleDAL(kind).ProcessReportData(TestDatabase.Parameters(nameValuePairs)).Tables[table];
        }

        [Fact]
        public void NAVOnADateIsTheLastOneOnOrBeforeIt()
        {
            DataLib db = Database();
            DataTable nav = Query(db, REPreSale.ComparativeSIPPerformance, "NAVTable", "FundID", 1, "StartDate", new DateTime(2024, 2, 9), "Type", (byte)1);
            // Column 0 holds the NAV as a double and column 1 its date as a yyyy-MM-dd string.
            Assert.Equal(10.0, nav.Rows[0][0]);
            Assert.Equal("2024-01-10", nav.Rows[0][1]);
            nav = Query(db, REPreSale.ComparativeSIPPerformance, "NAVTable", "FundID", 1, "StartDate", new DateTime(2024, 2, 10), "Type", (byte)1);
            Assert.Equal(20.0, nav.Rows[0][0]);
            nav = Query(db, REPreSale.ComparativeSIPPerformance, "NAVTable", "FundID", 1, "StartDate", new DateTime(2024, 1, 9), "Type", (byte)1);
            // A date before the first NAV gives no row rather than an error.
            Assert.Empty(nav.Rows);
        }

        [Fact]
        public void DividendsIncludeBothEndsOfTheRange()
        {
            DataLib db = Database();
            // One date just outside each end of the range and one on each end.
            foreach (string date in new[] { "2024-01-09", "2024-01-10", "2024-02-09", "2024-02-10" })
                db.Insert("Dividend", "FundID", 1, "RecoDate", date, "DiviAmou", 1);
            DataTable dividends = Query(db, REPreSale.HISTORICAL_SIP, "DividendTable", "FUNDID", 1, "DATEFROM", new DateTime(2024, 1, 10),
                "DATETO", new DateTime(2024, 2, 9), "TYPE", (byte)3);
            Assert.Equal(new[] { "2024-01-10", "2024-02-09" }, dividends.Rows.Cast<DataRow>().Select(r => (string)r["RecoDate"]).ToArray());
        }

        [Fact]
        public void UpperCaseFamilySwapsTheLatestNAVAndNAVOnADateCodes()
        {
            DataLib db = Database();
            // For SWP_PERFORMANCE, TYPE 1 gives the latest NAV (20), while for
            // ComparativeSIPPerformance TYPE 1 gives the NAV on a date.
            DataTable latest = Query(db, REPreSale.SWP_PERFORMANCE, "LatestNAVTable", "FUNDID", 1, "TYPE", (byte)1);
            Assert.Equal(20.0, latest.Rows[0][0]);
            // For STPPerformance, TYPE 2 gives the NAV on a date; 2024-01-31 falls between the two
            // NAVs, so the 10 of 2024-01-10 applies.
            DataTable onDate = Query(db, REPreSale.STPPerformance, "NAVTable", "FUNDID", 1, "STARTDATE", "2024-01-31", "TYPE", (byte)2);
            Assert.Equal(10.0, onDate.Rows[0][0]);
            // COMPARATIVE_SIP_PERFORMANCE takes mixed-case names, and its Type 2 is the latest
            // NAV, dated 2024-02-10.
            latest = Query(db, REPreSale.COMPARATIVE_SIP_PERFORMANCE, "LatestNAVTable", "FundID", 1, "Type", (byte)2);
            Assert.Equal("2024-02-10", latest.Rows[0][1]);
        }

        [Fact]
        public void UnknownFundOrRecordGivesTheNamedTablesEmpty()
        {
            DataLib db = Database();
            Assert.Empty(Query(db, REPreSale.ComparativeSIPPerformance, "LatestNAVTable", "FundID", 2, "Type", (byte)2).Rows);
            Assert.Empty(Query(db, REPreSale.ComparativeSIPPerformance, "InceptionDateTable", "FundID", 2, "Type", (byte)4).Rows);
            // The Ex form is selected by a method name; for an unknown QuotID it still returns all
            // five tables, named and in this order, each empty.
            DataSet quotation = new MFREPreSaleDALFactory(db).GetMFREPreSaleDALEx(REPreSale.MFREPreSaleDALEx)
                .ProcessReportDataEx(TestDatabase.Parameters("QuotID", 5), "GetWealthMachineData");
            Assert.Equal(new[] { "QuotationData", "IncomeProjectionData", "InvestmentpatternData", "PerformanceData", "RecommendedFundData" },
                quotation.Tables.Cast<DataTable>().Select(t => t.TableName).ToArray());
            Assert.All(quotation.Tables.Cast<DataTable>(), t => Assert.Empty(t.Rows));
        }
    }
}
