/*
 * Projects a person's yearly income and lifestyle expenses through a series of growth stages, and
 * builds the data set for a main report and an EstimatedGrowth subreport. Each stage row gives a
 * GrowthRate percentage and a StageLength in years. Income grows at the stage's rate and expenses
 * grow at one inflation rate. The first year uses the amounts as given, and every later year
 * compounds them. ProcessData runs ProcessReportData and wraps the result in report members.
 * CalcWealthPotential and CalcRequiredInsurance apply the same compounding to give a plain sum of
 * net wealth and a discounted sum.
 */
using System;
using Bralerio.Shared.Report;
using Bralerio.AppServices.Exception;

using System.Data;

using Bralerio.Shared.DataAccess;
using Microsoft.VisualBasic;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class WealthPotentialAnalysisBLMI
    {
        /// <summary>
        /// The DataLib is stored by the second constructor. The parameterless constructor leaves it
        /// null.
        /// </summary>
        DataLib dataLibrary = null;

        public WealthPotentialAnalysisBLMI()
        {
        }

        /// <summary>
        /// DataLib
        /// </summary>
        /// <param name="dataLib"></param>
        public WealthPotentialAnalysisBLMI(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        /// <summary>
        /// processes data get called when report is run
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            #region local declarations
            /// variables & objects declaration
            DataMembers dataMembers = null;
            DataMember dMember = null;
            DataSet resultDS = null;
            #endregion
            try
            {

                #region AxcessShield Function Calls
                // All figures come from the process parameters. No data-access call is made here.
                resultDS = ProcessReportData(parameters);
                #endregion

                #region DataMembers for main and sub report
                // The main report and the EstimatedGrowth subreport are both given the same
                // DataSet object.
                dataMembers = new DataMembers();

                dMember = new DataMember();
                dMember.DataSource = resultDS;
                dMember.ReportName = "MainReport";
                dMember.ReportObjectType = ReportObjectType.MainReport;
                dataMembers.Add(dMember);

                dMember = new DataMember();
                dMember.DataSource = resultDS;
                dMember.ReportName = "EstimatedGrowth";
                dMember.ReportObjectType = ReportObjectType.SubReport;
                dataMembers.Add(dMember);

                #endregion
            }
            #region catchBlock
            catch (Bralerio.AppServices.Exception.Exception exc)
            {
                // Exceptions of the application's own Exception type are rethrown as they are. Any
                // other exception is wrapped in that type with the method name and the original
                // message, and the original is passed along.
                throw exc;
            }
            catch (System.Exception exp)
            {
                throw new Bralerio.AppServices.Exception.Exception(
                    "SYSTEM EXCEPTION occured in " +
                    "Bralerio.AppServices.BusinessLogic.VMGold.MI.WealthPotentialAnalysisBL.ProcessData() " +
                    exp.Message, exp);
            }
            #endregion

            return dataMembers;
        }

        /// <summary>
        /// Calculates Self Insurance required
        /// </summary>
        /// <param name="annuIncome">annual income</param>
        /// <param name="selfExpe">lifeStyle expenses</param>
        /// <param name="noOfWorkingYrs">number of working yrs</param>
        /// <param name="intrRate">interest rate(discount rate)</param>
        /// <param name="inflRate">inflation(cpi) rate</param>
        /// <param name="dtGrowthRate">growth rate</param>
        /// <returns>calculated required Self Insurance</returns>
        public double CalcRequiredInsurance
            (long annuIncome, long selfExpe, int noOfWorkingYrs, double intrRate, double inflRate, DataTable dtGrowthRate)
        {

            #region local variables
            /// to store income- lifetyledExpe per year
            double WealthRequired = 0, pv = 0, RequiredInsurance = 0;
            // The number of years projected is the total of the StageLength values in
            // dtGrowthRate. An empty table returns 0.
            double LifestyleExpe = selfExpe;
            double income = annuIncome;
            double incomeGrowthRate;
            double inflationRate = inflRate / 100;
            int stageLength;

            int currYear = DateTime.Today.Year;
            int noOfIterations = 0;

            /// discount rate
            double discountRate = intrRate * 0.01;
            #endregion

            // Growth rates change only between stages. Expenses always grow by inflRate.
            for (int stage = 0; stage < dtGrowthRate.Rows.Count; stage++)
            {
                /// formula for compounding
                incomeGrowthRate = Convert.ToDouble(dtGrowthRate.Rows[stage]["GrowthRate"]) / 100;
                stageLength = Convert.ToInt32(dtGrowthRate.Rows[stage]["StageLength"]);

                for (int inStage = 0; inStage < stageLength; inStage++)
                {
                    /// to calculate only first time when it enters the loop
                    if ((stage == 0) && (inStage == 0))
                    {
                        // The first year of the first stage keeps the starting income and
                        // expenses. Every later year, including the first year of a later stage,
                        // compounds them before use.
                        income = annuIncome;
                    }
                    else
                    {
                        income += (income * incomeGrowthRate);
                        LifestyleExpe += (LifestyleExpe * inflationRate);
                    }

                    WealthRequired = income - LifestyleExpe;
                    // The year's net amount is discounted back by the number of years since the
                    // start, so the first year counts at full value. With a 10 percent rate,
                    // 100000 in year index 2 adds about 82645.
                    pv = Financial.PV(discountRate, noOfIterations, 0, -WealthRequired);
                    RequiredInsurance += pv;
                    noOfIterations++;

                }
            }
            // The sum is rounded to the nearest hundred, with halves rounded up: 123449 becomes
            // 123400 and 123450 becomes 123500.
            RequiredInsurance = Math.Floor(RequiredInsurance * 0.01 + 0.5) * 100;
            return RequiredInsurance;
        }


        /// <summary>
        /// calculates wealth potential
        /// </summary>
        /// <param name="annuIncome">annual income</param>
        /// <param name="selfExpe">lifeStyle expenses</param>
        /// <param name="noOfWorkingYrs">number of working years</param>
        /// <param name="intrRate">interest rate(discount rate)</param>
        /// <param name="inflRate">inflation(cpi) rate</param>
        /// <param name="dtGrowthRate">growth rate</param>
        /// <returns> calculated wealth potential</returns>
        public double CalcWealthPotential(long annuIncome, long selfExpe, int noOfWorkingYrs, double intrRate,
          double inflRate, DataTable dtGrowthRate)
        {

            #region local variables
            // Uses the same compounding as CalcRequiredInsurance but adds the yearly net amounts
            // with no discounting. For example, income 100 and expenses 60 at 10 and 5 percent
            // over two years give 40 + 47 = 87.
            double WealthPotential = 0, CompoundedIncome = annuIncome;
            /// to store income- lifetyledExpe per year
            double NetWealth = 0, LifestyleExpe = selfExpe;
            double incomeGrowthRate;
            double inflationRate = inflRate / 100;
            int stageLength;

            int currYear = System.DateTime.Today.Year;
            #endregion

            for (int stage = 0; stage < dtGrowthRate.Rows.Count; stage++)
            {
                incomeGrowthRate = Convert.ToDouble(dtGrowthRate.Rows[stage]["GrowthRate"]) / 100;
                stageLength = Convert.ToInt32(dtGrowthRate.Rows[stage]["StageLength"]);

                for (int inStage = 0; inStage < stageLength; inStage++)
                {
                    /// to calculate only first time when it enters the loop
                    if ((stage == 0) && (inStage == 0))
                    {
                        CompoundedIncome = annuIncome;

                    }
                    else
                    {
                        CompoundedIncome += (CompoundedIncome * incomeGrowthRate);
                        LifestyleExpe += (LifestyleExpe * inflationRate);
                    }

                    NetWealth = CompoundedIncome - LifestyleExpe;
                    WealthPotential += NetWealth;

                }
            }

            return WealthPotential;
        }
        /// <summary>
        /// processes actual data that goes into the report
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        DataSet ProcessReportData(ProcessParameters parameters)
        {
            #region local declarations
            // variables & objects declaration
            DataSet reportDataSet;
            DataTable dt, dt1;
            DataRow dataRow, dataRow1;
            DataTable dtGrowthRate;
            #endregion
            // Data Tables

            // 'REWealthPotentialData'
            dt = new DataTable();
            // The result table holds one row per projected year. Income and net wealth are whole
            // numbers stored as doubles.
            dt.Columns.Add("Year", typeof(Int32));
            dt.Columns.Add("AnnuIncome", typeof(System.Double));
            dt.Columns.Add("Expenses", typeof(System.Int64));
            dt.Columns.Add("NetWealth", typeof(System.Double));

            // #region variables declaration
            double netWealthTemp, incomeGrowthRate, lifStylExpe;
            double inflationRate;
            int stageLength;
            int currYear = System.DateTime.Today.Year;

            // Convertions
            int noOfWorkingYrs = Convert.ToInt32(parameters.Item("NoOfWorkYears").Value);
            double selfExpe = Convert.ToDouble(parameters.Item("SelfExpenses").Value);
            double annuIncome = Convert.ToDouble(parameters.Item("AnnualIncome").Value);
            double intrRate = Convert.ToDouble(parameters.Item("InterestRate").Value);
            // Rates arrive as percentages and are turned into fractions here, so 6 becomes 0.06.
            inflationRate = Convert.ToDouble(parameters.Item("InflationRate").Value) / 100;

            // Offset for showing the current value
            lifStylExpe = selfExpe;

            // The GrowthRateTable parameter value must be a DataTable that has GrowthRate and
            // StageLength columns.
            dtGrowthRate = (DataTable)parameters.Item("GrowthRateTable").Value;

            for (int stage = 0; stage < dtGrowthRate.Rows.Count; stage++)
            {
                // formula for compounding
                incomeGrowthRate = Convert.ToDouble(dtGrowthRate.Rows[stage]["GrowthRate"]) / 100;
                stageLength = Convert.ToInt32(dtGrowthRate.Rows[stage]["StageLength"]);

                for (int inStage = 0; inStage < stageLength; inStage++)
                {
                    // Unlike the Calc methods, each compounded value is rounded to a whole number
                    // every year, with halves rounded away from zero. This rounding carries into
                    // the next year's base amount.
                    if ((stage > 0) || (inStage > 0))
                    {
                        // Incremental compounding
                        annuIncome = Math.Round(annuIncome + (annuIncome * incomeGrowthRate), MidpointRounding.AwayFromZero);
                        lifStylExpe = Math.Round(lifStylExpe + (lifStylExpe * inflationRate), MidpointRounding.AwayFromZero);
                    }
                    netWealthTemp = Math.Round(annuIncome, MidpointRounding.AwayFromZero) - Math.Round(lifStylExpe, MidpointRounding.AwayFromZero);

                    dataRow = dt.NewRow();
                    // Years are numbered from the current calendar year and go up by one for every
                    // row, across all stages.
                    dataRow["Year"] = currYear;
                    dataRow["AnnuIncome"] = Math.Round(annuIncome, MidpointRounding.AwayFromZero);
                    dataRow["Expenses"] = lifStylExpe;
                    dataRow["NetWealth"] = Math.Round(netWealthTemp, MidpointRounding.AwayFromZero);
                    dt.Rows.Add(dataRow);

                    currYear++;
                }
            }

            dt.TableName = "REWealthPotentialData";
            reportDataSet = new DataSet("REWealthPotentialDataSet");
            reportDataSet.Tables.Add(dt);
            // This renames the growth-rate table passed in by the caller. A copy is then added, so
            // the caller's table object is not put into this DataSet.
            dtGrowthRate.TableName = "REEstimatedGrowthData";
            reportDataSet.Tables.Add(dtGrowthRate.Copy());
            return reportDataSet;// end of function
        }// end of ProcessReportData
    }//end of class
}//end of namespace
