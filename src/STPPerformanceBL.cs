using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared;


namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Class related to STP Performance Report 
    /// </summary>

    public class STPPerformanceBL
    {
        #region "Constants"

        /// <summary>
        /// Column index of the NAV value in a row of the NAVTable returned for a PERIOD_DATE query.
        /// </summary>
        private const byte NAV = 0;
        private const byte DATE = 1;
        /// <summary>
        /// Column indexes into the first row of LatestNAVTable: the NAV itself and the date it
        /// applies to.
        /// </summary>
        private const byte LATEST_NAV = 0;
        private const byte LATEST_NAVDATE = 1;
        /// <summary>
        /// LATESTNAV, PERIOD_DATE and DIVIDENDS are the TYPE values passed to ProcessReportData,
        /// each selecting a different query: latest NAV, NAV for a date, and dividends for a date
        /// range.
        /// </summary>
        private const byte LATESTNAV = 1;
        private const byte PERIOD_DATE = 2;
        private const byte DIVIDENDS = 3;
        /// <summary>
        /// Values of the WITHDRAWAL_FROM parameter. With market value (1), a transfer that drives
        /// the remaining invested amount below zero is still allowed while units remain, and the
        /// amount is set to 0. With invested amount (0), the source fund's plan stops at that
        /// point.
        /// </summary>
        private const byte WITHDRAWAL_FROM_INVESTED_AMOUNT = 0;
        private const byte WITHDRAWAL_FROM_MARKET_VALUE = 1;

        #endregion

        #region "Variables"
        /// <summary>
        /// Handed to the DAL factory each time CreateDALInstance builds a data-access object.
        /// </summary>
        private DataLib dataLibrary = null;

        private const char FREQUENCY_HALF_YEARLY = 'H';
        private const char FREQUENCY_MONTHLY = 'M';
        private const char FREQUENCY_QUARTERLY = 'Q';
        private const char FREQUENCY_YEARLY = 'Y';
        private const char FREQUENCY_WEEKLY = 'W';

        /// <summary>
        /// One of the FREQUENCY_ codes. GetData throws for any other character.
        /// </summary>
        private char frequency;

        //variable used for the calulation
        private int fundID = 0;
        /// <summary>
        /// Installment counter shared by GetData's loops and both row builders. The builders read
        /// it to choose the dividend window and set it to numberOfInstallment to end a plan early.
        /// </summary>
        private int i = 0;
        private decimal load = 0;
        private decimal totalUnits = 0;
        private decimal unitsClosingBalance = 0;
        private decimal sumInstallmentAmount = 0;
        private decimal dividends = 0;
        private decimal sumDividends = 0;
        private DataTable tempSIPDataTable = null;
        private DataTable swpDataTable = null;
        private DataTable swpGraphDt = null;
        private DataSet dividendDataSet = null;
        private DataSet sipDataSet = null;
        /// <summary>
        /// Months to step between transfer dates: 1, 3, 6 or 12, or 0 for weekly, where 7 days are
        /// added instead. The row builders temporarily set it to 1 on the opening pass.
        /// </summary>
        private byte monthsCount = 0;
        /// <summary>
        /// The frequency's step, saved so that it can be restored after the builders override
        /// monthsCount for the opening pass.
        /// </summary>
        private byte monthsCountCopy = 0;
        private ProcessParameters paramDividend = null;
        private DateTime dividendRecordDate = new DateTime(1900, 1, 1);
        /// <summary>
        /// Passed into GetData and stored. The reported XIRR values are computed from the
        /// XIRRValues lists instead.
        /// </summary>
        private decimal xirr = 0;
        private decimal installmentAmount = 0;
        private decimal latestNAV = 0;


        //start date
        private DateTime startDate = new DateTime(1900, 01, 01);
        /// <summary>
        /// First transfer date, from STARTDATE. The schedule itself begins at fromDate with the
        /// opening row, then jumps here for the first transfer.
        /// </summary>
        private DateTime startDateCopy = new DateTime(1900, 01, 01);
        /// <summary>
        /// Next date after the source fund's last transfer. The receiving-fund builder only writes
        /// rows dated strictly before it, so ProcessData keeps it across the reset between the two
        /// runs.
        /// </summary>
        private DateTime LastFromDate = new DateTime(1900, 01, 01);

        //end date
        private DateTime endDate = new DateTime(1900, 01, 01);

        //Initial Investment
        private decimal initialAmount = 0;
        /// <summary>
        /// Remaining invested amount. It starts at INITIAL_AMOUNT and drops by one installment per
        /// transfer; for example, 10000 with installments of 3000 gives 7000, 4000, 1000, then
        /// -2000.
        /// </summary>
        private decimal calculatedAmount = 0;

        //Withdrawal Amount
        private decimal withdrawals = 0;
        private decimal sumOfMarketValue = 0;
        private decimal marketValue = 0;

        private decimal calcAmount = 0;
        /// <summary>
        /// Closing units of the last accepted row times the latest NAV, rounded to whole units of
        /// currency. ProcessData adds it as the final cash flow for XIRR and reports it as the
        /// market value.
        /// </summary>
        private decimal closingBalanceMarketValue = 0;
        /// <summary>
        /// Snapshot of withdrawals taken only when a row is accepted. The installment added to
        /// withdrawals on a pass that then stops the plan is therefore left out of the reported
        /// figure.
        /// </summary>
        private decimal copyWithDrawals = 0;

        //from date
        private DateTime fromDate = new DateTime(1900, 01, 01);

        //NAV Variables
        private DateTime latestNAVDate = new DateTime(1900, 01, 01);

        //withdrawal from options
        private byte withdrawalFrom = 0;

        /// <summary>
        /// Data-access object, created by CreateDALInstance and set to null again in the finally
        /// blocks of ProcessData and GetData.
        /// </summary>
        private IProcessReportData iProcessReportData = null;
        /// <summary>
        /// Cash-flow lists for XIRR: source fund only, receiving fund only, and both together. They
        /// are created with the instance and only appended to.
        /// </summary>
        XIRRValues xirrValuesFrm = new XIRRValues();
        XIRRValues xirrValuesTo = new XIRRValues();
        XIRRValues xirrValuesTotal = new XIRRValues();

        DateTime dividendRecordDateCopy = new DateTime(1900, 01, 01);

        //record count
        int recordCount = 0;

        //No of Installment amount
        int numberOfInstallment = 0;

        /// <summary>
        /// Index of the next graph row. It is not reset between the source and receiving runs, so
        /// the receiving fund's graph points continue the numbering.
        /// </summary>
        int j = 0;

        /// <summary>
        /// Set once the source plan stops early in end-date mode; after that GetData no longer
        /// overwrites LastFromDate with later returned dates.
        /// </summary>
        bool LastFromDateAssign = false;

        #endregion

        #region "Constructors"

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataLib"></param>
        public STPPerformanceBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion

        #region "Public Methods"

        /// <summary>
        /// process data
        /// </summary>
        /// <param name="processParameters"></param>
        /// <returns></returns>
        public DataMembers ProcessData(ProcessParameters processParameters)
        {
            DataTable dataTable = null;
            // Stays empty, and is returned empty, unless the receiving fund produced rows; only
            // then are the report members added.
            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();
            Bralerio.Shared.Financial objFinancial = null;


            ProcessParameters dividendParameters = null;
            decimal fromFundDividends = 0;
            decimal toFundDividends = 0;




            try
            {
                objFinancial = new Bralerio.Shared.Financial();
                iProcessReportData = CreateDALInstance();


                #region "Fill data into variables"
              
                // The source fund is FUNDID/FUND and the receiving fund is ToFUNDID/ToFUND.
                fundID = Convert.ToInt32(processParameters.Item("FUNDID").Value);
                int toFundID = Convert.ToInt32(processParameters.Item("ToFUNDID").Value);
                string toFundName = Convert.ToString(processParameters.Item("ToFUND").Value);
                string fromFundName = Convert.ToString(processParameters.Item("FUND").Value);
                
                //calculating uding the fund id
                startDate = startDateCopy = Convert.ToDateTime(processParameters.Item("STARTDATE").Value);
                fromDate = Convert.ToDateTime(processParameters.Item("FROMDATE").Value);
                frequency = Convert.ToChar(processParameters.Item("FREQUENCY").Value);
                numberOfInstallment = Convert.ToInt32(processParameters.Item("NUMBER_OF_INSTALLMENT").Value);

                installmentAmount = Convert.ToDecimal(processParameters.Item("INSTALLMENT_AMOUNT").Value);
                xirr = Convert.ToDecimal(processParameters.Item("XIRR").Value);
                sumDividends = Convert.ToDecimal(processParameters.Item("DIVIDENDS").Value);
                // ENDDATE of 1 Jan 1900 means no end date; GetData then schedules by
                // NUMBER_OF_INSTALLMENT instead.
                endDate = Convert.ToDateTime(processParameters.Item("ENDDATE").Value);
                initialAmount = Convert.ToDecimal(processParameters.Item("INITIAL_AMOUNT").Value);
                withdrawalFrom = Convert.ToByte(processParameters.Item("WITHDRAWAL_FROM").Value);

                string FrmTO = Convert.ToString(processParameters.Item("FrmTO").Value);

                // The returned dataset holds SIPTable and SWPGraph, but only when they have rows.
                // GetData also leaves closingBalanceMarketValue, copyWithDrawals, sumDividends and
                // latestNAVDate set for this fund.
                DataSet fromFundDataSet = GetData(fundID, startDateCopy, fromDate, frequency, numberOfInstallment, installmentAmount, xirr, sumDividends, endDate, initialAmount, withdrawalFrom, "From");

                // Kept because sumDividends is zeroed and reused by the receiving fund's run.
                fromFundDividends = sumDividends;

                
                // The remaining holding is valued at the latest NAV date as a final positive cash
                // flow. XIRR then weighs the initial outlay against withdrawals, dividends and
                // that residual value.
                xirrValuesFrm.Add(new XIRRValue(latestNAVDate, Convert.ToDouble(closingBalanceMarketValue)));
                xirrValuesTotal.Add(new XIRRValue(latestNAVDate, Convert.ToDouble(closingBalanceMarketValue)));

                // These parameter items serve as output fields: the caller reads the computed
                // figures from the same collection it passed in.
                processParameters.Item("XIRR").Value =  Math.Round(objFinancial.XIRR(xirrValuesFrm),2);
                processParameters.Item("DIVIDENDS").Value = sumDividends;
                processParameters.Item("MARKET_VALUE").Value = closingBalanceMarketValue;
                processParameters.Item("WITHDRAWALS").Value = copyWithDrawals;
                // Absolute return in percent: (market value + withdrawals + dividends) / initial
                // amount - 1, times 100. For example, initial 100000, market value 60000,
                // withdrawals 50000 and dividends 2000 give 12. INITIAL_AMOUNT must be nonzero,
                // since decimal division by zero throws.
                processParameters.Item("ABS_RETURN").Value = (((closingBalanceMarketValue + copyWithDrawals + sumDividends) / initialAmount) - 1) * 100; ;



                // The receiving fund's run accumulates into the same fields, so the per-fund
                // totals are zeroed first. LastFromDate, latestNAVDate and j are left as they are,
                // and the zeroed xirr and sumDividends are what the second GetData call receives.
                load = 0;
                totalUnits = 0;
                unitsClosingBalance = 0;
                sumInstallmentAmount = 0;
                dividends = 0;
                sumDividends = 0;
                xirr = 0;
                installmentAmount = 0;
                latestNAV = 0;
                initialAmount = 0;
                calculatedAmount = 0;
                withdrawals = 0;
                sumOfMarketValue = 0;
                marketValue = 0;
                calcAmount = 0;
                closingBalanceMarketValue = 0;
                copyWithDrawals = 0;

                {
                    // The source run overwrote these fields: startDate advanced, and
                    // numberOfInstallment holds the computed count in end-date mode. Re-reading
                    // them makes the receiving run start from the same dates and take the same
                    // scheduling branch.
                    startDate = startDateCopy = Convert.ToDateTime(processParameters.Item("STARTDATE").Value);
                    fromDate = Convert.ToDateTime(processParameters.Item("FROMDATE").Value);
                    frequency = Convert.ToChar(processParameters.Item("FREQUENCY").Value);
                    numberOfInstallment = Convert.ToInt32(processParameters.Item("NUMBER_OF_INSTALLMENT").Value);

                    installmentAmount = Convert.ToDecimal(processParameters.Item("INSTALLMENT_AMOUNT").Value);
                    endDate = Convert.ToDateTime(processParameters.Item("ENDDATE").Value);
                    initialAmount = Convert.ToDecimal(processParameters.Item("INITIAL_AMOUNT").Value);
                    withdrawalFrom = Convert.ToByte(processParameters.Item("WITHDRAWAL_FROM").Value);



                    DataSet toFundDataSet = GetData(toFundID, startDateCopy, fromDate, frequency, numberOfInstallment, installmentAmount, xirr, sumDividends, endDate, initialAmount, withdrawalFrom, "To");


                    // sumDividends now holds only the receiving fund's dividends, because it was
                    // zeroed before this run.
                    toFundDividends = sumDividends;


                    // The receiving fund's residual value closes both its own XIRR list and the
                    // combined one.
                    xirrValuesTo.Add(new XIRRValue(latestNAVDate, Convert.ToDouble(closingBalanceMarketValue)));
                    xirrValuesTotal.Add(new XIRRValue(latestNAVDate, Convert.ToDouble(closingBalanceMarketValue)));

                    processParameters.Item("ToXIRR").Value = Math.Round(objFinancial.XIRR(xirrValuesTo), 2); ;
                    processParameters.Item("ToDIVIDENDS").Value = sumDividends;
                    processParameters.Item("ToMARKET_VALUE").Value = closingBalanceMarketValue;
                    processParameters.Item("ToWITHDRAWALS").Value = 0;


                    // The source fund's withdrawals, read back from the value written earlier,
                    // because copyWithDrawals now holds the receiving run's snapshot.
                    copyWithDrawals = Convert.ToDecimal(processParameters.Item("WITHDRAWALS").Value);

                    if (copyWithDrawals == 0)
                    {
                        processParameters.Item("ToABS_RETURN").Value = "0";
                    }
                    else
                    {
                        // Return on the money moved across: (receiving market value + its
                        // dividends) / source withdrawals - 1, times 100. For example, 55000 plus
                        // 1000 against 50000 transferred gives 12. With no withdrawals the text
                        // "0" is stored instead.
                        processParameters.Item("ToABS_RETURN").Value = (((closingBalanceMarketValue + sumDividends) / copyWithDrawals) - 1) * 100;
                    }

                    // Combined market value of both funds. It also overwrites
                    // closingBalanceMarketValue, so that field now holds the total.
                    closingBalanceMarketValue = Convert.ToDecimal(processParameters.Item("ToMARKET_VALUE").Value) + Convert.ToDecimal(processParameters.Item("MARKET_VALUE").Value);

                    processParameters.Item("TotalMARKET_VALUE").Value = closingBalanceMarketValue;
                    processParameters.Item("TotalXIRR").Value = Math.Round(objFinancial.XIRR(xirrValuesTotal), 2);
                    // Total return on the one initial amount. With the figures above, (115000 +
                    // 3000) / 100000 - 1 gives 18 percent.
                    processParameters.Item("TotalABS_RETURN").Value = ((closingBalanceMarketValue + (fromFundDividends + toFundDividends)) / initialAmount - 1) * 100;

                    // A source fund that made no transaction leaves nothing to report.
                    if (fromFundDataSet.Tables["SIPTable"] == null)
                    {
                        return dataMembers;
                    }

                    // The receiving fund's figures are added as extra columns on the source rows,
                    // so one table drives the main report.
                    fromFundDataSet.Tables["SIPTable"].Columns.Add("ToNAV", typeof(decimal));
                    fromFundDataSet.Tables["SIPTable"].Columns.Add("ToUnitsClosingBalance", typeof(decimal));
                    fromFundDataSet.Tables["SIPTable"].Columns.Add("ToMarketValue", typeof(decimal));
                    fromFundDataSet.Tables["SIPTable"].Columns.Add("ToLatestNAV", typeof(decimal));
                    fromFundDataSet.Tables["SIPTable"].Columns.Add("ToLatestNAVDate", typeof(string));
                    fromFundDataSet.Tables["SIPTable"].Columns.Add("FrmSchem", typeof(string));
                    fromFundDataSet.Tables["SIPTable"].Columns.Add("ToSchem", typeof(string));
                    fromFundDataSet.Tables["SIPTable"].Columns.Add("Show", typeof(string));

                    DataTable toFundTable = toFundDataSet.Tables["SIPTable"];
                    // A local counter, separate from the field i, giving the position of each
                    // source row.
                    int i = 0;

                    foreach (DataRow row in fromFundDataSet.Tables["SIPTable"].Rows)
                    {
                        try
                        {
                            // Only source rows whose position is within the receiving table's row
                            // count are looked at; later source rows get no receiving values.
                            if (toFundTable.Rows.Count > i)
                            {
                                DataTable table = new DataTable();
                                // Rows are joined on equal Date values, so only transfer dates
                                // present in both tables are filled in.
                                DataRow[] matchedRows = toFundTable.Select("[Date]='" + row["Date"] + "' ");
                                if (matchedRows.Length > 0)
                                {
                                    // Marking the previous source row as well means each matched
                                    // date also shows the row before it.
                                    if (i!=0)
                                    {
                                        //Second columns value hide
                                        fromFundDataSet.Tables["SIPTable"].Rows[i - 1]["Show"] = "Yes";
                                    }
                                    //Hide flag command      
                                    row["Show"] = "Yes";  
                                    row["ToNAV"] = matchedRows[0]["NAV"]; 
                                    row["ToUnitsClosingBalance"] = matchedRows[0]["UnitsClosingBalance"];
                                    row["ToMarketValue"] = matchedRows[0]["MarketValue"];
                                    row["FrmSchem"] = fromFundName;
                                    row["ToSchem"] = toFundName;
                                    row["ToLatestNAV"] = matchedRows[0]["LatestNAV"];
                                    // Taken from the receiving row at the same position rather
                                    // than the matched row. Every row in a run carries the same
                                    // latestNAVDate, so the value is the same; it is formatted as
                                    // day/month/year text.
                                    row["ToLatestNAVDate"] = Convert.ToDateTime(toFundTable.Rows[i]["LatestNAVDate"]).ToString("dd/MM/yyyy");
                                }
                                else
                                {

                                }
                            }
                        }
                        catch
                        {
                        }
                        i += 1;
                    }
                    // Marks the added values as unchanged, so the dataset goes to the report with
                    // no pending edits.
                    fromFundDataSet.Tables["SIPTable"].AcceptChanges();                                      

                    // swpGraphDt now refers to the receiving run's graph table. A DataTable can
                    // belong to only one DataSet, so a copy of SWPGraphTo is added to the source
                    // dataset.
                    if (swpGraphDt != null && swpGraphDt.Rows.Count > 0)
                    {
                      
                        fromFundDataSet.Tables.Add(toFundDataSet.Tables["SWPGraphTo"].Copy());
                    }

                    // Checks the receiving run's row table, since swpDataTable was replaced by the
                    // second GetData call. All four members share the one dataset: the main report
                    // and three subreports.
                    if (swpDataTable != null && swpDataTable.Rows.Count > 0)
                    {
                        dataMember.DataSource = fromFundDataSet;
                        dataMember.ReportName = "MainReport";
                        dataMember.ReportObjectType = ReportObjectType.Main;
                        dataMembers.Add(dataMember);

                        dataMember = new DataMember();
                        dataMember.DataSource = fromFundDataSet;
                        dataMember.ReportName = "SWPPerformanceGraph";
                        dataMember.ReportObjectType = ReportObjectType.Sub;
                        dataMembers.Add(dataMember);

                        dataMember = new DataMember();
                        dataMember.DataSource = fromFundDataSet;
                        dataMember.ReportName = "STPPerformanceGraphTo";
                        dataMember.ReportObjectType = ReportObjectType.Sub;
                        dataMembers.Add(dataMember);

                        dataMember = new DataMember();
                        dataMember.DataSource = fromFundDataSet;
                        dataMember.ReportName = "SWPPerformanceSummary";
                        dataMember.ReportObjectType = ReportObjectType.Sub;
                        dataMembers.Add(dataMember);

                    }

                }
                #endregion

            }

            catch
            {
                throw;
            }
            finally
            {
                iProcessReportData = null;
            }

            return dataMembers;
        }

        /// <summary>
        /// Runs one fund's transfer schedule and returns the dataset from the last data-access
        /// call, with SIPTable and the graph table added when they hold rows. It also leaves the
        /// per-fund totals in the instance fields for ProcessData to read.
        /// </summary>
        public DataSet GetData(int FundID, DateTime StartDateCopy, DateTime FromDate, char Frequency, int NumberOfInstallment, Decimal InstallmentAmount, Decimal Xirr, Decimal SumDividends, DateTime EndDate, Decimal InitialAmount, byte WithdrawalFrom, string FrmTO)
        {
            DataTable latestNAVTable = null;
            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();
            Bralerio.Shared.Financial objFinancial = null;

            try
            {
                objFinancial = new Bralerio.Shared.Financial();
                iProcessReportData = CreateDALInstance();

             

                #region "Fill data into variables"
                // The arguments are copied into fields because the row builders read these fields,
                // not parameters.
                fundID = FundID;


                //calculating uding the fund id
                startDateCopy = startDate = StartDateCopy;
                fromDate = FromDate;
                frequency = Frequency;
                numberOfInstallment = NumberOfInstallment;

                installmentAmount = InstallmentAmount;
                xirr = Xirr;
                sumDividends = SumDividends;
                endDate = EndDate;
                initialAmount = InitialAmount;
                withdrawalFrom = WithdrawalFrom;

                //table for sip


                
                swpDataTable = new DataTable("SIPTable");
                // Row table for the schedule. The builders fill it in place, and its row count
                // tells them whether a pass is the opening one.
                swpDataTable.Columns.Add("Date", typeof(DateTime));
                swpDataTable.Columns.Add("UnitsOpeningBalance", typeof(decimal));
                swpDataTable.Columns.Add("Amt.Invested", typeof(decimal));
                swpDataTable.Columns.Add("NAV", typeof(decimal));
                swpDataTable.Columns.Add("CashFlow", typeof(decimal));
                swpDataTable.Columns.Add("UnitsAdded", typeof(decimal));
                swpDataTable.Columns.Add("UnitsClosingBalance", typeof(decimal));
                swpDataTable.Columns.Add("AverageCost", typeof(decimal));
                swpDataTable.Columns.Add("MarketValue", typeof(decimal));
                swpDataTable.Columns.Add("XIRR", typeof(decimal));
                swpDataTable.Columns.Add("LatestNAV", typeof(decimal));
                swpDataTable.Columns.Add("LatestNAVDate", typeof(DateTime));

                // Set from the row's date so that the report can mark Sunday dates.
                swpDataTable.Columns.Add("IsSunday", typeof(bool));

                //calculating the month count
                if (frequency == FREQUENCY_MONTHLY)
                {
                    monthsCount = 1;
                }
                else if (frequency == FREQUENCY_QUARTERLY)
                {
                    monthsCount = 3;
                }
                else if (frequency == FREQUENCY_HALF_YEARLY)
                {
                    monthsCount = 6;
                }
                else if (frequency == FREQUENCY_YEARLY)
                {
                    monthsCount = 12;
                }
                else if (frequency == FREQUENCY_WEEKLY)
                {
                    monthsCount = 0;
                }
                else
                {
                    throw new Bralerio.AppServices.Exception.Exception("Unknown FREQUENCY " + frequency);
                }

                //copying the months count
                monthsCountCopy = monthsCount;
                //parameters to get latest nav

                ProcessParameters parameters;
                parameters = new ProcessParameters();
                parameters.Add(new ProcessParameter("FUNDID", fundID));
                parameters.Add(new ProcessParameter("TYPE", LATESTNAV));
                // This dataset is replaced by each builder call, so GetData returns the last one
                // fetched.
                sipDataSet = iProcessReportData.ProcessReportData(parameters);

                //get the latest NAV
                latestNAVTable = sipDataSet.Tables["LatestNAVTable"];

                //checck the count of the data table row
                if (latestNAVTable.Rows.Count > 0 && latestNAVTable.Rows[0][LATEST_NAV] != DBNull.Value)
                {
                    latestNAV = Convert.ToDecimal(latestNAVTable.Rows[0][LATEST_NAV]);
                    latestNAVDate = Convert.ToDateTime(latestNAVTable.Rows[0][LATEST_NAVDATE]);
                }

                //fill the initial amount 
                calculatedAmount = initialAmount;


                // The receiving fund's graph gets a different table name so that both graphs can
                // sit in one dataset without a name clash.
                if (FrmTO.ToUpper() == "TO")
                {
                    swpGraphDt = new DataTable("SWPGraphTo");
                }
                else
                {
                    swpGraphDt = new DataTable("SWPGraph");
                }
                swpGraphDt.Columns.Add("InstNo", typeof(int));
                swpGraphDt.Columns.Add("Amount", typeof(decimal));
                swpGraphDt.Columns.Add("MarketValue", typeof(decimal));
                swpGraphDt.Columns.Add("FundID", typeof(int));

                //calcuating the number of installments
                startDate = fromDate;


                // Count mode: a number of installments with the 1900 sentinel end date.
                if (numberOfInstallment != 0 && endDate == new DateTime(1900, 01, 01))
                {

                    // Up to numberOfInstallment + 1 passes, the first being the opening row. A
                    // builder can end the loop early by setting i to numberOfInstallment.
                    for (i = 0; i <= numberOfInstallment; i++)
                    {
                        // Dates after today are skipped, but the counter still advances, so the
                        // loop ends without querying future NAVs.
                        if (startDate <= DateTime.Today)
                        {
                            if (FrmTO.ToUpper() == "TO")
                            {
                                startDate = GetSTPTransactionDataToFund();
                            }
                            else
                            {
                                startDate = GetSTPTransactionData();

                                //Get Transaction done to FromFund
                                if (startDate.Year != 1900) //Valid for Holidays
                                {
                                    LastFromDate = startDate;
                                }
                            }
                        }
                    }
                
                }

                else if (numberOfInstallment == 0 && endDate != new DateTime(1900, 01, 01))
                {
                    i = 0;
                    // The count is needed here because the builders compare i with
                    // numberOfInstallment to narrow the final dividend window to one day.
                    numberOfInstallment = CalculateNumberOfInstallment(startDate, endDate, frequency);

                    // The builders advance i themselves in this mode. A stop sets startDate to
                    // endDate, and the following step moves it past endDate, which ends the loop.
                    while (startDate <= endDate)
                    {
                        if (FrmTO.ToUpper() == "TO")
                        {
                            startDate = GetSTPTransactionDataToFund();
                        }
                        else
                        {
                            startDate = GetSTPTransactionData();

                            //Get Transaction done to FromFund
                            if (!(LastFromDateAssign))
                            {
                                LastFromDate = startDate;

                            }
                        }
                    
                    }
                }

                // Empty tables are not added, so callers must check whether SIPTable is present.
                if (swpGraphDt != null && swpGraphDt.Rows.Count > 0)
                {
                    sipDataSet.Tables.Add(swpGraphDt);
                }

                if (swpDataTable != null && swpDataTable.Rows.Count > 0)
                {
                    sipDataSet.Tables.Add(swpDataTable);
                }

                #endregion

            }

            catch
            {
                throw;
            }
            finally
            {
                iProcessReportData = null;
            }

            return sipDataSet;
        }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// Counts dates from startDate through endDate inclusive at the given frequency. For
        /// example, monthly from 1 Jan to 1 Apr gives 4. If startDate is after endDate the count is
        /// 0. GetData refuses any other frequency.
        /// </summary>
        private int CalculateNumberOfInstallment(DateTime startDate, DateTime endDate, char frequency)
        {
            int count = 0;
            int monthsCount = 0;

            try
            {

                switch (frequency)
                {
                    case FREQUENCY_HALF_YEARLY:
                        monthsCount = 6;
                        break;

                    case FREQUENCY_MONTHLY:
                        monthsCount = 1;
                        break;

                    case FREQUENCY_QUARTERLY:
                        monthsCount = 3;
                        break;

                    case FREQUENCY_YEARLY:
                        monthsCount = 12;
                        break;
                }

                if (frequency == FREQUENCY_WEEKLY)
                {
                    // Weekly dates are counted 7 days apart, both ends included: 1 Jan to 15 Jan
                    // gives 3 (1, 8 and 15 Jan).
                    while (startDate <= endDate)
                    {
                        count += 1;
                        startDate = startDate.AddDays(7);
                    }
                }
                else
                {
                    // Each step adds months to the already stepped date, so a day past the month's
                    // end shifts. For example, 31 Jan becomes 28 Feb, and the next step gives 28
                    // Mar.
                    while (startDate <= endDate)
                    {
                        count += 1;
                        startDate = startDate.AddMonths(monthsCount);
                    }
                }
                return count;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// cretes the DAL instance for loading the crystal report class 
        /// </summary>
        /// <returns>implemented class of IProcessReportData</returns>
        private IProcessReportData CreateDALInstance()
        {
            DataAccess.DALFactory.VMGold.MF.MFREPreSaleDALFactory factory = null;


            try
            {
                factory = new DataAccess.DALFactory.VMGold.MF.MFREPreSaleDALFactory(dataLibrary);
                // Asks the factory for the data-access implementation of the STP performance
                // report; its ProcessReportData answers every query in this class.
                return factory.GetMFREPreSaleDAL(Shared.VMGold.MF.REPreSale.STPPerformance);
            }
            catch
            {
                throw;
            }
            finally
            {
                factory = null;
            }
        }

        /// <summary>
        /// Processes one scheduled date for the source fund. It fetches that date's NAV, builds
        /// either the opening purchase row or a redemption row, checks whether the plan has run
        /// out, adds dividend and XIRR cash flows, and returns the next date for GetData's loop.
        /// </summary>
        private DateTime GetSTPTransactionData()
        {
            ProcessParameters parameters = null;
            // No rows yet means this pass builds the opening purchase on fromDate.
            bool openingPurchase = swpDataTable.Rows.Count == 0;

            try
            {
                try
                {
                    //create the instance of parameter
                    parameters = new ProcessParameters();

                    // On the opening pass the step is one month, so a missing NAV on fromDate is
                    // retried a month later rather than a full period later. For example, a
                    // quarterly plan tries again after 1 month instead of 3.
                    if (swpDataTable.Rows.Count == 0 && numberOfInstallment != 0)
                    {
                        monthsCount = 1;
                    }
                    else
                    {
                        monthsCount = monthsCountCopy;
                    }

                    //add the required parameter for the first query
                    parameters.Add(new ProcessParameter("FUNDID", fundID));
                    parameters.Add(new ProcessParameter("STARTDATE", Shared.DateLibrary.ConvertDateToInternational(startDate)));
                    parameters.Add(new ProcessParameter("TYPE", PERIOD_DATE));

                    // Replaces sipDataSet with this date's query result; NAVTable holds the NAV
                    // for startDate.
                    sipDataSet = iProcessReportData.ProcessReportData(parameters);
                    tempSIPDataTable = sipDataSet.Tables["NAVTable"];


                    DataRow dataRow = swpDataTable.NewRow();

                    // When no NAV is found for the date, no row is written and only the date is
                    // advanced below.
                    if (tempSIPDataTable.Rows.Count > 0)
                    {
                        DataRow navRow = tempSIPDataTable.Rows[0];
                        //nav
                        sumInstallmentAmount += installmentAmount;
                        dataRow["NAV"] = Math.Round(Convert.ToDecimal(navRow[NAV]), 4);

                        //date
                        dataRow["Date"] = startDate.ToShortDateString();

                        if (Convert.ToDateTime(dataRow["Date"]).DayOfWeek == DayOfWeek.Sunday)
                        {
                            dataRow["IsSunday"] = true;
                        }
                        else
                        {
                            dataRow["IsSunday"] = false;
                        }


                        //cash flow
                        if (swpDataTable.Rows.Count == 0)
                        {
                            // The opening row buys units with the whole initial amount, entered as
                            // a negative cash flow. For example, 10000 at NAV 25.0000 adds 400.000
                            // units.
                            dataRow["Amt.Invested"] = initialAmount;
                            dataRow["CashFlow"] = initialAmount * -1;
                            dataRow["UnitsAdded"] = Math.Round(Convert.ToDecimal(dataRow["Amt.Invested"])
                                                / Convert.ToDecimal(dataRow["NAV"]), 3);
                        }

                        else
                        {
                            // Later rows redeem one installment: a positive cash flow, withdrawals
                            // rise by the installment, and the remaining invested amount falls by
                            // it.
                            dataRow["CashFlow"] = installmentAmount;
                            withdrawals += installmentAmount;
                            dataRow["Amt.Invested"] = calculatedAmount = calculatedAmount - installmentAmount;

                            //Withdrawals

                            dataRow["UnitsAdded"] = Math.Round(Convert.ToDecimal(dataRow["CashFlow"]) / Convert.ToDecimal(dataRow["NAV"]), 3);
                        }
                        //Units Added


                        /*
                         * FROM Bizz: DIVIDENDS :: use parameters
                         */

                        //Dividend
                        paramDividend = new ProcessParameters();

                        //add the required parameter for the first query
                        paramDividend.Add(new ProcessParameter("FUNDID", fundID));
                        // The dividend window starts on this date; its end depends on the pass.
                        paramDividend.Add(new ProcessParameter("DATEFROM", startDate));
                        if (i != numberOfInstallment)
                        {
                            if (swpDataTable.Rows.Count == 0)
                            {
                                // For the opening row, the window ends the day before the first
                                // transfer date.
                                paramDividend.Add(new ProcessParameter("DATETO", startDateCopy.AddDays(-1)));
                            }
                            else
                            {
                                // For weekly plans monthsCount is 0, so the window runs to the day
                                // before the next weekly transfer instead, as for the receiving fund.
                                if (frequency==FREQUENCY_WEEKLY) paramDividend.Add(new ProcessParameter("DATETO", startDate.AddMonths(monthsCount).AddDays(6))); else paramDividend.Add(new ProcessParameter("DATETO", startDate.AddMonths(monthsCount).AddDays(-1)));
                            }
                        }
                        else if (i == numberOfInstallment)
                        {
                            // On the pass where i has reached numberOfInstallment, only the
                            // transfer date itself is searched.
                            paramDividend.Add(new ProcessParameter("DATETO", startDate));
                        }
                        paramDividend.Add(new ProcessParameter("TYPE", DIVIDENDS));

                        dividendDataSet = iProcessReportData.ProcessReportData(paramDividend);
                        paramDividend.Clear();

                        //units opening k
                        dataRow["UnitsOpeningBalance"] = Math.Round(unitsClosingBalance, 3);
                        //Closing Balance before Div

                        dataRow["UnitsClosingBalance"] = unitsClosingBalance = Math.Round(Convert.ToDecimal(dataRow["UnitsOpeningBalance"])
                            - Convert.ToDecimal(dataRow["UnitsAdded"]), 3);

                        // The opening row adds units instead of subtracting them: 0 plus the units
                        // bought.
                        if (swpDataTable.Rows.Count == 0)
                        {
                            dataRow["UnitsClosingBalance"] = unitsClosingBalance = Math.Round(Convert.ToDecimal(dataRow["UnitsOpeningBalance"])
                            + Convert.ToDecimal(dataRow["UnitsAdded"]), 3);
                        }

                        //market value
                        dataRow["MarketValue"] = marketValue = Math.Round(unitsClosingBalance * Convert.ToDecimal(dataRow["NAV"]), 0);

                        //average cost
                        if (unitsClosingBalance == 0)
                        {
                            dataRow["AverageCost"] = 0;
                        }
                        else
                        {
                            dataRow["AverageCost"] = Math.Round(sumInstallmentAmount/unitsClosingBalance, 4);
                        }
                        //Dividend
                        dataRow["LatestNAV"] = latestNAV;
                        dataRow["LatestNAVDate"] = latestNAVDate;

                        // The opening row is always accepted; the exhaustion checks apply only to
                        // redemptions.
                        if (swpDataTable.Rows.Count == 0)
                        {
                            xirrValuesFrm.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), Convert.ToDouble(dataRow["CashFlow"])));
                            xirrValuesTotal.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), Convert.ToDouble(dataRow["CashFlow"])));

                            swpDataTable.Rows.Add(dataRow);

                            if (dividendDataSet.Tables["DividendTable"].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dividendDataSet.Tables["DividendTable"].Rows)
                                {
                                    if (dr["DiviAmou"] != DBNull.Value && Convert.ToDecimal(dr["DiviAmou"]) != 0)
                                    {
                                        // Each dividend is its per-unit amount times the units
                                        // held after this row. It goes into sumDividends and into
                                        // XIRR as a positive flow on its record date; the dividend
                                        // is not turned into units.
                                        dividends = Convert.ToDecimal(dr["DiviAmou"]) * unitsClosingBalance;
                                        sumDividends += dividends;
                                        dividendRecordDate = Convert.ToDateTime(dr["RecoDate"]);
                                        xirrValuesFrm.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                        xirrValuesTotal.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                    }
                                }
                            }

                            // Graph point: installment index, remaining invested amount, market
                            // value, fund.
                            swpGraphDt.Rows.Add(j, calculatedAmount, Convert.ToDecimal(dataRow["MarketValue"]), fundID);

                            closingBalanceMarketValue = Math.Round(Convert.ToDecimal(dataRow["UnitsClosingBalance"])
                                    * Convert.ToDecimal(dataRow["LatestNAV"]), 0);

                            j++;
                        }
                        else
                        {

                            // The plan has run out when the invested amount drops below zero or
                            // the redemption would leave no units. For example, 100 units held and
                            // 120 to redeem gives -20.
                            if (Convert.ToDecimal(dataRow["Amt.Invested"]) < 0 || (Convert.ToDecimal(dataRow["UnitsOpeningBalance"]) - Convert.ToDecimal(dataRow["UnitsAdded"])) <= 0)
                            {
                                // This branch applies only in market-value mode, when the invested
                                // amount has run out but the units are still worth something. The
                                // row is kept and the amount is floored at 0. When units run out,
                                // MarketValue is not above 0, so this branch cannot be taken.
                                if (Convert.ToDecimal(dataRow["Amt.Invested"]) < 0 && withdrawalFrom == WITHDRAWAL_FROM_MARKET_VALUE && Convert.ToDecimal(dataRow["MarketValue"]) > 0)
                                {
                                    dataRow["Amt.Invested"] = calculatedAmount = 0;

                                    closingBalanceMarketValue = Math.Round(Convert.ToDecimal(dataRow["UnitsClosingBalance"])
                                        * Convert.ToDecimal(dataRow["LatestNAV"]), 0);
                                    copyWithDrawals = withdrawals;

                                    xirrValuesFrm.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), Convert.ToDouble(dataRow["CashFlow"])));
                                    xirrValuesTotal.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), Convert.ToDouble(dataRow["CashFlow"])));

                                    if (dividendDataSet.Tables["DividendTable"].Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in dividendDataSet.Tables["DividendTable"].Rows)
                                        {
                                            if (dr["DiviAmou"] != DBNull.Value && Convert.ToDecimal(dr["DiviAmou"]) != 0)
                                            {
                                                dividends = Convert.ToDecimal(dr["DiviAmou"]) * unitsClosingBalance;
                                                sumDividends += dividends;
                                                dividendRecordDate = Convert.ToDateTime(dr["RecoDate"]);
                                                xirrValuesFrm.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                                xirrValuesTotal.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                            }
                                        }
                                    }

                                    swpDataTable.Rows.Add(dataRow);

                                    swpGraphDt.Rows.Add(j, calculatedAmount, Convert.ToDecimal(dataRow["MarketValue"]), fundID);
                                    j++;

                                }

                                else
                                {
                                    // Records where the source plan ended, so the receiving fund
                                    // writes no rows from this date on.
                                    if (i != numberOfInstallment)
                                    {
                                        //Fill FromFund LastDate which will be checked while selecting ToFund
                                        LastFromDate = startDate;
                                        LastFromDateAssign = true;
                                    }

                                    // Ends the plan without adding a row: count mode's loop ends
                                    // on its next increment, and end-date mode's loop ends once
                                    // the date is stepped past endDate.
                                    i = numberOfInstallment;
                                    startDate = endDate;
                                }

                                // When i equals 1 at this point, an extra graph point is added
                                // with zero market value.
                                if (i == 1)
                                {
                                    //add the market value to the graph
                                    swpGraphDt.Rows.Add(j, calculatedAmount, 0, fundID);
                                    j++;
                                }



                            }

                            else
                            {
                                // Normal redemption: the residual value and the withdrawals
                                // snapshot are updated before the row is added.
                                closingBalanceMarketValue = Math.Round(Convert.ToDecimal(dataRow["UnitsClosingBalance"])
                                    * Convert.ToDecimal(dataRow["LatestNAV"]), 0);
                                copyWithDrawals = withdrawals;

                                xirrValuesFrm.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), Convert.ToDouble(dataRow["CashFlow"])));
                                xirrValuesTotal.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), Convert.ToDouble(dataRow["CashFlow"])));

                                if (dividendDataSet.Tables["DividendTable"].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dividendDataSet.Tables["DividendTable"].Rows)
                                    {
                                        if (dr["DiviAmou"] != DBNull.Value && Convert.ToDecimal(dr["DiviAmou"]) != 0)
                                        {
                                            dividends = Convert.ToDecimal(dr["DiviAmou"]) * unitsClosingBalance;
                                            sumDividends += dividends;
                                            dividendRecordDate = Convert.ToDateTime(dr["RecoDate"]);
                                            xirrValuesFrm.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                            xirrValuesTotal.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                        }
                                    }
                                }

                                swpDataTable.Rows.Add(dataRow);

                                swpGraphDt.Rows.Add(j, calculatedAmount, Convert.ToDecimal(dataRow["MarketValue"]), fundID);
                                j++;
                            }
                        }
                    }
                    else
                    {
                    }


                    // i is only advanced here in end-date mode; in count mode GetData's for loop
                    // advances it.
                    if (endDate != new DateTime(1900, 01, 01))
                    {
                        i = i + 1;
                    }

                    // After the first row, which is the initial investment on fromDate, the next
                    // date jumps to startDateCopy, the first transfer date, instead of stepping by
                    // the frequency. Any other pass, one that found no NAV or stopped the plan,
                    // steps forward.
                    if (swpDataTable.Rows.Count == 1)
                    {
                        if (openingPurchase)
                        {
                            startDate = startDateCopy;
                        }
                        else
                        {
                            // This runs when the table holds one row but this pass added none,
                            // after a missing NAV or a stop. For weekly, AddMonths(0) changes
                            // nothing and the next line adds 7 days.
                            startDate = startDate.AddMonths(monthsCount);
                            if (frequency == FREQUENCY_WEEKLY) startDate = startDate.AddMonths(monthsCount).AddDays(7);

                        }
                    }
                    else
                    {
                        // A weekly plan steps a week, even on a first pass that steps other plans
                        // a month.
                        if (frequency == FREQUENCY_WEEKLY) startDate = startDate.AddDays(7); else startDate = startDate.AddMonths(monthsCount);

                    }

                }


                catch
                {
                    throw;
                }
            }

            finally
            {
                // Runs even when the query throws.
                parameters.Clear();

            }
            // The next date to process, which GetData compares with today or the end date.
            return startDate;
        }


        /// <summary>
        /// Processes one scheduled date for the receiving fund. The schedule mirrors the source
        /// fund, but units are bought with each installment, and rows are written only while the
        /// date is before LastFromDate and a NAV exists.
        /// </summary>
        private DateTime GetSTPTransactionDataToFund()
        {
            ProcessParameters parameters = null;
            bool openingPurchase = swpDataTable.Rows.Count == 0;

            try
            {
                try
                {
                    //create the instance of parameter
                    parameters = new ProcessParameters();

                    if (swpDataTable.Rows.Count == 0 && numberOfInstallment != 0)
                    {
                        monthsCount = 1;
                    }
                    else
                    {
                        monthsCount = monthsCountCopy;
                    }

                    //add the required parameter for the first query
                    parameters.Add(new ProcessParameter("FUNDID", fundID));
                    parameters.Add(new ProcessParameter("STARTDATE", Shared.DateLibrary.ConvertDateToInternational(startDate)));
                    parameters.Add(new ProcessParameter("TYPE", PERIOD_DATE));

                    sipDataSet = iProcessReportData.ProcessReportData(parameters);
                    tempSIPDataTable = sipDataSet.Tables["NAVTable"];


                    //Get Currency Based on the Start Date Comparision
                    if (tempSIPDataTable.Rows.Count > 0 && startDate < LastFromDate)
                    {
                        DataRow navRow = tempSIPDataTable.Rows[0];
                        DataRow dataRow = swpDataTable.NewRow();

                        // The opening row is a zero placeholder on fromDate, since the receiving
                        // fund holds nothing until the first transfer. It adds no XIRR, dividend
                        // or graph entries.
                        if (swpDataTable.Rows.Count == 0)
                        {                            
                            dataRow["Date"] = startDate.ToShortDateString();

                            if (Convert.ToDateTime(dataRow["Date"]).DayOfWeek == DayOfWeek.Sunday)
                                dataRow["IsSunday"] = true;
                            else
                                dataRow["IsSunday"] = false;
                                                 
                            dataRow["NAV"] = 0;
                            dataRow["Amt.Invested"] = 0;
                            dataRow["CashFlow"] = 0;
                            dataRow["UnitsAdded"] = 0;
                            dataRow["UnitsOpeningBalance"] = 0;
                            dataRow["MarketValue"] = 0;
                            dataRow["AverageCost"] = 0;
                            dataRow["UnitsClosingBalance"] = 0;
                            dataRow["XIRR"] = 0;
                            dataRow["LatestNAV"] = latestNAV;
                            dataRow["LatestNAVDate"] = latestNAVDate;
                            swpDataTable.Rows.Add(dataRow);

                        }

                        else
                        {
                            // Counted from the first real transfer onward, because the placeholder
                            // row skips this.
                            sumInstallmentAmount += installmentAmount;
                            //nav
                            dataRow["NAV"] = Math.Round(Convert.ToDecimal(navRow[NAV]), 4);
                            //date
                            dataRow["Date"] = startDate.ToShortDateString();
                            if (Convert.ToDateTime(dataRow["Date"]).DayOfWeek == DayOfWeek.Sunday)
                            {
                                dataRow["IsSunday"] = true;
                            }
                            else
                            {
                                dataRow["IsSunday"] = false;
                            }

                            //cash flow
                            dataRow["CashFlow"] = installmentAmount;
                            //Withdrawals
                            withdrawals += installmentAmount;
                            // The remaining invested amount mirrors the source fund's, starting
                            // from INITIAL_AMOUNT and dropping per installment. withdrawals here
                            // sums the installments received.
                            dataRow["Amt.Invested"] = calculatedAmount = calculatedAmount - installmentAmount;                            

                            // Units bought with the installment at this date's NAV, rounded to 3
                            // places and added to the balance below.
                            dataRow["UnitsAdded"] = Math.Round((Convert.ToDecimal(dataRow["CashFlow"]) / Convert.ToDecimal(dataRow["NAV"])), 3); ;
                            //Units Added


                            /*
                         * FROM Bizz: DIVIDENDS :: use parameters
                         */




                            paramDividend = new ProcessParameters();

                            //add the required parameter for the first query
                            paramDividend.Add(new ProcessParameter("FUNDID", fundID));
                            paramDividend.Add(new ProcessParameter("DATEFROM", startDate));
                            if (i != numberOfInstallment)
                            {
                                if (swpDataTable.Rows.Count == 0)
                                {
                                    paramDividend.Add(new ProcessParameter("DATETO", startDateCopy.AddDays(-1)));
                                }
                                else
                                {
                                    // Weekly windows run six days past the transfer date; other
                                    // frequencies run to the day before the next transfer.
                                    if (frequency==FREQUENCY_WEEKLY)  paramDividend.Add(new ProcessParameter("DATETO", startDate.AddMonths(monthsCount).AddDays(6))); else paramDividend.Add(new ProcessParameter("DATETO", startDate.AddMonths(monthsCount).AddDays(-1)));
                                }
                            }

                            else if (i == numberOfInstallment)
                            {
                                paramDividend.Add(new ProcessParameter("DATETO", startDate));
                            }
                            paramDividend.Add(new ProcessParameter("TYPE", DIVIDENDS));

                            dividendDataSet = iProcessReportData.ProcessReportData(paramDividend);
                            paramDividend.Clear();

                            //units opening k
                            dataRow["UnitsOpeningBalance"] = Math.Round(unitsClosingBalance, 3);
                            //Closing Balance before Div
                            dataRow["UnitsClosingBalance"] = unitsClosingBalance = Math.Round(Convert.ToDecimal(dataRow["UnitsOpeningBalance"])
                                + Convert.ToDecimal(dataRow["UnitsAdded"]), 3);

                            // With only the placeholder row present, the same sum is computed
                            // again, so the result is the same.
                            if (swpDataTable.Rows.Count == 1)
                            {
                                dataRow["UnitsClosingBalance"] = unitsClosingBalance = Math.Round(Convert.ToDecimal(dataRow["UnitsOpeningBalance"])
                                + Convert.ToDecimal(dataRow["UnitsAdded"]), 3);
                            }

                            dataRow["MarketValue"] = marketValue = Math.Round(unitsClosingBalance * Convert.ToDecimal(dataRow["NAV"]), 0);

                            if (unitsClosingBalance == 0)
                            {
                                dataRow["AverageCost"] = 0;
                            }
                            else
                            {
                                dataRow["AverageCost"] = Math.Round(sumInstallmentAmount / unitsClosingBalance, 4);
                            }
                            //Dividend
                            dataRow["LatestNAV"] = latestNAV;
                            dataRow["LatestNAVDate"] = latestNAVDate;


                            // The first real transfer, right after the placeholder, is accepted
                            // without the exhaustion checks.
                            if (swpDataTable.Rows.Count == 1)
                            {

                                // Installments into this fund are entered negated. When both funds
                                // record a transfer on the same date, the source's positive flow
                                // and this negative flow offset each other on the combined list.
                                xirrValuesTo.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), -1 * Convert.ToDouble(dataRow["CashFlow"])));
                                xirrValuesTotal.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), -1 * Convert.ToDouble(dataRow["CashFlow"])));

                                swpDataTable.Rows.Add(dataRow);

                                if (dividendDataSet.Tables["DividendTable"].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dividendDataSet.Tables["DividendTable"].Rows)
                                    {
                                        if (dr["DiviAmou"] != DBNull.Value && Convert.ToDecimal(dr["DiviAmou"]) != 0)
                                        {
                                            dividends = Convert.ToDecimal(dr["DiviAmou"]) * unitsClosingBalance;
                                            sumDividends += dividends;
                                            dividendRecordDate = Convert.ToDateTime(dr["RecoDate"]);
                                            xirrValuesTo.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                            xirrValuesTotal.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                        }
                                    }
                                }

                                swpGraphDt.Rows.Add(j, calculatedAmount, Convert.ToDecimal(dataRow["MarketValue"]), fundID);

                                closingBalanceMarketValue = Math.Round(Convert.ToDecimal(dataRow["UnitsClosingBalance"])
                                        * Convert.ToDecimal(dataRow["LatestNAV"]), 0);

                                j++;
                            }
                            else
                            {
                                // Exhaustion is checked only in market-value mode; in
                                // invested-amount mode every later transfer takes the normal
                                // branch below.
                                if ((Convert.ToDecimal(dataRow["Amt.Invested"]) < 0 || (Convert.ToDecimal(dataRow["UnitsOpeningBalance"])
                                                                                              - Convert.ToDecimal(dataRow["UnitsAdded"])) <= 0) && (withdrawalFrom == WITHDRAWAL_FROM_MARKET_VALUE))
                                {
                                    // The invested amount has run out but the holding has value:
                                    // the row is kept and the amount is floored at 0.
                                    if (Convert.ToDecimal(dataRow["Amt.Invested"]) < 0 && withdrawalFrom == WITHDRAWAL_FROM_MARKET_VALUE && Convert.ToDecimal(dataRow["MarketValue"]) > 0)
                                    {
                                        dataRow["Amt.Invested"] = calculatedAmount = 0;

                                        closingBalanceMarketValue = Math.Round(Convert.ToDecimal(dataRow["UnitsClosingBalance"])
                                            * Convert.ToDecimal(dataRow["LatestNAV"]), 0);
                                        copyWithDrawals = withdrawals;

                                        xirrValuesTo.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), -1 * Convert.ToDouble(dataRow["CashFlow"])));
                                        xirrValuesTotal.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), -1 * Convert.ToDouble(dataRow["CashFlow"])));

                                        if (dividendDataSet.Tables["DividendTable"].Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in dividendDataSet.Tables["DividendTable"].Rows)
                                            {
                                                if (dr["DiviAmou"] != DBNull.Value && Convert.ToDecimal(dr["DiviAmou"]) != 0)
                                                {
                                                    dividends = Convert.ToDecimal(dr["DiviAmou"]) * unitsClosingBalance;
                                                    sumDividends += dividends;
                                                    dividendRecordDate = Convert.ToDateTime(dr["RecoDate"]);
                                                    xirrValuesTo.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                                    xirrValuesTotal.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                                }
                                            }
                                        }

                                        swpDataTable.Rows.Add(dataRow);

                                        swpGraphDt.Rows.Add(j, calculatedAmount, Convert.ToDecimal(dataRow["MarketValue"]), fundID);
                                        j++;

                                    }

                                    else
                                    {
                                        // Ends the receiving plan without a row, as the source
                                        // builder does, but LastFromDate is left alone.
                                        i = numberOfInstallment;
                                        startDate = endDate;
                                    }

                                    // When i equals 1 here, a graph point with zero market value
                                    // is added.
                                    if (i == 1)
                                    {
                                        swpGraphDt.Rows.Add(j, calculatedAmount, 0, fundID);
                                        j++;
                                    }


                                }

                                else
                                {
                                    // Normal purchase: residual value, withdrawals snapshot, XIRR
                                    // and dividend flows, then the row and its graph point.
                                    closingBalanceMarketValue = Math.Round(Convert.ToDecimal(dataRow["UnitsClosingBalance"])
                                        * Convert.ToDecimal(dataRow["LatestNAV"]), 0);
                                    copyWithDrawals = withdrawals;

                                    xirrValuesTo.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), -1 * Convert.ToDouble(dataRow["CashFlow"])));
                                    xirrValuesTotal.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), -1 * Convert.ToDouble(dataRow["CashFlow"])));

                                    if (dividendDataSet.Tables["DividendTable"].Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in dividendDataSet.Tables["DividendTable"].Rows)
                                        {
                                            if (dr["DiviAmou"] != DBNull.Value && Convert.ToDecimal(dr["DiviAmou"]) != 0)
                                            {
                                                dividends = Convert.ToDecimal(dr["DiviAmou"]) * unitsClosingBalance;
                                                sumDividends += dividends;
                                                dividendRecordDate = Convert.ToDateTime(dr["RecoDate"]);
                                                xirrValuesTo.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                                xirrValuesTotal.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                            }
                                        }
                                    }

                                    swpDataTable.Rows.Add(dataRow);

                                    swpGraphDt.Rows.Add(j, calculatedAmount, Convert.ToDecimal(dataRow["MarketValue"]), fundID);
                                    j++;

                                }
                            }
                        }
                        
                    }

                    if (endDate != new DateTime(1900, 01, 01))
                    {
                        i = i + 1;
                    }

                    // Same date stepping as the source builder, so both funds visit the same dates
                    // when given the same parameters.
                    if (swpDataTable.Rows.Count == 1)
                    {
                        if (openingPurchase)
                        {
                            startDate = startDateCopy;
                        }
                        else
                        {
                            startDate = startDate.AddMonths(monthsCount);
                            if (frequency == FREQUENCY_WEEKLY) startDate = startDate.AddMonths(monthsCount).AddDays(7);

                        }
                    }
                    else
                    {
                        // A weekly plan steps a week, even on a first pass that steps other plans
                        // a month.
                        if (frequency == FREQUENCY_WEEKLY) startDate = startDate.AddDays(7); else startDate = startDate.AddMonths(monthsCount);

                    }

                }


                catch
                {
                    throw;
                }
            }

            finally
            {
                parameters.Clear();

            }
            return startDate;
        }

        #endregion

    }
}
