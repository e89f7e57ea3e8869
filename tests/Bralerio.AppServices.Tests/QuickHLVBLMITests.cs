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
    }
}
