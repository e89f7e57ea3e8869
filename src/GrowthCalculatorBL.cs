/*
 * Builds a comparison of lump-sum returns for a set of funds over several look-back periods.
 * ProcessData runs one pass per period: 1, 3 and 5 years, since inception, and an optional custom
 * FromDate–ToDate range. In each pass it handles every fund row of the selected table, calling the
 * single data-access object from CreateDALInstance with a Type code to fetch the inception date
 * and option, the valuation NAV, the purchase NAV, an optional factor and dividends. Each fund and
 * period that qualifies becomes one row of REComparativeSIPTable, showing XIRR or absolute return.
 * The running totals and the XIRR cash-flow list are reused across rows and reset after each
 * emitted row.
 */
#region Useing

using System;
using System.Data;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared;

using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;

using Bralerio.Shared.VMGold.MF;
#endregion Useing
namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Holds only the data library given at construction. Each call to ProcessData builds its own
    /// data-access object and working state, so no totals carry between calls.
    /// </summary>
    public class GrowthCalculatorBL
    {

        /// <summary>
        /// Type codes sent with each ProcessReportData request. After each request the code reads
        /// back a differently named table: NAVTable, LatestNAVTable, DividendTable,
        /// InceptionDateTable or FactorDateTable.
        /// </summary>
        private const byte NAV = 1;
        private const byte LATEST_NAV = 2;
        private const byte DIVIDEND = 3;
        private const byte INCEPTION_DATE = 4;
        private const byte Factor = 5;
        private const byte CUSTOMEDATE = 6;

        /// <summary>
        /// Option letter read from the inception lookup. A fund whose option equals
        /// FUND_OPTION_DIVIDEND has its dividends fetched and added to the cash flows and to
        /// DividendPaid.
        /// </summary>
        private const char FUND_OPTION_DIVIDEND = 'D';
        private const char FUND_OPTION_GROWTH = 'G';
        /// <summary>
        /// Fund IDs that take the factor path, where both the purchase NAV and the valuation NAV
        /// are multiplied by a factor from the Factor lookup. They are compared as text against the
        /// FundID cell.
        /// </summary>
        private const int HDFC_Prudence_G = 514;
        private const int HDFC_TaxServer_G = 568;
        private const int HDFC_Top200_G = 508;
        private const int HDFC_Children_Gift_Inv_G= 512;
        private const int HDFC_Children_Gift_Saving_G = 513;

        /// <summary>
        /// Passed to the data-access factory each time CreateDALInstance builds a DAL object.
        /// </summary>
        private DataLib dataLibrary = null;

        /// <summary>
        /// Constructor of Growth Caluculator BL.
        /// 
        /// </summary>
        /// <param name="dataLib"></param>
        public GrowthCalculatorBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }


        /// <summary>
        /// This method process the data according to the business logic and return the data in the form of dataset
        /// </summary>
        /// <param name="processParameters"></param>
        /// <returns>Dataset</returns>
        public DataMembers ProcessData(ProcessParameters processParameters)
        {
            DataSet ds = null;
            DataTable selectedFundTable = null;
            DataSet dataSet = null;
            DataSet dataSetInception = null;
            DataSet dsDiv = null;


            // navDate is the valuation date. For a custom range it is the NAV date at ToDate;
            // otherwise it is the latest NAV date. It becomes the date of the final positive cash
            // flow in the XIRR list.
            DateTime navDate = new DateTime();

            DateTime startDate = new DateTime();
            DateTime recordDate;
            DateTime inceptionDate = new DateTime();

            decimal investmentAmount = 0;
            decimal numberOfUnits = decimal.Zero;
            decimal fund_price = 0;
            decimal unitsAccumulated = 0;
            decimal presentValue = 0;
            decimal dividendPaid = 0;
            decimal totalValue = 0;
            decimal xirrvalue = 0;
            decimal absoluteReturnPercentage = 0;

            int noOfMonths = 0;

            byte recordNumber = 0;

            string Basis = "";



            IProcessReportData processReportData = null;
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            XIRRValues xirrValues = null;
            Financial fin = null;

            decimal factorPercentage;
            DataSet FactorData = null;

            DataTable newDataTable = null;
            char fundOption = ' ';
            decimal purchaseNAV = 0;
            string strFromDate = "";
            string strToDate = "";
            try
            {
                ds = new DataSet("REComparativeSIPDataSet");
               
                processReportData = CreateDALInstance();
                dataMembers = new DataMembers();
                dataMember = new DataMember();
                xirrValues = new XIRRValues();
                fin = new Financial();
                recordDate = new DateTime();
                inceptionDate = new DateTime();

                // Output columns. Period holds the pass code (1, 3, 5, 6 or 7). FromDate and
                // ToDate are filled only on the custom-range pass, and InceptionDate only on the
                // since-inception pass.
                newDataTable = new DataTable("REComparativeSIPTable");
                newDataTable.Columns.Add("AMC", typeof(string));
                newDataTable.Columns.Add("FundName", typeof(string));
                newDataTable.Columns.Add("NAV", typeof(decimal));
                newDataTable.Columns.Add("NAVDate", typeof(DateTime));
                newDataTable.Columns.Add("UnitsAccumulated", typeof(decimal));
                newDataTable.Columns.Add("PresentValue", typeof(decimal));
                newDataTable.Columns.Add("DividendPaid", typeof(decimal));
                newDataTable.Columns.Add("TotalValue", typeof(decimal));
                newDataTable.Columns.Add("XIRR-AbsoluteReturn", typeof(decimal));
                newDataTable.Columns.Add("Period", typeof(byte));
                newDataTable.Columns.Add("RecordNumber", typeof(byte));
                newDataTable.Columns.Add("InceptionDate", typeof(DateTime));
                newDataTable.Columns.Add("FundID", typeof(int));
                newDataTable.Columns.Add("FactorFund", typeof(string));
                newDataTable.Columns.Add("FromDate", typeof(DateTime));
                newDataTable.Columns.Add("ToDate", typeof(DateTime));

                // SelectedFundTable must provide FundID, AMC, FundName and FactorFund columns.
                // InvestmentAmount is the single lump sum assumed invested at each period's start,
                // and Basis selects which return is shown.
                selectedFundTable = (DataTable)processParameters.Item("SelectedFundTable").Value;
                investmentAmount = Convert.ToDecimal(processParameters.Item("InvestmentAmount").Value);
                Basis = Convert.ToString(processParameters.Item("Basis").Value);
                // FromDate and ToDate are optional. When FromDate is absent or empty, the
                // custom-range pass is skipped by the break below.
                if (processParameters.Item("FromDate") != null)
                    strFromDate = Convert.ToString(processParameters.Item("FromDate").Value);

                if (processParameters.Item("ToDate") != null)
                    strToDate = Convert.ToString(processParameters.Item("ToDate").Value);

                // Passes are 0 = one year, 1 = three years, 2 = five years, 3 = since inception
                // and 4 = custom range. All funds of one pass are added before the next pass
                // starts, so the table comes out grouped by period.
                for (int i = 0; i <= 4; i++)
                {
                    if ((strFromDate == null || strFromDate == "") && i == 4 )                    
                        break;
            

                    // Every fund is looked up again on each pass, so its inception query runs once
                    // per pass.
                    foreach (DataRow _dataRow in selectedFundTable.Rows)
                    {
                        bool isFromDate = false;
                        bool isNAVAvl = false;
                        DataRow newDataRow = newDataTable.NewRow();
                        ProcessParameters inceptionDateParameters = new ProcessParameters();
                        inceptionDateParameters.Add(new ProcessParameter("FundID", _dataRow["FundID"]));
                        inceptionDateParameters.Add(new ProcessParameter("Type", INCEPTION_DATE));


                        dataSetInception = processReportData.ProcessReportData(inceptionDateParameters);
                        // 1900-01-01 is the sentinel for a missing inception date. Both the
                        // since-inception pass and the start-date check below test against it.
                        inceptionDate = new DateTime(1900, 1, 1);
                        if (dataSetInception.Tables["InceptionDateTable"].Rows.Count > 0)
                        {
                            inceptionDate = Convert.ToDateTime(dataSetInception.Tables["InceptionDateTable"].Rows[0][0]);
                            // fundOption is only set when an inception row exists, so a fund
                            // without one keeps the option letter of the previous fund in the
                            // loop.
                            fundOption = Convert.ToChar(dataSetInception.Tables["InceptionDateTable"].Rows[0][1]);
                        }

                        // The fixed periods are counted back from today's date, not from the
                        // latest NAV date.
                        if (i == 0)
                        {
                            noOfMonths = 12;
                            startDate = DateTime.Today.AddYears(-1);
                            newDataRow["Period"] = 1;
                        }
                        else if (i == 1)
                        {
                            noOfMonths = 36;
                            startDate = DateTime.Today.AddYears(-3);

                            newDataRow["Period"] = 3;
                        }
                        else if (i == 2)
                        {
                            noOfMonths = 60;
                            startDate = DateTime.Today.AddYears(-5);
                            newDataRow["Period"] = 5;
                        }
                        else if (i == 3)
                        {
                            if (inceptionDate != new DateTime(1900, 1, 1))
                            {
                                startDate = inceptionDate;
                                newDataRow["InceptionDate"] = startDate;
                                // Whole months from inception to today, ignoring days. For
                                // example, inception in month 11 of a year five years before
                                // today's year, with today in month 3, gives 5 * 12 + 3 - 11 = 52.
                                noOfMonths = ((DateTime.Today.Year - startDate.Year) * 12) + DateTime.Today.Month - startDate.Month;
                                newDataRow["Period"] = 6;
                            }
                            else
                            {
                                // A fund with no inception date gets no since-inception row.
                                continue;
                            }

                        }
                        else if (i == 4)
                        {
                            // On this pass FromDate and ToDate are both parsed with
                            // Convert.ToDateTime, so both must hold valid date strings.
                            isFromDate = true;
                            if (strFromDate != null || strFromDate != "")
                                noOfMonths = ((DateTime.Today.Year - Convert.ToDateTime(strFromDate).Year) * 12) + DateTime.Today.Month - Convert.ToDateTime(strFromDate).Month;

                            startDate = Convert.ToDateTime(strFromDate);
                            newDataRow["Period"] = "7";

                            newDataRow["FromDate"] = Convert.ToDateTime(strFromDate);
                            newDataRow["ToDate"] = Convert.ToDateTime(strToDate);
                        }

                        newDataRow["AMC"] = _dataRow["AMC"];
                        newDataRow["FundName"] = _dataRow["FundName"];

                        newDataRow["FactorFund"] = _dataRow["FactorFund"];
                        // A row is filled only when the fund has an inception date and already
                        // existed at the start date. Otherwise the new row is never added, so a
                        // fund launched three years ago has no 5-year row.
                        if (inceptionDate != new DateTime(1900, 1, 1) && startDate >= inceptionDate)
                        {
                            // Note: DivRecodate is not considered for Factoring for now.
                            if (isFromDate == true)
                            {
                                // Custom range: the holding is valued at the NAV on ToDate, taking
                                // the first row returned.
                                ProcessParameters toDateNAVParameters = new ProcessParameters();
                                toDateNAVParameters.Add(new ProcessParameter("FundID", _dataRow["FundID"]));
                                toDateNAVParameters.Add(new ProcessParameter("StartDate", Convert.ToDateTime(strToDate)));
                                toDateNAVParameters.Add(new ProcessParameter("Type", NAV));
                                dataSet = processReportData.ProcessReportData(toDateNAVParameters);
                                if (dataSet.Tables["NAVTable"].Rows.Count > 0)
                                {
                                    isNAVAvl = true;
                                    fund_price = Convert.ToDecimal(dataSet.Tables["NAVTable"].Rows[0][0]);
                                    navDate = Convert.ToDateTime(dataSet.Tables["NAVTable"].Rows[0][1]);
                                    if (newDataRow != null)
                                    {
                                        newDataRow["NAV"] = fund_price;
                                        newDataRow["NAVDate"] = navDate;
                                    }
                                }
                            }

                                

                            // Every fixed pass, and a custom pass whose ToDate NAV is missing,
                            // uses the latest NAV instead. A fund with no latest NAV gets no row
                            // for the pass.
                            if ((i != 4) || (isNAVAvl == false))
                            {
                            ProcessParameters latestNAVParameters = new ProcessParameters();
                            latestNAVParameters.Add(new ProcessParameter("FundID", _dataRow["FundID"]));
                            latestNAVParameters.Add(new ProcessParameter("Type", LATEST_NAV));
                            dataSet = processReportData.ProcessReportData(latestNAVParameters);
                            navDate = new DateTime();
                            if (dataSet.Tables["LatestNAVTable"].Rows.Count > 0)
                            {
                                fund_price = Convert.ToDecimal(dataSet.Tables["LatestNAVTable"].Rows[0][0]);
                                navDate = Convert.ToDateTime(dataSet.Tables["LatestNAVTable"].Rows[0][1]);

                                if (newDataRow != null)
                                {
                                    newDataRow["NAV"] = fund_price;
                                    newDataRow["NAVDate"] = navDate;
                                }
                            }
                            else
                            {
                                continue;
                            }
                            }

                            // Purchase NAV at startDate, again taken from the first row returned.
                            ProcessParameters navParameters = new ProcessParameters();
                            navParameters.Add(new ProcessParameter("FundID", _dataRow["FundID"]));
                            navParameters.Add(new ProcessParameter("StartDate", startDate));
                            navParameters.Add(new ProcessParameter("Type", NAV));
                            dataSet = processReportData.ProcessReportData(navParameters);


                            if (dataSet.Tables["NAVTable"].Rows.Count > 0)
                            {
                                // purchaseNAV is the purchase NAV on the start date. When no
                                // purchase NAV row is found, units and present value keep the
                                // previous fund's values.
                                purchaseNAV = Convert.ToDecimal(dataSet.Tables["NAVTable"].Rows[0][0]);

                                // FundID is compared as text, so any cell whose string form equals
                                // one of the five constants takes the factor path.
                                if (Convert.ToString(_dataRow["FundID"]) == (Convert.ToString(HDFC_Prudence_G)) 
                                    || Convert.ToString(_dataRow["FundID"]) == (Convert.ToString(HDFC_TaxServer_G)) 
                                    || Convert.ToString(_dataRow["FundID"]) == (Convert.ToString(HDFC_Top200_G)) 
                                    || Convert.ToString(_dataRow["FundID"]) == (Convert.ToString(HDFC_Children_Gift_Inv_G))
                                    || Convert.ToString(_dataRow["FundID"]) == (Convert.ToString(HDFC_Children_Gift_Saving_G))
                                    )
                                {
                                    ProcessParameters factorParameters = new ProcessParameters();
                                    factorParameters.Add(new ProcessParameter("FundID", _dataRow["FundID"]));

                                    factorParameters.Add(new ProcessParameter("StartDate", startDate));
                                    factorParameters.Add(new ProcessParameter("Type", Factor));
                                    FactorData = processReportData.ProcessReportData(factorParameters);
                                    // Missing factor data gives a factor of 1. That makes this
                                    // branch compute the same values as the plain one.
                                    if (FactorData != null && FactorData.Tables.Count > 0 && FactorData.Tables["FactorDateTable"].Rows.Count > 0)
                                    {
                                        factorPercentage = Convert.ToDecimal(FactorData.Tables["FactorDateTable"].Rows[0][0]);
                                        if (purchaseNAV != decimal.Zero)
                                        {
                                            // Example: 10000 invested at purchase NAV 50 with
                                            // factor 2 gives 10000 / 100 = 100 units, and a
                                            // valuation NAV of 80 becomes 160, so present value is
                                            // 16000. The plain path gives 200 units at 80, also
                                            // 16000. The factor cancels out of present value and
                                            // only changes the units shown.
                                            numberOfUnits = investmentAmount / (purchaseNAV * factorPercentage);
                                            fund_price = fund_price * factorPercentage;
                                        }
                                        else
                                        {
                                            numberOfUnits = decimal.Zero;
                                        }
                                    }
                                    else
                                    {
                                        factorPercentage = 1;
                                        if (purchaseNAV != decimal.Zero)
                                        {
                                            numberOfUnits = investmentAmount / (purchaseNAV * factorPercentage);
                                            fund_price = fund_price * factorPercentage;
                                        }
                                        else
                                        {
                                            numberOfUnits = decimal.Zero;
                                        }

                                    }

                                    // unitsAccumulated is zeroed after every emitted row, so this
                                    // sum equals this fund's units for the current period.
                                    unitsAccumulated = unitsAccumulated + numberOfUnits;
                                    presentValue = unitsAccumulated * fund_price;

                                }
                                else
                                {
                                    // A zero purchase NAV gives zero units and therefore a zero
                                    // present value.
                                    if (purchaseNAV != decimal.Zero)
                                    {
                                        numberOfUnits = investmentAmount / purchaseNAV;
                                    }
                                    else
                                    {
                                        numberOfUnits = decimal.Zero;
                                    }

                                    unitsAccumulated = numberOfUnits;
                                    presentValue = unitsAccumulated * fund_price;

                                }
                            }

                            // The XIRR cash flows for one row are the investment as an outflow at
                            // startDate, each dividend as an inflow at its record date, and the
                            // present value as an inflow at navDate. The outflow is added even
                            // when no purchase NAV row was found.
                            xirrValues.Add(new XIRRValue(startDate, Convert.ToDouble(investmentAmount * -1)));
                            if (fundOption == FUND_OPTION_DIVIDEND)
                            {
                            ProcessParameters dividendParameters = new ProcessParameters();
                            dividendParameters.Add(new ProcessParameter("FundID", _dataRow["FundID"]));
                            dividendParameters.Add(new ProcessParameter("DateFrom", startDate));
                            // The dividend window runs from the start date forward by noOfMonths,
                            // or to ToDate for a custom range, where the holding is valued.
                            dividendParameters.Add(new ProcessParameter("DateTo", isFromDate ? Convert.ToDateTime(strToDate) : startDate.AddMonths(noOfMonths)));
                            dividendParameters.Add(new ProcessParameter("Type", DIVIDEND));
                            dsDiv = processReportData.ProcessReportData(dividendParameters);
                            if (dsDiv.Tables["DividendTable"].Rows.Count > 0)
                            {
                                foreach (DataRow row in dsDiv.Tables["DividendTable"].Rows)
                                {
                                    if (row["DiviAmou"] != DBNull.Value && Convert.ToDecimal(row["DiviAmou"]) != decimal.Zero)
                                    {
                                        // Each dividend is the per-unit amount times the units
                                        // held. For example, 1.5 per unit on 200 units adds 300 to
                                        // totalValue. Null and zero amounts are skipped.
                                        dividendPaid = Convert.ToDecimal(row["DiviAmou"]) * unitsAccumulated;
                                        totalValue = totalValue + dividendPaid;
                                        recordDate = Convert.ToDateTime(row["RecoDate"]);
                                        xirrValues.Add(new XIRRValue(recordDate, Convert.ToDouble(dividendPaid)));
                                    }
                                }
                            }
                            dividendParameters.Clear();
                            dividendParameters = null;
                            }

                            navParameters = null;
                            // recordNumber counts emitted rows across all passes. Being a byte, it
                            // wraps past 255.
                            recordNumber++;
                            xirrValues.Add(new XIRRValue(navDate, Convert.ToDouble(presentValue)));

                            if (newDataRow != null)
                            {
                                newDataRow["RecordNumber"] = recordNumber;
                                newDataRow["UnitsAccumulated"] = unitsAccumulated;
                                newDataRow["PresentValue"] = presentValue;
                                newDataRow["DividendPaid"] = totalValue;
                                // XIRR is computed for every row, even when Basis asks for the
                                // absolute figure.
                                xirrvalue = Convert.ToDecimal(fin.XIRR(xirrValues));
                                // Absolute return counts dividends as cash received. For example,
                                // 10000 invested with present value 12000 and dividends 500 gives
                                // (12000 + 500 - 10000) / 10000 * 100 = 25.
                                absoluteReturnPercentage = ((presentValue + totalValue - investmentAmount) / investmentAmount) * 100;
                                // Basis must match "XIRR" or "Absolute" exactly. Any other value
                                // leaves XIRR-AbsoluteReturn empty in the row.
                                if (Basis == "XIRR")
                                {
                                    newDataRow["XIRR-AbsoluteReturn"] = xirrvalue;
                                }
                                else if (Basis == "Absolute")
                                {
                                    newDataRow["XIRR-AbsoluteReturn"] = absoluteReturnPercentage;
                                }

                                newDataTable.Rows.Add(newDataRow);
                            }
                            // Per-row totals are reset so the next fund or pass starts from zero.
                            // xirrValues is one list reused for every row, so clearing it here
                            // keeps earlier cash flows out of the next XIRR.
                            newDataRow = null;
                            unitsAccumulated = decimal.Zero;
                            fund_price = decimal.Zero;
                            noOfMonths = 0;
                            presentValue = decimal.Zero;
                            totalValue = decimal.Zero;
                            xirrvalue = decimal.Zero;
                            absoluteReturnPercentage = decimal.Zero;

                            dataSet = null;
                            dsDiv = null;
                            inceptionDateParameters = null;
                            xirrValues.Clear();
                        }
                    }
                }

                // When no row was produced, the returned collection is empty.
                if (newDataTable.Rows.Count > 0)
                {
                    ds.Tables.Add(newDataTable);

                    // All three report members point at the same DataSet. MainReport is General,
                    // while the graph and data views are RestrainedGeneral.
                    dataMember.DataSource = ds;
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = ReportObjectType.General;
                    dataMembers.Add(dataMember);

                    dataMember = new DataMember();

                    dataMember.DataSource = ds;
                    dataMember.ReportName = "ComparativeSIPPerformance_Graph";
                    dataMember.ReportObjectType = ReportObjectType.RestrainedGeneral;
                    dataMembers.Add(dataMember);

                    dataMember = new DataMember();

                    dataMember.DataSource = ds;
                    dataMember.ReportName = "ComparativeSIPPerformance_Data";
                    dataMember.ReportObjectType = ReportObjectType.RestrainedGeneral;
                    dataMembers.Add(dataMember);

                }

                return dataMembers;
            }
            catch
            {
                throw;
            }
            finally
            {
                processReportData = null;
                dataMember = null;
                xirrValues = null;
                fin = null;
                newDataTable = null;
            }
        }
        /// <summary>
        /// This method instantiate Data Access Layer (DAL) class based for Shared functionalities
        /// </summary>
        /// <returns></returns>
        private IProcessReportData CreateDALInstance()
        {
            MFREPreSaleDALFactory MFREPreSaleDALFactory = null;

            try
            {
                MFREPreSaleDALFactory = new MFREPreSaleDALFactory(dataLibrary);

                // Returns the data-access object for comparative SIP performance. Every lookup in
                // ProcessData goes through this one instance and is told apart by its Type
                // parameter.
                return MFREPreSaleDALFactory.GetMFREPreSaleDAL(REPreSale.COMPARATIVE_SIP_PERFORMANCE);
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
    }
}
