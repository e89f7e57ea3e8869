/*
 * Runs CounselorBLMI for a single counselor, CounselorID 7. Each test inserts a CounselorMaster
 * row and its education, loan and dream rows, calls ProcessData with the CounselorID and reads
 * tables from the first member's DataSet. The first test traces the yearly fund flow in
 * Counselor3, one insurance row and the ConselorOtherInfo header. The second shows that an
 * education need running past SuppYear is still valued but is not paid by the flow.
 */
using System;
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class CounselorBLMITests
    {
        [Fact]
        public void FundFlowPaysNeedsEducationAndDreamFromTheNeedsCorpus()
        {
            DataLib db = TestDatabase.Open();
            db.Insert("CounselorMaster", "CounselorID", 7, "BirtDate", DateTime.Today.AddYears(-40).AddDays(1).ToString("yyyy-MM-dd"),
                "AnnuTakeHome", 600000, "BasiExpe", 100000, "LifeStylExpe", 50000, "InflRate", 10, "InteRate", 5, "EducInflRate", 10,
                "SuppYear", 3, "PensProv", 20000, "AcciProt", 500000, "MediProt", 300000, "EmerExpe", 50000, "FinaExpe", 0, "RunnCred", 10000);
            db.Insert("EducationData", "CounselorID", 7, "Description", "Son", "Amount", 20000, "YearRema", 2);
            db.Insert("LoansData", "CounselorID", 7, "Description", "Home Loan", "Amount", 200000, "YearRema", 5);
            db.Insert("DreamsData", "CounselorID", 7, "Description", "Car", "Amount", 300000, "YearRema", 3);

            DataMembers members = new CounselorBLMI(db).ProcessData(TestDatabase.Parameters("CounselorID", 7));
            Assert.Equal(8, members.Count);
            DataSet report = members[0].DataSource;

            // Opening corpus: present values of basic 314513, lifestyle 157256, education 40952
            // and the dream's 363000 in year 3 (329252); the loan is not paid from it.
            DataTable flow = report.Tables["Counselor3"];
            // One flow row per year of SuppYear, 3 here.
            Assert.Equal(3, flow.Rows.Count);
            // The opening balance is the sum of the four present values: 314513 + 157256 + 40952 +
            // 329252 = 841973.
            Assert.Equal(841973L, flow.Rows[0]["OpeningBal"]);
            // Year 1 cash is unadjusted: basic 100000 + lifestyle 50000 + education 20000.
            Assert.Equal(170000L, flow.Rows[0]["CashNeeded"]);
            // Interest is 5% of the balance left after the year's cash: (841973 − 170000) × 0.05 =
            // 33598.65, rounded to 33599. 671973 + 33599 = 705572.
            Assert.Equal(33599L, flow.Rows[0]["IntOnBal"]);
            Assert.Equal(705572L, flow.Rows[0]["ClosingBal"]);
            Assert.Equal("1,2,5", flow.Rows[2]["Description"]);
            // Year 3 grows 10% twice: basic 121000 + lifestyle 60500 + the dream's 363000.
            // Education ended after its 2 years.
            Assert.Equal(544500L, flow.Rows[2]["CashNeeded"]);
            // The corpus is almost exactly spent by the last year, leaving 1.
            Assert.Equal(1L, flow.Rows[2]["ClosingBal"]);

            DataTable insurance = report.Tables["Counselor2"];
            Assert.Equal(200000L, insurance.Rows[3]["Insurance"]);
            DataRow header = report.Tables["ConselorOtherInfo"].Rows[0];
            // Age in completed years: the 40th birthday is tomorrow.
            Assert.Equal(39, header["PAge"]);
            // RAge is 42, three years (SuppYear) past PAge.
            Assert.Equal(42, header["RAge"]);
            // 1101973 equals the 841973 corpus plus the loan 200000, EmerExpe 50000 and RunnCred
            // 10000.
            Assert.Equal(1101973.0, header["ClaimAmt"]);
        }

        [Fact]
        public void EducationLongerThanTheSupportPeriodDrawsOnlyWithinIt()
        {
            DataLib db = TestDatabase.Open();
            db.Insert("CounselorMaster", "CounselorID", 7, "BirtDate", "1980-01-01", "AnnuTakeHome", 600000, "BasiExpe", 100000,
                "LifeStylExpe", 0, "InflRate", 0, "InteRate", 0, "EducInflRate", 0, "SuppYear", 2, "PensProv", 0, "AcciProt", 0,
                "MediProt", 0, "RunnCred", 0);
            // With every rate at zero, present values are plain sums: three years of 20000 give
            // the 60000 asserted below.
            db.Insert("EducationData", "CounselorID", 7, "Description", "Son", "Amount", 20000, "YearRema", 3);

            DataSet report = new CounselorBLMI(db).ProcessData(TestDatabase.Parameters("CounselorID", 7))[0].DataSource;
            // The third year of education falls after the support period: it is still needed,
            // but no year of the fund flow pays it.
            Assert.Equal(60000L, report.Tables["Counselor1"].Rows[2]["PresentValue"]);
            DataTable flow = report.Tables["Counselor3"];
            // Two flow rows for SuppYear 2.
            Assert.Equal(2, flow.Rows.Count);
            // Year 2 pays basic 100000 plus the second year of education, 20000.
            Assert.Equal(120000L, flow.Rows[1]["CashNeeded"]);
        }
    }
}
