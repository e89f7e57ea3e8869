/*
 * Builds a comparative SIP (monthly instalment) report for a set of selected funds over one, three
 * and five years, and since each fund's inception. For each period and fund, it runs these queries
 * through a report data-access object created once per call: the fund's inception date, its latest
 * NAV, the NAV on each instalment date, and its dividends. The query is chosen by a Type code.
 * Running totals of units, money invested and dividends, plus a list of dated cash flows for XIRR,
 * build up month by month. They are written to one result row and then reset for the next fund.
 * The finished table goes into one DataSet that three report data members share.
 */
using System;
using System.Data;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Comparative SIP Performance calculation methods are exposed here
    /// </summary>
    public class ComparativeSIPPerformanceBL
    {
        /// <summary>
        /// Each Type code tells the data-access object which query to run. Each answer is read back
        /// from its own named table: NAVTable, LatestNAVTable, DividendTable or InceptionDateTable.
        /// </summary>
        private const byte NAV = 1;
        private const byte LATEST_NAV = 2;
        private const byte DIVIDEND = 3;
        private const byte INCEPTION_DATE = 4;
        /// <summary>
        /// Set once in the constructor and handed to the DAL factory in CreateDALInstance, so every
        /// query made by ProcessData runs through this DataLib.
        /// </summary>
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        /// <summary>
        /// Constructs ComparativeSIPPerformanceBL class
        /// </summary>
        /// <param name="dataLib">An instance of DataLibrary , that contains open connection and database instance</param>
        public ComparativeSIPPerformanceBL(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Prepares the Comparative SIP Performance report
        /// </summary>
        /// <param name="processParameters">Represents the list of Process Parameters</param>
        /// <returns>Returns the collection of data members which has the resultant dataset for the report creation</returns>
        public Bralerio.Shared.Report.DataMembers ProcessData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            System.Data.DataSet dataSet = null;
            System.Data.DataTable selectedFundTable = null;
            System.Data.DataSet latestNAVDataset = null;
            System.Data.DataSet navDataSet = null;
            System.Data.DataSet dividendDataSet = null;
            System.Data.DataSet InceptionDateDataSet = null;
            System.DateTime startDate = new DateTime(), latestNAVDate = new DateTime(), inceptionDate = new DateTime(), dividendDate;
            // Money and units are kept as decimal. They are converted to double only when handed
            // to the XIRR cash-flow list.
            decimal installmentAmount = 0.0M, unitsPerInstallment = 0.0M, latestNAV = 0.0M, presentValue = 0.0M, absoluteReturn = 0.0M;
            decimal totalInvested = 0.0M, totalUnitsAccumulated = 0.0M, totalDividendAmount = 0.0M, averagePrice = 0.0M, sumOfUnits = 0.0M;
            decimal XIRR = 0.0M;
            int period = 0;
            byte recordNumber = 0;
            string basis = "";
            Bralerio.Shared.Report.IProcessReportData processReportData = null;
            Bralerio.Shared.Report.DataMembers dataMembers = null;
            Bralerio.Shared.Report.DataMember dataMember = null;
            Bralerio.Shared.XIRRValues xirrValues = null;
            Bralerio.Shared.Financial financialFunctions = null;
            System.Data.DataTable dataTable = null;

            try
            {
                dataSet = new DataSet("REComparativeSIPDataSet");
                processReportData = CreateDALInstance();
                dataMembers = new Bralerio.Shared.Report.DataMembers();
                dataMember = new Bralerio.Shared.Report.DataMember();
                xirrValues = new Bralerio.Shared.XIRRValues();
                financialFunctions = new Bralerio.Shared.Financial();

                // "Period" holds 1, 3 or 5 for the fixed windows and 6 for since inception.
                // "XIRR-AbsoluteReturn" holds whichever return the Basis parameter picks.
                dataTable = new DataTable("REComparativeSIPTable");
                dataTable.Columns.Add("AMC", typeof(System.String));
                dataTable.Columns.Add("FundName", typeof(System.String));
                dataTable.Columns.Add("NAV", typeof(System.Decimal));
                dataTable.Columns.Add("NAVDate", typeof(System.DateTime));
                dataTable.Columns.Add("UnitsAccumulated", typeof(System.Decimal));
                dataTable.Columns.Add("TotalInvested", typeof(System.Decimal));
                dataTable.Columns.Add("AveragePrice", typeof(System.Decimal));
                dataTable.Columns.Add("PresentValue", typeof(System.Decimal));
                dataTable.Columns.Add("DividendPaid", typeof(System.Decimal));
                dataTable.Columns.Add("TotalValue", typeof(System.Decimal));
                dataTable.Columns.Add("XIRR-AbsoluteReturn", typeof(System.Decimal));
                dataTable.Columns.Add("Period", typeof(System.Byte));
                dataTable.Columns.Add("RecordNumber", typeof(System.Byte));
                dataTable.Columns.Add("InceptionDate", typeof(System.DateTime));

                // The three inputs are read by name. Each row of SelectedFundTable must carry
                // FundID, AMC and FundName, which are used below.
                selectedFundTable = (System.Data.DataTable)processParameters["SelectedFundTable"].Value;
                installmentAmount = System.Convert.ToDecimal(processParameters["InstallmentAmount"].Value);
                basis = System.Convert.ToString(processParameters["Basis"].Value);

                // Periods form the outer loop and funds the inner one. Rows therefore come out
                // grouped by period, and within a period in the order of the selected funds.
                for (int archivePeriod = 0; archivePeriod <= 3; archivePeriod++) // for loop for period selection
                {
                    foreach (System.Data.DataRow dr in selectedFundTable.Rows) // foreach for fund selection
                    {
                        System.Data.DataRow row = dataTable.NewRow();

                        #region Inception Date
                        Bralerio.Shared.Report.ProcessParameters inceptionDateParameters = new Bralerio.Shared.Report.ProcessParameters();
                        inceptionDateParameters.Add(new Bralerio.Shared.Report.ProcessParameter("FundID", dr["FundID"]));
                        inceptionDateParameters.Add(new Bralerio.Shared.Report.ProcessParameter("Type", INCEPTION_DATE));
                        // The inception date is fetched again for every period, because the lookup
                        // sits inside both loops.
                        InceptionDateDataSet = processReportData.ProcessReportData(inceptionDateParameters);

                        // The year-1900 value marks "no inception date found". The checks below
                        // compare against this same value.
                        inceptionDate = new DateTime(1900, 1, 1);//dummy date initializing

                        if (InceptionDateDataSet.Tables["InceptionDateTable"].Rows.Count > 0)
                        {
                            inceptionDate = System.Convert.ToDateTime(InceptionDateDataSet.Tables["InceptionDateTable"].Rows[0][0]);
                        }
                        #endregion

                        if (archivePeriod == 0)
                        {
                            period = 12; // 0ne year
                            // The window ends yesterday. Start is one day before today, moved back
                            // one year, and 12 monthly instalments run forward from it.
                            startDate = DateTime.Today.AddDays(-1).AddYears(-1);
                            row["Period"] = 1;
                        }
                        else if (archivePeriod == 1)
                        {
                            period = 36; // three years
                            startDate = DateTime.Today.AddDays(-1).AddYears(-3);
                            row["Period"] = 3;
                        }
                        else if (archivePeriod == 2)
                        {
                            period = 60; // five years
                            startDate = DateTime.Today.AddDays(-1).AddYears(-5);
                            row["Period"] = 5;
                        }
                        else if (archivePeriod == 3)
                        {
                            // For the since-inception period, the instalment count is the number
                            // of whole calendar months between inception and today, ignoring days.
                            // Inception in March of year Y and today in June of year Y+9 give 9*12
                            // + (6-3) = 111. A fund with no inception date gets no since-inception
                            // row, and the new row is discarded.
                            if (inceptionDate != new DateTime(1900, 1, 1))
                            {
                                row["InceptionDate"] = startDate = inceptionDate;
                                period = ((DateTime.Today.Year - startDate.Year) * 12) + (DateTime.Today.Month - startDate.Month);
                                row["Period"] = 6;
                            }
                            else
                                continue;
                        }

                        row["AMC"] = dr["AMC"];
                        row["FundName"] = dr["FundName"];

                        // Fixed-period rows are built only for funds whose known inception date is
                        // on or before the period start. A fund younger than three years gets a
                        // one-year row but no three- or five-year row, and the unused row is never
                        // added to the table.
                        if (inceptionDate != new DateTime(1900, 1, 1) && startDate >= inceptionDate)
                        {
                            #region Latest NAV
                            // The latest NAV is fetched once per fund and period. It values every
                            // unit bought in the loop below.
                            Bralerio.Shared.Report.ProcessParameters latestNAVParameters = new Bralerio.Shared.Report.ProcessParameters();
                            latestNAVParameters.Add(new Bralerio.Shared.Report.ProcessParameter("FundID", dr["FundID"]));
                            latestNAVParameters.Add(new Bralerio.Shared.Report.ProcessParameter("Type", LATEST_NAV));
                            latestNAVDataset = processReportData.ProcessReportData(latestNAVParameters);

                            // If the latest NAV query returns nothing, NAV and NAVDate stay empty,
                            // and the holding is valued at 0, a closing flow that XIRR leaves out.
                            latestNAV = 0;
                            latestNAVDate = new DateTime();
                            if (latestNAVDataset.Tables["LatestNAVTable"].Rows.Count > 0)
                            {
                                latestNAV = System.Convert.ToDecimal(latestNAVDataset.Tables["LatestNAVTable"].Rows[0][0]);
                                latestNAVDate = System.Convert.ToDateTime(latestNAVDataset.Tables["LatestNAVTable"].Rows[0][1]);
                                row["NAV"] = latestNAV;
                                row["NAVDate"] = latestNAVDate;
                            }
                            #endregion

                            // Each pass is one monthly instalment dated startDate. startDate moves
                            // forward a month at the end of the pass.
                            for (int i = 0; i < period; i++)
                            {
                                #region NAV retrival for each installment date
                                Bralerio.Shared.Report.ProcessParameters navParameters = new Bralerio.Shared.Report.ProcessParameters();
                                navParameters.Add(new Bralerio.Shared.Report.ProcessParameter("FundID", dr["FundID"]));
                                navParameters.Add(new Bralerio.Shared.Report.ProcessParameter("StartDate", startDate));
                                navParameters.Add(new Bralerio.Shared.Report.ProcessParameter("Type", NAV));
                                navDataSet = processReportData.ProcessReportData(navParameters);

                                // If no NAV row is returned for this date, no units are bought
                                // this month.
                                unitsPerInstallment = 0;
                                if (navDataSet.Tables["NAVTable"].Rows.Count > 0)
                                {
                                    decimal netAssetValue = System.Convert.ToDecimal(navDataSet.Tables["NAVTable"].Rows[0][0]);
                                    // An instalment of 1000 at NAV 25 buys 40 units. A zero NAV
                                    // buys nothing instead of dividing by zero, but the instalment
                                    // still counts as invested below.
                                    if (netAssetValue != 0)
                                        unitsPerInstallment = installmentAmount / netAssetValue;
                                    else
                                        unitsPerInstallment = 0;

                                    totalUnitsAccumulated += unitsPerInstallment;
                                }
                                #endregion

                                #region Dividend retrival for each installment period
                                Bralerio.Shared.Report.ProcessParameters dividendParameters = new Bralerio.Shared.Report.ProcessParameters();
                                dividendParameters.Add(new Bralerio.Shared.Report.ProcessParameter("FundID", dr["FundID"]));
                                dividendParameters.Add(new Bralerio.Shared.Report.ProcessParameter("DateFrom", startDate));

                                // Each month's dividend window runs from the instalment date to
                                // the day before the next instalment. The final month checks only
                                // its own instalment date. The else-if test is the exact
                                // complement, so one of the two DateTo values is always added.
                                if (i != period - 1)
                                {
                                    dividendParameters.Add(new Bralerio.Shared.Report.ProcessParameter("DateTo", startDate.AddMonths(1).AddDays(-1)));
                                }
                                else if (i == period - 1)
                                {
                                    dividendParameters.Add(new Bralerio.Shared.Report.ProcessParameter("DateTo", startDate));
                                }
                                dividendParameters.Add(new Bralerio.Shared.Report.ProcessParameter("Type", DIVIDEND));
                                dividendDataSet = processReportData.ProcessReportData(dividendParameters);

                                if (dividendDataSet.Tables["DividendTable"].Rows.Count > 0)
                                {
                                    // Each dividend is the per-unit amount times all units held so
                                    // far, including those bought this month: 2 per unit on 120
                                    // units gives 240. Each non-zero dividend becomes a positive
                                    // XIRR flow on its record date. Null or zero amounts are
                                    // skipped.
                                    foreach (System.Data.DataRow dividendRow in dividendDataSet.Tables["DividendTable"].Rows)
                                    {
                                        if (dividendRow["DiviAmou"] != System.DBNull.Value && System.Convert.ToDecimal(dividendRow["DiviAmou"]) != 0)
                                        {
                                            decimal dividendAmount = System.Convert.ToDecimal(dividendRow["DiviAmou"]) * totalUnitsAccumulated;
                                            totalDividendAmount = totalDividendAmount + dividendAmount;
                                            dividendDate = System.Convert.ToDateTime(dividendRow["RecoDate"]);
                                            xirrValues.Add(new Bralerio.Shared.XIRRValue(dividendDate, System.Convert.ToDouble(dividendAmount)));
                                        }
                                    }
                                }
                                #endregion

                                dividendParameters.Clear();
                                // The instalment is money paid out, so it enters the XIRR list as
                                // a negative amount on its date, whether or not a NAV was found
                                // for it.
                                xirrValues.Add(new Bralerio.Shared.XIRRValue(startDate, System.Convert.ToDouble(installmentAmount * -1)));
                                totalInvested = totalInvested + installmentAmount;

                                // sumOfUnits keeps a running sum of units per instalment, and
                                // averagePrice is total invested divided by that sum.
                                sumOfUnits = sumOfUnits + unitsPerInstallment;
                                if (sumOfUnits != 0)
                                    averagePrice = totalInvested / sumOfUnits;
                                else
                                    averagePrice = 0;

                                // AddMonths clamps to the last day of a shorter month, so a start
                                // on the 31st moves to the 28th, 29th or 30th. Later months then
                                // keep that earlier day, for example 31st, then 28th, then 28th.
                                startDate = startDate.AddMonths(1);

                                navParameters = null;
                                dividendParameters = null;
                            }
                            // recordNumber is never reset, so RecordNumber numbers rows across all periods
                            // and funds in the order they are added. It is a byte, so it holds 0
                            // to 255.
                            recordNumber++;
                            // The closing value is all accumulated units at the latest NAV. It is
                            // added as the final positive XIRR flow, dated on the latest NAV date.
                            presentValue = totalUnitsAccumulated * latestNAV;
                            xirrValues.Add(new Bralerio.Shared.XIRRValue(latestNAVDate, System.Convert.ToDouble(presentValue)));

                            #region Set data to row
                            row["RecordNumber"] = recordNumber;
                            row["TotalInvested"] = totalInvested;
                            row["UnitsAccumulated"] = totalUnitsAccumulated;
                            row["AveragePrice"] = averagePrice;
                            row["PresentValue"] = presentValue;
                            row["DividendPaid"] = totalDividendAmount;
                            // XIRR is worked out only from the instalments, dividends and closing
                            // value gathered for this fund and period, because the list is cleared
                            // after every row.
                            XIRR = System.Convert.ToDecimal(financialFunctions.XIRR(xirrValues));
                            // Simple return counts dividends as gains. Invested 12000, value 13000
                            // and dividends 200 give (13000 + 200 - 12000) / 12000 * 100 = 10. With
                            // no instalment yet it stays 0.
                            if (totalInvested != 0)
                                absoluteReturn = ((presentValue + totalDividendAmount - totalInvested) / totalInvested) * 100;
                            // A Basis other than "XIRR" or "Absolute" leaves the return column
                            // empty.
                            if (basis == "XIRR")
                            {
                                row["XIRR-AbsoluteReturn"] = XIRR;
                            }
                            else if (basis == "Absolute")
                            {
                                row["XIRR-AbsoluteReturn"] = absoluteReturn;
                            }
                            #endregion

                            dataTable.Rows.Add(row);
                            row = null;

                            #region Make zero the variables so that next fund will effect from startig variable
                            // These totals live outside the loops, so they must be zeroed here.
                            // Otherwise the next fund or period would start with this one's units,
                            // money and dividends. The xirrValues.Clear call below does the same
                            // for the cash flows.
                            totalUnitsAccumulated = 0;
                            totalInvested = 0;
                            sumOfUnits = 0;
                            period = 0;
                            presentValue = 0;
                            totalDividendAmount = 0;
                            XIRR = 0;
                            absoluteReturn = 0;
                            #endregion

                            latestNAVDataset = null;
                            dividendDataSet = null;
                            latestNAVParameters = null;
                            inceptionDateParameters = null;
                            xirrValues.Clear();
                        }
                    }
                }
                #region Add data in report
                // When no fund produced a row, an empty collection is returned and the table is
                // not attached to the DataSet.
                if (dataTable.Rows.Count > 0)
                {
                    dataSet.Tables.Add(dataTable);

                    // All three data members point at the same DataSet. One is the page-level
                    // "MainReport", and two are table objects named for the graph and the data
                    // listing.
                    dataMember.DataSource = dataSet;
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.Page;
                    dataMembers.Add(dataMember);

                    dataMember = new Bralerio.Shared.Report.DataMember();
                    dataMember.DataSource = dataSet;
                    dataMember.ReportName = "ComparativeSIPPerformance_Graph";
                    dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.Table;
                    dataMembers.Add(dataMember);

                    dataMember = new Bralerio.Shared.Report.DataMember();
                    dataMember.DataSource = dataSet;
                    dataMember.ReportName = "ComparativeSIPPerformance_Data";
                    dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.Table;
                    dataMembers.Add(dataMember);
                }
                #endregion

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
                financialFunctions = null;
                dataTable = null;
            }
        }

        /// <summary>
        /// Creates an instance of the Report DAL
        /// </summary>
        /// <returns>Data Access Layer instance for Comparative SIP Performance</returns>
        private Bralerio.Shared.Report.IProcessReportData CreateDALInstance()
        {
            // Builds the MF pre-sale DAL factory on this class's DataLib and asks it for the
            // ComparativeSIPPerformance implementation. ProcessData calls this once and sends
            // every Type-coded query through the result.
            Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF.MFREPreSaleDALFactory dalFactory = null;

            try
            {
                dalFactory = new Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF.MFREPreSaleDALFactory(this.dataLibrary);
                return dalFactory.GetMFREPreSaleDAL(Bralerio.Shared.VMGold.MF.REPreSale.ComparativeSIPPerformance);
            }
            catch
            {
                throw;
            }
            finally
            {
                dalFactory = null;
            }
        }
    }
}
