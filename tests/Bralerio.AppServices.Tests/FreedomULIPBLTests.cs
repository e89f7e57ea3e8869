/*
 * Runs FreedomULIPBL on one seeded quotation, QuotID 1, and checks its yearly cover and fund
 * illustrations. Run inserts the quotation, two fund-investment rows, three riders, a cash flow,
 * one age band, two years of performance and a recommended fund. It expects nine data members and
 * returns the first member's DataSet. The payment mode and the band's upper age are Run's only
 * inputs, so each test varies one of them.
 */
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class FreedomULIPBLTests
    {
        /// <summary>A two-year plan from age 30: instalment 1000, premium 200, all in one 60/30/10 age band.</summary>
        private static DataSet Run(int modeOfPayment, int bandAgeTo = 60)
        {
            DataLib db = TestDatabase.Open();
            // RiskCovePC 80 of SumAssu 500000 sets a base cover of 400000.
            db.Insert("QuotationData", "QuotID", 1, "Age", 30, "Term", 2, "Premium", 200, "IsGrowComp", 1, "ApplyRiskGrowAt", 0,
                "RiskCovePC", 80, "RiskCoverGrowPC", 5, "SumAssu", 500000, "ScenID", 1, "EquiEntrLoad", 2, "BalaEntrLoad", 1,
                "DebtEntrLoad", 0, "ModeOfPaym", modeOfPayment);
            db.Insert("FundInvestmentData", "QuotID", 1, "InstAmou", 1000, "Equity", 10, "Balanced", 8, "Debt", 6);
            db.Insert("FundInvestmentData", "QuotID", 1, "InstAmou", 1000, "Equity", 12, "Balanced", 8, "Debt", 6);
            db.Insert("InsuranceData", "QuotID", 1, "RideType", 1, "RideSum", 100000, "YearUpto", 1);
            db.Insert("InsuranceData", "QuotID", 1, "RideType", 2, "RideSum", 50000, "YearUpto", 2);
            db.Insert("InsuranceData", "QuotID", 1, "RideType", 3, "RideSum", 200000, "YearUpto", 1);
            db.Insert("CashFlowData", "QuotID", 1, "CashYear", 2, "Amount", 5000);
            db.Insert("InvestmentpatternData", "QuotID", 1, "AgeFrom", 18, "AgeTo", bandAgeTo, "RiskDesc", "Moderate", "Equity", 60, "Balanced", 30, "Debt", 10);
            db.Insert("PerformanceData", "QuotID", 1, "ProjYear", "1", "Equity", 15, "Balanced", 10, "Debt", 7);
            db.Insert("PerformanceData", "QuotID", 1, "ProjYear", "2", "Equity", 14, "Balanced", 9, "Debt", 7);
            db.Insert("RecommendedFundData", "QuotID", 1, "FundName", "Equity Fund");
            DataMembers members = new FreedomULIPBL(db).ProcessData(TestDatabase.Parameters("QuotID", 1, "ImagePath", ""));
            Assert.Equal(9, members.Count);
            return members[0].DataSource;
        }

        [Fact]
        public void IllustratesCoverAndFundYearByYear()
        {
            DataSet report = Run(1);
            // Monthly: 12000 a year invested, 2400 premium; cover 400000 grown 5%, plus the term rider.
            DataTable insurance = report.Tables["REInsuBeniIlluTable"];
            // Cover is grown once already in year 1: 400000 × 1.05 = 420000, plus the 50000 rider
            // that runs to year 2, gives 470000.
            Assert.Equal(470000.0, insurance.Rows[0]["Normal"]);
            // Accidental adds the 100000 type-1 rider, which runs to year 1 only: 470000 + 100000.
            Assert.Equal(570000.0, insurance.Rows[0]["Accidental"]);
            // Year 2: 400000 × 1.05² = 441000 + 50000 = 491000.
            Assert.Equal(491000.0, insurance.Rows[1]["Normal"]);
            // Returns in year 2 is the CashFlowData amount for CashYear 2.
            Assert.Equal(5000.0, insurance.Rows[1]["Returns"]);
            // 12000 - 2400 - entry loads 144 = 9456 added; growth 564 + 228 + 58 in year 1.
            DataTable benefit = report.Tables["REBenifitIlluTable"];
            Assert.Equal(9456.0, benefit.Rows[0]["AmountAddedtoFund"]);
            // 9456 added + 850 growth = 10306.
            Assert.Equal(10306.0, benefit.Rows[0]["FundClosBal"]);
            Assert.Equal(21777.0, benefit.Rows[1]["FundClosBal"]);
            // The death benefit is the year's normal cover plus the fund: 491000 + 21777.
            Assert.Equal(512777.0, benefit.Rows[1]["DethBenifit"]);
            // TotaLiqu in year 1 matches the fund's closing balance.
            Assert.Equal(10306.0, report.Tables["REInvestmentGrowthTable"].Rows[0]["TotaLiqu"]);
        }

        [Fact]
        public void YearlyAmountsFollowThePaymentMode()
        {
            DataRow quarterly = Run(2).Tables["RECustomerTable"].Rows[0];
            // Mode 2 pays four times a year: 4 × 1000 invested and 4 × 200 premium. YearlyPremium
            // holds an int and YearlyInvestMent a double, so the expected values differ in type.
            Assert.Equal(4000.0, quarterly["YearlyInvestMent"]);
            Assert.Equal(800, quarterly["YearlyPremium"]);
            // AcceBenefitSum is the 100000 sum of the type-1 rider.
            Assert.Equal(100000.0, quarterly["AcceBenefitSum"]);
            DataRow halfYearly = Run(3).Tables["RECustomerTable"].Rows[0];
            Assert.Equal(2000.0, halfYearly["YearlyInvestMent"]);
            Assert.Equal(400, halfYearly["YearlyPremium"]);
            // A single payment invests once and pays its premium once, in the first year.
            DataRow single = Run(0).Tables["RECustomerTable"].Rows[0];
            Assert.Equal(1000.0, single["YearlyInvestMent"]);
            Assert.Equal(200, single["YearlyPremium"]);
        }

        [Fact]
        public void NothingIsInvestedPastTheLastAgeBand()
        {
            // Checked for both the single-payment and the monthly mode.
            foreach (int modeOfPayment in new[] { 0, 1 })
            {
                // The only band ends at 30, the age of the first year.
                DataSet report = Run(modeOfPayment, 30);
                // Year 2 is age 31, past the band's AgeTo of 30, so each investment column for
                // that year is 0.
                DataRow secondYear = report.Tables["REFundInveBreakUpTable"].Rows[1];
                Assert.Equal(0.0, secondYear["Equity"]);
                Assert.Equal(0.0, report.Tables["REInvestmentGrowthTable"].Rows[1]["EquiInve"]);
                Assert.Equal(0.0, report.Tables["REBenifitIlluTable"].Rows[1]["AnnualInvestment"]);
            }
        }
    }
}
