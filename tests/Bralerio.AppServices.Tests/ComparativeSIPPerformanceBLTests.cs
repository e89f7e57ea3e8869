/*
 * Checks ComparativeSIPPerformanceBL against a seeded test database. Each test inserts Fund, NAV
 * and Dividend rows through DataLib. It then passes a selected-fund DataTable with FundID, AMC and
 * FundName columns, plus the instalment amount and Basis, as process parameters. It reads
 * REComparativeSIPTable from the first returned data member. Run builds the scenario shared by the
 * first two tests and checks that three members come back; the last test seeds its own funds.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class ComparativeSIPPerformanceBLTests
    {
        /// <summary>
        /// A dividend fund launched a year ago at NAV 10, at 20 yesterday, with a dividend of 1.2
        /// in the first month; a monthly SIP of 1000 in it.
        /// </summary>
        private static DataTable Run()
        {
            // The launch is dated one year before yesterday, and yesterday is the date of the last
            // NAV, so the one-year period lies inside the fund's life.
            DateTime start = DateTime.Today.AddDays(-1).AddYears(-1);
            DataLib db = TestDatabase.Open();
            db.Insert("Fund", "FundID", 1, "AMC", "Alpha", "FundName", "Alpha Equity", "FundOpti", "D", "InceDate", TestDatabase.Date(start));
            // NAVs takes the fund id and then date and NAV pairs. Each instalment before yesterday
            // finds the launch price of 10 as its latest NAV.
            db.NAVs(1, start, 10, DateTime.Today.AddDays(-1), 20);
            // The record date is five days after launch, so only the first instalment's 1000 / 10
            // = 100 units earn it: 100 × 1.2 = 120.
            db.Insert("Dividend", "FundID", 1, "RecoDate", TestDatabase.Date(start.AddDays(5)), "DiviAmou", 1.2);
            DataTable funds = new DataTable();
            funds.Columns.Add("FundID");
            funds.Columns.Add("AMC");
            funds.Columns.Add("FundName");
            funds.Rows.Add("1", "Alpha", "Alpha Equity");
            // Basis decides what fills the XIRR-AbsoluteReturn column; this scenario asks for
            // Absolute.
            DataMembers members = new ComparativeSIPPerformanceBL(db).ProcessData(TestDatabase.Parameters(
                "SelectedFundTable", funds, "InstallmentAmount", 1000, "Basis", "Absolute"));
            Assert.Equal(3, members.Count);
            return members[0].DataSource.Tables["REComparativeSIPTable"];
        }

        [Fact]
        public void SIPOverOneYearAndSinceInception()
        {
            DataTable table = Run();
            // The 3 and 5 year periods start before the fund's launch and are left out.
            Assert.Equal(new byte[] { 1, 6 }, table.Rows.Cast<DataRow>().Select(r => (byte)r["Period"]).ToArray());
            DataRow oneYear = table.Rows[0];
            // Twelve instalments at NAV 10; the dividend is paid on the first month's 100 units.
            Assert.Equal(1200m, oneYear["UnitsAccumulated"]);
            Assert.Equal(12000m, oneYear["TotalInvested"]);
            // 1200 units × NAV 20 = 24000.
            Assert.Equal(24000m, oneYear["PresentValue"]);
            Assert.Equal(120m, oneYear["DividendPaid"]);
            // The return counts the dividend: (24000 + 120 − 12000) / 12000 = 1.01, reported as
            // 101.
            Assert.Equal(101m, oneYear["XIRR-AbsoluteReturn"]);
            // Since inception (period 6) starts at the same launch date, so it holds the same
            // units and value as the one-year row.
            Assert.Equal(24000m, table.Rows[1]["PresentValue"]);
        }

        [Fact]
        public void AveragePriceIsEachRowsInvestedOverItsUnits()
        {
            DataTable table = Run();
            // 12000 invested / 1200 units = 10 in both rows.
            Assert.Equal(10m, table.Rows[0]["AveragePrice"]);
            Assert.Equal(10m, table.Rows[1]["AveragePrice"]);
        }

        [Fact]
        public void FundsWithoutPricesOrInstalmentsGiveZeroReturns()
        {
            DataLib db = TestDatabase.Open();
            db.Insert("Fund", "FundID", 1, "AMC", "Alpha", "FundName", "Alpha Equity", "FundOpti", "G", "InceDate", "2000-01-01");
            // Fund 1 has a single NAV of 10 from 2000 on, so every instalment is priced.
            db.NAVs(1, "2000-01-01", 10);
            // Fund 2 has no NAV at all; fund 3 was launched today, so it has had no instalment yet.
            db.Insert("Fund", "FundID", 2, "AMC", "Beta", "FundName", "Beta Equity", "FundOpti", "G", "InceDate", "2000-01-01");
            db.Insert("Fund", "FundID", 3, "AMC", "Gamma", "FundName", "Gamma Equity", "FundOpti", "G", "InceDate", TestDatabase.Date(DateTime.Today));
            db.NAVs(3, DateTime.Today, 10);
            DataTable funds = new DataTable();
            funds.Columns.Add("FundID");
            funds.Columns.Add("AMC");
            funds.Columns.Add("FundName");
            funds.Rows.Add("1", "Alpha", "Alpha Equity");
            funds.Rows.Add("2", "Beta", "Beta Equity");
            funds.Rows.Add("3", "Gamma", "Gamma Equity");
            DataTable table = new ComparativeSIPPerformanceBL(db).ProcessData(TestDatabase.Parameters(
                "SelectedFundTable", funds, "InstallmentAmount", 1000, "Basis", "XIRR")).First().DataSource.Tables["REComparativeSIPTable"];
            // Beta keeps its place as the second row, in the order of the selected funds, and gets
            // zeros instead of being dropped.
            DataRow unpriced = table.Rows[1];
            Assert.Equal("Beta Equity", unpriced["FundName"]);
            Assert.Equal(0m, unpriced["PresentValue"]);
            Assert.Equal(0m, unpriced["XIRR-AbsoluteReturn"]);
            DataRow launched = table.Rows.Cast<DataRow>().Single(r => (string)r["FundName"] == "Gamma Equity");
            // With nothing invested, the return is reported as 0.
            Assert.Equal(0m, launched["TotalInvested"]);
            Assert.Equal(0m, launched["XIRR-AbsoluteReturn"]);
        }
    }
}
