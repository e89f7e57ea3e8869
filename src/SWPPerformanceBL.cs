/*
 * Simulates a systematic withdrawal plan on one fund and builds report tables for it. ProcessData
 * reads the plan from the parameters and fetches the latest NAV. It then calls
 * GetSWPTransactionData once per period, either a set number of times up to today or until an end
 * date; each call looks up the NAV for the current date, records the opening purchase or a
 * withdrawal, collects dividends for the period and returns the next date. Both methods share
 * running balances, the pass counter i and the XIRR cash flows through fields. Most running totals
 * are set only at their declaration, so a second call on the same instance continues from the
 * earlier balances.
 */
using System;
using Bralerio.Shared.DataAccess;
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Every query goes through the DAL that ProcessData creates at its start, and per-run state
    /// lives in fields rather than locals.
    /// </summary>
    public class SWPPerformanceBL
    {
        #region Object Definition
        /// <summary>
        /// Column positions in the first row of NAVTable, which the period-date query returns.
        /// </summary>
        private const byte NAV = 0;
        private const byte DATE = 1;
        /// <summary>
        /// Column positions in the first row of LatestNAVTable.
        /// </summary>
        private const byte LATEST_NAV = 0;
        private const byte LATEST_NAVDATE = 1;
        /// <summary>
        /// TYPE codes sent to the report DAL to pick the query: latest NAV, NAV for a date, or
        /// dividends in a date range.
        /// </summary>
        private const byte LATESTNAV = 1;
        private const byte PERIOD_DATE = 2;
        private const byte DIVIDENDS = 3;
        /// <summary>
        /// Values of WITHDRAWAL_FROM. With market value, withdrawals go on after the invested
        /// amount reaches zero, as long as units remain.
        /// </summary>
        private const byte WITHDRAWAL_FROM_INVESTED_AMOUNT = 0;
        private const byte WITHDRAWAL_FROM_MARKET_VALUE = 1;
        /// <summary>
        /// Frequency codes, mapped to a step of 1, 3, 6 or 12 months.
        /// </summary>
        private const char FREQUENCY_HALF_YEARLY = 'H';
        private const char FREQUENCY_MONTHLY = 'M';
        private const char FREQUENCY_QUARTERLY = 'Q';
        private const char FREQUENCY_YEARLY = 'Y';
        private char frequency;
        private DataLib dataLibrary = null;
        private decimal load = 0;
        /// <summary>
        /// Date fields start at 1900-01-01, and ProcessData reads that value in endDate as "no end
        /// date given".
        /// </summary>
        private DateTime dividendRecordDate = new DateTime(1900, 01, 01);
        private decimal totalUnits = 0;
        /// <summary>
        /// Unit balance after the last recorded row, carried into the next row as its opening
        /// balance.
        /// </summary>
        private decimal unitsClosingBalance = 0;
        /// <summary>
        /// Adds INSTALLMENT_AMOUNT once for each recorded row, the opening row included, and is
        /// divided by the closing units to give AverageCost.
        /// </summary>
        private decimal sumInstallmentAmount = 0;
        private decimal dividends = 0;
        /// <summary>
        /// Starts from the DIVIDENDS parameter, and each dividend found during the run is added to
        /// it.
        /// </summary>
        private decimal sumDividends = 0;
        private decimal xirr = 0;
        private decimal installmentAmount = 0;
        private decimal latestNAV = 0;
        private decimal initialAmount = 0;
        /// <summary>
        /// Remaining invested amount. It starts at INITIAL_AMOUNT, drops by each withdrawal, and is
        /// set to zero in market-value mode once it would go negative.
        /// </summary>
        private decimal calculatedAmount = 0;
        /// <summary>
        /// Running total of all withdrawals. copyWithDrawals takes its value only on rows that are
        /// recorded, and is reported as WITHDRAWALS.
        /// </summary>
        private decimal withdrawals = 0;
        private decimal sumOfMarketValue = 0;
        private decimal marketValue = 0;
        private decimal calcAmount = 0;
        /// <summary>
        /// Units after the latest recorded row times the latest NAV, rounded to whole units. It
        /// becomes the final XIRR inflow and MARKET_VALUE.
        /// </summary>
        private decimal closingBalanceMarketValue = 0;
        private decimal copyWithDrawals = 0;
        private int fundID = 0;
        /// <summary>
        /// Pass counter shared by ProcessData's loops and GetSWPTransactionData, which reads it to
        /// spot the last pass and can set it to end the run early.
        /// </summary>
        private int i = 0;
        private DataTable tempSIPDataTable = null;
        private DataTable swpDataTable = null;
        private DataTable swpGraphDt = null;
        private DataSet dividendDataSet = null;
        private DataSet sipDataSet = null;
        /// <summary>
        /// monthsCount is the step used in the current pass. monthsCountCopy keeps the frequency's
        /// step, because GetSWPTransactionData overwrites monthsCount.
        /// </summary>
        private byte monthsCount = 0;
        private byte monthsCountCopy = 0;
        private byte withdrawalFrom = 0;
        private ProcessParameters paramDividend = null;
        private DateTime startDate = new DateTime(1900, 01, 01);
        /// <summary>
        /// Holds STARTDATE, the first withdrawal date, while startDate moves forward pass by pass.
        /// </summary>
        private DateTime startDateCopy = new DateTime(1900, 01, 01);
        private DateTime endDate = new DateTime(1900, 01, 01);
        /// <summary>
        /// Date of the opening purchase, where the simulation begins.
        /// </summary>
        private DateTime fromDate = new DateTime(1900, 01, 01);
        private DateTime latestNAVDate = new DateTime(1900, 01, 01);
        private IProcessReportData iProcessReportData = null;
        /// <summary>
        /// Dated cash flows for XIRR: the opening purchase as negative, and withdrawals, dividends
        /// and the final market value as positive.
        /// </summary>
        private XIRRValues xirrValues = null;
        private DateTime dividendRecordDateCopy = new DateTime(1900,01,01);
        /// <summary>
        /// Row number for the next point in the graph table.
        /// </summary>
        private int j = 0;
        private int recordCount = 0;
        private int numberOfInstallment = 0;
        #endregion
        public SWPPerformanceBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        public DataMembers ProcessData(ProcessParameters processParameters)
        {
            DataTable latestNAVTable = null;
            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();
            Financial objFinancial = null;
            ProcessParameters param = null;
            try
            {
                objFinancial = new Financial();
                iProcessReportData = CreateDALInstance();
                fundID = Convert.ToInt32(processParameters["FUNDID"].Value);
                // startDate is overwritten with FROMDATE before the loops, so startDateCopy alone
                // keeps STARTDATE.
                startDateCopy = startDate = Convert.ToDateTime(processParameters["STARTDATE"].Value);
                fromDate = Convert.ToDateTime(processParameters["FROMDATE"].Value);
                frequency = Convert.ToChar(processParameters["FREQUENCY"].Value);
                numberOfInstallment = Convert.ToInt32(processParameters["NUMBER_OF_INSTALLMENT"].Value);
                installmentAmount = Convert.ToDecimal(processParameters["INSTALLMENT_AMOUNT"].Value);
                xirr = Convert.ToDecimal(processParameters["XIRR"].Value);
                sumDividends = Convert.ToDecimal(processParameters["DIVIDENDS"].Value);
                endDate = Convert.ToDateTime(processParameters["ENDDATE"].Value);
                initialAmount = Convert.ToDecimal(processParameters["INITIAL_AMOUNT"].Value);
                // The same parameter collection receives XIRR, DIVIDENDS, MARKET_VALUE,
                // WITHDRAWALS and ABS_RETURN at the end.
                withdrawalFrom = Convert.ToByte(processParameters["WITHDRAWAL_FROM"].Value);

                swpDataTable = new DataTable("SIPTable");
                swpDataTable.Columns.Add("Date", typeof(DateTime));
                swpDataTable.Columns.Add("UnitsOpeningBalance", typeof(decimal));
                // Amt.Invested holds the remaining invested amount after the row. UnitsAdded holds
                // units bought on the opening row and units redeemed on later rows.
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
                swpDataTable.Columns.Add("IsSunday", typeof(bool));

                // Any other frequency code has no step to advance the dates by, and is refused.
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
                else
                {
                    throw new Bralerio.AppServices.Exception.Exception("Unknown FREQUENCY " + frequency);
                }
                // GetSWPTransactionData sets monthsCount to 1 while no row exists and restores it
                // from this copy afterwards.
                monthsCountCopy = monthsCount;
                param = new ProcessParameters();
                param.Add(new ProcessParameter("FUNDID", fundID));
                param.Add(new ProcessParameter("TYPE", LATESTNAV));
                // sipDataSet is replaced by every NAV query later on, so the report tables are
                // attached to whichever DataSet was fetched last.
                sipDataSet = iProcessReportData.ProcessReportData(param);
                latestNAVTable = sipDataSet.Tables["LatestNAVTable"];
                // With no latest NAV, latestNAV stays 0, so closing market values and the final
                // XIRR inflow come out as zero.
                if (latestNAVTable.Rows.Count > 0 && latestNAVTable.Rows[0][LATEST_NAV] != DBNull.Value)
                {
                    latestNAV = Convert.ToDecimal(latestNAVTable.Rows[0][LATEST_NAV]);
                    latestNAVDate = Convert.ToDateTime(latestNAVTable.Rows[0][LATEST_NAVDATE]);
                }
                xirrValues = new XIRRValues();
                calculatedAmount = initialAmount;
                swpGraphDt = new DataTable("SWPGraph");
                swpGraphDt.Columns.Add("InstNo", typeof(int));
                swpGraphDt.Columns.Add("Amount", typeof(decimal));
                swpGraphDt.Columns.Add("MarketValue", typeof(decimal));
                swpGraphDt.Columns.Add("FundID", typeof(int));
                // The opening purchase happens at FROMDATE, and the first withdrawal at STARTDATE.
                startDate = fromDate;
                // Count mode runs numberOfInstallment + 1 passes, one for the purchase and one per
                // installment; for example, 12 installments gives 13 passes. Passes whose date is
                // after today do nothing.
                if (numberOfInstallment != 0 && endDate == new DateTime(1900, 01, 01))
                {
                    for (i = 0; i <= numberOfInstallment; i++)
                    {
                        if (startDate <= DateTime.Today)
                        {
                            startDate = GetSWPTransactionData();
                        }
                    }
                }
                else if(numberOfInstallment == 0 && endDate != new DateTime(1900,01,01))
                {
                    // i is a field, so it is reset here, and each pass increments it inside
                    // GetSWPTransactionData.
                    i = 0;
                    // The count runs from FROMDATE to ENDDATE and only lets GetSWPTransactionData
                    // recognise the last pass; the loop itself stops on the date.
                    numberOfInstallment = CalculateNumberOfInstallment(startDate, endDate, frequency);
                    while (startDate <= endDate)
                    {                        
                        startDate = GetSWPTransactionData();
                    }
                }

                // Treats the closing holding as sold at the latest NAV date, which closes the cash
                // flows for XIRR.
                xirrValues.Add(new XIRRValue(latestNAVDate, Convert.ToDouble(closingBalanceMarketValue)));
                processParameters["XIRR"].Value = Math.Round(objFinancial.XIRR(xirrValues), 2);
                processParameters["DIVIDENDS"].Value = sumDividends;
                processParameters["MARKET_VALUE"].Value = closingBalanceMarketValue;
                processParameters["WITHDRAWALS"].Value = copyWithDrawals;
                // Example: initial 100000, market value 80000, withdrawals 30000, dividends 0
                // gives (110000 / 100000 − 1) × 100 = 10. An initial amount of 0 makes the decimal
                // division throw.
                processParameters["ABS_RETURN"].Value = (((closingBalanceMarketValue + copyWithDrawals + sumDividends) / initialAmount) - 1) * 100;
                if (swpGraphDt != null && swpGraphDt.Rows.Count > 0)
                {
                    sipDataSet.Tables.Add(swpGraphDt);
                }
                // All three report entries share one DataSet. With no recorded rows, an empty
                // DataMembers is returned.
                if (swpDataTable != null && swpDataTable.Rows.Count > 0)
                {
                    sipDataSet.Tables.Add(swpDataTable);
                    dataMember.DataSource = sipDataSet;
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = ReportObjectType.MainReport;
                    dataMembers.Add(dataMember);
                    dataMember = new DataMember();
                    dataMember.DataSource = sipDataSet;
                    dataMember.ReportName = "SWPPerformanceGraph";
                    dataMember.ReportObjectType = ReportObjectType.SubReport;
                    dataMembers.Add(dataMember);
                    dataMember = new DataMember();
                    dataMember.DataSource = sipDataSet;
                    dataMember.ReportName = "SWPPerformanceSummary";
                    dataMember.ReportObjectType = ReportObjectType.SubReport;
                    dataMembers.Add(dataMember);
                }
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
        /// Counts dates from startDate up to and including endDate in steps of the frequency.
        /// Example: monthly from Jan 1 to Apr 1 gives 4. ProcessData refuses any other frequency.
        /// </summary>
        private int CalculateNumberOfInstallment(DateTime startDate, DateTime endDate, char frequency)
        {
            int noOfInstallment = 0;
            int months = 0;
            try
            {
                switch (frequency)
                {
                    case FREQUENCY_HALF_YEARLY:
                        months = 6;
                        break;
                    case FREQUENCY_MONTHLY:
                        months = 1;
                        break;
                    case FREQUENCY_QUARTERLY:
                        months = 3;
                        break;
                    case FREQUENCY_YEARLY:
                        months = 12;
                        break;
                }
                while (startDate <= endDate)
                {
                    noOfInstallment += 1;
                    // Each step adds months to the already moved date, so a day past a month's end
                    // is clamped and stays clamped; for example, Jan 31, Feb 28, Mar 28.
                    startDate = startDate.AddMonths(months);
                }
                return noOfInstallment;
            }
            catch
            {
                throw;
            }
        }
        private IProcessReportData CreateDALInstance()
        {
            MFREPreSaleDALFactory factory = null;
            try
            {
                factory = new MFREPreSaleDALFactory(dataLibrary);
                // Returns the DAL for the SWP performance report, which serves the latest-NAV,
                // period-NAV and dividend queries.
                return factory.GetMFREPreSaleDAL(REPreSale.SWP_PERFORMANCE);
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
        /// Runs one pass: records the row for startDate if a NAV exists, adds its cash flows and
        /// dividends, and returns the date for the next pass.
        /// </summary>
        private DateTime GetSWPTransactionData()
        {
            ProcessParameters param = null;
            // Taken before any row is added, so the date step at the end can tell whether this
            // pass made the opening purchase.
            bool openingPurchase = swpDataTable.Rows.Count == 0;
            try
            {
                param = new ProcessParameters();  
                // While no row exists, the date moves one month per pass whatever the frequency,
                // until a date with a NAV is found.
                if (swpDataTable.Rows.Count == 0 && numberOfInstallment != 0)
                {
                    monthsCount = 1;
                }
                else
                {
                    monthsCount = monthsCountCopy;
                }
                param.Add(new ProcessParameter("FUNDID", fundID));
                param.Add(new ProcessParameter("STARTDATE",DateLibrary.ConvertDateToInternational(startDate)));
                param.Add(new ProcessParameter("TYPE", PERIOD_DATE));
                sipDataSet = iProcessReportData.ProcessReportData(param);
                tempSIPDataTable = sipDataSet.Tables["NAVTable"];
                // With no NAV for the date, nothing is recorded, but the date still advances, and
                // in end-date mode i still increments.
                if (tempSIPDataTable.Rows.Count > 0)
                {
                    DataRow navRow = tempSIPDataTable.Rows[0];
                    DataRow dataRow = null;
                    dataRow = swpDataTable.NewRow();
                    sumInstallmentAmount += installmentAmount;
                    dataRow["NAV"] = Math.Round(Convert.ToDecimal(navRow[NAV]),4);
                    // The date goes in as a short date string and is converted back by the
                    // DateTime column, so any time part is dropped.
                    dataRow["Date"] = startDate.ToShortDateString();
                    if (Convert.ToDateTime(dataRow["Date"]).DayOfWeek == DayOfWeek.Sunday)
                    {
                        dataRow["IsSunday"] = true;
                    }
                    else
                    {
                        dataRow["IsSunday"] = false;
                    }
                    // Opening row example: 100000 at NAV 25.0000 buys 4000.000 units, with a cash
                    // flow of −100000.
                    if (swpDataTable.Rows.Count == 0)
                    {
                        dataRow["Amt.Invested"] = initialAmount;
                        dataRow["CashFlow"] = initialAmount * -1;
                        dataRow["UnitsAdded"] = Math.Round(Convert.ToDecimal(dataRow["Amt.Invested"]) / Convert.ToDecimal(dataRow["NAV"]),3);
                    }
                    else
                    {
                        // Withdrawal example: 5000 at NAV 20.0000 redeems 250.000 units and lowers
                        // the remaining amount by 5000.
                        dataRow["CashFlow"] = installmentAmount;
                        withdrawals += installmentAmount;
                        dataRow["Amt.Invested"] = calculatedAmount -= installmentAmount;
                        dataRow["UnitsAdded"] = Math.Round(Convert.ToDecimal(dataRow["CashFlow"]) / Convert.ToDecimal(dataRow["NAV"]),3);
                    }
                    paramDividend = new ProcessParameters();
                    paramDividend.Add(new ProcessParameter("FUNDID", fundID));
                    paramDividend.Add(new ProcessParameter("DATEFROM", startDate));
                    // The dividend window starts at this date. On the opening row it ends the day
                    // before STARTDATE, on other rows the day before the next withdrawal, and on
                    // the last pass it covers only this date.
                    if (i != numberOfInstallment)
                    {
                        if (swpDataTable.Rows.Count == 0)
                        {
                            paramDividend.Add(new ProcessParameter("DATETO", startDateCopy.AddDays(-1)));
                        }
                        else
                        {
                            paramDividend.Add(new ProcessParameter("DATETO", startDate.AddMonths(monthsCount).AddDays(-1)));
                        }
                    }
                    else if (i == numberOfInstallment)
                    {
                        paramDividend.Add(new ProcessParameter("DATETO", startDate));
                    }
                    paramDividend.Add(new ProcessParameter("TYPE", DIVIDENDS));
                    dividendDataSet = iProcessReportData.ProcessReportData(paramDividend);
                    paramDividend.Clear();
                    dataRow["UnitsOpeningBalance"] = Math.Round(unitsClosingBalance, 3);
                    // Units are subtracted for a withdrawal and added for the opening row; for
                    // example, 0 + 4000 = 4000, then 4000 − 250 = 3750.
                    dataRow["UnitsClosingBalance"] = unitsClosingBalance = Math.Round(Convert.ToDecimal(dataRow["UnitsOpeningBalance"]) - Convert.ToDecimal(dataRow["UnitsAdded"]),3);
                    if (swpDataTable.Rows.Count == 0)
                    {
                        dataRow["UnitsClosingBalance"] = unitsClosingBalance = Math.Round(Convert.ToDecimal(dataRow["UnitsOpeningBalance"]) + Convert.ToDecimal(dataRow["UnitsAdded"]),3);
                    }   
                    // Market value is rounded to whole units, for example 3750 × 20 = 75000.
                    dataRow["MarketValue"] = marketValue = Math.Round(unitsClosingBalance * Convert.ToDecimal(dataRow["NAV"]), 0);                    
                    // Guards the division when no units remain.
                    if (unitsClosingBalance == decimal.Zero)
                    {
                        dataRow["AverageCost"] = 0;
                    }
                    else
                    {
                        dataRow["AverageCost"] = Math.Round(sumInstallmentAmount / unitsClosingBalance,4);
                    }
                    dataRow["LatestNAV"] = latestNAV;
                    dataRow["LatestNAVDate"] = latestNAVDate;
                    // The opening row is always recorded, with its negative cash flow as the first
                    // XIRR entry.
                    if (swpDataTable.Rows.Count == 0)
                    {
                        //Adding  XIRR Value
                        xirrValues.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), Convert.ToDouble(dataRow["CashFlow"])));
                        swpDataTable.Rows.Add(dataRow);
                        if (dividendDataSet.Tables["DividendTable"].Rows.Count > 0)
                        {
                            foreach (DataRow dr in dividendDataSet.Tables["DividendTable"].Rows)
                            {
                                if (dr["DiviAmou"] != DBNull.Value && Convert.ToDecimal(dr["DiviAmou"]) != decimal.Zero)
                                {
                                    // Each nonzero per-unit dividend is paid on the units held
                                    // after this row; for example, 2 × 4000 = 8000. It becomes a
                                    // positive XIRR flow on its record date.
                                    dividends = Convert.ToDecimal(dr["DiviAmou"]) * unitsClosingBalance;
                                    sumDividends += dividends;
                                    dividendRecordDate = Convert.ToDateTime(dr["RecoDate"]);
                                    xirrValues.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                }
                            }
                        }
                         //Adding Graph Values
                        swpGraphDt.Rows.Add(j, calculatedAmount, Convert.ToDecimal(dataRow["MarketValue"]),fundID);
                        closingBalanceMarketValue = Math.Round(Convert.ToDecimal(dataRow["UnitsClosingBalance"]) * Convert.ToDecimal(dataRow["LatestNAV"]), 0);
                        j++;
                    }
                    else
                    {
                        // The withdrawal would push the remaining amount below zero or leave no
                        // units.
                        if (Convert.ToDecimal(dataRow["Amt.Invested"]) < decimal.Zero || (Convert.ToDecimal(dataRow["UnitsOpeningBalance"]) - Convert.ToDecimal(dataRow["UnitsAdded"])) <= decimal.Zero)
                        {
                            // In market-value mode, a negative remaining amount is set to zero and
                            // the row is still recorded while units keep a positive value. Any
                            // other case falls to the stop branch.
                            if (Convert.ToDecimal(dataRow["Amt.Invested"]) < decimal.Zero && withdrawalFrom == WITHDRAWAL_FROM_MARKET_VALUE && Convert.ToDecimal(dataRow["MarketValue"]) > decimal.Zero)
                            {
                                dataRow["Amt.Invested"] = calculatedAmount = decimal.Zero;
                                closingBalanceMarketValue = Math.Round(Convert.ToDecimal(dataRow["UnitsClosingBalance"]) * Convert.ToDecimal(dataRow["LatestNAV"]),0);                                
                                copyWithDrawals = withdrawals;
                                //Adding XIRR Values
                                xirrValues.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), Convert.ToDouble(dataRow["CashFlow"])));
                                if (dividendDataSet.Tables["DividendTable"].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dividendDataSet.Tables["DividendTable"].Rows)
                                    {
                                        if (dr["DiviAmou"] != DBNull.Value && Convert.ToDecimal(dr["DiviAmou"]) != decimal.Zero)
                                        {
                                            dividends = Convert.ToDecimal(dr["DiviAmou"]) * unitsClosingBalance;
                                            sumDividends += dividends;
                                            dividendRecordDate = Convert.ToDateTime(dr["RecoDate"]);
                                            xirrValues.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                        }
                                    }
                                }
                                swpDataTable.Rows.Add(dataRow);
                                swpGraphDt.Rows.Add(j, calculatedAmount, Convert.ToDecimal(dataRow["MarketValue"]), fundID);
                                j++;
                            }
                            else
                            {
                                // Stops the run without recording the row: the count loop ends
                                // after its i++, and in end-date mode the date moves past endDate.
                                i = numberOfInstallment;
                                startDate = endDate;
                            }
                            // When i is 1 at this point, a graph point with zero market value is
                            // added at the current remaining amount.
                            if (i == 1)
                            {
                                swpGraphDt.Rows.Add(j, calculatedAmount,0,fundID);
                                j++;
                            }
                        }
                        else
                        {
                            // Normal withdrawal: the row is recorded, and the closing value,
                            // withdrawal total and XIRR flows are updated.
                            closingBalanceMarketValue = Math.Round(Convert.ToDecimal(dataRow["UnitsClosingBalance"]) * Convert.ToDecimal(dataRow["LatestNAV"]), 0);                            
                            copyWithDrawals = withdrawals;
                            //Adding XIRR Values
                            xirrValues.Add(new XIRRValue(Convert.ToDateTime(dataRow["Date"]), Convert.ToDouble(dataRow["CashFlow"])));
                            if (dividendDataSet.Tables["DividendTable"].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dividendDataSet.Tables["DividendTable"].Rows)
                                {
                                    if (dr["DiviAmou"] != DBNull.Value && Convert.ToDecimal(dr["DiviAmou"]) != decimal.Zero)
                                    {
                                        dividends = Convert.ToDecimal(dr["DiviAmou"]) * unitsClosingBalance;
                                        sumDividends += dividends;
                                        dividendRecordDate = Convert.ToDateTime(dr["RecoDate"]);
                                        xirrValues.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                                    }
                                }
                            }
                            swpDataTable.Rows.Add(dataRow);
                            swpGraphDt.Rows.Add(j, calculatedAmount, Convert.ToDecimal(dataRow["MarketValue"]), fundID);
                            j++;
                        }
                    }
                }
                // Only end-date mode counts passes here, since count mode's for loop increments i
                // itself.
                if (endDate != new DateTime(1900, 01, 01))
                {
                    i = i + 1;
                }
                // The pass that made the opening purchase moves the date to STARTDATE, not FROMDATE
                // plus one period. Any other pass moves it forward one period.
                if (swpDataTable.Rows.Count == 1)
                {
                    if (openingPurchase)
                    {
                        startDate = startDateCopy;
                    }
                    else
                    {
                        startDate = startDate.AddMonths(monthsCount);
                    }
                }
                else
                {
                    startDate = startDate.AddMonths(monthsCount);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                param.Clear();
            }
            return startDate;
        }
    }
}
