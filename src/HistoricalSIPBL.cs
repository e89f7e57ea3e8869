/*
 * Simulates a systematic investment plan in one fund and produces one report row per instalment.
 * ProcessData reads the plan into instance fields: start date, frequency, instalment amount, load,
 * and either an instalment count or an end date. It fetches the latest NAV, then calls
 * GetSIPTransactionData once per instalment date. That method reads and updates the shared fields
 * (startDate, unit and amount totals, the XIRR cash-flow list) and returns the next instalment
 * date. ProcessData then adds the terminal value, writes XIRR and the dividend total back into the
 * caller's parameters, and returns SIPTable together with the fund-option table.
 */
using System.Data;
using System;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;

using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// ProcessData and GetSIPTransactionData share their working state through instance fields, so
    /// calls on one instance must not overlap.
    /// </summary>
    public class HistoricalSIPBL
    {
        #region "VARIABLE DECLARATION"

        /// <summary>
        /// Column indexes into NAVTable rows (NAV value, date).
        /// </summary>
        private const byte NAV = 0;
        private const byte DATE = 1;

        /// <summary>
        /// Column indexes into LatestNAVTable rows, not TYPE codes.
        /// </summary>
        private const byte LATEST_NAV = 0;
        private const byte LATEST_NAVDATE = 1;

        /// <summary>
        /// TYPE code for the latest-NAV lookup. LATESTNAV (1) is different from LATEST_NAV (0),
        /// which is a column index.
        /// </summary>
        private const byte LATESTNAV = 1;

        /// <summary>
        /// TYPE codes for the NAV on an instalment date, dividends in a date window, and the fund
        /// option.
        /// </summary>
        private const byte PERIOD_DATE = 2;
        private const byte DIVIDENDS = 3;
        private const byte FUNDOPTI = 4;

        /// <summary>
        /// Frequency letters accepted in FREQUENCY. Each maps to the number of months between
        /// instalments.
        /// </summary>
        private const char FREQUENCY_HALF_YEARLY = 'H';
        private const char FREQUENCY_MONTHLY = 'M';
        private const char FREQUENCY_QUARTERLY = 'Q';
        private const char FREQUENCY_YEARLY = 'Y';

        private DataLib dataLibrary = null;
        /// <summary>
        /// Load is a fraction of NAV added to the purchase price, so 0.01 adds 1% of the NAV.
        /// </summary>
        private decimal load = 0;
        /// <summary>
        /// Both totalUnits and unitsClosingBalance are running sums of the rounded UnitsAdded
        /// values. ProcessData resets them at the start of each run.
        /// </summary>
        private decimal totalUnits = 0;
        private decimal unitsClosingBalance = 0;
        private decimal sumInstallmentAmount = 0;
        private decimal dividends = 0;
        /// <summary>
        /// sumDividends starts from the DIVIDENDS input and is written back to it after the run.
        /// </summary>
        private decimal sumDividends = 0;
        private decimal xirr = 0;
        private decimal installmentAmount = 0;
        private decimal latestNAV = 0;
        private decimal closingBalanceMarketValue = 0;
        private int fundID = 0;
        /// <summary>
        /// Instalment index. It is a field so that GetSIPTransactionData can tell the last
        /// instalment of a counted plan.
        /// </summary>
        private int i = 0;
        DataTable tempSIPDataTable = null;
        DataTable sipDataTable = null;
        DataSet dividendDataSet = null;
        DataSet sipDataSet = null;
        byte monthsCount = 0;
        ProcessParameters paramDividend = null;
        /// <summary>
        /// 1900-01-01 is the sentinel for "not given" and is tested against endDate.
        /// </summary>
        DateTime dividendRecordDate = new DateTime(1900, 1, 1);
        DateTime startDate = new DateTime(1900, 1, 1);
        DateTime endDate = new DateTime(1900, 1, 1);
        DateTime latestNAVDate = new DateTime();
        IProcessReportData iProcessReportData = null;
        XIRRValues xirrValues = null;
        ushort numberOfInstallment = 0;
        #endregion "VARIABLE DECLARATION"
        /// <summary>
        /// Constructor of Historical SIP BL.
        /// 
        /// </summary>
        /// <param name="dataLib"></param>
        public HistoricalSIPBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        /// <summary>
        /// This method process the input parameter and return a DataSet
        /// </summary>
        /// <param name="processParameters"></param>
        /// <returns>DataSet</returns>
        public DataMembers ProcessData(ProcessParameters processParameters)
        {

            char frequency;

            DataTable latestNAVTable = null;

            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();
            Financial objFinancial = null;
            ProcessParameters parameters = null;
            DataSet dataSet = null;
            DataTable fundOption = null;

            /*
             * 
             * Columns Of Table SIPTable
             * Date
             * UnitsOpeningBalance
             * Amt.Invested
             * NAV
             * EntryLoad
             * PurchasePrice
             * UnitsAdded
             * UnitsClosingBalance
             * AverageCost
             * MarketValue
             * XIRR
             * LatestNAV
             * LatestNAVDate
             * Latest Sunday Check
             */

            try
            {


                objFinancial = new Financial();
                iProcessReportData = CreateDALInstance();

                // Each run starts from empty totals.
                totalUnits = 0;
                unitsClosingBalance = 0;
                sumInstallmentAmount = 0;
                fundID = Convert.ToInt32(processParameters.Item("FUNDID").Value);
                // STARTDATE is the first instalment date. It is advanced in place as instalments
                // are generated.
                startDate = Convert.ToDateTime(processParameters.Item("STARTDATE").Value);
                frequency = Convert.ToChar(processParameters.Item("FREQUENCY").Value);
                numberOfInstallment = Convert.ToUInt16(processParameters.Item("NUMBER_OF_INSTALLMENT").Value);
                load = Convert.ToDecimal(processParameters.Item("LOAD").Value);
                installmentAmount = Convert.ToDecimal(processParameters.Item("INSTALLMENT_AMOUNT").Value);

                // The XIRR input is read here, but the computed result is written back into the
                // same parameter at the end.
                xirr = Convert.ToDecimal(processParameters.Item("XIRR").Value);
                sumDividends = Convert.ToDecimal(processParameters.Item("DIVIDENDS").Value);
                endDate = Convert.ToDateTime(processParameters.Item("ENDDATE").Value);

                sipDataTable = new DataTable("SIPTable");
                sipDataTable.Columns.Add("Date", typeof(DateTime));
                sipDataTable.Columns.Add("UnitsOpeningBalance", typeof(decimal));
                sipDataTable.Columns.Add("Amt.Invested", typeof(decimal));
                sipDataTable.Columns.Add("NAV", typeof(decimal));
                sipDataTable.Columns.Add("EntryLoad", typeof(decimal));
                sipDataTable.Columns.Add("PurchasePrice", typeof(decimal));
                sipDataTable.Columns.Add("UnitsAdded", typeof(decimal));
                sipDataTable.Columns.Add("UnitsClosingBalance", typeof(decimal));
                sipDataTable.Columns.Add("AverageCost", typeof(decimal));
                sipDataTable.Columns.Add("MarketValue", typeof(decimal));
                sipDataTable.Columns.Add("XIRR", typeof(decimal));
                sipDataTable.Columns.Add("LatestNAV", typeof(decimal));
                sipDataTable.Columns.Add("LatestNAVDate", typeof(DateTime));
                sipDataTable.Columns.Add("IsSunday", typeof(bool));



                // Any other frequency has no step to advance startDate by, and is refused.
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

                parameters = new ProcessParameters();

                parameters.Add(new ProcessParameter("FUNDID", fundID));
                parameters.Add(new ProcessParameter("TYPE", LATESTNAV));

                // A missing latest NAV leaves latestNAV and its date at their previous values
                // (zero and DateTime.MinValue on a new instance). Those values then feed every row
                // and the terminal value.
                dataSet = iProcessReportData.ProcessReportData(parameters);
                latestNAVTable = dataSet.Tables["LatestNAVTable"];


                if (latestNAVTable.Rows.Count > 0 && latestNAVTable.Rows[0][LATEST_NAV] != DBNull.Value)
                {
                    latestNAV = Convert.ToDecimal(latestNAVTable.Rows[0][LATEST_NAV]);
                    latestNAVDate = Convert.ToDateTime(latestNAVTable.Rows[0][LATEST_NAVDATE]);
                }

                xirrValues = new XIRRValues();

                // Exactly one of NUMBER_OF_INSTALLMENT and ENDDATE may be given: a count with the
                // sentinel end date, or a count of 0 with a real end date. Any other combination
                // generates no instalments and therefore no report member.
                if (numberOfInstallment != 0 && endDate == new DateTime(1900, 1, 1))
                {
                    for (i = 0; i < numberOfInstallment; i++)
                    {
                        // Instalment dates after today are skipped but still counted. A monthly
                        // plan of 12 started exactly four months before today yields five rows
                        // (months 0 to 4).
                        if (startDate <= DateTime.Today)
                        {
                            startDate = GetSIPTransactionData();

                        }
                    }
                }
                else if (numberOfInstallment == 0 && endDate != new DateTime(1900, 1, 1))
                {
                    // The end date is inclusive. A monthly plan starting on the 10th and ending on
                    // the 10th three months later generates four instalments.
                    while (startDate <= endDate)
                    {
                        startDate = GetSIPTransactionData();
                    }
                }

                // XIRR of Units * LatestNAV for Growth Plan
                xirrValues.Add(new XIRRValue(latestNAVDate, Convert.ToDouble(totalUnits * latestNAV)));
                // XIRR is rounded to 2 decimals and returned through the caller's parameters,
                // along with the dividend total.
                processParameters.Item("XIRR").Value = Math.Round(objFinancial.XIRR(xirrValues), 2);
                processParameters.Item("DIVIDENDS").Value = sumDividends;

                // The same parameter set is reused, with TYPE switched to the fund-option lookup.
                parameters.Item("TYPE").Value = FUNDOPTI;
                dataSet = iProcessReportData.ProcessReportData(parameters);

                if (dataSet != null && dataSet.Tables.Count > 0)
                {
                    fundOption = dataSet.Tables[0];
                }

                if (sipDataTable != null && sipDataTable.Rows.Count > 0)
                {
                    // sipDataSet is the set returned by the last NAV lookup in
                    // GetSIPTransactionData, so it already holds that NAVTable. SIPTable and a
                    // copy of the fund-option table are added to it; the copy is needed because a
                    // DataTable can belong to only one DataSet.
                    sipDataSet.Tables.Add(sipDataTable);

                    if (fundOption != null && fundOption.Rows.Count > 0)
                    {
                        sipDataSet.Tables.Add(fundOption.Copy());
                    }

                    dataMember.DataSource = sipDataSet;
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = ReportObjectType.General;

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

        #region "Private/Protected Methods"
        #region "New Added code considering optimize"
        private IProcessReportData CreateDALInstance()
        {
            MFREPreSaleDALFactory MFREPreSaleDALFactory = null;

            try
            {
                MFREPreSaleDALFactory = new MFREPreSaleDALFactory(dataLibrary);

                // Every lookup in this class goes through this one object and is told apart by the
                // TYPE parameter.
                return MFREPreSaleDALFactory.GetMFREPreSaleDAL(REPreSale.HISTORICAL_SIP);


            }
            catch
            {
                throw;
            }
            finally
            {
                MFREPreSaleDALFactory = null;
            }
        }
        #endregion
        /// <summary>
        /// This method returns the sip Date along with NAV, Load, Installment Amount etc.
        /// </summary>
        /// <returns>DateTime</returns>
        private DateTime GetSIPTransactionData()
        {
            ProcessParameters dateTimeParams = null;
            try
            {
                // Here STARTDATE is sent as a converted date value, while the dividend lookup
                // sends DateTime values.
                dateTimeParams = new ProcessParameters();

                dateTimeParams.Add(new ProcessParameter("FUNDID", fundID));
                dateTimeParams.Add(new ProcessParameter("STARTDATE", Bralerio.Shared.DateLibrary.ConvertDateToInternational(startDate)));
                dateTimeParams.Add(new ProcessParameter("TYPE", PERIOD_DATE));

                sipDataSet = iProcessReportData.ProcessReportData(dateTimeParams);
                tempSIPDataTable = sipDataSet.Tables["NAVTable"];

                
                // A date with no NAV row produces no table row and no cash flow, but startDate
                // still advances below.
                if (tempSIPDataTable.Rows.Count > 0)
                {
                    DataRow navRow = tempSIPDataTable.Rows[0];

                    DataRow sipDataRow = sipDataTable.NewRow();

                    sumInstallmentAmount = sumInstallmentAmount + installmentAmount;

                    sipDataRow["NAV"] = Math.Round(Convert.ToDecimal(navRow[NAV]), 4);
                    // Date is stored through its short date string and parsed back by the DateTime
                    // column, which drops the time of day.
                    sipDataRow["Date"] = startDate.ToShortDateString();
                    if (Convert.ToDateTime(sipDataRow["Date"]).DayOfWeek == DayOfWeek.Sunday)
                    {
                        sipDataRow["IsSunday"] = true;
                    }
                    else
                    {
                        sipDataRow["IsSunday"] = false;
                    }

                    sipDataRow["Amt.Invested"] = installmentAmount;
                    // Example: NAV 20 with load 0.01 gives entry load 0.2 and purchase price 20.2.
                    // An instalment of 1000 then buys 1000 / 20.2 = 49.50495, rounded to 49.505
                    // units.
                    sipDataRow["EntryLoad"] = Math.Round(Convert.ToDecimal(navRow[NAV]) * load, 4);
                    sipDataRow["PurchasePrice"] = Math.Round(Convert.ToDecimal(navRow[NAV]) + Convert.ToDecimal(sipDataRow["EntryLoad"]), 4);

                    if (Convert.ToDecimal(sipDataRow["PurchasePrice"]) == decimal.Zero)
                    {
                        sipDataRow["UnitsAdded"] = 0;
                    }
                    else
                    {
                        sipDataRow["UnitsAdded"] = Math.Round(installmentAmount / Convert.ToDecimal(sipDataRow["PurchasePrice"]), 3);
                    }

                    // totalUnits uses the rounded units, so dividends and the terminal value work
                    // from the same figures shown in the rows.
                    totalUnits = totalUnits + Convert.ToDecimal(sipDataRow["UnitsAdded"]);

                    xirrValues.Add(new XIRRValue(Convert.ToDateTime(sipDataRow["Date"]), Convert.ToDouble(installmentAmount * -1)));


                    paramDividend = new ProcessParameters();
                    paramDividend.Add(new ProcessParameter("FUNDID", fundID));
                    paramDividend.Add(new ProcessParameter("DATEFROM", startDate));
                    // Each instalment's dividend window runs to the day before the next
                    // instalment, so windows do not overlap. For the last instalment of a counted
                    // plan the window is just its own date. In end-date mode numberOfInstallment
                    // is 0, so i is compared with -1 and every window is a full period.
                    if (i != numberOfInstallment - 1)
                    {
                        paramDividend.Add(new ProcessParameter("DATETO", startDate.AddMonths(monthsCount).AddDays(-1)));
                    }
                    else if (i == numberOfInstallment - 1)
                    {
                        paramDividend.Add(new ProcessParameter("DATETO", startDate));
                    }

                    paramDividend.Add(new ProcessParameter("TYPE", DIVIDENDS));

                    dividendDataSet = iProcessReportData.ProcessReportData(paramDividend);

                    if (dividendDataSet.Tables["DividendTable"].Rows.Count > 0)
                    {
                        foreach (DataRow row in dividendDataSet.Tables["DividendTable"].Rows)
                        {
                            if (row["DiviAmou"] != DBNull.Value && Convert.ToDecimal(row["DiviAmou"]) != decimal.Zero)
                            {
                                // Dividends are paid on all units held so far, including this
                                // instalment's units.
                                dividends = Convert.ToDecimal(row["DiviAmou"]) * totalUnits;
                                sumDividends = sumDividends + dividends;
                                dividendRecordDate = Convert.ToDateTime(row["RecoDate"]);
                                xirrValues.Add(new XIRRValue(dividendRecordDate, Convert.ToDouble(dividends)));
                            }
                        }
                    }

                    paramDividend.Clear();

                    // The opening balance is the previous closing balance, and 0 on the first row.
                    sipDataRow["UnitsOpeningBalance"] = Math.Round(unitsClosingBalance, 3);
                    sipDataRow["UnitsClosingBalance"] = Math.Round(Convert.ToDecimal(sipDataRow["UnitsOpeningBalance"]) + Convert.ToDecimal(sipDataRow["UnitsAdded"]), 3);
                    unitsClosingBalance = Convert.ToDecimal(sipDataRow["UnitsOpeningBalance"]) + Convert.ToDecimal(sipDataRow["UnitsAdded"]);

                    // Market value uses this instalment's NAV and is rounded to a whole number.
                    // The latest-NAV valuation appears only in the XIRR terminal value.
                    sipDataRow["MarketValue"] = Math.Round(Convert.ToDecimal(sipDataRow["UnitsClosingBalance"]) * Convert.ToDecimal(sipDataRow["NAV"]), 0);
                    closingBalanceMarketValue = Math.Round(Convert.ToDecimal(sipDataRow["UnitsClosingBalance"]) * Convert.ToDecimal(sipDataRow["NAV"]), 0);
                    if (unitsClosingBalance == decimal.Zero)
                    {
                        sipDataRow["AverageCost"] = 0;
                    }
                    else
                    {
                        // Average cost is total invested divided by units held. For example, 2000
                        // invested for 95 units gives 21.0526.
                        sipDataRow["AverageCost"] = Math.Round(sumInstallmentAmount / unitsClosingBalance, 4);
                    }
                    sipDataRow["LatestNAV"] = latestNAV;
                    sipDataRow["LatestNAVDate"] = latestNAVDate;

                    sipDataTable.Rows.Add(sipDataRow);
                }

                dateTimeParams.Clear();
                        // AddMonths clamps to the last day of a short month, and the clamped day
                        // is kept afterward. A monthly plan from the 31st moves to the 28th or
                        // 29th in February and stays on that day from then on.
                        startDate = startDate.AddMonths(monthsCount);

            }
            catch
            {
                throw;
            }


            return startDate;
        }
        #endregion "Private/Protected Methods"
    }
}
