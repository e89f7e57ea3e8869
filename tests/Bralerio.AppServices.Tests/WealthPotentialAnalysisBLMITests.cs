/*
 * Runs the wealth potential report with income growing in stages and expenses growing with
 * inflation, and checks the yearly net wealth and one growth row per stage.
 */
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class WealthPotentialAnalysisBLMITests
    {
        [Fact]
        public void ProjectsIncomeByStageAgainstInflatingExpenses()
        {
            // The columns get no type, so rates and lengths are held as strings: 10% for two
            // years, then 5% for one.
            DataTable stages = new DataTable();
            stages.Columns.Add("GrowthRate");
            stages.Columns.Add("StageLength");
            stages.Rows.Add("10", "2");
            stages.Rows.Add("5", "1");
            DataMembers members = new WealthPotentialAnalysisBLMI(TestDatabase.Open()).ProcessData(TestDatabase.Parameters(
                "NoOfWorkYears", 3, "SelfExpenses", 200000, "AnnualIncome", 500000, "InterestRate", 10, "InflationRate", 5,
                "GrowthRateTable", stages));
            DataSet report = members[0].DataSource;
            DataTable wealth = report.Tables["REWealthPotentialData"];
            Assert.Equal(3, wealth.Rows.Count);
            // 500000 * 1.1 = 550000, less 200000 * 1.05 = 210000.
            Assert.Equal(340000.0, wealth.Rows[1]["NetWealth"]);
            // The second stage grows income 5%: 577500 less expenses 220500.
            Assert.Equal(577500.0, wealth.Rows[2]["AnnuIncome"]);
            Assert.Equal(357000.0, wealth.Rows[2]["NetWealth"]);
            Assert.Equal(2, report.Tables["REEstimatedGrowthData"].Rows.Count);
        }
    }
}
