/*
 * Builds the DataSet behind a goal-based investment illustration, plus the list of report parts
 * bound to it. ProcessData loads quotation, objective, investment-band, fund-growth, performance
 * and recommended-fund tables through a data access object from the factory. It reshapes them into
 * named report tables and runs a year-by-year fund projection by calling GetInvDetails once per
 * term. ProcessData and GetInvDetails pass the projection state through fields (term, age, year,
 * objectiveYear, openbala, investAmtTotal, detailsBandIndex), so the order of the call and the
 * increments in the loop matters. SetObjectiveTable turns each goal into one row per year,
 * ConvertToBinary turns image file paths into byte-array rows, and every report part returned
 * points at the same DataSet.
 */
namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    #region  Namespaces
    using System;
    using System.Data;
    using Bralerio.Shared.DataAccess;
    using Bralerio.AppServices.Exception;
    using Bralerio.Shared.Report;
    using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
    using Bralerio.Shared.VMGold.MF;
    #endregion  NameSpaces End

    /// <summary>
    /// ProcessData writes its working values into the fields below rather than into locals, so
    /// these fields are how ProcessData hands state to GetInvDetails and SetObjectiveTable.
    /// </summary>
    public class MagicPlanDreamzBL
    {

        #region Private Variable Declaration
        /// <summary>
        /// Quotation date. Its Year is the base for every calendar-year and child-age calculation
        /// in ProcessData and SetObjectiveTable.
        /// </summary>
        private DateTime quotDate;
        /// <summary>
        /// Data library given to the constructor. It is passed to the DAL factory and used to read
        /// the image files.
        /// </summary>
        private DataLib dataLibrary = null;
        private string imagePath = "";
        /// <summary>
        /// Image file paths read from the process parameters. The child goals have one path per
        /// gender, and each pair goes to ConvertToBinary as the first and second image.
        /// </summary>
        private string marrPathMale = "";
        private string profPathMale = "";
        private string highPathMale = "";
        private string marrPathFeMale = "";
        private string profPathFeMale = "";
        private string highPathFeMale = "";
        private string dreamPath = "";
        private string dreamHousePath = "";
        private string mediExpPath = "";
        /// <summary>
        /// Image tables with ThemID, Skin, Logo1 and Logo2 columns. Each is rebuilt by
        /// ConvertToBinary, which returns a new table that replaces the one built beforehand.
        /// </summary>
        private DataTable imageTable = null;
        private DataTable MarrTable = null;
        private DataTable HighEduTable = null;
        private DataTable ProfEduTable = null;
        private DataTable DreamTable = null;
        private DataTable DreamHouseTable = null;
        private DataTable MediExpeTable = null;
        /// <summary>
        /// Report tables created fresh at the start of each ProcessData call and added to the
        /// output DataSet under the names set there.
        /// </summary>
        private DataTable reCustomerTable = null;
        private DataTable reObjecTable = null;
        private DataTable reIsObjectiveTable = null;
        private DataTable reProfEduTable = null;
        private DataTable reInveOverTable = null;
        private DataTable reInvestmentGrTable = null;
        private DataTable reRiskAppTable = null;
        private DataTable reScenProjectionTable = null;
        private DataTable reRecoFundTable = null;
        private DataTable reCustTable = null;
        /// <summary>
        /// Quotation values copied from QuotationData row 0 before the projection loop starts.
        /// </summary>
        private int scenID = 0;
        /// <summary>
        /// Projected calendar year and the customer's age in that year. Both start from the quote
        /// and go up by one after each GetInvDetails call, so the row written for term 0 carries
        /// the quote year and the present age.
        /// </summary>
        private int year = 0;
        private int age = 0;
        private int quotAge = 0;
        private int objectiveYear = 0;
        private string Chilgender = "";
        /// <summary>
        /// Mode of payment from the quotation. A value of 0 limits new money to term 0 (see
        /// investTerm).
        /// </summary>
        private int modeOfPayment = 0;
        /// <summary>
        /// Index into InvestmentpatternData of the current age band. That band's Equity, Balanced
        /// and Debt percentages split both new money and the carried fund value.
        /// </summary>
        private int detailsBandIndex = 0;
        /// <summary>
        /// Amount invested in the current term. It starts as InstAmou from FundInvestmentData, and
        /// after each term it drops by the AnnuSIP of every objective whose YearFrom is that year.
        /// </summary>
        private double investAmtTotal = 0;
        /// <summary>
        /// Entry load percentages per asset class. GetInvDetails takes them off new money only,
        /// never off the carried balance.
        /// </summary>
        private double equiEntrLoad = 0;
        private double balaEntrLoad = 0;
        private double debtEntrLoad = 0;
        private double totalRetun = 0;
        private double fundOpeningBalance = 0; 
        private double fundClosingBalance = 0; 
        private double amtAddedtoFund = 0;
        /// <summary>
        /// Growth earned in the current term for each asset class. GetInvDetails overwrites these
        /// on every call.
        /// </summary>
        private double equiGrowAmount = 0;
        private double balGrowAmount = 0; 
        private double debtGrowAmount = 0;
        /// <summary>
        /// Previous fund value split by the current band's percentages. GetInvDetails computes
        /// these before it adds new money, which rebalances the fund to the band's mix each year.
        /// </summary>
        private double equiClosBal = 0; 
        private double balClosBal = 0; 
        private double debtClosBal = 0;
        /// <summary>
        /// Report switches written to the single REIsObjectiveTable row. Each one becomes true when
        /// at least one matching goal row is found and stays false otherwise.
        /// </summary>
        private bool InesOverFlow = false;
        private bool ProfessionalEduMale = false;
        private bool MarriageEduMale = false;
        private bool HigherEduMale = false;
        private bool ProfessionalEduFeMale = false;
        private bool MarriageEduFeMale = false;
        private bool HigherEduFeMale = false;
        private bool DreamVaca = false;
        private bool DreamHouse = false;
        private bool MedicalExp = false;
        /// <summary>
        /// terms is the span in years from the first band's AgeFrom to the last band's AgeTo. term
        /// is the loop counter that GetInvDetails reads to pick its FundInvestmentData row and to
        /// detect the final year.
        /// </summary>
        private int terms = 0;
        private int term = 0;
        /// <summary>
        /// Number of leading terms that get money when investing is limited. It is 1 when
        /// modeOfPayment is 0; otherwise it stays 0, so a RiskAppeID 4 band then receives nothing.
        /// </summary>
        private int investTerm = 0;
        /// <summary>
        /// Fund value carried between terms. After each GetInvDetails call it holds what is left
        /// after that year's withdrawal, which becomes the next term's opening balance.
        /// </summary>
        private double openbala = 0;
        /// <summary>
        /// First band's AgeFrom and last band's AgeTo, read from InvestmentpatternData.
        /// </summary>
        private int inveStart = 0;
        private int inveEnd = 0;

        #endregion

        #region Constructor Definition
        /// <summary>
        /// Designate Constructor 
        /// </summary>
        /// <param name="dataLib"></param>
        public MagicPlanDreamzBL(DataLib dataLib)
        {
            // Stored for CreateDALInstance and ConvertToBinary, which both go through this
            // library.
            dataLibrary = dataLib;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the report dataset for the quotation and returns the data members of the main report and its sub reports.
        /// </summary>
        /// <param name="processparameter"></param>
        /// <returns>DataMembers</returns>
        public DataMembers ProcessData(ProcessParameters processparameter)
        {
            // Data access object from the factory. It is cleared in the finally block whether or
            // not the build succeeds.
            IProcessReportDataEx iReportObject = null;
            try
            {
                // Tables are created anew on each call because a DataTable can belong to only one
                // DataSet, and Tables.Add throws for a table already held by another set.
                reCustomerTable = new DataTable("reCustomerTable");
                reObjecTable = new DataTable("reObjecTable");
                reProfEduTable = new DataTable("REBenifitIlluTable");
                // Left unnamed here; it is renamed to REInvestmentOverviewTable once it is filled.
                reInveOverTable = new DataTable();
                reInvestmentGrTable = new DataTable("REInvestmentGrowthTable");
                reRiskAppTable = new DataTable("RERiskAppetiteTable");
                reScenProjectionTable =new DataTable("REScenarioProjectionTable");
                reRecoFundTable = new DataTable("RERecommendedFundTable");
                reCustTable = new DataTable("RECustomerTable");
                reIsObjectiveTable = new DataTable();

                DataMembers ddMembers = new DataMembers();
                DataMember ddMember = new DataMember();

                // To create the table in dataset.
                DataSet reFreedomULIPDataset = new DataSet("REFreedomULIPDataset");

                // Receives every source table from the data access call; the rest of the method
                // reads them by name.
                DataSet processData = new DataSet();

                // Instance of DAL class through Factory.
                iReportObject = CreateDALInstance();
                // Loads all source tables at once. QuotationData row 0 is read below without a row
                // check, so an empty result throws IndexOutOfRangeException, which the catch below
                // wraps.
                processData=iReportObject.ProcessReportDataEx(processparameter,"");

                /*------------------------------------------- Customer Table -------------------------------------------------*/

                FormatCustomerTable();
                // The customer table always holds exactly one row, taken from QuotationData row 0.
                DataRow reCustomerRow= reCustomerTable.NewRow();
               
                reCustomerRow["QuotID"] = processData.Tables["QuotationData"].Rows[0]["QuotID"];
                reCustomerRow["QuotNumb"] = processData.Tables["QuotationData"].Rows[0]["QuotNumb"];
                reCustomerRow["QuotDate"] = processData.Tables["QuotationData"].Rows[0]["QuotDate"];
                // Kept as a DateTime so later steps can use its Year for every calendar and age
                // calculation.
                quotDate = Convert.ToDateTime(processData.Tables["QuotationData"].Rows[0]["QuotDate"]);

                // Convert.ToString returns an empty string for DBNull, so a null gender and an
                // empty gender both end up as a single space.
                if (Convert.ToString(processData.Tables["QuotationData"].Rows[0]["Gender"]) != "")
                {
                    reCustomerRow["CustGend"] = processData.Tables["QuotationData"].Rows[0]["Gender"];
                }
                else
                {
                    reCustomerRow["CustGend"] = " ";
                }

                reCustomerRow["CustName"] = processData.Tables["QuotationData"].Rows[0]["CustName"];

                reCustomerRow["PresAge"] = processData.Tables["QuotationData"].Rows[0]["AGE"];

                // quotAge is kept separately from age, which changes during the projection.
                // SetObjectiveTable needs the unchanged quoted age.
                quotAge = Convert.ToInt32(processData.Tables["QuotationData"].Rows[0]["AGE"]);

                reCustomerRow["ScenID"] = processData.Tables["QuotationData"].Rows[0]["ScenID"];

                // ModeOfPaym goes into the string-typed InveMode column, and the DataRow converts
                // it to text on assignment.
                reCustomerRow["InveMode"] = processData.Tables["QuotationData"].Rows[0]["ModeOfPaym"];
                reCustomerRow["EquiEntryLoad"] = processData.Tables["QuotationData"].Rows[0]["EquiEntrLoad"];
                reCustomerRow["BalaEntryLoad"] = processData.Tables["QuotationData"].Rows[0]["BalaEntrLoad"];
                reCustomerRow["DebtEntryLoad"] = processData.Tables["QuotationData"].Rows[0]["DebtEntrLoad"];

                reCustomerRow["FundReco"] = processData.Tables["QuotationData"].Rows[0]["IsFundReco"];
                reCustomerRow["ScenProj"] = processData.Tables["QuotationData"].Rows[0]["IsMarkScen"];
                // Graphs is always false for this report.
                reCustomerRow["Graphs"] = false;
                reCustomerRow["ModiBy"] = processData.Tables["QuotationData"].Rows[0]["ModiBy"];

                reCustomerTable.Rows.Add(reCustomerRow);

                // Renamed so the report finds it as RECustomerTable; it was created under a
                // different name.
                reCustomerTable.TableName = "RECustomerTable";
                reFreedomULIPDataset.Tables.Add(reCustomerTable);


                /*----------------------------------- REObjective Table----------------------------------*/
                FormatObjectiveTable();
                // One summary row per ObjectiveData row, with no expansion by year.
                // SetObjectiveTable does the per-year expansion further down.
                foreach (DataRow objRow in processData.Tables["ObjectiveData"].Rows)
                {
                    DataRow reObjeRow = reObjecTable.NewRow();
                    // Every row carries the quote year and the customer's present age, whichever
                    // year the goal falls in.
                    reObjeRow["Year"] = quotDate.Year;
                    reObjeRow["YourAge"] = processData.Tables["QuotationData"].Rows[0]["AGE"];
                    reObjeRow["ChildAge"] = objRow["ChilAge"];
                    reObjeRow["ChildName"] = objRow["ChilName"];
                    reObjeRow["ChildGender"] = objRow["ChilGend"];
                    reObjeRow["Objective"] = objRow["Objective"];
                    // Converts the goal's start year into the child's age in that year. Example:
                    // quote year 2020, child now 5, YearFrom 2033 gives 2033 + 5 - 2020 = 18.
                    // ChildAgeTo uses YearTo the same way.
                    reObjeRow["ChildAgeFrom"] = Convert.ToInt32(objRow["YearFrom"]) + Convert.ToInt32(objRow["ChilAge"]) - quotDate.Year;
                    reObjeRow["ChildAgeTo"] = Convert.ToInt32(objRow["YearTo"]) + Convert.ToInt32(objRow["ChilAge"]) - quotDate.Year;
                    reObjeRow["CurrAmount"] = objRow["PresValu"];
                    reObjeRow["FutuAmount"] = objRow["FutuValu"];
                    reObjeRow["Inflation"] = objRow["Inflation"];
                    reObjecTable.Rows.Add(reObjeRow);
                }
                reObjecTable.TableName = "REObjectiveTable";
                reFreedomULIPDataset.Tables.Add(reObjecTable);
                /*----------------------------------- REInvestmentOverview Table----------------------------------*/
                FormatInveOverViewTable();
                // One overview row per objective, carrying its ID, timing, values and annual SIP.
                foreach (DataRow rowObje in processData.Tables["ObjectiveData"].Rows)
                {
                    DataRow overViewRow = reInveOverTable.NewRow();
                    overViewRow["ObjeID"] = rowObje["ObjeID"];
                    overViewRow["ChildName"] = rowObje["ChilName"];
                    overViewRow["Objective"] = rowObje["Objective"];
                    // Period is plain text built by string concatenation, for example "2033 to
                    // 2036".
                    overViewRow["Period"] = rowObje["YearFrom"] + " to " + rowObje["YearTo"];
                    overViewRow["PresValue"] = rowObje["PresValu"];
                    overViewRow["Inflation"] = rowObje["Inflation"];
                    overViewRow["FutuValue"] = rowObje["FutuValu"];
                    overViewRow["SIP"] = rowObje["AnnuSIP"];
                    reInveOverTable.Rows.Add(overViewRow);

                }
                reInveOverTable.TableName = "REInvestmentOverviewTable";

                // The overview section is switched on when any objective exists at all.
                if (reInveOverTable.Rows.Count > 0)
                {
                    InesOverFlow = true;
                }
                reFreedomULIPDataset.Tables.Add(reInveOverTable);

                // Child's marriage on "ObjeId == 0"
                DataRow[] marriRow = processData.Tables["ObjectiveData"].Select("ObjeID=0");
                DataTable objeTable = SetObjectiveTable(marriRow);
                objeTable.TableName = "REMarriageTable";
                marrPathMale = processparameter.Item("MarrMale").Value.ToString();
                marrPathFeMale = processparameter.Item("MarrFeMale").Value.ToString();

                // The gender flags only change when the table has rows. A table holding a male
                // child and a female child sets both flags.
                if (objeTable.Rows.Count > 0)
                {
                    DataRow[] genderRow = objeTable.Select("ChildGend='M'");
                    if (genderRow.Length >= 1)
                    {
                        MarriageEduMale = true;
                    }
                    else
                    {
                        MarriageEduMale = false;
                    }

                    genderRow = objeTable.Select("ChildGend='F'");
                    if (genderRow.Length >= 1)
                    {
                        MarriageEduFeMale = true;
                    }
                    else
                    {
                        MarriageEduFeMale = false;
                    }
                }

                reFreedomULIPDataset.Tables.Add(objeTable);

                // Higher education on "ObjeId == 1"
                DataRow[] highRow = processData.Tables["ObjectiveData"].Select("ObjeID=1");
                // Same pattern as marriage: one expanded table, two image paths, and a male flag
                // and a female flag.
                DataTable highTable = SetObjectiveTable(highRow);
                highPathMale = processparameter.Item("HighEduMale").Value.ToString();
                highPathFeMale = processparameter.Item("HighEduFeMale").Value.ToString();
                highTable.TableName = "REHighEducTable";

                if (highTable.Rows.Count > 0)
                {
                    DataRow[] genRow = highTable.Select("ChildGend='M'");

                    if (genRow.Length >= 1)
                    {
                        HigherEduMale = true;
                    }
                    else
                    {
                        HigherEduMale = false;
                    }

                    genRow = highTable.Select("ChildGend='F'");

                    if (genRow.Length >= 1)
                    {
                        HigherEduFeMale = true;
                    }
                    else
                    {
                        HigherEduFeMale = false;
                    }

                }

                reFreedomULIPDataset.Tables.Add(highTable);

                // Professional education on "ObjeId == 2" ProfEducTable
                DataRow[] profRow = processData.Tables["ObjectiveData"].Select("ObjeID=2");
                // Same pattern again for professional education: expanded rows, two image paths
                // and two gender flags.
                DataTable profTable = SetObjectiveTable(profRow);
                profPathMale = processparameter.Item("ProfEduMale").Value.ToString();
                profPathFeMale = processparameter.Item("ProfEduFeMale").Value.ToString();
                profTable.TableName = "REProfEducTable";

                if (profTable.Rows.Count > 0)
                {
                    DataRow[] genhlRow = profTable.Select("ChildGend='M'");

                    if (genhlRow.Length >= 1)
                    {
                        ProfessionalEduMale = true;
                    }
                    else
                    {
                        ProfessionalEduMale = false;
                    }

                    genhlRow = profTable.Select("ChildGend='F'");
                    if (genhlRow.Length >= 1)
                    {
                        ProfessionalEduFeMale = true;
                    }
                    else
                    {
                        ProfessionalEduFeMale = false;
                    }
                }

                reFreedomULIPDataset.Tables.Add(profTable);

                // Dream vacation on "ObjeId == 3"
                DataRow[] dreamRow = processData.Tables["ObjectiveData"].Select("ObjeID=3");
                // For the dream vacation, dream house and medical goals, one flag covers both
                // genders and only one image path is read.
                DataTable dreamTable = SetObjectiveTable(dreamRow);
                dreamTable.TableName = "REDreaVacaTable";
                if (dreamTable.Rows.Count > 0)
                {
                    DreamVaca = true;
                }
                reFreedomULIPDataset.Tables.Add(dreamTable);
                // Dream house on "ObjeId == 4"
                DataRow[] dreamHRow = processData.Tables["ObjectiveData"].Select("ObjeID=4");
                DataTable dreamHouseTable = SetObjectiveTable(dreamHRow);
                dreamHouseTable.TableName = "REDreaHouseTable";

                if (dreamHouseTable.Rows.Count > 0)
                {
                    DreamHouse = true;
                }
                reFreedomULIPDataset.Tables.Add(dreamHouseTable);

                // Medical expenses on "ObjeId == 5"
                DataRow[] mediRow = processData.Tables["ObjectiveData"].Select("ObjeID=5");
                DataTable mediExpTable = SetObjectiveTable(mediRow);
                mediExpTable.TableName = "REMediExpeTable";

                if (mediExpTable.Rows.Count > 0)
                {
                    MedicalExp = true;
                }

                reFreedomULIPDataset.Tables.Add(mediExpTable);

                // The flags table is given its columns now but filled only after the projection
                // loop.
                FormatREIsObjectiveTable();

                // Takes the first row's AgeFrom and the last row's AgeTo, so the band rows are
                // read in the order they are stored.
                inveStart = Convert.ToInt32(processData.Tables["InvestmentpatternData"].Rows[0]["AgeFrom"]);
                inveEnd = Convert.ToInt32(processData.Tables["InvestmentpatternData"].Rows[processData.Tables["InvestmentpatternData"].Rows.Count - 1]["AgeTo"]);
                year = quotDate.Year;
                // Projection state starts at the quote year and present age; the loop below
                // advances both after each term.
                age = Convert.ToInt32(processData.Tables["QuotationData"].Rows[0]["AGE"]);
                scenID = Convert.ToInt32(processData.Tables["QuotationData"].Rows[0]["ScenID"]);
                equiEntrLoad = Convert.ToDouble(processData.Tables["QuotationData"].Rows[0]["EquiEntrLoad"]);
                balaEntrLoad = Convert.ToDouble(processData.Tables["QuotationData"].Rows[0]["BalaEntrLoad"]);
                debtEntrLoad = Convert.ToDouble(processData.Tables["QuotationData"].Rows[0]["DebtEntrLoad"]);
                modeOfPayment = Convert.ToInt32(processData.Tables["QuotationData"].Rows[0]["ModeOfPaym"]);

                // With mode 0 only term 0 gets money; every later term invests nothing (see
                // GetInvDetails).
                if (modeOfPayment == 0)
                {
                    investTerm = 1;
                }
                // The starting annual amount is taken from FundInvestmentData row 0, which is also
                // the growth row for term 0.
                investAmtTotal = Convert.ToDouble(processData.Tables["FundInvestmentData"].Rows[0]["InstAmou"]);
                FormatInveDetaiTable();
                terms = inveEnd - inveStart;
                // Example: bands 30-45 and 46-55 give terms = 55 - 30 = 25, so the loop below runs
                // 26 times, starting from the present age.
                terms = Convert.ToInt32(processData.Tables["InvestmentpatternData"].Rows[processData.Tables["InvestmentpatternData"].Rows.Count - 1]["AgeTo"]) - Convert.ToInt32(processData.Tables["InvestmentpatternData"].Rows[0]["AgeFrom"]);
                objectiveYear = quotDate.Year;
                FormatScenProjectionTable();
                // PerformanceData and FundInvestmentData are both indexed by term, so each needs
                // at least terms + 1 rows.
                for (term = 0; term <= terms; term++)
                {
                    // GetInvDetails reads term, age, year and objectiveYear from fields. It must run
                    // before they are advanced, so its first row uses the quote year and the
                    // present age.
                    GetInvDetails(processData.Tables["InvestmentpatternData"], processData.Tables["FundInvestmentData"], processData.Tables["ObjectiveData"]);
                    objectiveYear = objectiveYear + 1;
                    year = year + 1;
                    age = age + 1;
                    DataRow reScenPro = reScenProjectionTable.NewRow();
                    // Copies the scenario returns for this projection year straight from
                    // PerformanceData.
                    reScenPro["ProjYear"] = processData.Tables["PerformanceData"].Rows[term]["ProjYear"];
                    reScenPro["Equity"] = processData.Tables["PerformanceData"].Rows[term]["Equity"];
                    reScenPro["Balanced"] = processData.Tables["PerformanceData"].Rows[term]["Balanced"];
                    reScenPro["Debt"] = processData.Tables["PerformanceData"].Rows[term]["Debt"];
                    reScenProjectionTable.Rows.Add(reScenPro);
                }
                reScenProjectionTable.TableName = "REScenarioProjectionTable";
                reFreedomULIPDataset.Tables.Add(reScenProjectionTable);
                /*----------------------------------- REIsObjective Table----------------------------------*/
                DataRow reobjeRow = reIsObjectiveTable.NewRow();
                reobjeRow["InesOverFlow"] = InesOverFlow;
                reobjeRow["ProfessionalEduMale"] = ProfessionalEduMale;
                reobjeRow["ProfessionalEduFeMale"] = ProfessionalEduFeMale;
                reobjeRow["MarriageEduMale"] = MarriageEduMale;
                reobjeRow["MarriageEduFeMale"] = MarriageEduFeMale;
                reobjeRow["HigherEduMale"] = HigherEduMale;
                reobjeRow["HigherEduFeMale"] = HigherEduFeMale;
                reobjeRow["DreamVaca"] = DreamVaca;
                reobjeRow["DreamHouse"] = DreamHouse;
                reobjeRow["MediExp"] = MedicalExp;
                reIsObjectiveTable.Rows.Add(reobjeRow);
                reIsObjectiveTable.TableName = "REIsObjectiveTable";
                reFreedomULIPDataset.Tables.Add(reIsObjectiveTable);
                //To get the path of Main Image from the parameters

                imagePath = processparameter.Item("ImagePath").Value.ToString();

                imageTable = new DataTable("MagicPlanImgTable");
                imageTable.Columns.Add("ThemID", typeof(int));
                imageTable.Columns.Add("Skin", typeof(byte[]));
                imageTable.Columns.Add("Logo1", typeof(byte[]));
                imageTable.Columns.Add("Logo2", typeof(byte[]));

                //To get the data into dataset
                imageTable = ConvertToBinary(imagePath, "", imageTable);

                reFreedomULIPDataset.Tables.Add(imageTable);
                //Marriage images

                MarrTable = new DataTable("MarrTable");
                // Male image goes to Logo1 and female image to Logo2, because the paths are passed
                // in that order.
                MarrTable.TableName = "MarrTable";
                MarrTable.Columns.Add("ThemID", typeof(int));
                MarrTable.Columns.Add("Skin", typeof(byte[]));
                MarrTable.Columns.Add("Logo1", typeof(byte[]));
                MarrTable.Columns.Add("Logo2", typeof(byte[]));

                //To get the data into dataset
                MarrTable = ConvertToBinary(marrPathMale, marrPathFeMale, MarrTable);

                reFreedomULIPDataset.Tables.Add(MarrTable);

                //Professional education images

                ProfEduTable = new DataTable("ProfEduTable");
                ProfEduTable.Columns.Add("ThemID", typeof(int));
                ProfEduTable.Columns.Add("Skin", typeof(byte[]));
                ProfEduTable.Columns.Add("Logo1", typeof(byte[]));
                ProfEduTable.Columns.Add("Logo2", typeof(byte[]));

                //To get the data into dataset
                ProfEduTable = ConvertToBinary(profPathMale, profPathFeMale, ProfEduTable);
                reFreedomULIPDataset.Tables.Add(ProfEduTable);

                //Higher education images
                HighEduTable = new DataTable("HighEduTable");
                HighEduTable.Columns.Add("ThemID", typeof(int));
                HighEduTable.Columns.Add("Skin", typeof(byte[]));
                HighEduTable.Columns.Add("Logo1", typeof(byte[]));
                HighEduTable.Columns.Add("Logo2", typeof(byte[]));

                //To get the data into dataset
                HighEduTable = ConvertToBinary(highPathMale, highPathFeMale, HighEduTable);

                reFreedomULIPDataset.Tables.Add(HighEduTable);

                dreamPath = processparameter.Item("Dream").Value.ToString();

                DreamTable = new DataTable("DreamTable");
                DreamTable.Columns.Add("ThemID", typeof(int));
                DreamTable.Columns.Add("Skin", typeof(byte[]));
                DreamTable.Columns.Add("Logo1", typeof(byte[]));
                DreamTable.Columns.Add("Logo2", typeof(byte[]));

                //To get the data into dataset
                DreamTable = ConvertToBinary(dreamPath, "", DreamTable);
                reFreedomULIPDataset.Tables.Add(DreamTable);

                dreamHousePath = processparameter.Item("DreamHouse").Value.ToString();
                //Dream house images

                DreamHouseTable = new DataTable("DreamHouseImgTable");
                DreamHouseTable.Columns.Add("ThemID", typeof(int));
                DreamHouseTable.Columns.Add("Skin", typeof(byte[]));
                DreamHouseTable.Columns.Add("Logo1", typeof(byte[]));
                DreamHouseTable.Columns.Add("Logo2", typeof(byte[]));

                //To get the data into dataset
                DreamHouseTable = ConvertToBinary(dreamHousePath, "", DreamHouseTable);

                reFreedomULIPDataset.Tables.Add(DreamHouseTable);

                //Medical expenses images

                mediExpPath = processparameter.Item("MediExp").Value.ToString();

                DataTable mediTable = new DataTable("MediExpTable");
                mediTable.Columns.Add("ThemID", typeof(int));
                mediTable.Columns.Add("Skin", typeof(byte[]));
                mediTable.Columns.Add("Logo1", typeof(byte[]));
                mediTable.Columns.Add("Logo2", typeof(byte[]));

                //To get the data into dataset
                mediTable = ConvertToBinary(mediExpPath, "", mediTable);
                reFreedomULIPDataset.Tables.Add(mediTable);
                // Added only now, after the loop has filled it with one row per term.
                reFreedomULIPDataset.Tables.Add(reInvestmentGrTable);

                // Copied because the source table still belongs to processData, and a table cannot
                // sit in two DataSets.
                reRecoFundTable = processData.Tables["RecommendedFundData"].Copy();
                reRecoFundTable.TableName = "RERecommendedFundTable";

                reFreedomULIPDataset.Tables.Add(reRecoFundTable);

                // Copied after the projection loop, so it carries any Equity, Balanced and Debt
                // values GetInvDetails wrote into the last band when a RiskAppeID 4 band exists.
                reRiskAppTable = processData.Tables["InvestmentpatternData"].Copy();
                reRiskAppTable.TableName = "RERiskAppetiteTable";

                reFreedomULIPDataset.Tables.Add(reRiskAppTable);

                //Add DataMember for Main Report.
                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "MainReport";
                ddMember.ReportObjectType = ReportObjectType.MainReport;
                ddMembers.Add(ddMember);


                #region Sub Report Details

                //DataMember Objective
                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "ObjectiveReport.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                //DataMember InveOverFlow
                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "InveOverFlowSubReport.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "ProfessEducation.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "ProfessEducation1.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "Marriage.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "Marriage1.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "HigherEducation.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "HigherEducation1.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                //DataMember Dream                
                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "DreamVacation.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);
                //DataMember ScenarioProjection  
                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "ScenarioProjection.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                //DataMember ScenarioProjectionGraph  
                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "ScenarioProjectionGraph_SubReport.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "DreamzInveDeta.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "AcquiDremHouse.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                //DataMember MediExp  
                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "EmgMediExpe.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);

                //DataMember RecoFund  
                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "RecommondedFundDreamz.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);
                //DataMember InvestmentGrowth
                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "InvestmentGrowthDreamz.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);
                //DataMember RiskAppetite
                ddMember = new DataMember();
                ddMember.DataSource = reFreedomULIPDataset;
                ddMember.ReportName = "RiskAppetiteWealth.rpt";
                ddMember.ReportObjectType = ReportObjectType.SubReport;
                ddMembers.Add(ddMember);
                #endregion
                return ddMembers;
            }
            catch (System.Exception ex)
            {
                // Any failure, including a missing table, column or row, is rethrown as the
                // application's own Exception type carrying ex.ToString(), so the message holds
                // the original type and stack trace text.
                throw new Bralerio.AppServices.Exception.Exception(ex.ToString());
            }
            finally
            {
                // Drops the reference whether the build succeeded or threw.
                iReportObject = null;
            }
        }

        /// <summary>
        /// Get Investment Details
        /// </summary>
        /// <param name="invePatternData"></param>
        private void GetInvDetails(DataTable invePatternData, DataTable fundInvestment, DataTable objectiveTable)
        {
            // New money per asset class for this term. They stay 0 unless the band logic below
            // assigns them.
            double amtEqui = 0.0;
            double amtBala = 0.0;
            double amtDebt = 0.0;
            double amtInves;
            DataTable scenProTable = null;
            DataRow reInveRow = null;
            try
            {
                scenProTable = new DataTable();

                double objeAmount = 0.0;
                string objecName = "";
                double equiEntryLoadAmt = 0.0;
                double balaEntryLoadAmt = 0.0;
                double debtEntryLoadAmt = 0.0;
                double remainInves;
                // Investment beginning balance of the month effectively 

                remainInves = amtInves = investAmtTotal;

                // objectiveYear here holds a calendar year: it starts at quotDate.Year and goes up by
                // one each term. So only objectives whose YearFrom equals the projected year are
                // withdrawn in that year. Their FutuValu amounts are summed into the withdrawal.
                DataRow[] childeRows = objectiveTable.Select("YearFrom=" + objectiveYear);

                foreach (DataRow objeRow in childeRows)
                {
                    // Example: two goals reached this year with FutuValu 500000 and 200000 give a
                    // withdrawal of 700000 from the fund.
                    objeAmount = objeAmount + System.Convert.ToDouble(objeRow["FutuValu"]);
                    remainInves = remainInves - Convert.ToDouble(objeRow["AnnuSIP"]);

                    // Builds the Remarks text, joining entries with " , ". Marriage becomes the
                    // child's name plus "'s Marriage", the two education goals put the child's
                    // name before the objective, and any other goal uses the objective text as it
                    // is.
                    if (objecName != "")
                    {
                        if (Convert.ToString(objeRow["Objective"]) == "Child's Marriage")
                        {
                            objecName = objecName + " , " + objeRow["ChilName"].ToString() + "'s Marriage";
                        }
                        else if (Convert.ToString(objeRow["Objective"]) == "Higher Education Abroad")
                        {
                            objecName = objecName + " , " + objeRow["ChilName"].ToString() + "'s " + objeRow["Objective"].ToString();
                        }
                        else if (Convert.ToString(objeRow["Objective"]) == "Professional Education")
                        {
                            objecName = objecName + " , " + objeRow["ChilName"].ToString() + "'s " + objeRow["Objective"].ToString();
                        }
                        else
                        {
                            objecName = objecName + " , " + objeRow["Objective"].ToString();
                        }
                    }
                    else
                    {
                        if (Convert.ToString(objeRow["Objective"]) == "Child's Marriage")
                        {
                            objecName = objeRow["ChilName"].ToString() + "'s Marriage";
                        }
                        else if (Convert.ToString(objeRow["Objective"]) == "Higher Education Abroad")
                        {
                            objecName = objeRow["ChilName"].ToString() + "'s " + objeRow["Objective"].ToString();
                        }
                        else if (Convert.ToString(objeRow["Objective"]) == "Professional Education")
                        {
                            objecName = objeRow["ChilName"].ToString() + "'s " + objeRow["Objective"].ToString();
                        }
                        else
                        {
                            objecName = objeRow["Objective"].ToString();
                        }
                    }
                }
                // In mode 0, or inside a RiskAppeID 4 band, money goes in only while term <
                // investTerm. Mode 0 sets investTerm to 1, so only term 0 invests; in other modes
                // investTerm is 0, so a RiskAppeID 4 band gets nothing. Because of ||, the band
                // lookup is skipped when the mode is 0.
                if (modeOfPayment == 0 || Convert.ToInt32(invePatternData.Rows[detailsBandIndex]["RiskAppeID"]) == 4)
                {
                    if (term < investTerm)
                    {
                        amtInves = investAmtTotal;
                    }
                    else
                    {
                        amtInves = 0.0;
                        // Zeroes this term's InvestMent and per-class columns. The final step of
                        // this method sets investAmtTotal from remainInves, which was taken before
                        // this zeroing, so the zero applies only to the row written now.
                        investAmtTotal = 0.0;
                    }
                }

                // get the active rows
                reInveRow = reInvestmentGrTable.NewRow();

                // When any band has RiskAppeID 4, the last band's percentages are overwritten with
                // those of the band before it. This edits the passed-in table, runs on every call,
                // and needs at least two band rows.
                DataRow[] drRow = invePatternData.Select("RiskAppeID=4");

                if (drRow.Length != 0)
                {
                    invePatternData.Rows[invePatternData.Rows.Count - 1]["Equity"] = invePatternData.Rows[invePatternData.Rows.Count - 2]["Equity"];
                    invePatternData.Rows[invePatternData.Rows.Count - 1]["Balanced"] = invePatternData.Rows[invePatternData.Rows.Count - 2]["Balanced"];
                    invePatternData.Rows[invePatternData.Rows.Count - 1]["Debt"] = invePatternData.Rows[invePatternData.Rows.Count - 2]["Debt"];
                }

                // detailsBandIndex is a field, so the current band index carries over from one term to
                // the next. It only moves forward, by at most one band per call. It is never reset, so
                // each ProcessData run expects a fresh instance.
                if (!(detailsBandIndex > (invePatternData.Rows.Count - 1)))
                {
                    // Age inside the current band, with both ends inclusive: new money is split by
                    // that band's percentages. Example: 10000 at 60/30/10 gives 6000, 3000 and
                    // 1000.
                    if (age >= Convert.ToInt32(invePatternData.Rows[detailsBandIndex]["AgeFrom"]) && age <= Convert.ToInt32(invePatternData.Rows[detailsBandIndex]["AgeTo"]))
                    {
                        amtEqui = amtInves * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Equity"]) / 100;
                        amtBala = amtInves * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Balanced"]) / 100;
                        amtDebt = amtInves * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Debt"]) / 100;
                    }
                    else
                    {
                        // ProcessData only calls this with term <= terms, so the test always
                        // passes there.
                        if (!(term > terms))
                        {
                            // This step moves to the next band as soon as age leaves the current
                            // one. If age has passed the last band, Rows[detailsBandIndex] is out of
                            // range and the call throws.
                            detailsBandIndex = detailsBandIndex + 1;
                            // The new band gets the same limited-investment rule as at the top of
                            // the method, because that check looked at the old band.
                            if (Convert.ToInt32(invePatternData.Rows[detailsBandIndex]["RiskAppeID"]) == 4)
                            {
                                if (term < investTerm)
                                {
                                    amtInves = investAmtTotal;
                                }
                                else
                                {
                                    amtInves = 0.0;
                                    investAmtTotal = 0.0;
                                }

                            }
                            amtEqui = amtInves * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Equity"]) / 100;
                            amtBala = amtInves * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Balanced"]) / 100;
                            amtDebt = amtInves * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Debt"]) / 100;
                        }
                    }
                    // Rebalances last year's fund value to the current band's mix before new money
                    // is added. Example: 10892.9 at 50/30/20 gives 5446.45, 3267.87 and 2178.58.
                    equiClosBal = openbala * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Equity"]) / 100;
                    balClosBal = openbala * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Balanced"]) / 100;
                    debtClosBal = openbala * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Debt"]) / 100;
                }

                // Entry load is charged on new money only. Example: 6000 of equity at a 2 percent
                // load costs 120.
                equiEntryLoadAmt = amtEqui * (equiEntrLoad / 100);
                balaEntryLoadAmt = amtBala * (balaEntrLoad / 100);
                debtEntryLoadAmt = amtDebt * (debtEntrLoad / 100);
                // Each class becomes its rebalanced balance plus new money, and then the load is
                // taken off.
                amtEqui = equiClosBal + amtEqui;
                amtBala = balClosBal + amtBala;
                amtDebt = debtClosBal + amtDebt;
                amtEqui = amtEqui - equiEntryLoadAmt;
                amtBala = amtBala - balaEntryLoadAmt;
                amtDebt = amtDebt - debtEntryLoadAmt;
                // Growth for Equity, Balanced and Debt
                equiGrowAmount = (amtEqui * Convert.ToDouble(fundInvestment.Rows[term]["Equity"])) / 100;

                balGrowAmount = (amtBala * Convert.ToDouble(fundInvestment.Rows[term]["Balanced"])) / 100;

                debtGrowAmount = (amtDebt * Convert.ToDouble(fundInvestment.Rows[term]["Debt"])) / 100;

                double sum = equiGrowAmount + balGrowAmount + debtGrowAmount;

                // OpenBalance is written before openbala is replaced, so it shows the value
                // carried in from the previous term.
                reInveRow["Year"] = year;
                reInveRow["Age"] = age;
                reInveRow["OpenBalance"] = openbala;
                // Traced from an empty fund: 10000 split 60/30/10, loads of 2/1/0 and growth of
                // 12/9/7 give 5880 + 2970 + 1000 + 1042.9 = 10892.9.
                openbala = amtEqui + amtBala + amtDebt + sum;
                reInveRow["InvestMent"] = investAmtTotal;
                reInveRow["EntryLoad"] = equiEntryLoadAmt + balaEntryLoadAmt + debtEntryLoadAmt;
                // The per-class invested columns use investAmtTotal rather than amtInves, and each
                // subtracts its own class's load.
                reInveRow["EquiInve"] = (investAmtTotal * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Equity"]) / 100) - equiEntryLoadAmt;
                reInveRow["EquiGrow"] = equiGrowAmount;
                // Closing columns split the fund value after growth and before any withdrawal,
                // using the current band's percentages.
                reInveRow["EquiClos"] = openbala * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Equity"]) / 100;
                reInveRow["BalInve"] = (investAmtTotal * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Balanced"]) / 100) - balaEntryLoadAmt;
                reInveRow["BalGrow"] = balGrowAmount;
                reInveRow["BalClos"] = openbala * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Balanced"]) / 100;
                reInveRow["DebtInve"] = (investAmtTotal * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Debt"]) / 100) - debtEntryLoadAmt;
                reInveRow["DebtGrow"] = debtGrowAmount;
                reInveRow["FundValue"] = openbala;
                reInveRow["DebtClos"] = openbala * Convert.ToDouble(invePatternData.Rows[detailsBandIndex]["Debt"]) / 100;

                // On the final term the whole fund is withdrawn, so TotaLiqu ends at 0 whatever
                // goals fall in that year.
                if (term == terms)
                {
                    objeAmount = openbala;
                }

                // The withdrawal reduces the carried value. Nothing clamps it, so goals larger
                // than the fund leave a negative balance that starts the next term.
                openbala = openbala - objeAmount;

                reInveRow["AmountWithDraw"] = objeAmount;
                reInveRow["Remarks"] = objecName;
                reInveRow["TotaLiqu"] = openbala;

                reInvestmentGrTable.Rows.Add(reInveRow);
                // Next term invests this term's amount less the SIPs of the goals reached now.
                investAmtTotal = remainInves;
            }
            catch
            {
                throw;
            }
            finally
            {
                scenProTable = null;
            }
        }

        /// <summary>
        /// To add the columns to the InvestmentDetails
        /// </summary>
        private void FormatInveDetaiTable()
        {
            try
            {
                // Column names must match the ones GetInvDetails writes; assigning to a name that
                // is not here throws ArgumentException.
                reInvestmentGrTable.Columns.Add("Year", typeof(int));
                reInvestmentGrTable.Columns.Add("Age", typeof(int));
                reInvestmentGrTable.Columns.Add("OpenBalance", typeof(double));
                reInvestmentGrTable.Columns.Add("InvestMent", typeof(double));
                reInvestmentGrTable.Columns.Add("EntryLoad", typeof(double));
                reInvestmentGrTable.Columns.Add("EquiInve", typeof(double));
                reInvestmentGrTable.Columns.Add("EquiGrow", typeof(double));
                reInvestmentGrTable.Columns.Add("EquiClos", typeof(double));
                reInvestmentGrTable.Columns.Add("BalInve", typeof(double));
                reInvestmentGrTable.Columns.Add("BalGrow", typeof(double));
                reInvestmentGrTable.Columns.Add("BalClos", typeof(double));
                reInvestmentGrTable.Columns.Add("DebtInve", typeof(double));
                reInvestmentGrTable.Columns.Add("DebtGrow", typeof(double));
                reInvestmentGrTable.Columns.Add("DebtClos", typeof(double));
                reInvestmentGrTable.Columns.Add("FundValue", typeof(double));
                reInvestmentGrTable.Columns.Add("AmountWithDraw", typeof(double));
                reInvestmentGrTable.Columns.Add("TotaLiqu", typeof(double));
                reInvestmentGrTable.Columns.Add("Remarks", typeof(string));
            }
            catch
            {
                throw;
            }
        }

        private void FormatCustomerTable()
        {
            try
            {
                // Schema for the one-row customer table filled in ProcessData. The values are
                // converted to these column types on assignment.
                reCustomerTable.Columns.Add("QuotID", typeof(int));
                reCustomerTable.Columns.Add("QuotNumb", typeof(string));
                reCustomerTable.Columns.Add("QuotDate", typeof(DateTime));
                reCustomerTable.Columns.Add("CustGend", typeof(string));
                reCustomerTable.Columns.Add("CustName", typeof(string));
                reCustomerTable.Columns.Add("PresAge", typeof(int));
                reCustomerTable.Columns.Add("ScenID", typeof(int));
                reCustomerTable.Columns.Add("InveMode", typeof(string));
                reCustomerTable.Columns.Add("EquiEntryLoad", typeof(double));
                reCustomerTable.Columns.Add("BalaEntryLoad", typeof(double));
                reCustomerTable.Columns.Add("DebtEntryLoad", typeof(double));
                reCustomerTable.Columns.Add("FundReco", typeof(bool));
                reCustomerTable.Columns.Add("ScenProj", typeof(bool));
                reCustomerTable.Columns.Add("Graphs", typeof(bool));
                reCustomerTable.Columns.Add("ModiBy", typeof(int));
            }
            catch
            {
                throw;
            }
        }

        private void FormatObjectiveTable()
        {
            try
            {
                // Schema for the per-objective summary rows. CurrAmount and FutuAmount are typed
                // int here, while the expanded goal tables use double.
                reObjecTable.Columns.Add("Year", typeof(int));
                reObjecTable.Columns.Add("YourAge", typeof(int));
                reObjecTable.Columns.Add("ChildAge", typeof(int));
                reObjecTable.Columns.Add("ChildName", typeof(string));
                reObjecTable.Columns.Add("ChildGender", typeof(string));
                reObjecTable.Columns.Add("Objective", typeof(string));
                reObjecTable.Columns.Add("ChildAgeFrom", typeof(int));
                reObjecTable.Columns.Add("ChildAgeTo", typeof(int));
                reObjecTable.Columns.Add("CurrAmount", typeof(int));
                reObjecTable.Columns.Add("FutuAmount", typeof(int));
                reObjecTable.Columns.Add("Inflation", typeof(double));
            }
            catch
            {
                throw;
            }
        }

        private void FormatREIsObjectiveTable()
        {
            try
            {
                // One bool per report switch. ProcessData adds exactly one row after the
                // projection loop.
                reIsObjectiveTable.Columns.Add("InesOverFlow", typeof(bool));
                reIsObjectiveTable.Columns.Add("ProfessionalEduMale", typeof(bool));
                reIsObjectiveTable.Columns.Add("MarriageEduMale", typeof(bool));
                reIsObjectiveTable.Columns.Add("HigherEduMale", typeof(bool));
                reIsObjectiveTable.Columns.Add("ProfessionalEduFeMale", typeof(bool));
                reIsObjectiveTable.Columns.Add("MarriageEduFeMale", typeof(bool));
                reIsObjectiveTable.Columns.Add("HigherEduFemale", typeof(bool));
                reIsObjectiveTable.Columns.Add("DreamVaca", typeof(bool));
                reIsObjectiveTable.Columns.Add("DreamHouse", typeof(bool));
                reIsObjectiveTable.Columns.Add("MediExp", typeof(bool));
            }
            catch
            {
                throw;
            }
        }

        private void FormatInveOverViewTable()
        {
            try
            {
                // Schema for the overview rows, one per objective. Period is text because it joins
                // two years.
                reInveOverTable.Columns.Add("ObjeID", typeof(int));
                reInveOverTable.Columns.Add("ChildName", typeof(string));
                reInveOverTable.Columns.Add("Objective", typeof(string));
                reInveOverTable.Columns.Add("Period", typeof(string));
                reInveOverTable.Columns.Add("PresValue", typeof(double));
                reInveOverTable.Columns.Add("Inflation", typeof(double));
                reInveOverTable.Columns.Add("FutuValue", typeof(double));
                reInveOverTable.Columns.Add("SIP", typeof(double));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns a fresh, unnamed table on each call, so each goal slice in ProcessData gets its
        /// own table to name and add. ChildGend is the column the gender Select filters read.
        /// </summary>
        private DataTable FormatObjectTable()
        {
            DataTable objeTable = null;
            try
            {
                objeTable = new DataTable();
                objeTable.Columns.Add("Year", typeof(int));
                objeTable.Columns.Add("YourAge", typeof(int));
                objeTable.Columns.Add("ChildAge", typeof(int));
                objeTable.Columns.Add("ChildAgeFrom", typeof(int));
                objeTable.Columns.Add("ChildAgeTo", typeof(int));

                objeTable.Columns.Add("ChildName", typeof(string));
                objeTable.Columns.Add("ChildGend", typeof(string));
                objeTable.Columns.Add("CurrAmount", typeof(double));
                objeTable.Columns.Add("FutuAmount", typeof(double));
                objeTable.Columns.Add("Inflation", typeof(double));
            }
            catch
            {
                throw;
            }
            return objeTable;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objeRows"></param>
        /// <returns></returns>
        private DataTable SetObjectiveTable(DataRow[] objeRows)
        {
            // The local shadows the field of the same name, so the field's summary table is left
            // untouched.
            DataTable reObjecTable = null;

            reObjecTable = FormatObjectTable();
            foreach (DataRow objeRow in objeRows)
            {
                // Per-goal counters reset for each source row; parentAge always starts at the
                // quoted age.
                int parentAge = quotAge;
                int childAgeFrom = 0;
                int childAge = 0;
                int currentYear = 0;
                double futuAmount=0;
                // Start and end ages of the child for this goal, worked the same way as in
                // ProcessData's summary rows.
                childAgeFrom = Convert.ToInt32(objeRow["YearFrom"]) + Convert.ToInt32(objeRow["ChilAge"]) - quotDate.Year;
                int childAgeTo = Convert.ToInt32(objeRow["YearTo"]) + Convert.ToInt32(objeRow["ChilAge"]) - quotDate.Year;
                // This works out to YearFrom: quote year + childAgeFrom - ChilAge. Example: 2020 +
                // 18 - 5 = 2033.
                currentYear = quotDate.AddYears(childAgeFrom).Year - Convert.ToInt32(objeRow["ChilAge"]);
                futuAmount = Convert.ToDouble(objeRow["FutuValu"]); ;
                childAge = Convert.ToInt32(objeRow["ChilAge"]);
                // One row per year from childAgeFrom to childAgeTo inclusive; a YearTo before
                // YearFrom gives no rows. Example: ages 18 to 21 give four rows, for years 2033 to
                // 2036.
                for (int i = childAgeFrom; i <= childAgeTo; i++)
                {
                    DataRow reObjeRow = reObjecTable.NewRow();
                    
                    reObjeRow["Year"] = currentYear;
                    reObjeRow["YourAge"] = parentAge;
                    // ChildAge starts at the child's present age, not at childAgeFrom, and YourAge
                    // starts at the parent's quoted age, even in the goal's first year.
                    reObjeRow["ChildAge"] = childAge;                
                    reObjeRow["ChildAgeFrom"] = childAgeFrom;
                    reObjeRow["ChildAgeTo"]= Convert.ToInt32(objeRow["YearTo"]) + Convert.ToInt32(objeRow["ChilAge"]) - quotDate.Year;
                    reObjeRow["ChildName"] = objeRow["ChilName"];
                    reObjeRow["ChildGend"] = objeRow["ChilGend"];
                    Chilgender = Convert.ToString(objeRow["ChilGend"]);
                    reObjeRow["CurrAmount"] = Convert.ToDouble(objeRow["PresValu"]);
                    reObjeRow["FutuAmount"] = futuAmount;
                    reObjeRow["Inflation"] = objeRow["Inflation"];

                    reObjecTable.Rows.Add(reObjeRow);
                    // The parent's age advances every row; the child's only when the objective
                    // gives one.
                    parentAge = parentAge + 1;
                    if (childAge != 0)
                    {                    
                        childAge = childAge + 1;
                    }

                    childAgeFrom = childAgeFrom + 1;
                    // Future amount compounds by the inflation rate each year: 100000 at 8 percent
                    // becomes 108000, then 116640.
                    futuAmount = futuAmount + ((futuAmount * (Convert.ToDouble(objeRow["Inflation"]) / 100)));
                    currentYear = currentYear + 1;

                }
            }
            return reObjecTable;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dateTo"></param>
        /// <param name="quotdate"></param>
        /// <returns></returns>
        private int CalculateAge(string dateTo, string quotdate)
        {
            // Example: dateTo "2035" with a 2020 quote gives 15. A non-numeric dateTo makes
            // Convert.ToInt32 throw FormatException.
            return Convert.ToInt32(dateTo) - Convert.ToInt32(quotDate.Year.ToString());
        }

        private void FormatScenProjectionTable()
        {
            try
            {
                // ProjYear is text, so any label from PerformanceData is kept as given.
                reScenProjectionTable.Columns.Add("ProjYear", typeof(string));
                reScenProjectionTable.Columns.Add("Equity", typeof(double));
                reScenProjectionTable.Columns.Add("Balanced", typeof(double));
                reScenProjectionTable.Columns.Add("Debt", typeof(double));
            }
            catch
            {
                throw;
            }
        }

        private DataTable ConvertToBinary(string firstImageFilePath, string secondImageFilePath, DataTable imagTable)
        {

            // Clone copies the schema and table name but no rows, so the result keeps the caller's
            // table name and columns.
            DataTable imageTable = new DataTable();
            imageTable = imagTable.Clone();
            try
            {
                // No row is added unless the first path is non-empty and exists, so the returned
                // table holds zero or one row.
                if (firstImageFilePath != "" && System.IO.File.Exists(firstImageFilePath))
                {
                    byte[] firstImage = null;
                    byte[] secondImage = null;
                    firstImage = dataLibrary.GetImageFromFile(firstImageFilePath);
                    // File.Exists returns false for an empty or null path, so a missing second
                    // image is skipped without error.
                    if (System.IO.File.Exists(secondImageFilePath))
                    {
                        secondImage = dataLibrary.GetImageFromFile(secondImageFilePath);
                    }

                    // Only Logo1 and, when present, Logo2 are filled; ThemID and Skin stay DBNull.
                    DataRow imageRow = imageTable.NewRow();
                    imageRow["Logo1"] = firstImage;
                    if (secondImageFilePath != "" && secondImage != null)
                    {
                        imageRow["Logo2"] = secondImage;
                    }
                    imageTable.Rows.Add(imageRow);
                }

                return imageTable;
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
        /// Instance of DAL class through Factory.
        /// </summary>
        /// <returns></returns>
        private IProcessReportDataEx CreateDALInstance()
        {
            // The factory is built on the same data library this class holds.
            MFREPreSaleDALFactory dalFactory = null;
            try
            {
                dalFactory = new MFREPreSaleDALFactory(this.dataLibrary);
                // REPreSale.MP selects which implementation the factory returns; that object
                // supplies ProcessReportDataEx to ProcessData.
                return dalFactory.GetMFREPreSaleDALEx(REPreSale.MP);
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }
        #endregion
    }
}
