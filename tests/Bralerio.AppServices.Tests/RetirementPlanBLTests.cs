/*
 * Checks that the retirement plan report, run with an SIP and yearly payments, builds a corpus
 * that exactly pays an income rising with inflation, and that it writes figures back into the
 * parameters it was given.
 */
using System;
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class RetirementPlanBLTests
    {
        [Fact]
        public void SIPBuildsTheCorpusThatPaysTheInflatingIncome()
        {
            // The parameters are kept in a variable because ProcessData stores installmentValue
            // and taxValue in them, which the last two asserts read; both start at 0.
            ProcessParameters parameters = TestDatabase.Parameters("futureValue", 100000, "presentAge", 57, "retireAge", 60,
                "rateInflation", 10, "numYearsInvest", 3, "rateReturn", 10, "numYearsReq", 2, "investmentType", "SIP",
                "frequencyType", "Y", "installmentValue", 0, "nettInvestValue", 0, "taxValue", 0);
            DataMembers members = new RetirementPlanBL(TestDatabase.Open()).ProcessData(parameters);
            DataSet report = members[0].DataSource;
            // Corpus: 100000 + 110000 / 1.1 + 121000 / 1.21 = 300000, built by three yearly
            // payments of 90634.44 (30000 / 0.331) growing at 10%.
            DataTable investment = report.Tables["REInvestmentPlanTable"];
            Assert.Equal(3, investment.Rows.Count);
            Assert.Equal(300000.0, (double)investment.Rows[2]["ClosingBalance"], 4);
            DataTable income = report.Tables["REIncomePlanTable"];
            // The third year's withdrawal is 100000 grown twice by 10% inflation, and a closing
            // balance of 0 shows the corpus is used up exactly.
            Assert.Equal(121000.0, (double)income.Rows[2]["IncWithdrawal"], 4);
            Assert.Equal(0.0, (double)income.Rows[2]["IncClosingBalance"], 4);
            Assert.Equal(82394.9464, Convert.ToDouble(parameters["installmentValue"].Value), 4);
            Assert.Equal(25212.8536, Convert.ToDouble(parameters["taxValue"].Value), 4);
        }
    }
}
