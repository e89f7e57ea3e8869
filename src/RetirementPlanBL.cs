/*
 * Plans retirement savings in two stages. ProcessData values the sum needed at retirement as the
 * present value of yearly withdrawals that grow with inflation (CalculateAccumulatedNew). It turns
 * that sum into either a yearly SIP amount or a single lump sum. GetRetirementPlanData lays the
 * plan out as REInvestmentPlanTable, one row per year until retirement, and REIncomePlanTable, one
 * row per year of withdrawals. State is shared through fields: numYearsToRetire must be set by
 * ProcessData before the tables are built, and the installment, net investment and tax figures
 * stored while building them are then copied back into the parameters.
 */
#region NameSpaces
using System;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using System.Data;
using Bralerio.AppServices.Exception;
using Bralerio.Shared;
#endregion

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class RetirementPlanBL
    {
        #region Class Level Variables

        /// <summary>
        /// Both tables are replaced by new, empty ones each time DesignRetireTable runs.
        /// </summary>
        private DataTable investTable;
        private DataTable incomeTable;
        /// <summary>
        /// Set from the ages in ProcessData and read by GetRetirementPlanData as the number of
        /// investment rows.
        /// </summary>
        private int numYearsToRetire = 0;
        /// <summary>
        /// These three fields are written by GetRetirementPlanData and returned through the
        /// installmentValue, nettInvestValue and taxValue parameters.
        /// </summary>
        double installmentValue = 0;
        double nettValue = 0;
        double taxRebateValue = 0;
        
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        #endregion

        #region Constructors

        public RetirementPlanBL(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns three report entries that share one DataSet: MainReport and two sub-reports.
        /// When there are no years to retirement, it returns an empty collection and leaves the
        /// output parameters untouched.
        /// </summary>
        public Bralerio.Shared.Report.DataMembers ProcessData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            int numYearsInvest = 0;
            string investType = "";
            double accumulateValue = 0;
            double annualInvestValue = 0;
            double futureValue = 0;
            int presentAge = 0;
            int retireAge = 0;
            double rateInflation = 0;
            int numYears = 0;
            double rateReturn = 0;
            int numYearsReq = 0;
            string frequencyType;
            Bralerio.Shared.Report.DataMembers dataMembers = null;
            Bralerio.Shared.Report.DataMember dataMember = null;
            DataSet retireDataSet = null;
           
            try
            {
                dataMembers = new Bralerio.Shared.Report.DataMembers();
                dataMember = new Bralerio.Shared.Report.DataMember();
                

                #region Get Parameters

                futureValue = Convert.ToDouble(processParameters.Item("futureValue").Value);
                presentAge = Convert.ToInt32(processParameters.Item("presentAge").Value);
                retireAge = Convert.ToInt32(processParameters.Item("retireAge").Value);
                rateInflation = Convert.ToDouble(processParameters.Item("rateInflation").Value);
                numYearsInvest = Convert.ToInt32(processParameters.Item("numYearsInvest").Value);
                rateReturn = Convert.ToDouble(processParameters.Item("rateReturn").Value);
                numYearsReq = Convert.ToInt32(processParameters.Item("numYearsReq").Value);
                // investmentType is compared against "SIP" and "Single". Any other value leaves
                // annualInvestValue at 0.
                investType = Convert.ToString(processParameters.Item("investmentType").Value);
                frequencyType = Convert.ToString(processParameters.Item("frequencyType").Value);

                #endregion

                numYearsToRetire = retireAge - presentAge;

                // futureValue is the first year's withdrawal. The result is the sum needed on the
                // retirement date to pay it for numYearsReq + 1 years.
                accumulateValue = CalculateAccumulatedNew(rateInflation, rateReturn, futureValue, numYearsReq);

                if (investType == "SIP")
                {
                    // When contributions stop before retirement, the savings only need to reach
                    // the present value of the target at the end of contributing, because they
                    // keep growing untouched for the remaining years. Example: 20 years to retire
                    // with 15 years of investing discounts over 5 years.
                    if (numYearsInvest < numYearsToRetire)
                    {
                        numYears = numYearsToRetire - numYearsInvest;
                        accumulateValue = CalculateSingleInvestment(accumulateValue, numYears, rateReturn);
                    }

                    // The yearly amount that, invested over numYearsInvest years at rateReturn,
                    // builds up to the discounted target.
                    annualInvestValue = CalculateYearEndAnnualInvest(accumulateValue, numYearsInvest, rateReturn);
                }
                else if (investType == "Single")
                {
                    numYears = numYearsToRetire;
                    // For a single investment, the lump sum is the present value of the target
                    // over every year to retirement.
                    annualInvestValue = CalculateSingleInvestment(accumulateValue, numYears, rateReturn);
                }

                retireDataSet = GetRetirementPlanData(futureValue, annualInvestValue, presentAge, retireAge,
                                rateInflation, rateReturn, numYearsInvest, numYearsReq, investType, frequencyType);

                // The investment table has rows only when numYearsToRetire is at least 1.
                if (retireDataSet.Tables["REInvestmentPlanTable"].Rows.Count != 0)
                {
                    dataMember.DataSource = retireDataSet;
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.Report;
                    dataMembers.Add(dataMember);

                    dataMember = new Bralerio.Shared.Report.DataMember();
                    dataMember.DataSource = retireDataSet;
                    dataMember.ReportName = "RetirementPlanInvestment";
                    dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.SubReport;
                    dataMembers.Add(dataMember);

                    dataMember = new Bralerio.Shared.Report.DataMember();
                    dataMember.DataSource = retireDataSet;
                    dataMember.ReportName = "RetirementPlanIncome";
                    dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.SubReport;
                    dataMembers.Add(dataMember);

                    processParameters.Item("installmentValue").Value = installmentValue;
                    processParameters.Item("nettInvestValue").Value = nettValue;
                    processParameters.Item("taxValue").Value = taxRebateValue;
                }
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

        #endregion

        #region Private Methods

        /// <summary>
        /// Converts a frequency code into the number of payments per year. Any other code,
        /// including null, gives 0, which CaluculateInstallmentValue then divides by and
        /// GetRetirementPlanData multiplies by.
        /// </summary>
        private int GetFrequencyTypeValue(string frequencyType)
        {
            int result = 0;
            try
            {
                switch (frequencyType)
                {

                    case "H":
                        result = 2;
                        break;

                    case "M":
                        result = 12;
                        break;

                    case "Y":
                        result = 1;
                        break;

                    case "Q":
                        result = 4;
                        break;

                }
            }

            catch
            {
                throw;
            }

            finally
            {
            }

            return result;
        }

        /// <summary>
        /// For SIP, finds the per-period installment that, paid at the start of each of f periods
        /// at rate r/f, grows to annualInvestValue by year end: A/(1+j) * j / ((1+j)^f - 1) with j
        /// = r/f. Example: 62745 at 12% monthly gives j = 0.01, 1.01^12 - 1 = 0.126825, and an
        /// installment of about 4898.
        /// </summary>
        private double CaluculateInstallmentValue(double annualInvestValue, double rateReturn, string investType, 
                    string frequencyType)
        {
            int frequencyValue = 0;
            double discountedAnnualValue = 0;
            double returnRate = 0;
            
            try
            {
                if (investType == "SIP")
                {
                    frequencyValue = GetFrequencyTypeValue(frequencyType);
                    returnRate = rateReturn / 100;

                    // The annual amount is discounted by one period because each installment is
                    // paid at the start of its period and earns one more period's interest than an
                    // end-of-period payment.
                    discountedAnnualValue = annualInvestValue / (1 + returnRate / frequencyValue);

                    return (discountedAnnualValue * returnRate / frequencyValue / (Math.Pow((1 + (returnRate / frequencyValue)), frequencyValue) - 1));
                }
                else
                {
                    return annualInvestValue;
                }
            }

            catch
            {
                throw;
            }

            finally
            {
            }
        }

        private double CalculateAccumulated(double futureValue, double rateInflation, int numYearsInvest,
                        double rateReturn, int numYearsReq)
        {
            double accumulateValue = 0;
            
            try
            {
                if (rateInflation == rateReturn)
                {
                    accumulateValue = ((futureValue * numYearsReq) / (1 + rateReturn / 100));
                }
                else
                {
                    double value = Math.Pow((1 + rateInflation / 100) / (1 + rateReturn / 100), numYearsReq);
                    accumulateValue = futureValue * (1 - value) / ((rateReturn - rateInflation) / 100);
                }

                return accumulateValue;
            }

            catch
            {
                throw;
            }

            finally
            {
            }
        }

        /// <summary>
        /// Adds up the withdrawals of numYearsReq + 1 years, each discounted back to the retirement
        /// date. The first is counted at face value, matching the first income row, which withdraws
        /// without interest.
        /// </summary>
        private double CalculateAccumulatedNew(double rateInflation, double rateReturn, double futureValue, int numYearsReq)
        {
            double futureVal;
            double accValue, presentValue;
            int counter;
            Financial finance = null;

            try
            {
                futureVal = futureValue; 
                presentValue = 0;
                accValue = futureValue;
                finance = new Financial();

                for (counter = 1; counter <= numYearsReq; counter++)
                {
                    // futureVal grows cumulatively, so on pass k it holds futureValue*(1+i)^k.
                    futureVal = Calculate(rateInflation / 100, futureVal);

                    // PV is given the return rate as a fraction, k periods, no periodic payment
                    // and the negated grown withdrawal. Its result is added to the total as that
                    // withdrawal's value at retirement.
                    presentValue = finance.PV(rateReturn / 100, counter, 0, -futureVal, PaymentDue.EndOfPeriod);

                    accValue = accValue + presentValue;
                }

               return accValue;
            }

            catch
            {
                throw;
            }

            finally
            {
                finance = null;
            }
        }

        /// <summary>
        /// Returns amount*(1+rate), with the rate as a fraction. Example: 0.05 on 100000 gives
        /// 105000.
        /// </summary>
        private double Calculate(double rate, double amount)
        {
            double increment = amount * rate;
            double result = amount + increment;

            return result;
        }

        /// <summary>
        /// Sinking-fund payment: the equal year-end amount P for which P*((1+r)^n - 1)/r equals
        /// accumulateValue. Example: 1000000 over 10 years at 10% gives 1.1^10 = 2.5937 and P of
        /// about 62745. Zero years divides by zero and gives infinity, and a zero rate gives 0/0,
        /// which is NaN.
        /// </summary>
        private double CalculateYearEndAnnualInvest(double accumulateValue, int numYearsInvest, double rateReturn)
        {
            try
            {
                double value = Math.Pow((1 + rateReturn / 100), numYearsInvest);
                return accumulateValue / (value - 1) * rateReturn / 100;
            }

            catch
            {
                throw;
            }

            finally
            {
            }
        }

        /// <summary>
        /// Discounts accumulateValue over numYearsInvest years at rateReturn. The result is used
        /// both as the single lump sum and to shrink the SIP target.
        /// </summary>
        private double CalculateSingleInvestment(double accumulateValue, int numYearsInvest, double rateReturn)
        {
            Financial finance = null;
            try
            {
                finance = new Financial();

                return finance.PV(rateReturn / 100, numYearsInvest, 0, -accumulateValue, PaymentDue.EndOfPeriod);               
            }

            catch
            {
                throw;
            }

            finally
            {
                finance = null;
            }

        }

        /// <summary>
        /// ProcessData finds the investment table by the name REInvestmentPlanTable. IsInvest is 1
        /// on investment rows and 0 on income rows.
        /// </summary>
        private void DesignRetireTable()
        {            
            try
            {
                investTable = new DataTable("REInvestmentPlanTable");
                investTable.Columns.Add("IsInvest", Type.GetType("System.Int32"));
                investTable.Columns.Add("InvYear", Type.GetType("System.Int32"));
                investTable.Columns.Add("InvAge", Type.GetType("System.Int32"));
                investTable.Columns.Add("OpeningBalance", Type.GetType("System.Double"));
                investTable.Columns.Add("AnnualInvestment", Type.GetType("System.Double"));
                investTable.Columns.Add("InterestAccured", Type.GetType("System.Double"));
                investTable.Columns.Add("ClosingBalance", Type.GetType("System.Double"));
                investTable.Columns.Add("TaxSaved", Type.GetType("System.Double"));
                investTable.Columns.Add("NettInvestment", Type.GetType("System.Double"));

                incomeTable = new DataTable("REIncomePlanTable");
                incomeTable.Columns.Add("IsInvest", Type.GetType("System.Int32"));
                incomeTable.Columns.Add("IncYear", Type.GetType("System.Int32"));
                incomeTable.Columns.Add("IncAge", Type.GetType("System.Int32"));
                incomeTable.Columns.Add("IncOpeningBalance", Type.GetType("System.Double"));
                incomeTable.Columns.Add("IncInterestAccured", Type.GetType("System.Double"));
                incomeTable.Columns.Add("IncWithdrawal", Type.GetType("System.Double"));
                incomeTable.Columns.Add("IncClosingBalance", Type.GetType("System.Double"));
            }

            catch
            {
                throw;
            }

            finally
            {
            }
        }

        /// <summary>
        /// closingValue comes in as the yearly investment or lump sum worked out in ProcessData,
        /// and inside the loop it is reused as the running closing balance.
        /// </summary>
        private DataSet GetRetirementPlanData(double futureValue, double closingValue, int presentAge, int retireAge,
                double rateInflation, double rateReturn, int numYearsInvest, int numYearsReq, string investType, string frequencyType)
        {
            int countYear;
            double openBalance = 0;
            double interestAccrued = 0;
            double annReturn = 0;
            double toatalAnnReturn = 0;
            double withdrawal = futureValue;
            double totalAnnInvest = 0;
            double taxRebate = 0;
            double nettValue = 0;
            DataRow dataRow, incomeRow;            
            DataSet retirePlanDataSet = null;

            try
            {
                retirePlanDataSet = new DataSet("RERetirementPlanDataset");

                countYear = DateTime.Now.Year;

                DesignRetireTable();

                if (investType == "SIP")
                {
                    installmentValue = CaluculateInstallmentValue(closingValue, rateReturn, investType, frequencyType);

                    // The year's outlay is the installment times the payments per year, which is
                    // less than the year-end value because the installments earn interest during
                    // the year.
                    totalAnnInvest = installmentValue * GetFrequencyTypeValue(frequencyType);
                    // Decremented so that the zero-based counter equals it in the last year of
                    // contributing. Example: 15 years stop contributing after counter 14.
                    numYearsInvest--;
                }
                else if (investType == "Single")
                {                    
                    totalAnnInvest = closingValue;
                    installmentValue = closingValue;
                    // Zero makes the lump sum appear only in the first row.
                    numYearsInvest = 0;
                }

                // Interest earned during the year on the installments. Example: 62745 minus
                // 12*4898 is about 3969. For Single it is 0.
                toatalAnnReturn = closingValue - totalAnnInvest;

                // The tax rebate is 30.6% of the outlay, and the net investment is the rest.
                // Example: 60000 gives 18360 and 41640.
                taxRebate = totalAnnInvest * 0.306;

                nettValue = totalAnnInvest - taxRebate;
                // The local nettValue shadows the field, so this. is needed to store it for
                // ProcessData.
                this.nettValue = nettValue;
                taxRebateValue = taxRebate;

                // One row per year to retirement. For SIP with at least as many investing years as
                // rows, counter never equals numYearsInvest, so every row carries the investment.
                for (int counter = 0; counter <= numYearsToRetire - 1; counter++)
                {
                    dataRow = investTable.NewRow();
                    dataRow["IsInvest"] = 1;
                    dataRow["InvYear"] = countYear++;
                    dataRow["InvAge"] = presentAge++;
                    dataRow["OpeningBalance"] = openBalance;
                    dataRow["AnnualInvestment"] = totalAnnInvest;

                    if (investType == "SIP")
                    {
                        if (totalAnnInvest > 0)
                        {
                            // While contributing, interest is the return on the opening balance
                            // plus the in-year gain on the installments. Once contributions stop,
                            // it is the return on the opening balance only.
                            annReturn = (openBalance * rateReturn) / 100 + toatalAnnReturn;
                        }
                        else
                        {
                            annReturn = (openBalance * rateReturn) / 100;
                        }
                    }
                    else if (investType == "Single")
                    {
                        // The lump sum earns a full year's interest in the row where it is added.
                        annReturn = ((openBalance + totalAnnInvest) * rateReturn) / 100;
                    }

                    dataRow["InterestAccured"] = annReturn;

                    closingValue = openBalance + totalAnnInvest + annReturn;
                    dataRow["ClosingBalance"] = closingValue;

                    dataRow["TaxSaved"] = taxRebate;

                    dataRow["NettInvestment"] = nettValue;
                    
                    openBalance = closingValue;

                    // The investment, tax and net figures are cleared after this row is filled, so
                    // they affect only later rows.
                    if (counter == numYearsInvest)
                    {
                        totalAnnInvest = 0;
                        taxRebate = 0;
                        nettValue = 0;
                    }
                    investTable.Rows.Add(dataRow);
                }

                // numYearsReq + 1 rows. countYear has already moved past the last investment row,
                // so income rows begin in the retirement year.
                for (int count = 0; count <= numYearsReq; count++)
                {                   
                    incomeRow = incomeTable.NewRow();
                    // Column lookup by name falls back to a case-insensitive match, so ISInvest
                    // sets IsInvest.
                    incomeRow["ISInvest"] = 0;
                    incomeRow["IncYear"] = countYear;
                    incomeRow["IncAge"] = retireAge;
                    
                    countYear++;
                    retireAge++;

                    incomeRow["IncOpeningBalance"] = openBalance;

                    // The first withdrawal is taken on the retirement date, before any interest.
                    // This matches the undiscounted first term in CalculateAccumulatedNew.
                    if (count == 0)
                    {
                        interestAccrued = 0;
                    }
                    else
                    {
                        interestAccrued = (openBalance * rateReturn) / 100;
                    }

                    incomeRow["IncInterestAccured"] = interestAccrued;                   

                    incomeRow["IncWithdrawal"] = withdrawal;

                    annReturn = openBalance + interestAccrued - withdrawal;

                    incomeRow["IncClosingBalance"] = annReturn;
                    openBalance = annReturn;

                    // Each later withdrawal grows by inflation. This is the same schedule whose
                    // present values CalculateAccumulatedNew adds up.
                    withdrawal = withdrawal * (1 + rateInflation / 100);

                    incomeTable.Rows.Add(incomeRow);
                }

                retirePlanDataSet.Tables.Add(incomeTable);
                retirePlanDataSet.Tables.Add(investTable);
            }

            catch
            {
                throw;
            }

            finally
            {
            }

            return retirePlanDataSet;
        }

        #endregion
    }
}
