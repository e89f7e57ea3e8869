/*
 * Runs the tax calculator with fixed salary, rent, investment, medical and loan-interest inputs,
 * and checks the capped deductions and labels it writes into a report object passed in as a
 * parameter.
 */
using System.Linq;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.Report;
using Bralerio.Stubs;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class TaxCalculatorBLTests
    {
        /// <summary>
        /// Only category and mediClaim vary between runs; the report comes back holding the fields
        /// ProcessData set, once the run is checked to give exactly one member named MainReport.
        /// </summary>
        private static CrystalReport Run(byte category, int mediClaim)
        {
            CrystalReport report = new CrystalReport();
            DataMembers members = new TaxCalculatorBL(TestDatabase.Open()).ProcessData(TestDatabase.Parameters(
                "Category", category, "ReportObject", report, "Conveyance", 12000, "HRA", 50000, "BasicSalary", 200000,
                "ActualRent", 60000, "Location", 0, "Investment", 150000, "MedicalAllowance", 20000,
                "MediClaim", mediClaim, "InterestOnHomeLoans", 200000));
            Assert.Equal("MainReport", members.Single().ReportName);
            return report;
        }

        private static object Field(CrystalReport report, string name)
        {
            // Single throws if the field is missing or appears twice.
            return report.ReportFieldDefinitions.Single(f => f.FieldName == name).Value;
        }

        [Fact]
        public void CapsDeductionsAndWritesThemToTheReport()
        {
            CrystalReport report = Run(0, 25000);
            // HRA: least of 50000, 60000 - 10% of 200000 = 40000, and 50% of 200000 (metro).
            Assert.Equal(40000.0, Field(report, "HRA"));
            Assert.Equal(9600, Field(report, "Conveyance"));
            Assert.Equal(100000, Field(report, "Investment"));
            Assert.Equal(15000, Field(report, "MedicalAllowance"));
            Assert.Equal(150000, Field(report, "Interest"));
            Assert.Equal(15000, Field(report, "MediClaim"));
            Assert.Equal("0 - 110000", Field(report, "TaxSlab1"));
        }

        [Fact]
        public void SeniorCitizenMediclaimCapIsHigher()
        {
            CrystalReport report = Run(2, 25000);
            Assert.Equal(20000, Field(report, "MediClaim"));
            Assert.Equal("upto 20000", Field(report, "MaxMediClaim"));
            Assert.Equal(18000, Field(Run(2, 18000), "MediClaim"));
        }
    }
}
