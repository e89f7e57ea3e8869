/*
 * Builds the data behind a counselling report from one master row plus lists of education costs,
 * loans and dreams fetched through a report data access layer. ProcessData fetches the data set
 * and calls ProcessCounselorData, which fills three derived tables: a needs summary (Counselor1)
 * with inflated future values and discounted present values, a numbered insurance list
 * (Counselor2), and a year-by-year fund table (Counselor3). PerformOtherPlan always runs last
 * inside ProcessCounselorData; it adds fixed provisions and then rolls a fund balance through the
 * years, starting from the summed present values. ProcessData then adds a one-row header table and
 * returns eight report entries that all share the same data set. The tables and scratch rows are
 * instance fields that every call replaces.
 */
using System;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using System.Data;
using Microsoft.VisualBasic;
using Bralerio.AppServices.IBridge.VMGold.MF;
using Bralerio.AppServices.BridgeFactory.VMGold.MF;


namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class CounselorBLMI
    {
        /// <summary>
        /// Needs summary with one row per need: category, period, yearly amount, a descriptive tail
        /// and total future and present values. InitCounselor1 recreates it on every call.
        /// </summary>
        private DataTable Counselor1;
        /// <summary>
        /// Insurance list with one row per cover item, numbered from 1 in the order items are
        /// added. Rows whose Term is "Every Year" are left out of the claim total in ProcessData.
        /// </summary>
        private DataTable Counselor2;
        /// <summary>
        /// Fund-flow table with one row per year from 1 to SuppYear. Description collects the
        /// serial numbers of the items that draw cash that year, for example "1,2,4".
        /// </summary>
        private DataTable Counselor3;
        /// <summary>
        /// One-row header table, built in ProcessData only after the three Counselor tables exist.
        /// </summary>
        private DataTable ConselorOtherInfo;
        /// <summary>
        /// Scratch rows shared by ProcessCounselorData and PerformOtherPlan. Each holds only the
        /// row most recently built or looked up.
        /// </summary>
        private DataRow cons1Row;
        private DataRow cons2Row;
        private DataRow cons3Row;
        /// <summary>
        /// Created on the first ProcessData call and reused on later calls.
        /// </summary>
        private ICalculatorBridgeMI icalculatorBridge;
        /// <summary>
        /// Passed to both the DAL factory and the bridge factory. It stays null when the
        /// parameterless constructor is used.
        /// </summary>
        DataLib dataLib = null;
        private IProcessReportData iProcessReportData = null;
        /// <summary>
        /// Created only while icalculatorBridge is still null, so later calls reuse the factory
        /// from the first call.
        /// </summary>
        CommonLibBridgeFactoryMI commonLibBridgeFactory = null;

        public CounselorBLMI()
        {

        }

        public CounselorBLMI(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }
        /// <summary>
        /// Builds the report DAL once per instance, chosen by the counselor report kind, and keeps
        /// it for later calls.
        /// </summary>
        private void CreateDALInstance()
        {
            if (iProcessReportData == null)
                iProcessReportData = MIREPreSalesDALFactoryMI.GetMIREPreSalesDAL(dataLib, Bralerio.Shared.VMGold.MF.MIREPreSale.CounselorMI);
        }

        /// <summary>
        /// A new table is made on each call. The rate columns receive the raw percentages from the
        /// master row, not the fractions used in the calculations.
        /// </summary>
        private void InitializeConselorOtherInfo()
        {
            ConselorOtherInfo = new DataTable("ConselorOtherInfo");
            ConselorOtherInfo.Columns.Add("PAge", typeof(int));
            ConselorOtherInfo.Columns.Add("RAge", typeof(int));
            ConselorOtherInfo.Columns.Add("AnnIncome", typeof(float));
            ConselorOtherInfo.Columns.Add("IntRate", typeof(float));
            ConselorOtherInfo.Columns.Add("InflRate", typeof(float));
            ConselorOtherInfo.Columns.Add("PensionAvail", typeof(double));
            ConselorOtherInfo.Columns.Add("ClaimAmt", typeof(double));
        }

        /// <summary>This function serves as the Process Data function for the report. 
        /// It creates an instance of the DAL component to retrieve data. The last step is 
        /// to  create DataMembers Collection that contains the collection of DataMember objects.
        /// Each DataMember object is added to the DataMembers Collection referred by variable ReportDatasource.</summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            // Filled only in the success path; on failure the method throws rather than returning.
            DataMembers ReportDatasource = null;
            DataMember dataMember = null;
            DataSet ds = null;

            try
            {
                //Create IProcessReportData Object

                CreateDALInstance();
                // The returned set must contain a CounselorMaster table with at least one row,
                // plus EducationData, LoansData and DreamsData tables. Only row 0 of
                // CounselorMaster is read.
                ds = iProcessReportData.ProcessReportData(parameters);

                //this function wil beccall to generate the new tables
                ProcessCounselorData(ds);

                //Add tables in main dataretrived  
                ds.Tables.Add(Counselor1);
                // The derived tables join the fetched data set so every report entry can bind to
                // them by name. DataTableCollection.Add rejects a table that already belongs to
                // another data set, and the Init methods avoid this by making new tables on each
                // call.
                ds.Tables.Add(Counselor2);
                ds.Tables.Add(Counselor3);

                //=====================================
                //for counseling header details
                InitializeConselorOtherInfo();

                // The single header row combines ages, master-row values and the insurance claim
                // total.
                DataRow drnew = ConselorOtherInfo.NewRow();
                // The same master row that ProcessCounselorData has just read.
                DataRow drmain = ds.Tables["CounselorMaster"].Rows[0];

                //===================================
                if (icalculatorBridge == null)
                    commonLibBridgeFactory = new CommonLibBridgeFactoryMI(dataLib);

                icalculatorBridge = commonLibBridgeFactory.GetCalculatorBridge();
                // Present age comes from the calculator bridge, using today's date and BirtDate.
                // Retiring age adds SuppYear, so 35 with 20 supported years gives 55.
                int presentAge = icalculatorBridge.GetAge(0, false, DateTime.Today.Date, Convert.ToDateTime(drmain["BirtDate"]));
                int retiringAge = presentAge + Convert.ToInt32(drmain["SuppYear"]);

                drnew["PAge"] = presentAge;
                drnew["RAge"] = retiringAge;
                // The rates stay as percentages here; for example, an InteRate of 8 is stored as
                // 8, not 0.08.
                drnew["AnnIncome"] = Convert.ToSingle(drmain["AnnuTakeHome"]);
                drnew["IntRate"] = Convert.ToSingle(drmain["InteRate"]);
                drnew["InflRate"] = Convert.ToSingle(drmain["InflRate"]);
                drnew["PensionAvail"] = Convert.ToSingle(drmain["PensProv"]);
                // Sums Insurance over every Counselor2 row except the hospitalisation and accident
                // covers, which PerformOtherPlan marks "Every Year". The basic-needs and lifestyle
                // rows always match this filter, so Compute never returns DBNull here. For
                // example, rows of 500000 and 300000 plus a yearly 200000 give 800000.
                drnew["ClaimAmt"] = Convert.ToDouble(ds.Tables["Counselor2"].Compute("Sum (Insurance)", "Term <> 'Every Year'"));
                ConselorOtherInfo.Rows.Add(drnew);
                // Marks the new row as unchanged before the table joins the data set.
                ConselorOtherInfo.AcceptChanges();
                ds.Tables.Add(ConselorOtherInfo);

                // Created before the test, so a call that returns normally never returns null.
                ReportDatasource = new DataMembers();
                // ProcessCounselorData always adds the basic-needs, lifestyle and pension rows to
                // Counselor1, so this test holds whenever that call has returned.
                if (ds.Tables["Counselor1"].Rows.Count != 0)
                {
                    //------------------------------------------------------------------------
                    // assigning the dataset to the datamember
                    // setting of main report name
                    dataMember = new DataMember();
                    // Every entry points at the same data set; only the name and the object type
                    // differ. Each name must match a main report or sub-report in the report
                    // design.
                    dataMember.DataSource = ds;
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = ReportObjectType.MainReport;
                    ReportDatasource.Add(dataMember);
                    //------------------------------------------------------------------------
                    // assigning the dataset to the datamember
                    // setting of Family Commitments report name in the desgn template
                    dataMember = new DataMember();
                    dataMember.DataSource = ds;
                    // The three numbered "FamilyCommitments" entries below are separate
                    // sub-reports bound to the same data.
                    dataMember.ReportName = "FamilyCommitments";
                    dataMember.ReportObjectType = ReportObjectType.SubReport;
                    ReportDatasource.Add(dataMember);

                    // assigning the dataset to the datamember
                    // setting of Family Commitments report part 1 name in the desgn template
                    dataMember = new DataMember();
                    dataMember.DataSource = ds;
                    dataMember.ReportName = "FamilyCommitments - 01";
                    dataMember.ReportObjectType = ReportObjectType.SubReport;
                    ReportDatasource.Add(dataMember);

                    // assigning the dataset to the datamember
                    // setting of Family Commitments report part 2 name in the desgn template
                    dataMember = new DataMember();
                    dataMember.DataSource = ds;
                    dataMember.ReportName = "FamilyCommitments - 02";
                    dataMember.ReportObjectType = ReportObjectType.SubReport;
                    ReportDatasource.Add(dataMember);

                    // assigning the dataset to the datamember
                    // setting of Family Commitments report part 3 name in the desgn template
                    dataMember = new DataMember();
                    dataMember.DataSource = ds;
                    dataMember.ReportName = "FamilyCommitments - 03";
                    dataMember.ReportObjectType = ReportObjectType.SubReport;
                    ReportDatasource.Add(dataMember);

                    //------------------------------------------------------------------------
                    // assigning the dataset to the datamember
                    // setting of Insurance Needs report name in the desgn template
                    dataMember = new DataMember();
                    dataMember.DataSource = ds;
                    // "InsNeeds" and "InsNeeds - 01" are two sub-reports over the same tables.
                    dataMember.ReportName = "InsNeeds";
                    dataMember.ReportObjectType = ReportObjectType.SubReport;
                    ReportDatasource.Add(dataMember);
                    //------------------------------------------------------------------------

                    // assigning the dataset to the datamember
                    // setting of Insurance Needs report name in the desgn template
                    dataMember = new DataMember();
                    dataMember.DataSource = ds;
                    dataMember.ReportName = "InsNeeds - 01";
                    dataMember.ReportObjectType = ReportObjectType.SubReport;
                    ReportDatasource.Add(dataMember);
                    //------------------------------------------------------------------------

                    // assigning the dataset to the datamember
                    // setting of Fund Utilization report name in the desgn template
                    dataMember = new DataMember();
                    dataMember.DataSource = ds;
                    // FundUtilization is the last entry, so the collection holds one main report
                    // and seven sub-reports.
                    dataMember.ReportName = "FundUtilization";
                    dataMember.ReportObjectType = ReportObjectType.SubReport;
                    ReportDatasource.Add(dataMember);
                }
            }
            catch (Bralerio.AppServices.Exception.Exception ex)
            {
                // Application exceptions pass upward unchanged. Any other exception is wrapped
                // below with the method name and message, and the original is kept as the inner
                // exception.
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CounselorBL.ProcessData() " + ex.Message, ex);
            }

            return ReportDatasource;
        }

        /// <summary>
        /// Period is a Byte column, so a period above 255 years cannot be stored. Need, FutureValue
        /// and PresentValue hold whole amounts.
        /// </summary>
        private void InitCounselor1()
        {
            Counselor1 = new DataTable("Counselor1");
            Counselor1.Columns.Add("Category", typeof(string));
            Counselor1.Columns.Add("SubCategory", typeof(string));
            Counselor1.Columns.Add("Description", typeof(string));
            Counselor1.Columns.Add("Period", typeof(Byte));
            Counselor1.Columns.Add("Need", typeof(long));
            Counselor1.Columns.Add("TailDesc", typeof(string));
            Counselor1.Columns.Add("FutureValue", typeof(long));
            Counselor1.Columns.Add("PresentValue", typeof(long));
        }

        /// <summary>
        /// SrNo is a Byte column, and its numbering runs across all items: basic needs, lifestyle,
        /// education, loans, dreams and then provisions.
        /// </summary>
        private void InitCounselor2()
        {
            Counselor2 = new DataTable("Counselor2");
            Counselor2.Columns.Add("SrNo", typeof(Byte));
            Counselor2.Columns.Add("Description", typeof(string));
            Counselor2.Columns.Add("Insurance", typeof(long));
            Counselor2.Columns.Add("Term", typeof(string));
        }

        /// <summary>
        /// CashNeeded accumulates every item's cash for that year. OpeningBal, IntOnBal and
        /// ClosingBal stay empty until PerformOtherPlan fills them.
        /// </summary>
        private void InitCounselor3()
        {
            Counselor3 = new DataTable("Counselor3");
            Counselor3.Columns.Add("YearNo", typeof(int));
            Counselor3.Columns.Add("Description", typeof(string));
            Counselor3.Columns.Add("OpeningBal", typeof(long));
            Counselor3.Columns.Add("CashNeeded", typeof(long));
            Counselor3.Columns.Add("IntOnBal", typeof(long));
            Counselor3.Columns.Add("ClosingBal", typeof(long));
        }

        /// <summary>
        /// Reads the master row and the three lists and fills Counselor1, Counselor2 and
        /// Counselor3. It also sums the present values of basic, lifestyle, education and dream
        /// items into the opening fund that PerformOtherPlan rolls forward.
        /// </summary>
        private void ProcessCounselorData(DataSet inputDataSet)
        {
            long curCashNeeded;
            long curPVTot = 0, curFvTot = 0;

            InitCounselor1();
            InitCounselor2();
            InitCounselor3();

            DataRow drmain = inputDataSet.Tables["CounselorMaster"].Rows[0];
            int intSrNo;
            float sglIntRate, sglInflationRate, sglEducaInflationRate;
            long lngOpBalRST3;

            // Master-row rates are percentages, so an InteRate of 8 becomes 0.08 and an InflRate
            // of 5 becomes 0.05.
            sglIntRate = Convert.ToSingle(drmain["InteRate"]) / 100;
            sglInflationRate = Convert.ToSingle(drmain["InflRate"]) / 100;
            sglEducaInflationRate = Convert.ToSingle(drmain["EducInflRate"]) / 100;

            //RST3
            for (int i = 1; i <= Convert.ToInt32(drmain["SuppYear"]); i++)
            {
                // With a zero payment and a present value of -BasiExpe, FV returns
                // BasiExpe*(1+infl)^(i-1), so year 1 is the plain amount. For 100000 at 5%, years
                // 1 to 3 need 100000, 105000 and 110250. Convert.ToInt64 rounds to the nearest
                // whole number.
                curCashNeeded = Convert.ToInt64(Microsoft.VisualBasic.Financial.FV(sglInflationRate
                                            , i - 1, 0, (Convert.ToInt32(drmain["BasiExpe"]) * -1), DueDate.EndOfPeriod));

                curFvTot = curFvTot + curCashNeeded;
                // PV discounts each year's cash back i-1 periods at the interest rate; 105000 due
                // in year 2 at 8% is worth 97222 now. The running sum is the lump needed today to
                // meet every year.
                curPVTot = curPVTot + Convert.ToInt64(Microsoft.VisualBasic.Financial.PV(sglIntRate, i - 1, 0, (curCashNeeded * -1)));

                // Only this loop creates year rows, and it creates them in year order. Later steps
                // find them with Select or walk them in this same order.
                cons3Row = Counselor3.NewRow();
                cons3Row["YearNo"] = i;
                // "1" is the Counselor2 serial of basic needs; later items append ",serial" to
                // this text.
                cons3Row["Description"] = "1";
                cons3Row["CashNeeded"] = curCashNeeded;
                Counselor3.Rows.Add(cons3Row);
            }
            Counselor3.AcceptChanges();

            cons1Row = Counselor1.NewRow();
            cons1Row["Category"] = "F";
            cons1Row["SubCategory"] = "F";
            cons1Row["Description"] = "Basic Family Needs";
            cons1Row["Period"] = drmain["SuppYear"];
            cons1Row["Need"] = drmain["BasiExpe"];
            // The key "taildesc" fills TailDesc because DataRow falls back to a case-insensitive
            // column match when no exact match exists. The keys "srno", "term" and "Closingbal"
            // rely on the same rule. The rate is multiplied back by 100 for display.
            cons1Row["taildesc"] = "p.a. for next " + drmain["SuppYear"] + " years inflating @ " + (sglInflationRate * 100) + " %";
            cons1Row["FutureValue"] = curFvTot;
            cons1Row["PresentValue"] = curPVTot;
            Counselor1.Rows.Add(cons1Row);

            cons2Row = Counselor2.NewRow();
            cons2Row["srno"] = 1;
            cons2Row["Description"] = "Basic Family Needs"; ;
            // The insurance needed for this item is its present value total, the sum required
            // today.
            cons2Row["Insurance"] = curPVTot;
            cons2Row["term"] = drmain["SuppYear"] + " years";
            Counselor2.Rows.Add(cons2Row);
            // The opening fund for the fund-flow table starts from this present value, and each
            // later discounted item adds to it.
            lngOpBalRST3 = curPVTot;

            // Reset so that the lifestyle totals do not include the basic-needs figures.
            curFvTot = 0;
            curPVTot = 0;
            //RST4 - LifestyleExpe
            for (int i = 1; i <= Convert.ToInt32(drmain["SuppYear"]); i++)
            {
                curCashNeeded = Convert.ToInt64(Microsoft.VisualBasic.Financial.FV(sglInflationRate, i - 1, 0
                                            , (Convert.ToInt32(drmain["LifeStylExpe"]) * -1), DueDate.EndOfPeriod));

                curFvTot = curFvTot + curCashNeeded;
                curPVTot = curPVTot + Convert.ToInt64(Microsoft.VisualBasic.Financial.PV(sglIntRate, i - 1, 0, (curCashNeeded * -1)));

                // This loop covers the same 1 to SuppYear range as the basic loop, so the row for
                // year i always exists and indexing [0] is valid.
                cons3Row = Counselor3.Select("YearNo = " + i)[0];
                cons3Row["Description"] = cons3Row["Description"] + ",2";
                // Adds this year's lifestyle cash to the basic cash; for example, 105000 plus
                // 52500 gives 157500.
                cons3Row["CashNeeded"] = Convert.ToDouble(cons3Row["CashNeeded"]) + curCashNeeded;
                Counselor3.AcceptChanges();
            }

            cons1Row = Counselor1.NewRow();
            cons1Row["Category"] = "F";
            cons1Row["SubCategory"] = "F";
            cons1Row["Description"] = "Lifestyle Maintenance Needs";
            cons1Row["Period"] = drmain["SuppYear"];
            cons1Row["Need"] = drmain["LifeStylExpe"];
            cons1Row["taildesc"] = "p.a. for next " + drmain["SuppYear"] + " years inflating @ " + (sglInflationRate * 100) + " %";
            cons1Row["FutureValue"] = curFvTot;
            cons1Row["PresentValue"] = curPVTot;
            Counselor1.Rows.Add(cons1Row);

            cons2Row = Counselor2.NewRow();
            cons2Row["srno"] = 2;
            cons2Row["Description"] = "Lifestyle Maintenance Needs"; ;
            cons2Row["Insurance"] = curPVTot;
            cons2Row["term"] = drmain["SuppYear"] + " years";
            Counselor2.Rows.Add(cons2Row);

            //Sum up insurance value
            lngOpBalRST3 = lngOpBalRST3 + curPVTot;

            // Serials 1 and 2 are taken. Education, loans and dreams continue from 3 in that
            // order, and PerformOtherPlan numbers the provisions after them.
            intSrNo = 3;

            // When all three lists are empty, numbering passes straight to PerformOtherPlan at
            // serial 3. Otherwise the lists are processed first and the final serial is passed on.
            if (inputDataSet.Tables["EducationData"].Rows.Count == 0 && inputDataSet.Tables["LoansData"].Rows.Count == 0 && inputDataSet.Tables["DreamsData"].Rows.Count == 0)
            {
                PerformOtherPlan(drmain, intSrNo, sglInflationRate, sglIntRate, lngOpBalRST3, curPVTot, curFvTot);
            }
            else
            {
                //Education Data
                foreach (DataRow drEducation in inputDataSet.Tables["EducationData"].Rows)
                {
                    // Each education item gets its own totals, which become its Counselor1 values
                    // and Counselor2 insurance.
                    curFvTot = 0;
                    curPVTot = 0;
                    // An education item lasting longer than SuppYear years has no year row for its
                    // later years. They still add to the need, but not to the fund flow.
                    for (int j = 1; j <= Convert.ToInt32(drEducation["YearRema"]); j++)
                    {
                        // Uses the education inflation rate instead of general inflation. With a
                        // zero payment, BegOfPeriod does not change FV, so the year-j cost is
                        // Amount*(1+e)^(j-1); for example, 50000 at 10% needs 55000 in year 2.
                        curCashNeeded = Convert.ToInt64(Microsoft.VisualBasic.Financial.FV(sglEducaInflationRate
                                , j - 1, 0, (Convert.ToInt32(drEducation["Amount"]) * -1), DueDate.BegOfPeriod));

                        curFvTot = curFvTot + curCashNeeded;
                        curPVTot = curPVTot + Convert.ToInt64(Microsoft.VisualBasic.Financial.PV(sglIntRate, j - 1, 0, curCashNeeded * -1));

                        // The item's serial is appended to the Description of every year in which
                        // it draws cash.
                        if (Counselor3.Select("YearNo = " + j).Length != 0)
                        {
                            cons3Row = Counselor3.Select("YearNo = " + j)[0];
                            cons3Row["Description"] = cons3Row["Description"] + "," + intSrNo;
                            cons3Row["CashNeeded"] = Convert.ToDouble(cons3Row["CashNeeded"]) + curCashNeeded;
                            Counselor3.AcceptChanges();
                        }
                    }

                    cons1Row = Counselor1.NewRow();
                    cons1Row["Category"] = "F";
                    cons1Row["SubCategory"] = "F";
                    cons1Row["Description"] = "Education Expenses of " + drEducation["Description"];
                    // Period is the item's own remaining years, not SuppYear.
                    cons1Row["Period"] = drEducation["YearRema"]; ;
                    cons1Row["Need"] = drEducation["Amount"];
                    cons1Row["taildesc"] = "p.a. for next " + drEducation["YearRema"] + " years inflating @ " + (sglEducaInflationRate * 100) + " %";
                    cons1Row["FutureValue"] = curFvTot;
                    cons1Row["PresentValue"] = curPVTot;
                    Counselor1.Rows.Add(cons1Row);

                    cons2Row = Counselor2.NewRow();
                    cons2Row["srno"] = intSrNo;
                    cons2Row["Description"] = "Education Expenses of " + drEducation["Description"]; ;
                    cons2Row["Insurance"] = curPVTot;
                    cons2Row["term"] = drEducation["YearRema"] + " years";
                    Counselor2.Rows.Add(cons2Row);

                    //Sum up insurance value
                    lngOpBalRST3 = lngOpBalRST3 + curPVTot;
                    intSrNo = intSrNo + 1;
                }

                //Loans
                foreach (DataRow drLoans in inputDataSet.Tables["LoansData"].Rows)
                {
                    cons1Row = Counselor1.NewRow();
                    cons1Row["Category"] = "F";
                    cons1Row["SubCategory"] = "L";
                    cons1Row["Description"] = "Repayment of " + drLoans["Description"];
                    cons1Row["Period"] = drLoans["YearRema"]; ;
                    cons1Row["Need"] = drLoans["Amount"];
                    cons1Row["taildesc"] = "to be repaid in the next " + drLoans["YearRema"] + " years";
                    cons1Row["FutureValue"] = drLoans["Amount"];
                    cons1Row["PresentValue"] = drLoans["Amount"];
                    Counselor1.Rows.Add(cons1Row);

                    cons2Row = Counselor2.NewRow();
                    cons2Row["srno"] = intSrNo;
                    cons2Row["Description"] = "Repayment of " + drLoans["Description"];
                    cons2Row["Insurance"] = drLoans["Amount"];
                    cons2Row["term"] = drLoans["YearRema"] + " years";
                    Counselor2.Rows.Add(cons2Row);
                    intSrNo++;
                }

                //Dreams Data
                foreach (DataRow drDreams in inputDataSet.Tables["DreamsData"].Rows)
                {
                    curFvTot = 0;
                    curPVTot = 0;

                    // A dream is one payment due in year YearRema, inflated over YearRema-1
                    // periods and discounted back over the same periods. For example, 200000 due
                    // in year 3 at 5% inflation and 8% interest gives 220500 and 189043. A
                    // YearRema of 1 leaves the amount unchanged.
                    curFvTot = Convert.ToInt64(Microsoft.VisualBasic.Financial.FV(sglInflationRate
                                        , Convert.ToInt32(drDreams["YearRema"]) - 1, 0, Convert.ToDouble(drDreams["Amount"]) * -1, DueDate.EndOfPeriod));

                    curPVTot = Convert.ToInt64(Microsoft.VisualBasic.Financial.PV(sglIntRate
                                        , Convert.ToInt32(drDreams["YearRema"]) - 1, 0, (curFvTot * -1)));

                    // The cash lands only in the year the dream falls due, and only when that year
                    // lies within SuppYear.
                    if (Counselor3.Select("YearNo = " + Convert.ToInt32(drDreams["YearRema"])).Length != 0)
                    {
                        cons3Row = Counselor3.Select("YearNo = " + Convert.ToInt32(drDreams["YearRema"]))[0];
                        cons3Row["Description"] = cons3Row["Description"] + "," + intSrNo;
                        cons3Row["CashNeeded"] = Convert.ToDouble(cons3Row["CashNeeded"]) + curFvTot;
                        Counselor3.AcceptChanges();
                    }

                    cons1Row = Counselor1.NewRow();
                    // Category D with a blank tail separates dreams from family needs (F) and
                    // provisions (P).
                    cons1Row["Category"] = "D";
                    cons1Row["SubCategory"] = " ";
                    cons1Row["Description"] = drDreams["Description"];
                    cons1Row["Period"] = drDreams["YearRema"];
                    cons1Row["Need"] = drDreams["Amount"];
                    cons1Row["taildesc"] = " ";
                    cons1Row["FutureValue"] = curFvTot;
                    cons1Row["PresentValue"] = curPVTot;
                    Counselor1.Rows.Add(cons1Row);

                    cons2Row = Counselor2.NewRow();
                    cons2Row["srno"] = intSrNo;
                    cons2Row["Description"] = drDreams["Description"];
                    cons2Row["Insurance"] = curPVTot;
                    cons2Row["term"] = drDreams["YearRema"] + " years";
                    Counselor2.Rows.Add(cons2Row);

                    //Sum up insurance value
                    lngOpBalRST3 = lngOpBalRST3 + curPVTot;
                    intSrNo++;
                }

                PerformOtherPlan(drmain, intSrNo, sglInflationRate, sglIntRate, lngOpBalRST3, curPVTot, curFvTot);
            }
        }

        /// <summary>
        /// Adds the emergency, running-credit, final-expense and pension rows, then the two yearly
        /// covers, continuing the serial from bytSrNo. Finally it rolls lngOpBalRST3, the summed
        /// present values, through the fund-flow years. None of the rows added here changes the
        /// opening fund or any year's cash.
        /// </summary>
        private void PerformOtherPlan(DataRow counselorRow, int bytSrNo, float sglInflationRate, float sglIntRate, double lngOpBalRST3, double lngPVTot, double lngFVTot)
        {
            //RST5 - EmerExpe

            if (counselorRow["EmerExpe"] != System.DBNull.Value)
            {
                // Emergency provision is added only when the value is present and positive. Need,
                // future value, present value and insurance all equal the entered amount.
                if (Convert.ToDouble(counselorRow["EmerExpe"]) > 0)
                {
                    cons1Row = Counselor1.NewRow();
                    cons1Row["Category"] = "P";
                    cons1Row["SubCategory"] = " ";
                    cons1Row["Description"] = "Provision for Emergency / Unforeseen contingencies";
                    cons1Row["Need"] = counselorRow["EmerExpe"];
                    cons1Row["FutureValue"] = counselorRow["EmerExpe"];
                    cons1Row["PresentValue"] = counselorRow["EmerExpe"];
                    Counselor1.Rows.Add(cons1Row);

                    cons2Row = Counselor2.NewRow();
                    cons2Row["srno"] = bytSrNo;
                    cons2Row["Description"] = "Provision for Emergency / Unforeseen contingencies";
                    cons2Row["Insurance"] = counselorRow["EmerExpe"];
                    cons2Row["term"] = "Whole Life";
                    Counselor2.Rows.Add(cons2Row);

                    bytSrNo++;
                }
            }

            //RST6 - RunnCred
            if (Convert.ToDouble(counselorRow["RunnCred"]) > 0)
            {
                cons1Row = Counselor1.NewRow();
                cons1Row["Category"] = "F";
                cons1Row["SubCategory"] = "L";
                cons1Row["Description"] = "Repayment of Running Credit";
                cons1Row["Need"] = counselorRow["RunnCred"];
                cons1Row["FutureValue"] = counselorRow["RunnCred"];
                cons1Row["PresentValue"] = counselorRow["RunnCred"];
                Counselor1.Rows.Add(cons1Row);

                cons2Row = Counselor2.NewRow();
                cons2Row["srno"] = bytSrNo;
                cons2Row["Description"] = "Repayment of Running Credit";
                cons2Row["Insurance"] = counselorRow["RunnCred"];
                cons2Row["term"] = "Whole Life";
                Counselor2.Rows.Add(cons2Row);

                bytSrNo++;
            }

            //RST7 - FinaExpe
            if (counselorRow["FinaExpe"] != System.DBNull.Value)
            {
                // Final expenses follow the same rule as emergency provision: added only when
                // present and positive, at face value.
                if (Convert.ToDouble(counselorRow["FinaExpe"]) > 0)
                {
                    cons1Row = Counselor1.NewRow();
                    cons1Row["Category"] = "P";
                    cons1Row["SubCategory"] = " ";
                    cons1Row["Description"] = "Provision for Final expenses";
                    cons1Row["Need"] = counselorRow["FinaExpe"];
                    cons1Row["FutureValue"] = counselorRow["FinaExpe"];
                    cons1Row["PresentValue"] = counselorRow["FinaExpe"];
                    Counselor1.Rows.Add(cons1Row);

                    cons2Row = Counselor2.NewRow();
                    cons2Row["srno"] = bytSrNo;
                    cons2Row["Description"] = "Provision for Final expenses";
                    cons2Row["Insurance"] = counselorRow["FinaExpe"];
                    cons2Row["term"] = "Whole Life";
                    Counselor2.Rows.Add(cons2Row);

                    bytSrNo++;
                }
            }

            //RST8 - PensProv
            lngFVTot = 0;

            // The pension is inflated over SuppYear-1 periods; 10000 at 5% over 20 years gives
            // 25270. The row keeps PensProv as its present value and the inflated figure as its
            // future value. No Counselor2 row is added for the pension.
            lngFVTot = Convert.ToInt64(Microsoft.VisualBasic.Financial.FV(sglInflationRate, Convert.ToInt32(counselorRow["SuppYear"]) - 1, 0, Convert.ToDouble(counselorRow["PensProv"]) * (-1), DueDate.EndOfPeriod));
            cons1Row = Counselor1.NewRow();
            cons1Row["Category"] = "P";
            cons1Row["SubCategory"] = " ";
            cons1Row["Description"] = "Pension on retirement";
            cons1Row["Period"] = counselorRow["SuppYear"];
            cons1Row["Need"] = counselorRow["PensProv"];
            cons1Row["taildesc"] = "p.m. (Future value of this amount would be Rs." + lngFVTot + " after " + Convert.ToInt32(counselorRow["SuppYear"]) + " years)";
            cons1Row["FutureValue"] = lngFVTot;
            cons1Row["PresentValue"] = counselorRow["PensProv"];
            Counselor1.Rows.Add(cons1Row);

            cons2Row = Counselor2.NewRow();
            cons2Row["srno"] = bytSrNo;
            // The hospitalisation and accident covers use the Term "Every Year", the exact text
            // that ProcessData's claim filter excludes, so they are listed but not summed.
            cons2Row["Description"] = "Protection against Hospitalisation";
            cons2Row["Insurance"] = counselorRow["MediProt"];
            cons2Row["term"] = "Every Year";
            Counselor2.Rows.Add(cons2Row);
            // The accident row takes the next serial and is the last item numbered.
            bytSrNo++;

            cons2Row = Counselor2.NewRow();
            cons2Row["srno"] = bytSrNo;
            cons2Row["Description"] = "Protection against Accident calamity";
            cons2Row["Insurance"] = counselorRow["AcciProt"];
            cons2Row["term"] = "Every Year";
            Counselor2.Rows.Add(cons2Row);


            // Walks the year rows in insertion order, which is year order. Interest is earned on
            // what remains after paying the year's cash, and the closing balance opens the next
            // year. For example, an opening of 1000000 with 150000 cash needed at 0.08 earns 68000
            // and closes at 918000. Math.Round rounds halves to even.
            foreach (DataRow drRST in this.Counselor3.Rows)
            {
                drRST["OpeningBal"] = lngOpBalRST3;
                drRST["IntOnBal"] = Math.Round((lngOpBalRST3 - Convert.ToDouble(drRST["CashNeeded"])) * sglIntRate, 0);
                drRST["Closingbal"] = Math.Round(lngOpBalRST3 - Convert.ToDouble(drRST["CashNeeded"]) + Convert.ToDouble(drRST["IntOnBal"]), 0);
                lngOpBalRST3 = Convert.ToDouble(drRST["Closingbal"]);
            }
            // Marks the filled balances as unchanged before ProcessData adds the table to the data
            // set.
            Counselor3.AcceptChanges();
        }

    }
}
