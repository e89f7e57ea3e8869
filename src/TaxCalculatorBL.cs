/*
 * Works out capped deduction amounts and tax-slab labels for a salary tax report and passes them
 * to the report as field definitions. ProcessData reads the salary and deduction inputs, takes the
 * HRA exemption as the smallest of three amounts and caps the other deductions. It then picks slab
 * labels by category and hands each value to AssignValueToReportParameters. The returned
 * DataMembers carries a single main-report entry with no data source, because every value travels
 * on the report object.
 */
using System;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.Report.Crystal;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class TaxCalculatorBL
    {
        #region Object Definition
        /// <summary>
        /// Category codes: they pick the slab labels, and senior citizen also raises the MediClaim
        /// cap.
        /// </summary>
        private const byte MALE = 0;
        private const byte FEMALE = 1;
        private const byte SENIOR_CITIZEN = 2;
        /// <summary>
        /// Location codes: only METRO_CITIES gets the 50% HRA limit, and any other value gets 40%.
        /// </summary>
        private const byte METRO_CITIES = 0;
        private const byte OTHER_CITY = 1;
        private IReport report = null;
        private DataLib dataLibrary = null;
        #endregion
        public TaxCalculatorBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        public DataMembers ProcessData(ProcessParameters processParameters)
        {
            byte taxCategory = 0;
            int conveyance = 0;
            int hra = 0;
            double term1 = 0;
            double term2 = 0;
            int basicSalary = 0;
            int actualRent = 0;
            byte location = 0;
            double minOfHRA = 0;
            int investment = 0;
            int medicalAllowance = 0;
            int mediClaim = 0;
            int interestOnHomeLoans = 0;
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            try
            {         
                taxCategory = Convert.ToByte(processParameters["Category"].Value);
                // The report object must implement IReport, or the cast throws, and every later
                // value is added to it.
                report = (IReport)processParameters["ReportObject"].Value;                
                conveyance = Convert.ToInt32(processParameters["Conveyance"].Value);
                hra = Convert.ToInt32(processParameters["HRA"].Value);                
                basicSalary = Convert.ToInt32(processParameters["BasicSalary"].Value);
                actualRent = Convert.ToInt32(processParameters["ActualRent"].Value);
                location = Convert.ToByte(processParameters["Location"].Value);
                investment = Convert.ToInt32(processParameters["Investment"].Value);
                medicalAllowance = Convert.ToInt32(processParameters["MedicalAllowance"].Value);
                mediClaim = Convert.ToInt32(processParameters["MediClaim"].Value);
                interestOnHomeLoans = Convert.ToInt32(processParameters["InterestOnHomeLoans"].Value);
                // First HRA limit: rent paid beyond 10% of basic salary, or 0 when the rent is not
                // above that.
                if ((basicSalary * 0.1) >= actualRent)
                {
                    term1 = 0;
                }
                else
                {
                   term1 = actualRent - (basicSalary * 0.1);
                }
                term2 = (location == METRO_CITIES) ? basicSalary * 0.5 : basicSalary * 0.4;
                // Picks the smallest of hra, term1 and term2. Example: basic 200000, rent 60000,
                // hra 50000, metro gives term1 40000 and term2 100000, so 40000.
                if (hra <= term1 && hra <= term2)
                {
                    minOfHRA = hra;
                }
                else if(hra > term1 && term1 < term2)
                {
                    minOfHRA = term1;
                }
                else
                {
                    minOfHRA = term2;
                }
                AssignValueToReportParameters("HRA", Math.Round(minOfHRA, 0), report);
                // Conveyance is capped at 9600.
                if (conveyance >= 9600)
                {
                    AssignValueToReportParameters("Conveyance", 9600, report);
                }
                else
                {
                    AssignValueToReportParameters("Conveyance", conveyance, report);
                }
                // Investment is capped at 100000, medical allowance at 15000, and home-loan
                // interest at 150000. Smaller values pass through unchanged.
                investment = (investment <= 100000) ? investment : 100000;
                medicalAllowance = (medicalAllowance <= 15000) ? medicalAllowance : 15000;
                interestOnHomeLoans = (interestOnHomeLoans <= 150000) ? interestOnHomeLoans : 150000;
                // MediClaim is capped at 20000 for senior citizens and at 15000 for any other
                // category code.
                if (taxCategory == SENIOR_CITIZEN)
                {
                    mediClaim = (mediClaim <= 20000) ? mediClaim : 20000;
                }
                else
                {
                    mediClaim = (mediClaim <= 15000) ? mediClaim : 15000;
                }
                AssignValueToReportParameters("Investment", investment, report);
                AssignValueToReportParameters("MedicalAllowance", medicalAllowance, report);
                AssignValueToReportParameters("MediClaim", mediClaim, report);
                AssignValueToReportParameters("Interest", interestOnHomeLoans, report);
                // An unknown category code sets no slab or MaxMediClaim fields.
                switch (taxCategory)
                {
                    case MALE:
                        AssignValueToReportParameters("TaxSlab1","0 - 110000",report);
                        AssignValueToReportParameters("TaxSlab2", "110001 - 150000", report);
                        AssignValueToReportParameters("TaxSlab3", "150001 - 250000", report);
                        AssignValueToReportParameters("TaxSlab4", "250001 and above", report);
                        AssignValueToReportParameters("MaxMediClaim", "upto 15000", report);
                        break;
                    case FEMALE:
                        AssignValueToReportParameters("TaxSlab1", "0 - 145000", report);
                        AssignValueToReportParameters("TaxSlab2", "145001 - 150000", report);
                        AssignValueToReportParameters("TaxSlab3", "150001 - 250000", report);
                        AssignValueToReportParameters("TaxSlab4", "250001 and above", report);
                        AssignValueToReportParameters("MaxMediClaim", "upto 15000", report);
                        break;
                    case SENIOR_CITIZEN:
                        AssignValueToReportParameters("TaxSlab1", "-", report);
                        AssignValueToReportParameters("TaxSlab2", "-", report);
                        AssignValueToReportParameters("TaxSlab3", "195001 - 250000", report);
                        AssignValueToReportParameters("TaxSlab4", "250001 and above", report);
                        AssignValueToReportParameters("MaxMediClaim", "upto 20000", report);
                        break;
                }                
                dataMember = new DataMember();
                dataMembers = new DataMembers();
                // No data source is set, because all the values reach the report as field
                // definitions.
                dataMember.DataSource = null;
                dataMember.ReportName = "MainReport";
                dataMember.ReportObjectType = ReportObjectType.MainReport;
                dataMembers.Add(dataMember);
            }
            catch
            {
                throw;
            }
            finally
            {
                dataMember = null;
            }
            return dataMembers;              
        }
        /// <summary>
        /// Adds the value as an object field of the main report under parameterName.
        /// </summary>
        private void AssignValueToReportParameters(string parameterName, object parameterValue, IReport report)
        {
            try
            {
                report.ReportFieldDefinitions.Add(new FieldDefinition(ReportObjectType.MainReport, "MainReport", ReportFieldType.ObjectField, parameterName, parameterValue));
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }
    }
}
