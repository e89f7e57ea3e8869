/*
 * Seeds one quotation with incomes, expenses, growth stages, investment patterns and fund returns,
 * then runs the wealth machine report. It checks the yearly projection to retirement and the
 * growth of the mutual fund investment.
 */
using System;
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class WealthMachineBLTests
    {
        [Fact]
        public void ProjectsIncomeExpensesAndInvestmentToRetirement()
        {
            DataLib db = TestDatabase.Open();
            db.Insert("QuotationData", "QuotID", 3, "Year", 2020, "PresAge", 58, "RetiAge", 60, "NettInco", 100000, "BasicExpe", 40000,
                "LifeStylExpe", 20000, "TotaExpe", 60000, "SurpInco", 40000, "InsuPrem", 5000, "SecuInve", 5000, "MFInve", 15000,
                "BasiInflRate", 5, "LifeStylInflRate", 10, "MFInveBudgPC", 50);
            // Income grows 10% from age 58 to 59 and 5% at 60.
            db.Insert("IncomeProjectionData", "QuotID", 3, "AgeFrom", 58, "AgeTo", 59, "Growth", 10);
            db.Insert("IncomeProjectionData", "QuotID", 3, "AgeFrom", 60, "AgeTo", 60, "Growth", 5);
            // Age 58 splits the investment 60/30/10 across equity, balanced and debt, and ages 59
            // to 60 split it 40/40/20.
            db.Insert("InvestmentpatternData", "QuotID", 3, "RiskAppeID", 2, "RiskDesc", "Moderate", "AgeFrom", 58, "AgeTo", 58, "Equity", 60, "Balanced", 30, "Debt", 10);
            db.Insert("InvestmentpatternData", "QuotID", 3, "RiskAppeID", 3, "RiskDesc", "Conservative", "AgeFrom", 59, "AgeTo", 60, "Equity", 40, "Balanced", 40, "Debt", 20);
            // All three scenarios get the same returns of 10, 8 and 6 percent.
            for (int scenario = 1; scenario <= 3; scenario++)
                db.Insert("PerformanceData", "QuotID", 3, "ScenDetaID", scenario, "Equity", 10, "Balanced", 8, "Debt", 6);
            db.Insert("RecommendedFundData", "QuotID", 3, "FundName", "Equity Fund");

            DataMembers members = new WealthMachineBL(db).ProcessData(TestDatabase.Parameters("QuotID", 3, "ImagePath", ""));
            DataSet report = members[0].DataSource;

            DataTable projection = report.Tables["REIncomeExpPojectionTable"];
            Assert.Equal(3, projection.Rows.Count);
            // Income grows 10%, basic expenses 5%, lifestyle 10%; half the surplus after
            // insurance and securities goes to mutual funds.
            Assert.Equal(110000.0, Convert.ToDouble(projection.Rows[1]["NettInco"]));
            // 110000 less basic 42000 and lifestyle 22000 leaves 46000, and MFInve is (46000 -
            // 5000 - 5000) * 50%.
            Assert.Equal(46000.0, Convert.ToDouble(projection.Rows[1]["SurpInco"]));
            Assert.Equal(18000.0, Convert.ToDouble(projection.Rows[1]["MFInve"]));
            Assert.Equal(115500.0, Convert.ToDouble(projection.Rows[2]["NettInco"]));
            Assert.Equal(18600.0, Convert.ToDouble(projection.Rows[2]["MFInve"]));
            DataTable growth = report.Tables["REInvestmentGrowthTable"];
            // 60% of 15000 is 9000, grown 10% to 9900; each later year adds 40% of that year's
            // MFInve before growing.
            Assert.Equal(9900m, growth.Rows[0]["EquiClos"]);
            // Equity 28875, balanced 22101.984 and debt 9774.684 sum to 60751.668, which is
            // asserted as 60751.
            Assert.Equal(60751m, growth.Rows[2]["TotaLiqu"]);
            // Cumulative investment: 15000 + 18000 + 18600.
            Assert.Equal(51600m, growth.Rows[2]["CumuMFInve"]);
            // -9000, -7200, -7440 grow at 10% to exactly the 28875 equity closing balance.
            Assert.Equal(10.0, (double)growth.Rows[2]["EquiIRR"], 6);
        }
    }
}
