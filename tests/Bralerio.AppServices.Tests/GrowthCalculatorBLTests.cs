using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class GrowthCalculatorBLTests
    {
        /// <summary>
        /// 10000 in a dividend fund launched two years ago at NAV 10, 20 a year later and 25
        /// yesterday, with dividends of 2 after five months and 1 after eighteen; and in fund 514,
        /// priced the same but with a NAV factor of 2. The custom range is the fund's first year.
        /// </summary>
        private static DataRow[] Run()
        {
            DateTime launch = DateTime.Today.AddYears(-2);
            DataLib db = TestDatabase.Open();
            foreach (int fundID in new[] { 1, 514 })
            {
                db.Insert("Fund", "FundID", fundID, "FundOpti", fundID == 1 ? "D" : "G", "InceDate", TestDatabase.Date(launch));
                db.NAVs(fundID, launch, 10, launch.AddYears(1), 20, DateTime.Today.AddDays(-1), 25);
            }
            db.Insert("NAVFactor", "FundID", 514, "EffeDate", TestDatabase.Date(launch), "Factor", 2);
            db.Insert("Dividend", "FundID", 1, "RecoDate", TestDatabase.Date(launch.AddMonths(5)), "DiviAmou", 2);
            db.Insert("Dividend", "FundID", 1, "RecoDate", TestDatabase.Date(launch.AddMonths(18)), "DiviAmou", 1);
            DataTable funds = new DataTable();
            foreach (string column in new[] { "FundID", "AMC", "FundName", "FactorFund" })
                funds.Columns.Add(column);
            funds.Rows.Add("1", "Alpha", "Alpha Equity", "N");
            funds.Rows.Add("514", "Beta", "Beta Balanced", "Y");
            DataMembers members = new GrowthCalculatorBL(db).ProcessData(TestDatabase.Parameters(
                "SelectedFundTable", funds, "InvestmentAmount", 10000, "Basis", "Absolute",
                "FromDate", TestDatabase.Date(launch), "ToDate", TestDatabase.Date(launch.AddYears(1))));
            return members[0].DataSource.Tables["REComparativeSIPTable"].Rows.Cast<DataRow>().ToArray();
        }

        private static DataRow Row(DataRow[] rows, string fundName, byte period)
        {
            return rows.Single(r => (string)r["FundName"] == fundName && (byte)r["Period"] == period);
        }

        [Fact]
        public void LumpSumOverOneYearSinceLaunchAndTheCustomRange()
        {
            DataRow[] rows = Run();
            // The 3 and 5 year periods start before the launch and are left out.
            Assert.Equal(new byte[] { 1, 6, 7 }, rows.Select(r => (byte)r["Period"]).Distinct().ToArray());
            // A year ago: 500 units at 20, worth 12500 at 25, and the 500 of the later dividend.
            DataRow oneYear = Row(rows, "Alpha Equity", 1);
            Assert.Equal(12500m, oneYear["PresentValue"]);
            Assert.Equal(500m, oneYear["DividendPaid"]);
            Assert.Equal(30m, oneYear["XIRR-AbsoluteReturn"]);
            // Since launch: 1000 units worth 25000, both dividends.
            Assert.Equal(180m, Row(rows, "Alpha Equity", 6)["XIRR-AbsoluteReturn"]);
            // The custom range is valued at the NAV of its last day.
            Assert.Equal(20000m, Row(rows, "Alpha Equity", 7)["PresentValue"]);
            // The factor doubles the purchase price and the current one alike.
            DataRow factored = Row(rows, "Beta Balanced", 6);
            Assert.Equal(500m, factored["UnitsAccumulated"]);
            Assert.Equal(25000m, factored["PresentValue"]);
        }

        [Fact]
        public void CustomRangeCountsOnlyTheDividendsUpToToDate()
        {
            DataRow custom = Row(Run(), "Alpha Equity", 7);
            Assert.Equal(2000m, custom["DividendPaid"]);
            Assert.Equal(120m, custom["XIRR-AbsoluteReturn"]);
        }
    }
}
