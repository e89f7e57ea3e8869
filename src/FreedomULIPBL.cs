/*
 * Builds the data for a unit-linked insurance illustration report. It loads quotation, rider,
 * cash-flow, investment-pattern, fund-rate and performance tables through a data-access object,
 * projects the policy year by year, and returns one dataset shared by a main report and eight
 * subreports. ProcessData reads the first quotation row into instance fields and shapes the empty
 * output tables. It then makes one loop pass per policy year, and each pass calls five row
 * builders in a fixed order. The builders share state through fields: annualised premium and
 * investment, running fund balances, growing cover amounts, allocation charges and age-band
 * cursors into the investment pattern. After the loop the customer, risk-appetite and
 * recommended-fund tables are copied, renamed and added, together with an optional logo table.
 */
using System;
using System.IO;
using System.Linq;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.Report;
using System.Data;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// All projection state lives in instance fields. The fund balances, allocation charges and
    /// band cursors are set only by their initializers or inside the loop, so a second ProcessData
    /// call on the same instance starts from the values the first call left.
    /// </summary>
    public class FreedomULIPBL
    {
        /// <summary>
        /// Data library passed in by the caller. It is handed to the DAL factory and is also used
        /// to read the logo file bytes.
        /// </summary>
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        /// <summary>
        /// Logo path taken from the ImagePath process parameter. An empty path, or a path to a file
        /// that does not exist, leaves the logo table without rows.
        /// </summary>
        private string imagePath = "";
        #region "Datatable variables"
        /// <summary>
        /// Single-column table named FRULIPThemes holding the logo bytes. ProcessData creates it
        /// only after the projection loop.
        /// </summary>
        private System.Data.DataTable imageTable = null;
        /// <summary>
        /// Insurance benefit rows, one per policy year, appended by GetInsuBeniIllustrationData.
        /// </summary>
        private System.Data.DataTable reInsuBeniIlluTable = null;
        /// <summary>
        /// Fund split and entry-load rows, one per year, appended by GetFundInvFundBreakup.
        /// </summary>
        private System.Data.DataTable reFundInveBreakupTable = null;
        /// <summary>
        /// Benefit illustration rows, one per year, appended by GetBenifitsIllustration.
        /// </summary>
        private System.Data.DataTable reBeniIlluTable = null;
        /// <summary>
        /// Per-fund investment, growth and closing rows, one per year, appended by GetInvDetails.
        /// GetBenifitsIllustration reads the row for the current year by index.
        /// </summary>
        private System.Data.DataTable reInvestmentGrTable = null;
        /// <summary>
        /// After the loop this holds a copy of InvestmentpatternData renamed RERiskAppetiteTable.
        /// </summary>
        private System.Data.DataTable reRiskAppTable = null;
        /// <summary>
        /// One row per year copied from PerformanceData by GetScenarioProjectionData.
        /// </summary>
        private System.Data.DataTable reScenProjectionTable = null;
        /// <summary>
        /// After the loop this holds a renamed copy of RecommendedFundData.
        /// </summary>
        private System.Data.DataTable reRecoFundTable = null;
        /// <summary>
        /// After the loop this holds a copy of QuotationData that includes the summary columns
        /// added after the projection.
        /// </summary>
        private System.Data.DataTable reCustTable = null;
        #endregion

        #region "Calculation variables"
        /// <summary>
        /// Base cover: SumAssu times RiskCovePC / 100. For example, 500000 at 80 percent gives
        /// 400000. In simple growth this stays the fixed base that each yearly step is measured
        /// against.
        /// </summary>
        private double sumAssured = 0;
        /// <summary>
        /// Cover shown in the Normal column of the insurance table. It is grown before each row is
        /// written and is not rounded.
        /// </summary>
        private double sumAssuredComp = 0;
        /// <summary>
        /// Cover used in the death benefit. It follows the same growth rule as sumAssuredComp but
        /// is rounded to a whole number after every step, so the two values can drift apart over
        /// many years.
        /// </summary>
        private double sumAssuredCompBeni = 0;
        /// <summary>
        /// Annualised premium, worked out as the instalment premium times the payments per year.
        /// For single payment it is set to 0 from the second year on. Each builder subtracts it
        /// from the annual investment before splitting the money into funds.
        /// </summary>
        private double premium = 0;
        /// <summary>
        /// First year's annualised premium, kept unchanged for the YearlyPremium column after
        /// premium has been set to 0 for later single-payment years.
        /// </summary>
        private double yearlyPremium = 0;
        /// <summary>
        /// When true, cover growth compounds on the already-grown cover. When false, each year adds
        /// the same percentage of the base sumAssured.
        /// </summary>
        private bool isInsuComp = false;
        /// <summary>
        /// ApplyRiskGrowAt. The values 0 and 1 apply the same growth step. Any other value matches
        /// no branch and leaves both cover amounts at their starting value.
        /// </summary>
        private int riskGrowAt = 0; 
        /// <summary>
        /// Yearly cover growth, in percent.
        /// </summary>
        private double riskCoveGrowPC = 0;
        /// <summary>
        /// Share of SumAssu taken as cover, in percent.
        /// </summary>
        private double riskCoverPC = 0;
        private int scenID = 0;
        /// <summary>
        /// Policy year written into every output row. It starts at 1 and rises by one after each
        /// loop pass.
        /// </summary>
        private int year = 0;
        /// <summary>
        /// Age in the current year. It starts at the quotation age and rises with year. It is the
        /// value every band cursor tests against AgeFrom and AgeTo.
        /// </summary>
        private int age = 0;
        /// <summary>
        /// terms is the number of policy years projected. term is the 1-based loop counter, and
        /// term - 1 picks the year's row from FundInvestmentData and PerformanceData.
        /// </summary>
        private int terms = 0, term = 0;
        /// <summary>
        /// Set to 1 only for single payment (mode 0) and left at 0 otherwise. The term &lt;=
        /// investTerm checks appear only inside mode-0 branches, so they hold only in the first
        /// year.
        /// </summary>
        private int investTerm = 0;
        /// <summary>
        /// 0 means single, 1 monthly, 2 quarterly and 3 half-yearly. Any other value is annualised
        /// like yearly.
        /// </summary>
        private int modeOfPayment = 0;
        /// <summary>
        /// Premium per instalment, as read from the quotation.
        /// </summary>
        private double instalmentPremium = 0;
        /// <summary>
        /// breakupBandIndex, detailsBandIndex and benefitBandIndex are separate cursors into
        /// InvestmentpatternData, used by GetFundInvFundBreakup, GetInvDetails and
        /// GetBenifitsIllustration respectively. They must move in step, because each method moves
        /// its own cursor to the next age band on its own.
        /// </summary>
        private int breakupBandIndex = 0;
        private int detailsBandIndex = 0;
        private int benefitBandIndex = 0;
        /// <summary>
        /// Yearly amount invested: InstAmou from the first FundInvestmentData row times the
        /// payments per year. The builders take the premium out of it before splitting it across
        /// funds.
        /// </summary>
        private double investAmtTotal = 0;
        /// <summary>
        /// Entry-load percentages for the equity, balanced and debt funds. They are read once from
        /// the quotation and applied to each year's fund split.
        /// </summary>
        private double equiEntrLoad = 0, balaEntrLoad = 0,
             debtEntrLoad = 0;
        /// <summary>
        /// Cash-flow amount of the current year, as last seen by GetBenifitsIllustration. It is
        /// reset to 0 after each loop pass, so the final-year return adds only that year's amount.
        /// </summary>
        private double totalRetun = 0;
        private double insuTotalRet = 0;
        /// <summary>
        /// Sum of the three unrounded entry-load amounts for the current year.
        /// GetFundInvFundBreakup sets it, and GetBenifitsIllustration subtracts it later in the
        /// same pass.
        /// </summary>
        private double allocationCharges = 0;
        /// <summary>
        /// Fund value at the start of the year. It is the previous year's closing balance, or 0 in
        /// the first year.
        /// </summary>
        private double fundOpeningBalance = 0;
        /// <summary>
        /// Running fund value carried from year to year in the benefit illustration. It is stored
        /// unrounded and rounded only when written to a row.
        /// </summary>
        private double fundClosingBalance = 0;
        /// <summary>
        /// Net amount for the year: investment minus risk charge minus allocation charges. Only
        /// single-payment quotations feed it into the closing balance.
        /// </summary>
        private double amtAddedtoFund = 0;
        /// <summary>
        /// Growth of each fund in the current year, set by GetInvDetails.
        /// </summary>
        private double equiGrowAmount = 0, balGrowAmount = 0, debtGrowAmount = 0;
        /// <summary>
        /// Closing balance of each fund. Each is rounded every year and carried forward as part of
        /// the next year's growth base.
        /// </summary>
        private double equiClosBal = 0, balClosBal = 0, debtClosBal = 0;

        //Acce ride related variables
        private double acceRideSum = 0, acceRideSumGrow = 0;

        //Term ride related variables
        private double leveTermRideSum = 0, leveTermRideYearUpto = 0;

        //Critical ride related variables
        private double criticallRideSum = 0;
        /// <summary>
        /// Last policy year covered by the accidental rider. It stays 0 when the rider's sum or
        /// year is null, and since term starts at 1 the rider then never applies.
        /// </summary>
        private int accedentRideYearUpto = 0;
        /// <summary>
        /// Last policy year covered by the critical illness rider. The same 0 fallback switches it
        /// off.
        /// </summary>
        private int critiRideYearUpto = 0;

        private double insuranceReturnForTotalReturn = 0;
        /// <summary>
        /// Annual investment before any later zeroing. It is written to the YearlyInvestMent
        /// column.
        /// </summary>
        private double investmentMain = 0;
        /// <summary>
        /// Cursor into InvestmentpatternData used only by GetInsuBeniIllustrationData for
        /// single-payment quotations, kept apart from breakupBandIndex, detailsBandIndex and
        /// benefitBandIndex.
        /// </summary>
        private int invePattCount = 0;
        private double riskCoveredNormal = 0;
        

        #endregion "Calculation variables"

        /// <summary>
        /// Stores only the data library. Tables and calculation values are set up by ProcessData.
        /// </summary>
        public FreedomULIPBL(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Method to retrieve and process data for Freedom ULIP Illustration
        /// </summary>
        /// <param name="processparameter">Report Process Parameters</param>
        /// <returns>Processed Data</returns>
        public DataMembers ProcessData(ProcessParameters processparameter)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            System.Data.DataSet crystalDS = null;
            System.Data.DataSet dataset = null;
            IProcessReportDataEx dal = null;

            // Any exception is rethrown unchanged. The finally block only drops the local DAL
            // reference.
            try
            {
                //Setting various table names
                reInsuBeniIlluTable = new DataTable("REInsuBeniIlluTable");
                reFundInveBreakupTable = new DataTable("REFundInveBreakUpTable");
                reBeniIlluTable = new DataTable("REBenifitIlluTable");
                reInvestmentGrTable = new DataTable("REInvestmentGrowthTable");
                reRiskAppTable = new DataTable("RERiskAppetiteTable");
                reScenProjectionTable = new DataTable("REScenarioProjectionTable");
                reRecoFundTable = new DataTable("RERecommendedFundTable");
                reCustTable = new DataTable("RECustomerTable");
                dataMembers = new DataMembers();
                dataMember = new DataMember();
                //To hold dataset for crystal report
                crystalDS = new System.Data.DataSet("REFreedomULIPDataset");
                //To hold concrete dataset
                dataset = new System.Data.DataSet();
                // The factory picks the Freedom ULIP data-access object. The dataset it returns
                // must contain QuotationData, FundInvestmentData, InsuranceData, CashFlowData,
                // InvestmentpatternData, PerformanceData and RecommendedFundData, because all of
                // them are read below.
                dal = CreateDALInstance();
                dataset = dal.ProcessReportDataEx(processparameter, "");
                // The first policy year is numbered 1. Year and age then rise together at the end
                // of each loop pass.
                year = 1;
                // Every quotation value comes from row 0 of QuotationData, so that table needs at
                // least one row. A DBNull in any of these columns makes the Convert call throw.
                age = Convert.ToInt32(dataset.Tables["QuotationData"].Rows[0]["Age"]);
                terms = Convert.ToInt32(dataset.Tables["QuotationData"].Rows[0]["Term"]);
                instalmentPremium = Convert.ToDouble(dataset.Tables["QuotationData"].Rows[0]["Premium"]);
                isInsuComp = Convert.ToBoolean(dataset.Tables["QuotationData"].Rows[0]["IsGrowComp"]);
                riskGrowAt = Convert.ToInt32(dataset.Tables["QuotationData"].Rows[0]["ApplyRiskGrowAt"]);
                riskCoverPC = Convert.ToDouble(dataset.Tables["QuotationData"].Rows[0]["RiskCovePC"]);
                riskCoveGrowPC = Convert.ToDouble(dataset.Tables["QuotationData"].Rows[0]["RiskCoverGrowPC"]);
                // Example: SumAssu 500000 with RiskCovePC 80 gives a base cover of 500000 * 0.8 =
                // 400000.
                sumAssured = Convert.ToDouble(dataset.Tables["QuotationData"].Rows[0]["SumAssu"]) * (riskCoverPC / 100);
                scenID = Convert.ToInt32(dataset.Tables["QuotationData"].Rows[0]["ScenID"]);
                //Equity entry load percentage
                equiEntrLoad = Convert.ToDouble(dataset.Tables["QuotationData"].Rows[0]["EquiEntrLoad"]);
                //Balance entry load percentage
                balaEntrLoad = Convert.ToDouble(dataset.Tables["QuotationData"].Rows[0]["BalaEntrLoad"]);
                //Debt entry load percentage
                debtEntrLoad = Convert.ToDouble(dataset.Tables["QuotationData"].Rows[0]["DebtEntrLoad"]);
                modeOfPayment = Convert.ToInt32(dataset.Tables["QuotationData"].Rows[0]["ModeOfPaym"]);

                // Single payment invests for one year only. investTerm stays 0 for every other
                // mode.
                if (modeOfPayment == 0)
                {
                    investTerm = 1;
                }

                // Annualising example: a monthly InstAmou of 5000 with an instalment premium of
                // 1000 gives investAmtTotal 60000 and premium 12000.
                if (modeOfPayment == 1)//Monthly
                {
                    investAmtTotal = Convert.ToDouble(dataset.Tables["FundInvestmentData"].Rows[0]["InstAmou"]) * 12;
                    premium = instalmentPremium * 12;
                }
                else if (modeOfPayment == 2)//Quarterly
                {
                    investAmtTotal = Convert.ToDouble(dataset.Tables["FundInvestmentData"].Rows[0]["InstAmou"]) * 4;
                    premium = instalmentPremium * 4;
                }
                else if (modeOfPayment == 3)//Half Yearly
                {
                    investAmtTotal = Convert.ToDouble(dataset.Tables["FundInvestmentData"].Rows[0]["InstAmou"]) * 2;
                    premium = instalmentPremium * 2;
                }
                else //Yearly
                {
                    // Both yearly and single payment (mode 0) take the instalment amounts as they
                    // are.
                    investAmtTotal = Convert.ToDouble(dataset.Tables["FundInvestmentData"].Rows[0]["InstAmou"]);
                    premium = instalmentPremium;
                }

                // Captured before the loop, because premium can be set to 0 inside it while the
                // header must show the first year's amounts.
                investmentMain = investAmtTotal;
                yearlyPremium = premium;

                // Columns must exist before the loop calls NewRow on this table.
                FormatInsurancetable();

                // Both running covers start from the base and are grown before their first row is
                // written, so year 1 already shows one growth step.
                sumAssuredComp = sumAssured;
                sumAssuredCompBeni = sumAssured;

                System.Data.DataRow[] acceRideDataRow = null;
                System.Data.DataRow[] leveeTermRidgeDataRow = null;
                System.Data.DataRow[] critiRidgeDataRow = null;

                // Each rider type needs at least one InsuranceData row, because the first match is
                // indexed directly below and again after the loop.
                acceRideDataRow = dataset.Tables["InsuranceData"].Select("RideType=1");
                leveeTermRidgeDataRow = dataset.Tables["InsuranceData"].Select("RideType=2");
                critiRidgeDataRow = dataset.Tables["InsuranceData"].Select("RideType=3");

                // Accedential
                if (acceRideDataRow[0]["RideSum"] != System.DBNull.Value && acceRideDataRow[0]["YearUpto"] != System.DBNull.Value)
                {
                    // Rider values are read only when both the sum and the last year are present.
                    // Otherwise they stay 0 and the rider never applies.
                    acceRideSum = Convert.ToDouble(acceRideDataRow[0]["RideSum"]);
                    accedentRideYearUpto = Convert.ToInt32(acceRideDataRow[0]["YearUpto"]);
                }

                // Level Term
                if (leveeTermRidgeDataRow[0]["RideSum"] != System.DBNull.Value && leveeTermRidgeDataRow[0]["YearUpto"] != System.DBNull.Value)
                {
                    // While term is within its last year, the level-term sum is added to the cover
                    // in both the Normal column and the death benefit.
                    leveTermRideSum = Convert.ToDouble(leveeTermRidgeDataRow[0]["RideSum"]);
                    leveTermRideYearUpto = Convert.ToInt32(leveeTermRidgeDataRow[0]["YearUpto"]);
                }

                // Critical Illness
                if (critiRidgeDataRow[0]["RideSum"] != System.DBNull.Value && critiRidgeDataRow[0]["YearUpto"] != System.DBNull.Value)
                {
                    // The critical illness amount fills its own column and is not added to Normal
                    // or to the death benefit.
                    criticallRideSum = Convert.ToDouble(critiRidgeDataRow[0]["RideSum"]);
                    critiRideYearUpto = Convert.ToInt32(critiRidgeDataRow[0]["YearUpto"]);
                }

                // Output columns for the remaining row builders, which must also exist before the
                // loop.
                FormatBreakUpTable();

                FormatInveDetaiTable();

                FormatBeniIllustrationTable();

                FormatScenProjectionTable();

                // One pass per policy year. The call order inside is fixed:
                // GetBenifitsIllustration reads the allocationCharges set by GetFundInvFundBreakup
                // and the growth row that GetInvDetails appends.
                for (term = 1; term <= terms; term++)
                {
                    if (term == terms + 1)
                    {
                        investAmtTotal = 0;
                        premium = 0;
                        allocationCharges = 0;
                    }

                    // For single payment, premium stays 0 from year 2 onward. YearlyPremium,
                    // written after the loop, shows the first year's premium kept in yearlyPremium.
                    if (modeOfPayment == 0 && term > 1)
                    {
                        premium = 0;
                    }

                    // Each builder appends exactly one row for the year to its own output table.
                    GetInsuBeniIllustrationData(acceRideDataRow[0], critiRidgeDataRow[0],
                        dataset.Tables["CashFlowData"], dataset.Tables["InvestmentpatternData"]);
                    GetFundInvFundBreakup(dataset.Tables["InvestmentpatternData"]);
                    GetInvDetails(dataset.Tables["InvestmentpatternData"], dataset.Tables["FundInvestmentData"]);
                    // Rows[term - 1] is the row GetInvDetails appended just above, since that
                    // table starts empty and gains one row per pass.
                    GetBenifitsIllustration(dataset.Tables["CashFlowData"], dataset.Tables["InvestmentpatternData"],
                        reInvestmentGrTable.Rows[term - 1]);
                    // PerformanceData needs at least terms rows, one per policy year.
                    GetScenarioProjectionData(dataset.Tables["PerformanceData"]);
                    // Year and age are advanced only after all builders have run, so every table
                    // in a pass shares the same year and age.
                    year++;
                    age++;

                    //Initializing insu return's variable for next year
                    totalRetun = 0;
                }

                #region "Build dataset for crystalreport"

                // Summary columns are added to the quotation table so that the copied customer
                // table carries rider and yearly amounts for the report header.
                dataset.Tables["QuotationData"].Columns.Add("AcceBenefitSum", typeof(double));
                dataset.Tables["QuotationData"].Columns.Add("AcceBenefitYearUpto", typeof(int));
                dataset.Tables["QuotationData"].Columns.Add("TermRideSum", typeof(double));
                dataset.Tables["QuotationData"].Columns.Add("TermRideYearUpto", typeof(int));
                dataset.Tables["QuotationData"].Columns.Add("YearlyInvestMent", typeof(double));
                // YearlyPremium is an int column while yearlyPremium is a double, so the stored
                // value keeps no fraction.
                dataset.Tables["QuotationData"].Columns.Add("YearlyPremium", typeof(int));
                dataset.Tables["QuotationData"].Columns.Add("CriticalIllnessSum", typeof(double));
                dataset.Tables["QuotationData"].Columns.Add("CriticalIllnessYearUpto", typeof(int));
                // Rider sums and last years are copied as stored, including DBNull. The
                // calculation fields, by contrast, fall back to 0.
                DataRow[] dr = dataset.Tables["InsuranceData"].Select("RideType=1");

                dataset.Tables["QuotationData"].Rows[0]["AcceBenefitSum"] = dr[0]["Ridesum"];
                dataset.Tables["QuotationData"].Rows[0]["AcceBenefitYearUpto"] = dr[0]["YearUpto"];

                dr = dataset.Tables["InsuranceData"].Select("RideType=2");

                dataset.Tables["QuotationData"].Rows[0]["TermRideSum"] = dr[0]["Ridesum"];
                dataset.Tables["QuotationData"].Rows[0]["TermRideYearUpto"] = dr[0]["YearUpto"];

                dataset.Tables["QuotationData"].Rows[0]["YearlyInvestMent"] = investmentMain;
                dataset.Tables["QuotationData"].Rows[0]["YearlyPremium"] = yearlyPremium;

                dr = dataset.Tables["InsuranceData"].Select("RideType=3");

                dataset.Tables["QuotationData"].Rows[0]["CriticalIllnessSum"] = dr[0]["Ridesum"];
                dataset.Tables["QuotationData"].Rows[0]["CriticalIllnessYearUpto"] = dr[0]["YearUpto"];

                // The copy is taken after the summary columns are filled, so the customer table
                // includes them.
                reCustTable = dataset.Tables["QuotationData"].Copy();
                reRiskAppTable = dataset.Tables["InvestmentpatternData"].Copy();
                // A copy keeps its source table's name, so it is renamed to the name the report
                // expects before being added to crystalDS.
                reRiskAppTable.TableName = "RERiskAppetiteTable";
                reRecoFundTable = dataset.Tables["RecommendedFundData"].Copy();

                #endregion "Build dataset for crystalreport"

                // Setting every name just before Add matters because DataSet.Tables.Add rejects a
                // second table with the same name.
                reInsuBeniIlluTable.TableName = "REInsuBeniIlluTable";
                reFundInveBreakupTable.TableName = "REFundInveBreakUpTable";
                reBeniIlluTable.TableName = "REBenifitIlluTable";
                reInvestmentGrTable.TableName = "REInvestmentGrowthTable";
                reScenProjectionTable.TableName = "REScenarioProjectionTable";
                reRecoFundTable.TableName = "RERecommendedFundTable";
                reCustTable.TableName = "RECustomerTable";

                // A DataTable can belong to only one DataSet. Every table added here is either new
                // in this method or a copy, never a table of the DAL dataset.
                crystalDS.Tables.Add(reCustTable);
                crystalDS.Tables.Add(reInsuBeniIlluTable);
                crystalDS.Tables.Add(reFundInveBreakupTable);
                crystalDS.Tables.Add(reBeniIlluTable);
                crystalDS.Tables.Add(reInvestmentGrTable);
                crystalDS.Tables.Add(reScenProjectionTable);
                crystalDS.Tables.Add(reRecoFundTable);
                crystalDS.Tables.Add(reRiskAppTable);

                //Images
                imagePath = processparameter.Item("ImagePath").Value.ToString();

                // Created empty. ConvertToBinary adds at most one logo row.
                imageTable = new System.Data.DataTable("FRULIPThemes");
                imageTable.Columns.Add("Logo", typeof(byte[]));

                // add image fields based on Client logo and theme logo
                ConvertToBinary(imagePath);

                // add the table in the dataset

                crystalDS.Tables.Add(imageTable);

                //Add dataset to dataMembers
                dataMember.DataSource = crystalDS;
               

                // Set ReportName property.
                dataMember.ReportName = "MainReport";
                dataMember.ReportObjectType = ReportObjectType.Report;

                // Add DataSource to DataMembers' collection.
                dataMembers.Add(dataMember);

                // Eight subreports follow. Each is a separate DataMember pointing at the same
                // crystalDS and distinguished only by ReportName.
                dataMember = new DataMember();
                dataMember.DataSource = crystalDS;
                dataMember.ReportName = "BenifitIllustration";
                dataMember.ReportObjectType = ReportObjectType.Subreport;
                dataMembers.Add(dataMember);

                dataMember = new DataMember();
                dataMember.DataSource = crystalDS;
                dataMember.ReportName = "FundInvIllustration";
                dataMember.ReportObjectType = ReportObjectType.Subreport;
                dataMembers.Add(dataMember);

                dataMember = new DataMember();
                dataMember.DataSource = crystalDS;
                dataMember.ReportName = "InsuBeniIllustration";
                dataMember.ReportObjectType = ReportObjectType.Subreport;
                dataMembers.Add(dataMember);

                dataMember = new DataMember();
                dataMember.DataSource = crystalDS;
                dataMember.ReportName = "ScenarioProjection";
                dataMember.ReportObjectType = ReportObjectType.Subreport;
                dataMembers.Add(dataMember);

                dataMember = new DataMember();
                dataMember.DataSource = crystalDS;
                dataMember.ReportName = "ScenarioProjectionGraph_SubReport";
                dataMember.ReportObjectType = ReportObjectType.Subreport;
                dataMembers.Add(dataMember);

                dataMember = new DataMember();
                dataMember.DataSource = crystalDS;
                dataMember.ReportName = "RecommondedFundULIP";
                dataMember.ReportObjectType = ReportObjectType.Subreport;
                dataMembers.Add(dataMember);

                dataMember = new DataMember();
                dataMember.DataSource = crystalDS;
                dataMember.ReportName = "InvestmentGrowth";
                dataMember.ReportObjectType = ReportObjectType.Subreport;
                dataMembers.Add(dataMember);

                dataMember = new DataMember();
                dataMember.DataSource = crystalDS;
                dataMember.ReportName = "RiskAppetite";
                dataMember.ReportObjectType = ReportObjectType.Subreport;
                dataMembers.Add(dataMember);

                return dataMembers;
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs after success and after failure alike. Setting the local to null neither
                // closes nor disposes the object.
                dal = null;
            }
        }

        /// <summary>
        /// Method to format data structure for insurance and benifit illustration
        /// </summary>
        private void FormatInsurancetable()
        {
            // Returns holds the cash-flow amount of the year and stays DBNull in years that have
            // no cash-flow row.
            try
            {
                reInsuBeniIlluTable.Columns.Add("Year", typeof(int));
                reInsuBeniIlluTable.Columns.Add("PresAge", typeof(int));
                reInsuBeniIlluTable.Columns.Add("Normal", typeof(double));
                reInsuBeniIlluTable.Columns.Add("Accidental", typeof(double));
                reInsuBeniIlluTable.Columns.Add("CriticalIllness", typeof(double));
                reInsuBeniIlluTable.Columns.Add("Premium", typeof(double));
                reInsuBeniIlluTable.Columns.Add("Returns", typeof(double));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Method to format data structure of fund investment breakup
        /// </summary>
        private void FormatBreakUpTable()
        {
            try
            {
                // Amounts in this table are rounded to whole numbers when rows are written.
                reFundInveBreakupTable.Columns.Add("Year", typeof(int));
                reFundInveBreakupTable.Columns.Add("PresAge", typeof(int));
                reFundInveBreakupTable.Columns.Add("Equity", typeof(double));
                reFundInveBreakupTable.Columns.Add("Balanced", typeof(double));
                reFundInveBreakupTable.Columns.Add("Debt", typeof(double));

                // These columns hold load amounts, not the percentages that share their names in
                // the quotation.
                reFundInveBreakupTable.Columns.Add("EquiEntrLoad", typeof(double));
                reFundInveBreakupTable.Columns.Add("BalEntrLoad", typeof(double));
                reFundInveBreakupTable.Columns.Add("DebtEntrLoad", typeof(double));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Method to format data structure of investment details
        /// </summary>
        private void FormatInveDetaiTable()
        {
            try
            {
                // TotaLiqu is the sum of the three rounded closing balances.
                reInvestmentGrTable.Columns.Add("Year", typeof(int));
                reInvestmentGrTable.Columns.Add("Age", typeof(int));
                reInvestmentGrTable.Columns.Add("EquiInve", typeof(double));
                reInvestmentGrTable.Columns.Add("EquiGrow", typeof(double));
                reInvestmentGrTable.Columns.Add("EquiClos", typeof(double));
                reInvestmentGrTable.Columns.Add("BalInve", typeof(double));
                reInvestmentGrTable.Columns.Add("BalGrow", typeof(double));
                reInvestmentGrTable.Columns.Add("BalClos", typeof(double));
                reInvestmentGrTable.Columns.Add("DebtInve", typeof(double));
                reInvestmentGrTable.Columns.Add("DebtGrow", typeof(double));
                reInvestmentGrTable.Columns.Add("DebtClos", typeof(double));
                reInvestmentGrTable.Columns.Add("TotaLiqu", typeof(double));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Method to format data structure of benifit illustration
        /// </summary>
        private void FormatBeniIllustrationTable()
        {
            try
            {
                // DethBenifit is the rounded fund value plus the cover and any live level-term
                // rider. Returns holds the year's cash flow, or, in the last year, the fund value
                // plus the cash flow.
                reBeniIlluTable.Columns.Add("Year", typeof(int));
                reBeniIlluTable.Columns.Add("PresAge", typeof(int));
                reBeniIlluTable.Columns.Add("AnnualInvestment", typeof(double));
                reBeniIlluTable.Columns.Add("RiskCharges", typeof(double));
                reBeniIlluTable.Columns.Add("AllocationCharge", typeof(double));
                reBeniIlluTable.Columns.Add("FundOpeningBal", typeof(double));
                reBeniIlluTable.Columns.Add("AmountAddedtoFund", typeof(double));
                reBeniIlluTable.Columns.Add("ProjFundGrowth", typeof(double));
                reBeniIlluTable.Columns.Add("FundClosBal", typeof(double));
                reBeniIlluTable.Columns.Add("DethBenifit", typeof(double));
                reBeniIlluTable.Columns.Add("Returns", typeof(double));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Method to create structure and data for insurance and benifit illustration table
        /// </summary>
        /// <param name="accedentRideDataRow">Accident rider details</param>
        /// <param name="critiRideDataRow">Rider details</param>
        /// <param name="cashFlowdata">Cash flow caltulation data</param>
        /// <param name="invePatternData">Investment pattren data</param>
        private void GetInsuBeniIllustrationData(DataRow accedentRideDataRow, DataRow critiRideDataRow,
            System.Data.DataTable cashFlowdata, System.Data.DataTable invePatternData)
        {
            DataRow beniIlluDataRow = null;

            try
            {
                //Create new row for insurance benifit illustration table

                beniIlluDataRow = reInsuBeniIlluTable.NewRow();

                // Growth example with a base of 400000 and 5 percent growth: compound growth
                // (isInsuComp true) gives 420000 then 441000, while simple growth gives 420000
                // then 440000.
                if(isInsuComp==true&&riskGrowAt==0)
                {
                    //risk cover grow at every year
                    sumAssuredComp = sumAssuredComp + (sumAssuredComp * riskCoveGrowPC) / 100;
                }
                else if(isInsuComp==true&&riskGrowAt==1)
                {
                    //risk cover grow at rider in
                    sumAssuredComp =sumAssuredComp+ (sumAssuredComp * riskCoveGrowPC) / 100;
                }
                else if(isInsuComp==false&&riskGrowAt==0)
                {
                    //risk cover grow at every year
                    sumAssuredComp = sumAssuredComp + (sumAssured * riskCoveGrowPC) / 100;
                }
                else if(isInsuComp==false&&riskGrowAt==1)
                {
                    //risk cover grow at rider in
                    sumAssuredComp = sumAssuredComp + (sumAssured * riskCoveGrowPC) / 100;
                }

                // Every cash-flow row with CashYear equal to the year and a non-null Amount sets
                // Returns, so when several rows match, the last one is shown. A null CashYear
                // makes Convert.ToInt32 throw.
                foreach (DataRow dr in cashFlowdata.Rows)
                {
                    if ((Convert.ToInt32(dr["CashYear"]) == year &&
                        dr["Amount"] != System.DBNull.Value))
                    {
                        beniIlluDataRow["Returns"] = dr["Amount"];

                        insuTotalRet += Convert.ToDouble(dr["Amount"]);
                    }
                }

                beniIlluDataRow["Year"] = year;
                beniIlluDataRow["PresAge"] = age;
                //Calculate sum under normal rider
                if (term <= leveTermRideYearUpto)
                {
                    // The level-term rider is added while term is within its last year. For
                    // example, a cover of 420000 plus a 100000 rider gives 520000.
                    beniIlluDataRow["Normal"] =  sumAssuredComp + leveTermRideSum;
                }
                else
                {
                    beniIlluDataRow["Normal"] = sumAssuredComp;
                }
                riskCoveredNormal = Convert.ToDouble(beniIlluDataRow["Normal"]);

                // Calculate sum under accidental rider
                if (term <= accedentRideYearUpto)
                {
                    // Convert.ToInt32 rounds the Normal value to the nearest whole number, ties to
                    // even, before the accidental rider sum is added. For example, 420000.5
                    // becomes 420000.
                    beniIlluDataRow["Accidental"] = acceRideSum + Convert.ToInt32(beniIlluDataRow["Normal"]);
                }
                else
                {
                    // Once the rider has ended this column shows 0, not the normal cover.
                    beniIlluDataRow["Accidental"] =  0;
                }

                // Calculate sum under critical rider
                if (term <= critiRideYearUpto)
                {
                    beniIlluDataRow["CriticalIllness"] = criticallRideSum;
                }
                else
                {
                    beniIlluDataRow["CriticalIllness"] = 0;
                }

                // For monthly, quarterly, half-yearly and yearly modes this is the final value.
                // The investment pattern is consulted only for single payment.
                beniIlluDataRow["Premium"] = premium;
                if (modeOfPayment == 0)
                {
                    // This first-year check runs in addition to the block further down, so in year
                    // 1 the cursor gets two chances to advance.
                    if (term <= investTerm)
                    {
                        beniIlluDataRow["Premium"] = premium;

                        // The cursor moves at most one band a year; past the last band the
                        // premium is left as it is.
                        if (!(invePattCount > invePatternData.Rows.Count - 1))
                        {
                            // The cursor advances by one row when the age is outside the current
                            // band's AgeFrom to AgeTo range. The next band is not checked against
                            // the age.
                            if (!(age >= Convert.ToInt32(invePatternData.Rows[invePattCount]["AgeFrom"]) &&
                                age <= Convert.ToInt32(invePatternData.Rows[invePattCount]["AgeTo"])))
                            {
                                invePattCount++;
                            }

                            // The bounds test is repeated after the step, so a cursor pushed past
                            // the last row is never used as an index. A band described as No
                            // Investments shows a premium of 0.
                            if (!(invePattCount > invePatternData.Rows.Count - 1) && Convert.ToString(invePatternData.Rows[invePattCount]["RiskDesc"]) == "No Investments")
                            {
                                beniIlluDataRow["Premium"] = 0;
                            }
                            else
                            {
                                beniIlluDataRow["Premium"] = premium;
                            }
                        }
                    }

                    // Runs every year for single payment. After year 1 premium is already 0, so
                    // the column shows 0 whatever band the cursor is on; the block mainly keeps
                    // the cursor following the age.
                    if (!(invePattCount > invePatternData.Rows.Count - 1))
                    {
                        if (!(age >= Convert.ToInt32(invePatternData.Rows[invePattCount]["AgeFrom"]) &&
                            age <= Convert.ToInt32(invePatternData.Rows[invePattCount]["AgeTo"])))
                        {
                            invePattCount++;
                        }

                        if (!(invePattCount > invePatternData.Rows.Count - 1) && Convert.ToString(invePatternData.Rows[invePattCount]["RiskDesc"]) == "No Investments")
                        {
                            beniIlluDataRow["Premium"] = 0;
                        }
                        else
                        {
                            beniIlluDataRow["Premium"] = premium;
                        }
                    }
                }

                reInsuBeniIlluTable.Rows.Add(beniIlluDataRow);

            }
            catch
            {
                throw;
            }
            finally
            {
                beniIlluDataRow = null;
            }
        }

        /// <summary>
        /// Method to create structure and data for fund investment breakup table
        /// </summary>
        /// <param name="invePattern">Investment pattern data</param>
        private void GetFundInvFundBreakup(System.Data.DataTable invePattern)
        {
            // These are locals reset on every call, so the += lines below add to 0 and each year's
            // loads stand alone.
            double equiInvestAmount = 0, balInvestAmount = 0, debtInvestAmount = 0,
                equiEntryLoadAmt = 0, balaEntryLoadAmt = 0, debtEntryLoadAmt = 0;
            DataRow fundInvBreakUpRow = null;
            System.Data.DataTable allocationTable = null;
            double tempInvestAmtTotal = 0;
            try
            {
                allocationTable = new System.Data.DataTable();
                //Calculate amount to be invest under various fund(based on risk pattern)

                tempInvestAmtTotal=investAmtTotal - premium;

                // Single payment invests only in the first year. Later years split 0 and so carry
                // no entry load.
                if (modeOfPayment == 0)
                {
                    if (term <= investTerm)
                    {
                        tempInvestAmtTotal = investAmtTotal - premium;
                    }
                    else
                    {
                        tempInvestAmtTotal = 0;
                    }
                }

                fundInvBreakUpRow = reFundInveBreakupTable.NewRow();

                // Once the cursor is past the last band, all three amounts stay 0 for the rest of
                // the projection.
                if(breakupBandIndex<=invePattern.Rows.Count -1)
                {
                // Split example: 60000 invested less 12000 premium leaves 48000. A 60/30/10
                // percent band then gives 28800 equity, 14400 balanced and 4800 debt.
                if (age >= Convert.ToInt32(invePattern.Rows[breakupBandIndex]["AgeFrom"]) &&
                      age <= Convert.ToInt32(invePattern.Rows[breakupBandIndex]["AgeTo"]))
                {
                    equiInvestAmount = (tempInvestAmtTotal * Convert.ToDouble(invePattern.Rows[breakupBandIndex]["Equity"])) / 100;
                    balInvestAmount = (tempInvestAmtTotal * Convert.ToDouble(invePattern.Rows[breakupBandIndex]["Balanced"])) / 100;
                    debtInvestAmount = (tempInvestAmtTotal * Convert.ToDouble(invePattern.Rows[breakupBandIndex]["Debt"])) / 100;
                }
                else
                {
                    if ((term <= terms))
                    {
                        // The age has left the band, so the cursor moves on one row and that row's
                        // percentages are used without checking its age range.
                        breakupBandIndex++;

                        if (breakupBandIndex <= invePattern.Rows.Count - 1)
                        {
                            equiInvestAmount = (tempInvestAmtTotal * Convert.ToDouble(invePattern.Rows[breakupBandIndex]["Equity"])) / 100;
                            balInvestAmount = (tempInvestAmtTotal * Convert.ToDouble(invePattern.Rows[breakupBandIndex]["Balanced"])) / 100;
                            debtInvestAmount = (tempInvestAmtTotal * Convert.ToDouble(invePattern.Rows[breakupBandIndex]["Debt"])) / 100;
                        }
                    }
                }
                }
                //Entry load percentage
                equiEntrLoad = equiEntrLoad;
                    balaEntrLoad = balaEntrLoad;
                    debtEntrLoad = debtEntrLoad;

                // Entry load amount
                equiEntryLoadAmt += (equiInvestAmount * equiEntrLoad) / 100;
                // Load example: 28800 in equity at 2 percent gives 576. The three unrounded loads
                // are summed into allocationCharges.
                balaEntryLoadAmt += (balInvestAmount * balaEntrLoad) / 100;
                debtEntryLoadAmt += (debtInvestAmount * debtEntrLoad) / 100;

                // Shared with GetBenifitsIllustration later in the same pass, where it is
                // subtracted from the money added to the fund.
                allocationCharges = equiEntryLoadAmt + balaEntryLoadAmt + debtEntryLoadAmt;

                fundInvBreakUpRow["Year"] = year;
                fundInvBreakUpRow["PresAge"] = age;
                // Rounding affects only the row values. allocationCharges keeps the unrounded
                // loads.
                fundInvBreakUpRow["Equity"] = Math.Round(equiInvestAmount);
                fundInvBreakUpRow["Balanced"] = Math.Round(balInvestAmount);
                fundInvBreakUpRow["Debt"] = Math.Round(debtInvestAmount);
                fundInvBreakUpRow["EquiEntrLoad"] = Math.Round(equiEntryLoadAmt);
                fundInvBreakUpRow["BalEntrLoad"] = Math.Round(balaEntryLoadAmt);
                fundInvBreakUpRow["DebtEntrLoad"] = Math.Round(debtEntryLoadAmt);

                reFundInveBreakupTable.Rows.Add(fundInvBreakUpRow);
            }
            catch
            {
                throw;
            }
            finally
            {
                fundInvBreakUpRow = null;
                allocationTable = null;
            }
        }

        /// <summary>
        /// Method to create structure and data for investment details table
        /// </summary>
        /// <param name="invePatternData">Investment pattern data</param>
        /// <param name="fundInvestment">Fund investment data</param>
        private void GetInvDetails(System.Data.DataTable invePatternData, System.Data.DataTable fundInvestment)
        {
            double equiInvestAmount = 0, balInvestAmount = 0, debtInvestAmount = 0;
            double tempInvestAmt;
            System.Data.DataTable allocationTable = null;
            DataRow inveGrowthDataRow = null;
            try
            {
                allocationTable = new System.Data.DataTable();
                //Calculate amount to be invest under various funds(based on risk pattern)
                tempInvestAmt = investAmtTotal - premium;
                // Same investable amount as in the breakup: investment less premium, and 0 after
                // year 1 for single payment.
                if (modeOfPayment == 0)
                {
                    if (term <= investTerm)
                    {
                        tempInvestAmt = investAmtTotal - premium;
                    }
                    else
                    {
                        tempInvestAmt = 0;
                    }
                }

                inveGrowthDataRow = reInvestmentGrTable.NewRow();

                // Past the last band the three invested amounts stay 0, so the funds then grow
                // only on their existing balances.
                if (detailsBandIndex <= invePatternData.Rows.Count - 1)
                {
                    if (age >= Convert.ToInt32(invePatternData.Rows[detailsBandIndex]["AgeFrom"]) &&
                        age <= Convert.ToInt32(invePatternData.Rows[detailsBandIndex]["AgeTo"]))
                    {
                        equiInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Equity"])) / 100;
                        balInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Balanced"])) / 100;
                        debtInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Debt"])) / 100;
                    }
                    else
                    {
                        if ((term <= terms))
                        {
                            detailsBandIndex++;
                            if (detailsBandIndex <= invePatternData.Rows.Count - 1)
                            {
                                equiInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Equity"])) / 100;
                                balInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Balanced"])) / 100;
                                debtInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Debt"])) / 100;
                            }
                        }
                    }
                }

                
                //Apply load
                equiInvestAmount = equiInvestAmount - ((equiInvestAmount * equiEntrLoad) / 100);
                // Each fund keeps its amount less its own entry load. For example, equity of 28800
                // at 2 percent leaves 28224.
                balInvestAmount = balInvestAmount - ((balInvestAmount * balaEntrLoad) / 100);
                debtInvestAmount = debtInvestAmount - ((debtInvestAmount * debtEntrLoad) / 100);

                //Calculate growth
                equiGrowAmount = ((equiClosBal + equiInvestAmount) *
                     Convert.ToDouble(fundInvestment.Rows[term - 1]["Equity"])) / 100;

                // Growth applies the year's rate from FundInvestmentData row term - 1 to last
                // year's closing balance plus this year's net investment. For example, (0 + 28224)
                // at 12 percent gives 3386.88, so that table needs one row per policy year.
                balGrowAmount = ((balClosBal + balInvestAmount) *
                    Convert.ToDouble(fundInvestment.Rows[term - 1]["Balanced"])) / 100;

                debtGrowAmount = ((debtClosBal + debtInvestAmount) *
                    Convert.ToDouble(fundInvestment.Rows[term - 1]["Debt"])) / 100;

                //Calculate end of recommeded fund's
                equiClosBal = Math.Round(equiClosBal + equiInvestAmount + equiGrowAmount);
                // Closing balances are rounded before being carried forward. For example, 0 +
                // 28224 + 3386.88 becomes 31611, so the rounding feeds into the next year's
                // growth.
                balClosBal = Math.Round(balClosBal + balInvestAmount + balGrowAmount);
                debtClosBal = Math.Round(debtClosBal + debtInvestAmount + debtGrowAmount);

                //Seting values for investment details row
                inveGrowthDataRow["Year"] = year;
                inveGrowthDataRow["Age"] = age;
                // Values are rounded again for the row. GetBenifitsIllustration sums the rounded
                // growth columns of this row.
                inveGrowthDataRow["EquiInve"] = Math.Round(equiInvestAmount);
                inveGrowthDataRow["EquiGrow"] = Math.Round(equiGrowAmount);
                inveGrowthDataRow["EquiClos"] = Math.Round(equiClosBal);
                inveGrowthDataRow["BalInve"] = Math.Round(balInvestAmount);
                inveGrowthDataRow["BalGrow"] = Math.Round(balGrowAmount);
                inveGrowthDataRow["BalClos"] = Math.Round(balClosBal);
                inveGrowthDataRow["DebtInve"] = Math.Round(debtInvestAmount);
                inveGrowthDataRow["DebtGrow"] = Math.Round(debtGrowAmount);
                inveGrowthDataRow["DebtClos"] = Math.Round(debtClosBal);
                inveGrowthDataRow["TotaLiqu"] = Math.Round(equiClosBal + balClosBal + debtClosBal);

                //Adding row to investment details
                reInvestmentGrTable.Rows.Add(inveGrowthDataRow);

            }
            catch
            {
                throw;
            }
            finally
            {
                allocationTable = null;
            }
        }

        /// <summary>
        /// Method to create structure and data for benifit illustration table
        /// </summary>
        /// <param name="cashflowTable">Cash flow data</param>
        /// <param name="invePatternData">Investment pattern data</param>
        /// <param name="inveGrowthDataRow">Investment details rule sum</param>
        private void GetBenifitsIllustration(System.Data.DataTable cashflowTable, System.Data.DataTable invePatternData,
            DataRow inveGrowthDataRow)
        {
            double equiInvestAmount = 0, balInvestAmount = 0, debtInvestAmount = 0,
                equiEntryLoadAmt = 0, balaEntryLoadAmt = 0, debtEntryLoadAmt = 0,
                fundInvestmentGrowth = 0; double tempInvestAmt=0;
            DataRow beniIllustrationDataRow = null;
            double dethBenifit = 0;
            // Stays 0 when the band cursor is already past the last band, so such a year shows no
            // annual investment and no risk charge.
            double totalInvestAmt = 0;
            double riskCost = 0;
            double allocCost = 0;

            try
            {
                //Calculate Amount to be invested under various funds (based on risk pattern)
                tempInvestAmt = investAmtTotal - premium-allocationCharges;
                // For single payment after year 1 nothing new is added to the fund, but growth on
                // the existing balance still accrues.
                if (modeOfPayment == 0)
                {
                    if (term <= investTerm)
                    {
                        tempInvestAmt = investAmtTotal - premium-allocationCharges;
                    }
                    else
                    {
                        tempInvestAmt = 0;
                        totalInvestAmt = 0;
                        riskCost = 0;
                    }
                }
                
                beniIllustrationDataRow = reBeniIlluTable.NewRow();

                // benefitBandIndex advances by the same rules as the other band cursors. Here the
                // band mainly decides whether the year counts as an investing year.
                if (benefitBandIndex <= invePatternData.Rows.Count - 1)
                {
                    if (age >= Convert.ToInt32(invePatternData.Rows[benefitBandIndex]["AgeFrom"]) &&
                        age <= Convert.ToInt32(invePatternData.Rows[benefitBandIndex]["AgeTo"]))
                    {
                        equiInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[benefitBandIndex]["Equity"])) / 100;
                        balInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[benefitBandIndex]["Balanced"])) / 100;
                        debtInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[benefitBandIndex]["Debt"])) / 100;
                    }
                    else
                    {
                        if ((term <= terms))
                        {
                            benefitBandIndex++;
                            if (benefitBandIndex <= invePatternData.Rows.Count - 1)
                            {
                                equiInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[benefitBandIndex]["Equity"])) / 100;
                                balInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[benefitBandIndex]["Balanced"])) / 100;
                                debtInvestAmount = (tempInvestAmt * Convert.ToDouble(invePatternData.Rows[benefitBandIndex]["Debt"])) / 100;
                            }
                        }
                    }

                    // A "No Investments" band shows no annual investment and no risk charges for
                    // that year, and so does an age past the last band.
                    if (benefitBandIndex > invePatternData.Rows.Count - 1 || Convert.ToString(invePatternData.Rows[benefitBandIndex]["RiskDesc"]) == "No Investments")
                    {
                        totalInvestAmt = 0;
                        riskCost = 0;
                    }
                    else
                    {
                        // An investing year shows the full annual investment and uses the premium
                        // as the risk charge.
                        totalInvestAmt = investAmtTotal;
                        riskCost = premium;
                    }
                }

                // Entry load amount
                equiEntryLoadAmt += (equiInvestAmount * equiEntrLoad) / 100;
                balaEntryLoadAmt += (balInvestAmount * balaEntrLoad) / 100;
                debtEntryLoadAmt += (debtInvestAmount * debtEntrLoad) / 100;

                //Set opening balance
                fundOpeningBalance = fundClosingBalance;
                // Example: 60000 invested, a 12000 risk charge and 1000 in allocation charges give
                // 47000.
                amtAddedtoFund = (totalInvestAmt) - (riskCost) - (allocationCharges);

                // Only single payment takes this band-aware amount. Other modes keep the
                // investment less premium and allocation worked out at the start of the method,
                // whatever the band says.
                if (modeOfPayment == 0)
                {
                    if (term <= investTerm)
                    {
                        tempInvestAmt = amtAddedtoFund;
                    }
                    else
                    {
                        tempInvestAmt = 0;
                        totalInvestAmt = 0;
                        riskCost = 0;
                    }
                }

                // Growth comes from the investment-growth row built earlier in this pass, using
                // its rounded EquiGrow, BalGrow and DebtGrow values.
                fundInvestmentGrowth = Convert.ToDouble(inveGrowthDataRow["EquiGrow"]) +
                    Convert.ToDouble(inveGrowthDataRow["BalGrow"]) + Convert.ToDouble(inveGrowthDataRow["DebtGrow"]);

                //Set closing balance
                fundClosingBalance = fundOpeningBalance + tempInvestAmt + fundInvestmentGrowth;

                // Same growth rule as in the insurance table, but every step is rounded, so over
                // many years this cover can differ slightly from the one behind the Normal column.
                if (isInsuComp == true&&riskGrowAt==0)
                {
                    //risk cover grow at every year
                    sumAssuredCompBeni = Math.Round(sumAssuredCompBeni + (sumAssuredCompBeni * riskCoveGrowPC) / 100);
                }
                else if(isInsuComp==true&&riskGrowAt==1)
                {
                    //risk cover grow at rider on
                    sumAssuredCompBeni = Math.Round(sumAssuredCompBeni + (sumAssuredCompBeni * riskCoveGrowPC) / 100);
                }
                else if(isInsuComp==false&&riskGrowAt==0)
                {
                    //risk cover grow at every year
                    sumAssuredCompBeni = Math.Round(sumAssuredCompBeni + (sumAssured * riskCoveGrowPC) / 100);
                }
                else if(isInsuComp==false&&riskGrowAt==1)
                {
                    //risk cover grow at rider on
                    sumAssuredCompBeni = Math.Round(sumAssuredCompBeni + (sumAssured * riskCoveGrowPC) / 100);
                }

                // Calculate death benifit
                if (term <= leveTermRideYearUpto)
                {
                    // Death benefit example: a closing balance of 52000, cover of 420000 and a
                    // live 100000 level-term rider give 572000. The accidental and critical riders
                    // are not included.
                    dethBenifit = Math.Round(fundClosingBalance) + sumAssuredCompBeni + leveTermRideSum;
                }
                else
                {
                    dethBenifit = Math.Round(fundClosingBalance) + sumAssuredCompBeni;
                }
                // Unlike in the insurance table, the amount is assigned rather than summed, so
                // totalRetun holds the last matching row of the year.
                foreach (DataRow dr in cashflowTable.Rows)
                {
                    if (Convert.ToInt32(dr["CashYear"]) == year &&
                        dr["Amount"] != System.DBNull.Value)
                    {
                        beniIllustrationDataRow["Returns"] = dr["Amount"];
                        totalRetun =Convert.ToDouble(dr["Amount"]);
                    }
                }

                // For last term this shall be previous fund value plus amt receibed as per cash flow
                if (term == terms)
                {
                    // Example: a closing balance of 800000 and a final-year cash flow of 50000
                    // give 850000. This value is not rounded.
                    beniIllustrationDataRow["Returns"] = fundClosingBalance+totalRetun;
                }

                beniIllustrationDataRow["AnnualInvestment"] = Math.Round(totalInvestAmt);
                beniIllustrationDataRow["Year"] = year;
                beniIllustrationDataRow["PresAge"] = age;
                beniIllustrationDataRow["RiskCharges"] = Math.Round(riskCost);
                beniIllustrationDataRow["AllocationCharge"] = Math.Round(allocationCharges);
                beniIllustrationDataRow["FundOpeningBal"] = Math.Round(fundOpeningBalance);

                // The clamp affects only the AmountAddedtoFund column. The closing balance above
                // was already computed with the unclamped value.
                if (tempInvestAmt <= 0)
                {
                    tempInvestAmt = 0;
                }

                beniIllustrationDataRow["AmountAddedtoFund"] = Math.Round(tempInvestAmt);
                beniIllustrationDataRow["ProjFundGrowth"] = Math.Round(fundInvestmentGrowth);
                beniIllustrationDataRow["FundClosBal"] = Math.Round(fundClosingBalance);
                beniIllustrationDataRow["DethBenifit"] = Math.Round(dethBenifit);

                reBeniIlluTable.Rows.Add(beniIllustrationDataRow);
            }
            catch
            {
                throw;
            }
            finally
            {
                beniIllustrationDataRow = null;
            }
        }

        /// <summary>
        /// Method to format data structure of scenerio projection table
        /// </summary>
        private void FormatScenProjectionTable()
        {
            try
            {
                // ProjYear is a string column holding the year number as text.
                reScenProjectionTable.Columns.Add("ProjYear", typeof(string));
                reScenProjectionTable.Columns.Add("Equity", typeof(double));
                reScenProjectionTable.Columns.Add("Balanced", typeof(double));
                reScenProjectionTable.Columns.Add("Debt", typeof(double));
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
        /// Method to create structure data for scenario projection table
        /// </summary>
        ///<param name="scenProjData">Scenerio-projection data from performance data</param>
        private void GetScenarioProjectionData(System.Data.DataTable scenProjData)
        {
            DataRow scenProjDataRow = null;
            try
            {
                // One row per year, copying that year's equity, balanced and debt values as stored
                // in PerformanceData row term - 1.
                scenProjDataRow = reScenProjectionTable.NewRow();
                scenProjDataRow["ProjYear"] = Convert.ToString(year);
                scenProjDataRow["Equity"] = scenProjData.Rows[term - 1]["Equity"];
                scenProjDataRow["Balanced"] = scenProjData.Rows[term - 1]["Balanced"] ;
                scenProjDataRow["Debt"] = scenProjData.Rows[term - 1]["Debt"];
                reScenProjectionTable.Rows.Add(scenProjDataRow);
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
        /// Method for converting image binary
        /// </summary>
        /// <param name="imageFilePath">image path</param>
        private void ConvertToBinary(string imageFilePath)
        {
            try
            {
                // An empty path or a file that does not exist adds no row, leaving the logo table
                // empty rather than failing.
                if (imageFilePath != "" && File.Exists(imageFilePath))
                {
                    byte[] clientImageBinary = null;
                    // Reading the file into bytes is left to the data library.
                    clientImageBinary = dataLibrary.GetImageFromFile(imageFilePath);
                    System.Data.DataRow dr = imageTable.NewRow();
                    dr["Logo"] = clientImageBinary;
                    imageTable.Rows.Add(dr);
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

        /// <summary>
        /// Create instance of DAL
        /// </summary>
        /// <returns>DAL Object</returns>
        private IProcessReportDataEx CreateDALInstance()
        {
            MFREPreSaleDALFactory dalFactory = null;

            try
            {
                // A new factory is built on the same data library each time. The FreedomULIP value
                // selects the data-access object whose ProcessReportDataEx supplies the
                // illustration tables.
                dalFactory = new MFREPreSaleDALFactory(dataLibrary);
                return dalFactory.GetMFREPreSaleDALEx(REPreSale.FreedomULIP);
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
