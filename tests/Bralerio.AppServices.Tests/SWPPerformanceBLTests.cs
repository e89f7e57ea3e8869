/*
 * Runs the withdrawal plan report on one fund bought on 1 January, with monthly sales of a fixed
 * amount from 1 February, against prices and dividends in an in-memory database. The tests follow
 * units sold at the NAV, dividends paid on units still held, a holding that runs out, and an
 * end-date plan whose first sale is too large.
 */
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class SWPPerformanceBLTests
    {
        /// <summary>
        /// The output slots MARKET_VALUE, WITHDRAWALS, DIVIDENDS, ABS_RETURN and XIRR start at 0
        /// and are read back after the run.
        /// </summary>
        private static ProcessParameters Parameters(int initialAmount, int withdrawal, int withdrawals)
        {
            return TestDatabase.Parameters("FUNDID", 1, "FROMDATE", "2020-01-01", "STARTDATE", "2020-02-01", "FREQUENCY", "M",
                "NUMBER_OF_INSTALLMENT", withdrawals, "INSTALLMENT_AMOUNT", withdrawal, "XIRR", 0, "DIVIDENDS", 0,
                "ENDDATE", "1900-01-01", "INITIAL_AMOUNT", initialAmount, "WITHDRAWAL_FROM", 0,
                "MARKET_VALUE", 0, "WITHDRAWALS", 0, "ABS_RETURN", 0);
        }

        [Fact]
        public void MonthlyWithdrawalsSellUnitsAtTheNAV()
        {
            DataLib db = TestDatabase.Open();
            db.NAVs(1, "2020-01-01", 10, "2020-02-01", 20, "2020-03-01", 20);
            db.Insert("Dividend", "FundID", 1, "RecoDate", "2020-02-15", "DiviAmou", 1);
            ProcessParameters parameters = Parameters(10000, 1000, 2);
            DataMembers members = new SWPPerformanceBL(db).ProcessData(parameters);
            DataTable sip = members[0].DataSource.Tables["SIPTable"];
            // 1000 units bought at 10; 50 sold at 20 in February and again in March.
            Assert.Equal(3, sip.Rows.Count);
            Assert.Equal(950m, sip.Rows[1]["UnitsClosingBalance"]);
            Assert.Equal(18000m, parameters["MARKET_VALUE"].Value);
            Assert.Equal(2000m, parameters["WITHDRAWALS"].Value);
            // The dividend of 1 is paid on the 950 units held in February.
            Assert.Equal(950m, parameters["DIVIDENDS"].Value);
            // Dividends count in the return: (18000 + 2000 + 950 - 10000) / 10000 = 109.5%.
            Assert.Equal(109.5m, parameters["ABS_RETURN"].Value);
        }

        [Fact]
        public void WithdrawalsStopWhenTheHoldingRunsOut()
        {
            DataLib db = TestDatabase.Open();
            db.NAVs(1, "2020-01-01", 10);
            // 1000 at 10 buys 100 units, and each sale of 400 takes 40 of them.
            ProcessParameters parameters = Parameters(1000, 400, 5);
            DataMembers members = new SWPPerformanceBL(db).ProcessData(parameters);
            // 100 units: 40 sold in February, 40 in March; April's 40 are more than the 20 left.
            Assert.Equal(3, members[0].DataSource.Tables["SIPTable"].Rows.Count);
            // Only the two completed sales are counted, and the 20 units left are worth 200.
            Assert.Equal(800m, parameters["WITHDRAWALS"].Value);
            Assert.Equal(200m, parameters["MARKET_VALUE"].Value);
        }

        [Fact]
        public void AnEndDatePlanStopsWhenTheFirstWithdrawalIsTooLarge()
        {
            DataLib db = TestDatabase.Open();
            db.NAVs(1, "2020-01-01", 10);
            // Zero withdrawals and a real ENDDATE make the plan run by date; 2000 needs 200 units
            // but only 100 are held, so only the purchase row is written.
            ProcessParameters parameters = Parameters(1000, 2000, 0);
            parameters["ENDDATE"].Value = "2020-06-01";
            DataMembers members = new SWPPerformanceBL(db).ProcessData(parameters);
            Assert.Equal(1, members[0].DataSource.Tables["SIPTable"].Rows.Count);
            Assert.Equal(0m, parameters["WITHDRAWALS"].Value);
            parameters["FREQUENCY"].Value = "X";
            Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => new SWPPerformanceBL(db).ProcessData(parameters));
        }
    }
}
