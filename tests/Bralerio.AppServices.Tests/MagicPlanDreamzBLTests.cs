/*
 * Runs MagicPlanDreamzBL on one seeded 2020 quotation with a single education objective, two age
 * bands and three years of investment and performance. It checks the growth, education, overview
 * and objective tables of the first member. Run adds ten named parameters with empty values next
 * to QuotID and expects eighteen data members.
 */
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class MagicPlanDreamzBLTests
    {
        /// <summary>A 2020 quotation: 50000 a year for three years, higher education in 2021-2022.</summary>
        private static DataSet Run()
        {
            DataLib db = TestDatabase.Open();
            // QuotDate fixes the starting year 2020 for the growth rows and the objective's Year.
            db.Insert("QuotationData", "QuotID", 2, "QuotNumb", "Q-2", "QuotDate", "2020-04-01", "Gender", "M", "CustName", "Ravi",
                "Age", 30, "ScenID", 1, "ModeOfPaym", 1, "EquiEntrLoad", 2, "BalaEntrLoad", 1, "DebtEntrLoad", 0,
                "IsFundReco", 1, "IsMarkScen", 1, "ModiBy", 1);
            // FutuValu 110000 is the first year's withdrawal; Inflation 10 raises the second
            // year's amount; the AnnuSIP of 12000 is taken out of later investment.
            db.Insert("ObjectiveData", "QuotID", 2, "ObjeID", 1, "Objective", "Higher Education Abroad", "ChilName", "Asha",
                "ChilGend", "F", "ChilAge", 15, "YearFrom", 2021, "YearTo", 2022, "PresValu", 100000, "FutuValu", 110000,
                "Inflation", 10, "AnnuSIP", 12000);
            // Bands cover ages 30 to 31 and 32, one per projection year of the 30-year-old.
            db.Insert("InvestmentpatternData", "QuotID", 2, "RiskAppeID", 2, "RiskDesc", "Moderate", "AgeFrom", 30, "AgeTo", 31, "Equity", 60, "Balanced", 30, "Debt", 10);
            db.Insert("InvestmentpatternData", "QuotID", 2, "RiskAppeID", 3, "RiskDesc", "Conservative", "AgeFrom", 32, "AgeTo", 32, "Equity", 40, "Balanced", 40, "Debt", 20);
            for (int year = 2020; year <= 2022; year++)
            {
                // One 50000 investment row and one performance row for each of 2020 to 2022.
                db.Insert("FundInvestmentData", "QuotID", 2, "InstAmou", 50000, "Equity", 10, "Balanced", 8, "Debt", 6);
                db.Insert("PerformanceData", "QuotID", 2, "ProjYear", year.ToString(), "Equity", 12, "Balanced", 9, "Debt", 7);
            }
            db.Insert("RecommendedFundData", "QuotID", 2, "FundName", "Equity Fund");
            ProcessParameters parameters = TestDatabase.Parameters("QuotID", 2);
            foreach (string name in new[] { "MarrMale", "MarrFeMale", "HighEduMale", "HighEduFeMale", "ProfEduMale", "ProfEduFeMale", "ImagePath", "Dream", "DreamHouse", "MediExp" })
                parameters.Add(new ProcessParameter(name, ""));
            DataMembers members = new MagicPlanDreamzBL(db).ProcessData(parameters);
            Assert.Equal(18, members.Count);
            return members[0].DataSource;
        }

        [Fact]
        public void GrowsTheFundAndWithdrawsForEachGoal()
        {
            DataSet report = Run();
            DataTable growth = report.Tables["REInvestmentGrowthTable"];
            // 2020: 30000/15000/5000 less loads 600/150/0, grown 10/8/6%: 49250 + 4428.
            Assert.Equal(53678.0, growth.Rows[0]["FundValue"]);
            // 2021: the goal's 110000 is withdrawn from 112187.02.
            Assert.Equal(110000.0, growth.Rows[1]["AmountWithDraw"]);
            // Compared to 6 decimal places, because the value is fractional.
            Assert.Equal(2187.02, (double)growth.Rows[1]["TotaLiqu"], 6);
            Assert.Equal("Asha's Higher Education Abroad", growth.Rows[1]["Remarks"]);
            // 2022: the goal's SIP of 12000 stops, leaving 38000 invested.
            Assert.Equal(38000.0, growth.Rows[2]["InvestMent"]);
            DataTable education = report.Tables["REHighEducTable"];
            Assert.Equal(2, education.Rows.Count);
            // The second year is inflated 10%: 110000 × 1.1 = 121000.
            Assert.Equal(121000.0, education.Rows[1]["FutuAmount"]);
            // The period runs from YearFrom to YearTo.
            Assert.Equal("2021 to 2022", report.Tables["REInvestmentOverviewTable"].Rows[0]["Period"]);
        }

        [Fact]
        public void ObjectiveYearIsTheQuotationYear()
        {
            DataRow objective = Run().Tables["REObjectiveTable"].Rows[0];
            // Year is taken from QuotDate, not from the objective's YearFrom of 2021.
            Assert.Equal(2020, objective["Year"]);
            // 16 is ChilAge 15 plus one year.
            Assert.Equal(16, objective["ChildAgeFrom"]);
        }
    }
}
