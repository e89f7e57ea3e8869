using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class QuickHLVBLMITests
    {
        [Fact]
        public void CashProvisionIsRoundedUpToAMultipleOf50000AndWhatIfRunsOut()
        {
            DataMembers members = new QuickHLVBLMI(TestDatabase.Open()).ProcessData(TestDatabase.Parameters(
                "PresentAge", 55, "RetirementAge", 58, "FamilyExpenses", 100000, "InterestRate", 10, "InflationRate", 5,
                "HasSubReport", true, "CashProvision", 250000));
            DataSet report = members[0].DataSource;
            // 288166 is the least that lasts three years; it is rounded up to 300000.
            DataTable plan = report.Tables["REQuickHLVData"];
            Assert.Equal(3, plan.Rows.Count);
            Assert.Equal(300000L, plan.Rows[0]["OpBal"]);
            Assert.Equal(220000L, plan.Rows[0]["NetCB"]);
            Assert.Equal(17875L, plan.Rows[2]["NetCB"]);
            // 250000 runs out in the third year.
            DataTable whatIf = report.Tables["REWhatIfAnalysisData"];
            Assert.Equal(3, whatIf.Rows.Count);
            Assert.Equal(-48675L, whatIf.Rows[2]["NetCB"]);
        }

        [Fact]
        public void SmallExpensesAndSumsThatNeverRunOutEnd()
        {
            // Expenses of 5 a year need the least provision there is, one multiple of 50000.
            DataMembers members = new QuickHLVBLMI().ProcessData(TestDatabase.Parameters(
                "PresentAge", 45, "RetirementAge", 60, "FamilyExpenses", 5, "InterestRate", 8, "InflationRate", 6,
                "HasSubReport", false, "CashProvision", 0));
            Assert.Equal(50000L, members[0].DataSource.Tables["REQuickHLVData"].Rows[0]["OpBal"]);
            QuickHLVBLMI quickHLV = new QuickHLVBLMI();
            Assert.Equal(3, quickHLV.CalcSustainableYears(300000, 100000, 0, 0));
            // No expenses, or interest that pays the growing expenses for ever: the sum never runs out.
            Assert.Equal(int.MaxValue, quickHLV.CalcSustainableYears(1000000, 0, 8, 6));
            Assert.Equal(int.MaxValue, quickHLV.CalcSustainableYears(1000000, 10000, 8, 6));
            Assert.Equal(0, quickHLV.CalcSustainableYears(0, 0, 8, 6));
        }
    }
}
