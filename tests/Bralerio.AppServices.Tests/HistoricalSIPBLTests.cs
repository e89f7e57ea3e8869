/*
 * Drives HistoricalSIPBL with upper-case parameters for a monthly SIP of 1000 in fund 1. It checks
 * the SIPTable rows and the values the run writes back into the parameters. Parameters fixes
 * frequency M and the amount, takes the start date, instalment count, end date and load, and
 * starts XIRR and DIVIDENDS at 0. Run also checks the fund name in FundOptionTable before
 * returning SIPTable. The tests cover the load, the end-date form, missing NAVs, reuse of one
 * instance and an unknown frequency.
 */
using System;
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class HistoricalSIPBLTests
    {
        /// <summary>NAV 10, 20 and 25 on the 10th of January to March 2024; a dividend of 2 on 20 February.</summary>
        private static DataLib Database()
        {
            DataLib db = TestDatabase.Open();
            db.Insert("Fund", "FundID", 1, "FundName", "Alpha Equity", "FundOpti", "D");
            db.NAVs(1, "2024-01-10", 10, "2024-02-10", 20, "2024-03-10", 25);
            db.Insert("Dividend", "FundID", 1, "RecoDate", "2024-02-20", "DiviAmou", 2);
            return db;
        }

        /// <summary>
        /// Callers pass a count with the end date 1900-01-01, or a count of 0 with a real end date.
        /// </summary>
        private static ProcessParameters Parameters(string startDate, int installments, string endDate, decimal load)
        {
            return TestDatabase.Parameters("FUNDID", 1, "STARTDATE", startDate, "FREQUENCY", "M", "NUMBER_OF_INSTALLMENT", installments,
                "LOAD", load, "INSTALLMENT_AMOUNT", 1000, "XIRR", 0, "DIVIDENDS", 0, "ENDDATE", endDate);
        }

        private static DataTable Run(DataLib db, ProcessParameters parameters)
        {
            DataMembers members = new HistoricalSIPBL(db).ProcessData(parameters);
            Assert.Equal("Alpha Equity", members[0].DataSource.Tables["FundOptionTable"].Rows[0]["FundName"]);
            return members[0].DataSource.Tables["SIPTable"];
        }

        [Fact]
        public void InstalmentsBuyAtNAVPlusLoad()
        {
            // The load is a fraction: 0.025 is 2.5%, raising NAV 10 to a purchase price of 10.25.
            ProcessParameters parameters = Parameters("2024-01-10", 3, "1900-01-01", 0.025m);
            DataTable sip = Run(Database(), parameters);
            Assert.Equal(3, sip.Rows.Count);
            // 1000 at 10 + 2.5% load buys 97.561 units; then 48.780 at 20.5 and 39.024 at 25.625.
            Assert.Equal(10.25m, sip.Rows[0]["PurchasePrice"]);
            Assert.Equal(97.561m, sip.Rows[0]["UnitsAdded"]);
            // 97.561 + 48.780 + 39.024 = 185.365 units.
            Assert.Equal(185.365m, sip.Rows[2]["UnitsClosingBalance"]);
            // 185.365 × 25 = 4634.125, shown as 4634.
            Assert.Equal(4634m, sip.Rows[2]["MarketValue"]);
            // 3000 invested / 185.365 units = 16.1843.
            Assert.Equal(16.1843m, sip.Rows[2]["AverageCost"]);
            // The dividend of 2 falls in February's window, on 146.341 units.
            Assert.Equal(292.682m, parameters["DIVIDENDS"].Value);
        }

        [Fact]
        public void EndDateModeAndInstalmentsWithoutNAV()
        {
            // An end date instead of a number of instalments gives the same three instalments.
            DataTable byEndDate = Run(Database(), Parameters("2024-01-10", 0, "2024-03-10", 0));
            Assert.Equal(3, byEndDate.Rows.Count);
            // With no load: 100 + 50 + 40 = 190 units.
            Assert.Equal(190m, byEndDate.Rows[2]["UnitsClosingBalance"]);
            // December 2023 has no NAV yet: that instalment is not made.
            DataTable early = Run(Database(), Parameters("2023-12-10", 4, "1900-01-01", 0));
            // Four instalments are asked for, but only three rows appear.
            Assert.Equal(3, early.Rows.Count);
            Assert.Equal(new DateTime(2024, 1, 10), Convert.ToDateTime(early.Rows[0]["Date"]));
            Assert.Equal(190m, early.Rows[2]["UnitsClosingBalance"]);
            // One instalment at 10 worth 20 a year later: 100% a year.
            DataLib db = TestDatabase.Open();
            db.Insert("Fund", "FundID", 1, "FundOpti", "G");
            db.NAVs(1, "2023-01-01", 10, "2024-01-01", 20);
            ProcessParameters once = Parameters("2023-01-01", 1, "1900-01-01", 0);
            new HistoricalSIPBL(db).ProcessData(once);
            // XIRR is written back into the parameter as a percentage.
            Assert.Equal(100.0, once["XIRR"].Value);
        }

        [Fact]
        public void ASecondRunOnTheSameInstanceStartsAfresh()
        {
            HistoricalSIPBL report = new HistoricalSIPBL(Database());
            report.ProcessData(Parameters("2024-01-10", 3, "1900-01-01", 0));
            DataTable sip = report.ProcessData(Parameters("2024-01-10", 3, "1900-01-01", 0))[0].DataSource.Tables["SIPTable"];
            // A second run on the same instance starts from zero units instead of carrying on from
            // the first.
            Assert.Equal(0m, sip.Rows[0]["UnitsOpeningBalance"]);
            Assert.Equal(190m, sip.Rows[2]["UnitsClosingBalance"]);
            // 3000 / 190 = 15.7895, the same as a single run.
            Assert.Equal(15.7895m, sip.Rows[2]["AverageCost"]);
        }

        [Fact]
        public void AnUnknownFrequencyIsRefused()
        {
            ProcessParameters parameters = Parameters("2024-01-10", 0, "2024-03-10", 0);
            parameters["FREQUENCY"].Value = "X";
            // The failure is raised as the application's own Exception type.
            Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => new HistoricalSIPBL(Database()).ProcessData(parameters));
        }
    }
}
