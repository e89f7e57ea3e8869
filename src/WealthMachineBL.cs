/*
 * Builds the data for a mutual-fund wealth report, with a main report and several subreports, from
 * the tables that one data-access call returns. ProcessData drives the whole run: it copies the
 * customer, income-band and risk-band tables as they arrive, then projects yearly income, expenses
 * and fund investment up to retirement age. It then splits each year's investment into equity,
 * balanced and debt amounts, compounds them with yearly growth rates and works out an IRR for each
 * bucket. The helper methods keep their state in the class's table fields and consume rows of the
 * tables passed to them, so the order of steps in ProcessData matters.
 */
using System;
using System.Data;
using System.IO;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.Exception;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Microsoft.VisualBasic;



namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// wealthMachineBL
    /// </summary>
    public class WealthMachineBL
    {
        int currentYear = DateTime.Now.Year;
        int age=0;
        DataLib dataLibrary = null;
        /// <summary>
        /// These table fields are filled during ProcessData and shared with the helper methods.
        /// CalculateDataForInvestmentGrowth assigns the growth and scenario tables, and
        /// CreateScenarioProjectionData adds columns to the scenario table that ProcessData has
        /// already created.
        /// </summary>
        DataTable reIncomeForecastTable = null;
        DataTable reRiskAppetiteTable = null;
        DataTable reCustomerTable = null;
        DataTable reIncomeExpProjectionTable = null;
        DataTable reInvestmentGrowthTable = null;
        DataTable reScenarioProjectionTable = null;
        DataTable reRecommendedFundTable = null;

        /// <summary>
        /// imagePath and imageTable are set by ProcessData before ConvertToBinary runs, because
        /// ConvertToBinary adds its row to imageTable.
        /// </summary>
        string imagePath = "";
        DataTable imageTable = null;

        /// <summary>
        /// The DataLib given here is used to build the data-access factory and to read the logo
        /// file.
        /// </summary>
        public WealthMachineBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// For processing data
        /// </summary>
        /// <param name="processParameters"></param>
        /// <returns></returns>       
        public DataMembers ProcessData(ProcessParameters processParameters)
        {           
            DataSet resultData = null;
            DataSet resultDataSet = null;
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            IProcessReportDataEx reWealthMachineDALEx = null;

            DataTable quotationData = null;
            DataTable incomeProjectionData = null;
            DataTable InvestmentpatternData = null;
            DataTable performanceData = null;
            DataTable recommendedFundData = null;
            #region Function processing logic

            try
            {
                // The DAL is built first, and all source tables come from a single
                // ProcessReportDataEx call that names the "GetWealthMachineData" query.
                reWealthMachineDALEx = CreateDALInstance();
                dataMembers = new DataMembers();
                resultData = new DataSet();
                resultDataSet = new DataSet("REWealthMachineDataSet");
                // call the dalgateway 
                resultData = reWealthMachineDALEx.ProcessReportDataEx(processParameters,
                    "GetWealthMachineData");
                // Source tables are looked up by name in the returned DataSet. Later steps read
                // named columns from these tables and expect at least one row in each.
                quotationData = resultData.Tables["QuotationData"];
                incomeProjectionData = resultData.Tables["IncomeProjectionData"];
                InvestmentpatternData = resultData.Tables["InvestmentpatternData"];
                performanceData = resultData.Tables["PerformanceData"];
                recommendedFundData = resultData.Tables["RecommendedFundData"];
                // Create the user defined data tables
                reIncomeForecastTable = new DataTable("REIncomeForecastTable");
                reRiskAppetiteTable = new DataTable("RERiskAppetiteTable");
                reCustomerTable = new DataTable("RECustomerTable");
                reIncomeExpProjectionTable = new DataTable("REIncomeExpPojectionTable");
                reInvestmentGrowthTable = new DataTable("REInvestmentGrowthTable");
                reScenarioProjectionTable = new DataTable("REScenarioProjectionTable");
                reRecommendedFundTable = new DataTable("RERecommendedFundTable");

                #region Creating of resultant datatables
                // The customer table is copied before CalculateDataForIncomeExpensesProjection
                // appends projected rows to quotationData, so it keeps only the rows as they were
                // loaded.
                reCustomerTable = resultData.Tables["QuotationData"].Copy();
                reCustomerTable.TableName = "RECustomerTable";
                resultDataSet.Tables.Add(reCustomerTable);

                #region Image Processing

                // The ImagePath parameter value must be present, because ToString is called on it.
                // An empty path or a missing file leaves the WEThemes table with no rows.
                imagePath = processParameters.Item("ImagePath").Value.ToString();
                imageTable = new DataTable("WEThemes");
                imageTable.Columns.Add("Logo", typeof(byte[]));
                ConvertToBinary(imagePath);
                resultDataSet.Tables.Add(imageTable);
                #endregion

                // The same resultDataSet object is given to every DataMember. Each member only
                // names which report or subreport reads from it.
                dataMember = new DataMember();
                dataMember.DataSource = resultDataSet;
                dataMember.ReportName = "MainReport";
                dataMember.ReportObjectType = ReportObjectType.MainReport;
                dataMembers.Add(dataMember);

                dataMember = new DataMember();
                dataMember.DataSource = resultDataSet;
                dataMember.ReportName = "MainReport";
                dataMember.ReportObjectType = ReportObjectType.MainReport;
                dataMembers.Add(dataMember);

                #region Income Forecast Calculation
                // The forecast copy is taken before the income and expenses projection deletes
                // rows from incomeProjectionData, so it still holds every income band.
                reIncomeForecastTable = resultData.Tables["IncomeProjectionData"].Copy();
                // The table is cut to its first six rows. Deleting runs from the last index down
                // so the remaining indexes stay valid, and AcceptChanges makes each delete final.
                // For example, 9 rows means indexes 8, 7 and 6 are removed, which leaves rows 0 to
                // 5.
                if (reIncomeForecastTable.Rows.Count > 6)
                {
                    for (int i = reIncomeForecastTable.Rows.Count - 1; i >= 6; i--)
                    {
                        reIncomeForecastTable.Rows[i].Delete();
                        reIncomeForecastTable.AcceptChanges();
                    }
                
                }
                reIncomeForecastTable.TableName = "REIncomeForecastTable";
                resultDataSet.Tables.Add(reIncomeForecastTable);

                dataMember = new DataMember();
                dataMember.DataSource = resultDataSet;
                dataMember.ReportName = "IncomeForecast_SubReport";
                dataMember.ReportObjectType = ReportObjectType.SubReport;
                dataMembers.Add(dataMember);
                #endregion

                #region Investment Risk Appetite
                // The risk-appetite copy is taken before CalculateDataForInvestmentGrowth deletes
                // band rows from InvestmentpatternData. It is trimmed to six rows in the same way
                // as the forecast table.
                reRiskAppetiteTable = resultData.Tables["InvestmentpatternData"].Copy();
                if (reRiskAppetiteTable.Rows.Count > 6)
                {
                    for (int i = reRiskAppetiteTable.Rows.Count - 1; i >= 6; i--)
                    {
                        reRiskAppetiteTable.Rows[i].Delete();
                        reRiskAppetiteTable.AcceptChanges();
                    }

                }
                reRiskAppetiteTable.TableName = "RERiskAppetiteTable";
                resultDataSet.Tables.Add(reRiskAppetiteTable);

                dataMember = new DataMember();
                dataMember.DataSource = resultDataSet;
                dataMember.ReportName = "RiskAppetite_SubReport";
                dataMember.ReportObjectType = ReportObjectType.SubReport;
                dataMembers.Add(dataMember);
                #endregion

                #region Income and Expenses Projection Calculation
                // The projection method adds rows to quotationData and returns that same table. It
                // is copied here so the report table is its own object.
                reIncomeExpProjectionTable = CalculateDataForIncomeExpensesProjection(
                    quotationData, incomeProjectionData,InvestmentpatternData).Copy();
                // Because this column is given the expression "0", it is a computed column that
                // holds 0 in every row of this table.
                reIncomeExpProjectionTable.Columns.Add("CumuMFInve", typeof(decimal), "0");
                reIncomeExpProjectionTable.TableName = "REIncomeExpPojectionTable";
                resultDataSet.Tables.Add(reIncomeExpProjectionTable);
                
                dataMember = new DataMember();
                dataMember.DataSource = resultDataSet;
                dataMember.ReportName = "IncomeExpensesProjection_SubReport";
                dataMember.ReportObjectType = ReportObjectType.SubReport;
                dataMembers.Add(dataMember);
                #endregion

                #region Investment Growth Projection Calculation
                // This call replaces the reInvestmentGrowthTable and reScenarioProjectionTable
                // fields with new tables. It consumes the band rows of InvestmentpatternData and
                // one performance row for each projected year.
                reInvestmentGrowthTable = CalculateDataForInvestmentGrowth
                    (reIncomeExpProjectionTable, InvestmentpatternData, performanceData);
                // create and assign the IRR's to the report datatable;
                reInvestmentGrowthTable.Columns.Add("EquiIRR", typeof(double));
                reInvestmentGrowthTable.Columns.Add("BalIRR", typeof(double));
                reInvestmentGrowthTable.Columns.Add("DebtIRR", typeof(double));
                reInvestmentGrowthTable.Columns.Add("TotaLiquIRR", typeof(double));
                #region Calculating the IRR's for Equity, Bal, Debt 
                // Each bucket gets an outflow slot for every row plus one final inflow slot. The
                // array is longer than that, but the unused slots stay zero and add nothing to the
                // net present value that IRR solves for.
                double[] arryEquiInv = new double[reInvestmentGrowthTable.Rows.Count * 2 + 1];
                double[] arryBalInv = new double[reInvestmentGrowthTable.Rows.Count * 2 + 1];
                double[] arryDebtInv = new double[reInvestmentGrowthTable.Rows.Count * 2 + 1];
                double[] arryTotalLiKInv = new double[reInvestmentGrowthTable.Rows.Count * 2 + 1];
                bool equiAllZero = true;
                bool balAllZero = true;
                bool debtAllZero = true;
                bool totalAllZero = true;
                // flowIndex advances for every row, even one that is skipped. So slot i always
                // matches row i, and a skipped row leaves a zero in its slot.
                int flowIndex;
                flowIndex = 0;
                int rowIndex;
                for (rowIndex = 0; (rowIndex <= (reInvestmentGrowthTable.Rows.Count - 1)); rowIndex = (rowIndex + 1))
                {
                    // A row feeds the three bucket arrays only when all three of its yearly
                    // investment values are present. Contributions are stored as negative numbers
                    // because they are money paid in.
                    if (((((!((reInvestmentGrowthTable.Rows[rowIndex]["EquiInve"] == null)) 
                        && !((reInvestmentGrowthTable.Rows[rowIndex]["BalInve"] == null)))
                        && !((reInvestmentGrowthTable.Rows[rowIndex]["DebtInve"] == null)))
                        && (reInvestmentGrowthTable.Rows[rowIndex]["EquiInve"] != DBNull.Value))
                        && (reInvestmentGrowthTable.Rows[rowIndex]["BalInve"] != DBNull.Value))
                        && (reInvestmentGrowthTable.Rows[rowIndex]["DebtInve"] != DBNull.Value))
                    {
                        arryEquiInv[flowIndex] = -Convert.ToDouble(reInvestmentGrowthTable.Rows[rowIndex]["EquiInve"].ToString());
                        // These flags record whether a bucket has any nonzero contribution. A
                        // bucket whose contributions are all zero skips IRR and reports 0.
                        if ((arryEquiInv[flowIndex] != -0))
                        {
                            equiAllZero = false;
                        }
                        arryBalInv[flowIndex] = -Convert.ToDouble(reInvestmentGrowthTable.Rows[rowIndex]["BalInve"].ToString());
                        if ((arryBalInv[flowIndex] != -0))
                        {
                            balAllZero = false;
                        }
                        arryDebtInv[flowIndex] = -Convert.ToDouble(reInvestmentGrowthTable.Rows[rowIndex]["DebtInve"].ToString());
                        if ((arryDebtInv[flowIndex] != -0))
                        {
                            debtAllZero = false;
                        }
                    }
                    flowIndex = (flowIndex + 1);
                }
                // After the outflows, the closing balance of the last row is the single positive
                // flow for each bucket. For example, contributions of 1000 and 1000 followed by
                // 2200 give the flows -1000, -1000, 2200.
                arryEquiInv[flowIndex] = Convert.ToDouble(reInvestmentGrowthTable.Rows[reInvestmentGrowthTable.Rows.Count - 1]["EquiClos"].ToString());
                arryBalInv[flowIndex] = Convert.ToDouble(reInvestmentGrowthTable.Rows[reInvestmentGrowthTable.Rows.Count - 1]["BalClos"].ToString());
                arryDebtInv[flowIndex] = Convert.ToDouble(reInvestmentGrowthTable.Rows[reInvestmentGrowthTable.Rows.Count - 1]["DebtClos"].ToString());
                int totalFlowIndex;
                totalFlowIndex = 0;
                int totalRowIndex;
                // Total liquidity is built the same way from every row's MFInve, with no null
                // check. Its final inflow is the last row's combined closing balance.
                for (totalRowIndex = 0; (totalRowIndex <= (reInvestmentGrowthTable.Rows.Count - 1)); totalRowIndex = (totalRowIndex + 1))
                {
                    arryTotalLiKInv[totalFlowIndex] = -Convert.ToDouble(reInvestmentGrowthTable.Rows[totalRowIndex]["MFInve"].ToString());
                    if ((arryTotalLiKInv[totalRowIndex] != -0))
                    {
                        totalAllZero = false;
                    }
                    totalFlowIndex = (totalFlowIndex + 1);
                }
                arryTotalLiKInv[totalFlowIndex] = Convert.ToDouble(reInvestmentGrowthTable.Rows[reInvestmentGrowthTable.Rows.Count - 1]["totaLiqu"].ToString());
                // Calculating values for the report
                double equiIRR = 0;
                double balIRR = 0;
                double debtIRR = 0;
                double totaLiquIRR = 0;

                // Financial.IRR is given 0.01 as its starting guess and returns a fraction.
                // Multiplying by 100 stores the rate as a percentage, so 0.085 is shown as 8.5.
                if (equiAllZero == false)
                {
                    equiIRR = Financial.IRR(ref arryEquiInv, 0.01);
                }
                if (balAllZero == false)
                {
                    balIRR = Financial.IRR(ref arryBalInv, 0.01);
                }
                if (debtAllZero == false)
                {
                    debtIRR = Financial.IRR(ref arryDebtInv, 0.01);
                }
                if (totalAllZero == false)
                {
                    totaLiquIRR = Financial.IRR(ref arryTotalLiKInv, 0.01);
                }
                // The IRR columns are set only on the last row. All earlier rows keep DBNull in
                // these columns.
                reInvestmentGrowthTable.Rows[reInvestmentGrowthTable.Rows.Count - 1]["EquiIRR"] =
                    equiIRR * 100;
                reInvestmentGrowthTable.Rows[reInvestmentGrowthTable.Rows.Count - 1]["BalIRR"] =
                    balIRR * 100;
                reInvestmentGrowthTable.Rows[reInvestmentGrowthTable.Rows.Count - 1]["DebtIRR"] =
                debtIRR * 100;
                reInvestmentGrowthTable.Rows[reInvestmentGrowthTable.Rows.Count - 1]["TotaLiquIRR"] =
                totaLiquIRR * 100;
                #endregion

                reInvestmentGrowthTable.TableName = "REInvestmentGrowthTable";
                resultDataSet.Tables.Add(reInvestmentGrowthTable);

                dataMember = new DataMember();
                dataMember.DataSource = resultDataSet;
                dataMember.ReportName = "InvestmentGrowth_SubReport";
                dataMember.ReportObjectType = ReportObjectType.SubReport;
                dataMembers.Add(dataMember);
                #endregion

                #region Scenario Projection Calculation
                // reScenarioProjectionTable was filled with one row per projected year during
                // CalculateDataForInvestmentGrowth. Two subreports, the table and the graph, read
                // it.
                resultDataSet.Tables.Add(reScenarioProjectionTable);

                dataMember = new DataMember();
                dataMember.DataSource = resultDataSet;
                dataMember.ReportName = "ScenarioProjection_SubReport";
                dataMember.ReportObjectType = ReportObjectType.SubReport;
                dataMembers.Add(dataMember);

                dataMember = new DataMember();
                dataMember.DataSource = resultDataSet;
                dataMember.ReportName = "ScenarioProjectionGraph_SubReport";
                dataMember.ReportObjectType = ReportObjectType.SubReport;
                dataMembers.Add(dataMember);
                #endregion

                #region Recommended Fund Calculation
                // The recommended funds are passed to the report as they come from the data-access
                // call, with only the table renamed.
                reRecommendedFundTable = recommendedFundData.Copy();
                reRecommendedFundTable.TableName = "RERecommendedFundTable";
                resultDataSet.Tables.Add(reRecommendedFundTable);

                dataMember = new DataMember();
                dataMember.DataSource = resultDataSet;
                dataMember.ReportName = "RecommendedFund_SubReport";
                dataMember.ReportObjectType = ReportObjectType.SubReport;
                dataMembers.Add(dataMember);

                dataMember = new DataMember();
                dataMember.DataSource = resultDataSet;
                dataMember.ReportName = "ProjectonChart_Subreport";
                dataMember.ReportObjectType = ReportObjectType.SubReport;
                dataMembers.Add(dataMember);

                #endregion
                #endregion
            }
            #region catch Blocks
            catch
            {
                throw;
            }
            finally
            {
                // Clears the locals and several class fields after every run, including one that
                // throws. A later call to ProcessData creates these tables again before using
                // them.
                resultData = null;
                resultDataSet = null;
                quotationData = null;
                incomeProjectionData = null;
                InvestmentpatternData = null;
                performanceData = null;
                recommendedFundData = null;
                reIncomeExpProjectionTable = null;
                reInvestmentGrowthTable = null;
                reScenarioProjectionTable = null;
                reRecommendedFundTable = null;
                reWealthMachineDALEx = null;
            }
            #endregion
            return dataMembers;
            #endregion
        }

        /// <summary>
        /// Creating instance of  DAL class for MF RE Pre Sale
        /// </summary>
        /// <returns></returns>       
        private IProcessReportDataEx CreateDALInstance()
        {
            #region Function processing logic

            // The factory is built with the DataLib passed to the constructor and is asked for the
            // DAL identified by MFREPreSaleDALEx.
            MFREPreSaleDALFactory moduleDALFactory = null;
            try
            {
                moduleDALFactory = new MFREPreSaleDALFactory(dataLibrary);
                return moduleDALFactory.GetMFREPreSaleDALEx(Bralerio.Shared.VMGold.MF.REPreSale.MFREPreSaleDALEx);
            }
            #region catch Blocks
            catch
            {
                throw;
            }
            finally
            {
                moduleDALFactory = null;
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Apply logic for the Income and Expenses Projection
        /// </summary>
        /// <returns></returns> 
        private DataTable CalculateDataForIncomeExpensesProjection(DataTable quotationData, DataTable incomeProjectionData, DataTable investmentpatternData)
        {
            #region Function processing logic

            int timePeriod = 0;
            int presAge = 0;
            int retiAge = 0;
            decimal nettIncome = 0;
            decimal basicExpenses = 0;
            decimal lifestylExpenses = 0;
            decimal totalExpenses = 0;
            decimal surpIncome = 0;
            int insurPrem = 0;
            int securInvest = 0;
            decimal dBasicIncr = 0;
            decimal dInflRate = 0;
            decimal dLifeStyleRate = 0;
            int updateAge = 0;
            string strYear = "";

            decimal dMFInveBudgPC = 0;
            int noInvestmentFlag = 0;
            DataTable noInvestmentTable = null;
            try
            {
                // Collects the age ranges, AgeFrom to AgeTo inclusive, of the bands with
                // RiskAppeID 4. MFInve is set to 0 for any projected age inside one of these
                // ranges.
                noInvestmentTable = new DataTable();
                noInvestmentTable.Columns.Add("noInvestmentAge");
                noInvestmentTable.Columns.Add("noInvestmentAgeTo");

                // Bands with RiskAppeID 4 are age ranges with no fund investment, and noInvestmentFlag is
                // set to 1 if any exist.
                DataRow[] arrNoInVestmentAge = investmentpatternData.Select(" RiskAppeID = 4");
                if (arrNoInVestmentAge.Length > 0)
                {
                    foreach (DataRow dtRisk in arrNoInVestmentAge)
                    {
                        DataRow drTemp = noInvestmentTable.NewRow();
                        drTemp["noInvestmentAge"] = Convert.ToInt32(dtRisk["AgeFrom"]);
                        drTemp["noInvestmentAgeTo"] = Convert.ToInt32(dtRisk["AgeTo"]);
                        noInvestmentTable.Rows.Add(drTemp);
                        noInvestmentFlag = 1;
                    }
                }

                // The starting values come from the first quotation row. The number of projected
                // years is retirement age minus present age, so an age of 30 and a retirement age
                // of 60 give 30 new rows.
                presAge = Convert.ToInt32(quotationData.Rows[0]["PresAge"]);
                retiAge = Convert.ToInt32(quotationData.Rows[0]["RetiAge"]);
                timePeriod = retiAge - presAge;
                strYear = Convert.ToString(quotationData.Rows[0]["Year"]);

                dInflRate = Convert.ToDecimal(quotationData.Rows[0]["BasiInflRate"]);
                dLifeStyleRate = Convert.ToDecimal(quotationData.Rows[0]["LifeStylInflRate"]);
                dMFInveBudgPC = Convert.ToDecimal(quotationData.Rows[0]["MFInveBudgPC"]);
                // Income growth starts with the first income band. updateAge is the age at which
                // the method moves on to the next band.
                dBasicIncr = Convert.ToDecimal(incomeProjectionData.Rows[0]["Growth"]);
                updateAge = Convert.ToInt32(incomeProjectionData.Rows[0]["AgeTo"]);

                // Projected rows start one year and one year of age after the first quotation row.
                strYear = Convert.ToString(Convert.ToInt32(strYear) + 1);
                presAge++;

                // Each pass reads the row at index counter and appends a new row at the end of
                // quotationData. When the table starts with one row, each pass therefore builds on
                // the row the pass before it added.
                for (int counter = 0; counter < timePeriod; counter++)
                {
                    nettIncome = Convert.ToDecimal(quotationData.Rows[counter]["NettInco"]);
                    basicExpenses = Convert.ToDecimal(quotationData.Rows[counter]["BasicExpe"]);
                    lifestylExpenses = Convert.ToDecimal(quotationData.Rows[counter]["LifeStylExpe"]);
                    totalExpenses = Convert.ToDecimal(quotationData.Rows[counter]["TotaExpe"]);
                    surpIncome = Convert.ToDecimal(quotationData.Rows[counter]["SurpInco"]);
                    insurPrem = Convert.ToInt32(quotationData.Rows[counter]["InsuPrem"]);
                    securInvest = Convert.ToInt32(quotationData.Rows[counter]["SecuInve"]);

                    DataRow dataRow = quotationData.NewRow();
                    dataRow["Year"] = strYear;
                    dataRow["PresAge"] = presAge;
                    // Income grows by the band's percentage with no rounding. For example, 500000
                    // at a Growth of 10 becomes 550000.
                    nettIncome = nettIncome * dBasicIncr / 100 + nettIncome;
                    dataRow["NettInco"] = nettIncome;
                    // When the projected age reaches the band's AgeTo, that band row is deleted
                    // from incomeProjectionData and the next band's Growth applies from the
                    // following year. The current year has already used the old rate. After the
                    // last band is removed, the last rate stays in use.
                    if (updateAge == presAge)
                    {
                        incomeProjectionData.Rows[0].Delete();
                        incomeProjectionData.AcceptChanges();
                        if (incomeProjectionData.Rows.Count > 0)
                        {
                            dBasicIncr = Convert.ToDecimal(incomeProjectionData.Rows[0]["Growth"]);
                            updateAge = Convert.ToInt32(incomeProjectionData.Rows[0]["AgeTo"]);
                        }
                    }
                    // Expenses grow by their own inflation rates and are rounded to whole units,
                    // so 200000 at 6 becomes 212000. The total and the surplus are then worked out
                    // again from these new values.
                    basicExpenses = Math.Round(basicExpenses * dInflRate / 100 + basicExpenses, 0);
                    dataRow["BasicExpe"] = basicExpenses;
                    lifestylExpenses = Math.Round(lifestylExpenses * dLifeStyleRate / 100 + lifestylExpenses);
                    dataRow["LifeStylExpe"] = lifestylExpenses;
                    totalExpenses = basicExpenses + lifestylExpenses;
                    dataRow["TotaExpe"] = totalExpenses;
                    surpIncome = nettIncome - totalExpenses;

                    dataRow["SurpInco"] = surpIncome;
                    // Insurance premium and security investment are carried forward unchanged from
                    // the row being read.
                    dataRow["InsuPrem"] = insurPrem;
                    dataRow["SecuInve"] = securInvest;

                    bool bNotInvestment = false;
                    foreach (DataRow drTemp in noInvestmentTable.Rows)
                    {
                        if (arrNoInVestmentAge.Length > 0)
                        {
                            if ((presAge >= Convert.ToInt32(drTemp["noInvestmentAge"])) && (presAge <= Convert.ToInt32(drTemp["noInvestmentAgeTo"])))
                            {
                                bNotInvestment = true;
                            }
                        }
                    }

                    // MFInve is the budget percentage of the surplus left after the premium and
                    // security investment are taken out, rounded to whole units. For example, a
                    // surplus of 100000, a premium of 10000, a security investment of 20000 and a
                    // budget of 50 give 35000.
                    if (noInvestmentFlag == 0)
                        dataRow["MFInve"] = Math.Round((surpIncome - insurPrem - securInvest) * dMFInveBudgPC / 100, 0);
                    else
                    {
                        if (bNotInvestment)
                        {
                            dataRow["MFInve"] = 0;
                            // When the first projected year falls inside a no-investment range,
                            // the MFInve of the first quotation row is also set to 0.
                            // AcceptChanges commits every row added so far.
                            if (counter == 0)
                            {
                                quotationData.Rows[counter]["MFInve"] = 0;
                                quotationData.AcceptChanges();

                            }

                        }
                        else
                            dataRow["MFInve"] = Math.Round((surpIncome - insurPrem - securInvest) * dMFInveBudgPC / 100, 0);

                    }

                    quotationData.Rows.Add(dataRow);
                    presAge = presAge = presAge + 1;
                    strYear = Convert.ToString(Convert.ToInt32(strYear) + 1);
                }
            }
            #region catch Blocks
            catch
            {
                throw;
            }
            finally
            {
                noInvestmentTable = null;
            }
            #endregion
            // Returns quotationData itself. It now holds the original rows followed by one
            // projected row per year.
            return quotationData;
            #endregion
        }

        /// <summary>
        /// Apply logic for the Investment Growth Projection
        /// </summary>
        /// <param name="reIncomeExpProjectionTable"></param>
        /// <param name="investmentpatternData"></param>
        /// <param name="performanceData"></param>
        /// <returns></returns> 
        private DataTable CalculateDataForInvestmentGrowth
            (DataTable reIncomeExpProjectionTable, DataTable investmentpatternData, DataTable performanceData)
        {
            #region Function processing logic

            int toAge = 0;
            decimal equityPatt = 0;
            decimal balancedPatt = 0;
            decimal debtPatt = 0;
            decimal mfInve = 0;
            decimal equityInv = 0;
            decimal balancedInv = 0;
            decimal debtInv = 0;
            decimal cumulMFInve = 0;
            decimal openEquiInve = 0;
            decimal openBalInve = 0;
            decimal openDebtInve = 0;
            decimal equiGrowth = 0;
            decimal balGrowth = 0;
            decimal debtGrowth = 0;
            decimal closEquiInve = 0;
            decimal closBalInve = 0;
            decimal closDebtInve = 0;
            try
            {
                // The allocation percentages start with the first band in investmentpatternData.
                toAge = Convert.ToInt32(investmentpatternData.Rows[0]["AgeTo"]);
                equityPatt = Convert.ToDecimal(investmentpatternData.Rows[0]["Equity"]);
                balancedPatt = Convert.ToDecimal(investmentpatternData.Rows[0]["Balanced"]);
                debtPatt = Convert.ToDecimal(investmentpatternData.Rows[0]["Debt"]);

                // These calls assign the class fields that ProcessData reads afterwards. The
                // scenario columns are added to the table ProcessData created earlier.
                reInvestmentGrowthTable = CreateInvestmentGrowthData();
                reScenarioProjectionTable = CreateScenarioProjectionData();

                foreach (DataRow incomeExpProjectionRow in reIncomeExpProjectionTable.Rows)
                {
                    DataRow investmentGrowthRow = reInvestmentGrowthTable.NewRow();
                    investmentGrowthRow["Year"] = Convert.ToString(incomeExpProjectionRow["Year"]);
                    investmentGrowthRow["Age"] = incomeExpProjectionRow["PresAge"];
                    // CumuMFInve holds a running total of MFInve over all rows so far.
                    mfInve = Convert.ToDecimal(incomeExpProjectionRow["MFInve"]);
                    investmentGrowthRow["MFInve"] = mfInve;
                    investmentGrowthRow["CumuMFInve"] = (cumulMFInve + mfInve);
                    cumulMFInve = Convert.ToDecimal(investmentGrowthRow["CumuMFInve"]);

                    #region ChangedCodeCalculation
                    
                    // The allocation moves to the next band in the year after the band's AgeTo.
                    // The row at that age already uses the new band's percentages. The band row is
                    // deleted from the caller's table, so that table loses rows as it is used.
                    if (Convert.ToInt32(incomeExpProjectionRow["PresAge"]) == ((toAge + 1)))
                    {
                        investmentpatternData.Rows[0].Delete();
                        investmentpatternData.AcceptChanges();
                        if ((investmentpatternData != null) && (investmentpatternData.Rows.Count > 0))
                        {
                            toAge = Convert.ToInt32(investmentpatternData.Rows[0]["AgeTo"]);
                            equityPatt = Convert.ToDecimal(investmentpatternData.Rows[0]["Equity"]);
                            balancedPatt = Convert.ToDecimal(investmentpatternData.Rows[0]["Balanced"]);
                            debtPatt = Convert.ToDecimal(investmentpatternData.Rows[0]["Debt"]);
                        }
                    }

                    #endregion

                    // Each bucket's share is rounded separately, so the three amounts can differ
                    // from MFInve by a unit or so.
                    equityInv = Math.Round((mfInve * equityPatt / 100));
                    balancedInv = Math.Round((mfInve * balancedPatt / 100));
                    debtInv = Math.Round((mfInve * debtPatt / 100));

                    investmentGrowthRow["EquiInve"] = equityInv;
                    investmentGrowthRow["BalInve"] = balancedInv;
                    investmentGrowthRow["DebtInve"] = debtInv;

                    // Growth is the rate in the current first performance row, applied to the
                    // opening balance plus this year's contribution. For example, an opening
                    // balance of 100000, a contribution of 20000 and an Equity rate of 12 give
                    // 14400, and a closing balance of 134400.
                    equiGrowth = Math.Round
                        (((openEquiInve + equityInv) * Convert.ToDecimal(performanceData.Rows[0]["Equity"])) / 100);
                    balGrowth = Math.Round
                        (((openBalInve + balancedInv) * Convert.ToDecimal(performanceData.Rows[0]["Balanced"])) / 100);
                    debtGrowth = Math.Round
                        (((openDebtInve + debtInv) * Convert.ToDecimal(performanceData.Rows[0]["Debt"])) / 100);

                    investmentGrowthRow["EquiGrow"] = equiGrowth;
                    investmentGrowthRow["BalGrow"] = balGrowth;
                    investmentGrowthRow["DebtGrow"] = debtGrowth;

                    // The year's rates are copied into the scenario table before the performance
                    // row is deleted. Because one row is used per projected year, performanceData
                    // needs at least as many rows as there are projected years.
                    AddScenarioProjectionRow
                        (reScenarioProjectionTable, performanceData.Rows[0], Convert.ToString(incomeExpProjectionRow["Year"]));

                    performanceData.Rows[0].Delete();
                    performanceData.AcceptChanges();

                    // Each closing balance becomes the next year's opening balance.
                    closEquiInve = openEquiInve + equityInv + equiGrowth;
                    closBalInve = openBalInve + balancedInv + balGrowth;
                    closDebtInve = openDebtInve + debtInv + debtGrowth;

                    openEquiInve = closEquiInve;
                    openBalInve = closBalInve;
                    openDebtInve = closDebtInve;



                    investmentGrowthRow["EquiClos"] = closEquiInve;
                    investmentGrowthRow["BalClos"] = closBalInve;
                    investmentGrowthRow["DebtClos"] = closDebtInve;
                    investmentGrowthRow["TotaLiqu"] = (closEquiInve + closBalInve + closDebtInve);

                    reInvestmentGrowthTable.Rows.Add(investmentGrowthRow);
                }
            }
            #region catch Blocks
            catch
            {
                throw;
            }
            finally
            {
            }
            #endregion
            return reInvestmentGrowthTable;
            #endregion
        }

        /// <summary>
        /// Creating structure for the Investment Growth table
        /// </summary>
        /// <returns></returns> 
        private DataTable CreateInvestmentGrowthData()
        {
            #region Function processing logic

            // This local table is separate from the field of the same name. ProcessData renames it
            // after the growth rows are added.
            DataTable reInvestmentGrowthTable = null;
            try
            {
                reInvestmentGrowthTable = new DataTable("REreInvestmentGrowthTable");
                reInvestmentGrowthTable.Columns.Add("Year", typeof(String));
                reInvestmentGrowthTable.Columns.Add("Age", typeof(int));
                reInvestmentGrowthTable.Columns.Add("MFInve", typeof(decimal));
                reInvestmentGrowthTable.Columns.Add("EquiInve", typeof(decimal));
                reInvestmentGrowthTable.Columns.Add("EquiGrow", typeof(decimal));
                reInvestmentGrowthTable.Columns.Add("EquiClos", typeof(decimal));
                reInvestmentGrowthTable.Columns.Add("BalInve", typeof(decimal));
                reInvestmentGrowthTable.Columns.Add("BalGrow", typeof(decimal));
                reInvestmentGrowthTable.Columns.Add("BalClos", typeof(decimal));
                reInvestmentGrowthTable.Columns.Add("DebtInve", typeof(decimal));
                reInvestmentGrowthTable.Columns.Add("DebtGrow", typeof(decimal));
                reInvestmentGrowthTable.Columns.Add("DebtClos", typeof(decimal));
                reInvestmentGrowthTable.Columns.Add("TotaLiqu", typeof(decimal));
                reInvestmentGrowthTable.Columns.Add("CumuMFInve", typeof(decimal));
            }
            #region catch Blocks
            catch
            {
                throw;
            }
            finally
            {
            }
            #endregion
            return reInvestmentGrowthTable;
            #endregion
        }

        /// <summary>
        /// Creating structure for the Scenario Projection table
        /// </summary>
        /// <returns></returns>
        private DataTable CreateScenarioProjectionData()
        {
            #region Function processing logic

            try
            {
                // Adds columns to the field created in ProcessData and returns that same table. It
                // must run after that table exists and only once per table, because adding a
                // column name that already exists throws.
                reScenarioProjectionTable.Columns.Add("ScenDetaID", typeof(Int32));
                reScenarioProjectionTable.Columns.Add("ProjYear", typeof(String));
                reScenarioProjectionTable.Columns.Add("Equity", typeof(decimal));
                reScenarioProjectionTable.Columns.Add("Balanced", typeof(decimal));
                reScenarioProjectionTable.Columns.Add("Debt", typeof(decimal));
            }
            #region catch Blocks
            catch
            {
                throw;
            }
            finally
            {
            }
            #endregion
            return reScenarioProjectionTable;
            #endregion
        }

        /// <summary>
        /// Adds a scenario projection row to the Scenario Projection table
        /// </summary>
        /// <param name="reScenarioProjectionTable"></param>
        /// <param name="scenarioProjectionRow"></param>
        /// <param name="year"></param>
        private void AddScenarioProjectionRow
            (DataTable reScenarioProjectionTable, DataRow scenarioProjectionRow, string year)
        {
            #region Function processing logic

            DataRow projectionRow = null;
            try
            {
                // Copies the ScenDetaID and the three rates from one performance row, and stamps
                // the row with the projection year passed in.
                projectionRow = reScenarioProjectionTable.NewRow();
                projectionRow["ScenDetaID"] = scenarioProjectionRow["ScenDetaID"];
                projectionRow["ProjYear"] = year;
                projectionRow["Equity"] = scenarioProjectionRow["Equity"];
                projectionRow["Balanced"] = scenarioProjectionRow["Balanced"];
                projectionRow["Debt"] = scenarioProjectionRow["Debt"];
                reScenarioProjectionTable.Rows.Add(projectionRow);
            }
            #region catch Blocks
            catch
            {
                throw;
            }
            finally
            {
            }
            #endregion
            #endregion
        }
        
        /// <summary>
        /// converts image file to binary code
        /// </summary>
        /// <param name="imageFilePath"></param>   
        void ConvertToBinary(string imageFilePath)
        {
            #region Function processing logic

            DataRow newImageRow = null;
            byte[] image = null;

            try
            {
                // The logo row is added only when a non-empty path points to a file that exists.
                // Otherwise imageTable stays without rows.
                if ((imageFilePath != "") && (File.Exists(imageFilePath)))
                {
                    image = dataLibrary.GetImageFromFile(imageFilePath);

                    newImageRow = imageTable.NewRow();
                    newImageRow["Logo"] = image;
                    imageTable.Rows.Add(newImageRow);
                }
            }
            #region catch Blocks
            catch
            {
                throw;
            }
            finally
            {
            }
            #endregion
            #endregion
        }
    }
}
