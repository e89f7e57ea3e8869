/*
 * Runs the transfer plan report, which moves a fixed amount from one fund to another at each date
 * of a weekly or monthly plan. Each test fills an in-memory database with prices and dividends,
 * runs ProcessData, and then reads the results from the parameter slots the helper adds. The tests
 * cover monthly and weekly plans, dividends, a fund priced late or not at all, a plan bounded by
 * an end date, and an unknown frequency.
 */
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class STPPerformanceBLTests
    {
        /// <summary>
        /// Fund 1 is the source and fund 2 the target; each run invests 10000 in fund 1 on 1
        /// January and transfers 1000 at a time from 1 February.
        /// </summary>
        private static ProcessParameters Parameters(string frequency, int transfers)
        {
            ProcessParameters parameters = TestDatabase.Parameters("FUNDID", 1, "ToFUNDID", 2, "FUND", "Alpha Liquid", "ToFUND", "Beta Equity",
                "FROMDATE", "2020-01-01", "STARTDATE", "2020-02-01", "FREQUENCY", frequency, "NUMBER_OF_INSTALLMENT", transfers,
                "INSTALLMENT_AMOUNT", 1000, "ENDDATE", "1900-01-01", "INITIAL_AMOUNT", 10000, "WITHDRAWAL_FROM", 0, "FrmTO", "");
            // The tests read these thirteen result slots after ProcessData runs; each starts at 0.
            foreach (string name in new[] { "XIRR", "DIVIDENDS", "MARKET_VALUE", "WITHDRAWALS", "ABS_RETURN", "ToXIRR", "ToDIVIDENDS",
                "ToMARKET_VALUE", "ToWITHDRAWALS", "ToABS_RETURN", "TotalMARKET_VALUE", "TotalXIRR", "TotalABS_RETURN" })
                parameters.Add(new ProcessParameter(name, 0));
            return parameters;
        }

        [Fact]
        public void MonthlyTransfersMoveValueToTheOtherFund()
        {
            DataLib db = TestDatabase.Open();
            db.NAVs(1, "2020-01-01", 10, "2020-02-01", 20, "2020-03-01", 20);
            db.NAVs(2, "2020-01-01", 5, "2020-02-01", 10, "2020-03-01", 20);
            ProcessParameters parameters = Parameters("M", 2);
            DataMembers members = new STPPerformanceBL(db).ProcessData(parameters);
            Assert.Equal(4, members.Count);
            // 1000 units at 10; 50 move out at 20 in February and March, leaving 900 worth 18000.
            Assert.Equal(18000m, parameters["MARKET_VALUE"].Value);
            Assert.Equal(2000m, parameters["WITHDRAWALS"].Value);
            // ABS_RETURN is a percentage: 18000 still held plus 2000 moved out, against 10000
            // invested, is a gain of 100%.
            Assert.Equal(100m, parameters["ABS_RETURN"].Value);
            // The transfers buy 100 units at 10 and 50 at 20: 150 worth 3000.
            Assert.Equal(3000m, parameters["ToMARKET_VALUE"].Value);
            // The target gains 1000 on the 2000 it received, 50%; the totals are 18000 + 3000 =
            // 21000 and (21000 - 10000) / 10000 = 110%.
            Assert.Equal(50m, parameters["ToABS_RETURN"].Value);
            Assert.Equal(21000m, parameters["TotalMARKET_VALUE"].Value);
            Assert.Equal(110m, parameters["TotalABS_RETURN"].Value);
        }

        [Fact]
        public void WeeklyPlanCountsTheSourceFundsDividends()
        {
            DataLib db = TestDatabase.Open();
            db.NAVs(1, "2020-01-01", 10);
            db.NAVs(2, "2020-01-01", 10);
            db.Insert("Dividend", "FundID", 1, "RecoDate", "2020-02-10", "DiviAmou", 1);
            // The dividends are inserted out of date order, and one falls on the same day as a
            // transfer.
            db.Insert("Dividend", "FundID", 1, "RecoDate", "2020-02-08", "DiviAmou", 1);
            db.Insert("Dividend", "FundID", 2, "RecoDate", "2020-02-08", "DiviAmou", 1);
            ProcessParameters parameters = Parameters("W", 3);
            new STPPerformanceBL(db).ProcessData(parameters);
            // 100 units move out on 1 and 8 February; the dividends of 8 and 10 February are paid
            // once each, on the 800 units left after the transfer of the 8th.
            Assert.Equal(1600m, parameters["DIVIDENDS"].Value);
            // The other fund holds 200 units after the transfer of the 8th.
            Assert.Equal(200m, parameters["ToDIVIDENDS"].Value);
        }

        [Fact]
        public void ASourceFundWithoutPricesAtTheStart()
        {
            // Prices from 6 January: the weekly plan looks again a week after 1 January.
            DataLib db = TestDatabase.Open();
            db.NAVs(1, "2020-01-06", 10);
            db.NAVs(2, "2020-01-06", 10);
            DataMembers members = new STPPerformanceBL(db).ProcessData(Parameters("W", 3));
            Assert.Equal(4, members.Count);
            Assert.Equal(new System.DateTime(2020, 1, 8), members[0].DataSource.Tables["SIPTable"].Rows[0]["Date"]);
            // No prices at all: nothing to report.
            db = TestDatabase.Open();
            // Only the target fund has prices here, so the source fund has none.
            db.NAVs(2, "2020-01-01", 10);
            Assert.Empty(new STPPerformanceBL(db).ProcessData(Parameters("M", 2)));
        }

        [Fact]
        public void AnEndDatePlanStopsWhenTheFirstTransferIsTooLarge()
        {
            DataLib db = TestDatabase.Open();
            db.NAVs(1, "2020-01-01", 10);
            db.NAVs(2, "2020-01-01", 10);
            // With zero transfers and a real ENDDATE the plan runs by date; a transfer of 20000
            // exceeds the 1000 units worth 10000, so nothing moves and the holding keeps its
            // value.
            ProcessParameters parameters = Parameters("M", 0);
            parameters["ENDDATE"].Value = "2020-06-01";
            parameters["INSTALLMENT_AMOUNT"].Value = 20000;
            new STPPerformanceBL(db).ProcessData(parameters);
            Assert.Equal(0m, parameters["WITHDRAWALS"].Value);
            Assert.Equal(10000m, parameters["MARKET_VALUE"].Value);
            // FREQUENCY is neither M nor W here, and the run must throw the application's own
            // exception type.
            parameters["FREQUENCY"].Value = "X";
            Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => new STPPerformanceBL(db).ProcessData(parameters));
        }
    }
}
