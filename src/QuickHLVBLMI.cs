/*
 * Works out the savings sum needed at retirement and builds report data from it. The sum is the
 * smallest one, rounded up to a multiple of 50000, that pays yearly family expenses that grow with
 * inflation for every year between present and retirement age, while what is left earns interest.
 * ProcessData calls ProcessReportData, which reads amounts and percentage rates from the
 * parameters and gets the sum from CalcReqCashProvision. It then writes one row per year,
 * repeating the same withdraw-then-earn steps. When HasSubReport is set, a second table runs the
 * user's own CashProvision through those steps. CalcSustainableYears uses the same yearly steps to
 * count how many years a given sum lasts.
 */
#region NameSpaces
using System;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using System.Data;
using Bralerio.AppServices.Exception;
#endregion

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class QuickHLVBLMI
    {
        #region Data Members

        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        #endregion

        #region Constructors
        public QuickHLVBLMI()
        {
        }

        public QuickHLVBLMI(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region Public Methods

        #region ProcessData

        /// <summary>
        /// Builds two report entries: the main report and the WhatIfAnalysis sub-report. Both get
        /// the same DataSet object, which holds REQuickHLVData and, only when HasSubReport is true,
        /// REWhatIfAnalysisData.
        /// </summary>
        public Bralerio.Shared.Report.DataMembers ProcessData(Bralerio.Shared.Report.ProcessParameters parameters)
        {
            Bralerio.Shared.Report.DataMembers dataMembers = null;
            Bralerio.Shared.Report.DataMember dataMember = null;

            DataSet reportDataSet = null;

            try
            {
                reportDataSet = ProcessReportData(parameters);

                dataMembers = new Bralerio.Shared.Report.DataMembers();

                dataMember = new Bralerio.Shared.Report.DataMember();
                dataMember.DataSource = reportDataSet;
                dataMember.ReportName = ("MainReport");
                dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.Report;
                dataMembers.Add(dataMember);

                dataMember = new Bralerio.Shared.Report.DataMember();
                dataMember.DataSource = reportDataSet;
                dataMember.ReportName = ("WhatIfAnalysis");
                dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.SubReport;
                dataMembers.Add(dataMember);
            }

            catch (Bralerio.AppServices.Exception.Exception aplException)
            {
                throw (aplException);
            }
            catch (System.Exception sysException)
            {
                // Any other exception is wrapped in the application exception type. The wrapper
                // carries the method name and the original message and keeps the original as the
                // inner exception.
                throw (new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.QuickHLVBL.ProcessData() " + sysException.Message, sysException));
            }
            return dataMembers;
        }
        #endregion

        /// <summary>
        /// Counts the years a cash sum lasts when expenses are taken out at the start of each year,
        /// then interest is added and expenses grow by inflation. If cashProvision is zero or less
        /// it returns 0. A sum that never runs out gives int.MaxValue: there are no expenses, or
        /// interest above inflation and a sum no smaller than all the future expenses discounted
        /// at it, expenses * (100 + intrRate) / (intrRate - inflRate).
        /// </summary>
        public int CalcSustainableYears(long cashProvision, long familyExpenses, double intrRate, double inflRate)
        {
	        int sustainableYr = 0; 
            long clBal, opBal=cashProvision;	        
            
            // Picks out the open-ended cases before the loop is entered, because the loop stops
            // only once the balance reaches zero or less. The rate test is multiplied out, so
            // nothing is divided by the rate gap. Example: 1000000 against expenses of 50000 at
            // 10% interest and 4% inflation gives 1000000*6 = 6000000 >= 50000*110 = 5500000, so
            // the result is int.MaxValue.
            if (opBal > 0 && (familyExpenses == 0 || (intrRate > inflRate && opBal * (intrRate - inflRate) >= familyExpenses * (100 + intrRate))))
                return int.MaxValue;
            while(opBal>0)
	        {
		        // The year is counted before the balance is checked, so the year in which money
		        // runs short is included. Example: 100000 with expenses of 30000, 10% interest and
		        // 0% inflation gives 77000, 51700, 23870 and then -6743, so the result is 4.
		        sustainableYr++;
		        clBal=opBal-familyExpenses;
		        // Interest is earned only on what is left after the withdrawal, and a negative
		        // remainder earns negative interest. Convert.ToInt64 rounds to the nearest whole
		        // number, with ties going to the even one; it does not truncate.
		        clBal+=Convert.ToInt64((clBal*(intrRate/100)));
		        opBal=clBal;
		        // Expenses grow only after the current year has been paid, so the first year uses
		        // the amount given.
		        familyExpenses+=Convert.ToInt64((familyExpenses*(inflRate/100)));		
	        }
	        return sustainableYr;
        }        

        /// <summary>
        /// Finds the smallest sum, rounded up to a multiple of 50000, that covers noOfWorkingYrs of
        /// inflating expenses. It works in two passes: a coarse 10% step and then a fine 1% step,
        /// each at least 1, so that small sums still grow.
        /// </summary>
        public long CalcReqCashProvision(long familyExpenses, int noOfWorkingYrs, double intrRate, double inflRate)
        {
	        long cashProvision=0; 
            long opBal=0, clBal=0, reqExpns;
            
             // The first guess is one third of the uninflated total. Example: expenses of 100000
             // over 10 years start the search at 333333 (integer division). With zero years or
             // zero expenses the guess is 0, it passes at once, and the method returns 0.
             cashProvision=familyExpenses*noOfWorkingYrs;			
 	        cashProvision/=3;
            opBal = cashProvision;
	        while(true)
	        {
		        // Each trial replays every year from scratch with the same withdraw, earn, inflate
		        // steps that ProcessReportData later writes into its rows. A trial passes if the
		        // balance after the last year is not negative.
		        clBal=cashProvision;
		        reqExpns=familyExpenses;
		        for(int k=1;k<=noOfWorkingYrs;k++)
		        {
			        clBal-=reqExpns;
			        clBal+=Convert.ToInt64((clBal*(intrRate/100)));
			        reqExpns+=Convert.ToInt64((reqExpns*(inflRate/100)));
		        }

		        if(clBal<0)
		        {
                    // opBal keeps the last guess that failed, so the fine pass starts below the
                    // answer. If the first guess already passes, opBal equals it and the fine pass
                    // accepts it at once.
                    opBal = cashProvision;
			        cashProvision+=Math.Max(1, Convert.ToInt64((cashProvision*0.1)));
		        }
		        else
			        break;
	        }	        
	        
            // The fine pass climbs in 1% steps from the last failing coarse value. It stops at the
            // first value that passes, or once opBal has gone beyond the coarse value, which is
            // already known to pass.
            while(opBal<=cashProvision) 
	        {
		        clBal = opBal;
		        reqExpns = familyExpenses;
		        for(int k=1;k<=noOfWorkingYrs;k++)
		        {
			        clBal-=reqExpns;
			        clBal+=Convert.ToInt64((clBal*(intrRate/100)));
			        reqExpns+=Convert.ToInt64((reqExpns*(inflRate/100)));
		        }
		        if(clBal<0)			
			        opBal+=Math.Max(1, Convert.ToInt64(opBal*0.01));
		        else
			        break;
	        }
	        
	        cashProvision = opBal;
	        // Amounts that are not exact multiples of 50000 are raised to the next one. Example:
	        // 1234567 / 50000 = 24.69, floor(25.69) = 25, giving 1250000. Exact multiples stay as
	        // they are.
	        if(Convert.ToDouble(cashProvision)/50000 != Math.Floor(Convert.ToDouble(cashProvision)/50000))
		        cashProvision = Convert.ToInt64(Math.Floor((Convert.ToDouble(cashProvision)/50000+1))*50000);
        	return cashProvision;
        }

        #endregion

        #region Private Methods

        #region ProcessReportData

        /// <summary>
        /// Produces the DataSet for both reports. The main table starts from the computed sum,
        /// while the what-if table starts from the CashProvision parameter. The rates are
        /// percentages, for example 8 for 8%.
        /// </summary>
        private DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters parameters)
        {
            DataSet dataSet;
            DataTable dataTable, whatIfTable;
            DataRow dr, whatIfRow;
            double rateInflation=0, rateReturn=0;
            int noOfWorkingYrs = 0, CurrYear;
            long opBal, reqExpns=0, clBal, interest;
            long cashProvision=0;

            dataTable = new DataTable();
            dataTable.Columns.Add("Year", typeof(System.Int32));
            dataTable.Columns.Add("OpBal", typeof(System.Int64));
            dataTable.Columns.Add("Reqd", typeof(System.Int64));
            dataTable.Columns.Add("ClBal", typeof(System.Int64));
            dataTable.Columns.Add("Interest", typeof(System.Int64));
            dataTable.Columns.Add("NetCB", typeof(System.Int64));

            CurrYear = System.DateTime.Today.Year;
            // The number of rows is retirement age minus present age. Zero or a negative
            // difference leaves the table empty, and CalcReqCashProvision then returns 0.
            noOfWorkingYrs = Convert.ToInt32(parameters.Item("RetirementAge").Value) - Convert.ToInt32(parameters.Item("PresentAge").Value);

            reqExpns = Convert.ToInt64(parameters.Item("FamilyExpenses").Value);

            rateReturn = Convert.ToDouble(parameters.Item("InterestRate").Value);
            rateInflation = Convert.ToDouble(parameters.Item("InflationRate").Value);
            cashProvision = CalcReqCashProvision(reqExpns, noOfWorkingYrs, rateReturn, rateInflation);

            for (int k = 1; k <= noOfWorkingYrs; k++)
            {
                // In each row, OpBal is the balance at the start of the year and Reqd is that
                // year's expenses. ClBal is the balance after the withdrawal but before interest,
                // and NetCB is the balance after interest, which becomes the next row's OpBal.
                clBal = cashProvision - reqExpns;
                interest = Convert.ToInt64(clBal * (rateReturn / 100));
                
                dr = dataTable.NewRow();
                dr["Year"] = CurrYear;
                dr["OpBal"] = cashProvision;
                dr["Reqd"] = reqExpns;
                dr["ClBal"] = clBal;
                dr["Interest"] = interest;
                
                clBal += interest;
                dr["NetCB"] = clBal;
                dataTable.Rows.Add(dr);

                // Expenses are inflated after the row is written, matching the order used in
                // CalcReqCashProvision.
                reqExpns += Convert.ToInt64(reqExpns * (rateInflation / 100));
                cashProvision = clBal;
                CurrYear++;
                            
            }
            dataTable.TableName = "REQuickHLVData";
            dataSet = new DataSet("REQuickHLVDataSet");
            dataSet.Tables.Add(dataTable);
                     

            //------------- For What If analysis ---------------
            bool hasSubReport;
            long whatIfCashProvision;
            // Both values are read even when the sub-report is off. The table built below is added
            // to the DataSet only inside the branch.
            hasSubReport = Convert.ToBoolean(parameters.Item("HasSubReport").Value);
            whatIfCashProvision = Convert.ToInt64(parameters.Item("CashProvision").Value);
            whatIfTable = new DataTable();
            whatIfTable.Columns.Add("Year", typeof(System.Int32));
            whatIfTable.Columns.Add("OpBal", typeof(System.Int64));
            whatIfTable.Columns.Add("Reqd", typeof(System.Int64));
            whatIfTable.Columns.Add("ClBal", typeof(System.Int64));
            whatIfTable.Columns.Add("Interest", typeof(System.Int64));
            whatIfTable.Columns.Add("NetCB", typeof(System.Int64));
            if (hasSubReport)
            {

                // The year, number of years, expenses and rates are read again, so the what-if
                // rows start from the same calendar year and figures as the main table.
                CurrYear = System.DateTime.Today.Year;
                noOfWorkingYrs = Convert.ToInt32(parameters.Item("RetirementAge").Value) - Convert.ToInt32(parameters.Item("PresentAge").Value);

                opBal = whatIfCashProvision;

                reqExpns = Convert.ToInt64(parameters.Item("FamilyExpenses").Value);

                rateReturn = Convert.ToDouble(parameters.Item("InterestRate").Value);
                rateInflation = Convert.ToDouble(parameters.Item("InflationRate").Value);

                for (int k = 1; k <= noOfWorkingYrs; k++)
                {
                    clBal = opBal - reqExpns;
                    interest = Convert.ToInt64(clBal * (rateReturn / 100));
                    
                    whatIfRow = whatIfTable.NewRow();
                    whatIfRow["Year"] = CurrYear;
                    whatIfRow["OpBal"] = opBal;
                    whatIfRow["Reqd"] = reqExpns;
                    whatIfRow["ClBal"] = clBal;
                    whatIfRow["Interest"] = interest;
 
                    clBal += interest;
                    whatIfRow["NetCB"] = clBal;
                    whatIfTable.Rows.Add(whatIfRow);

                    reqExpns += Convert.ToInt64(reqExpns * (rateInflation / 100));
                   

                    opBal = clBal;
                    CurrYear++;
                    // The loop stops after the first year whose NetCB is negative, so that
                    // shortfall row is still shown. If the balance never goes negative, there is
                    // one row per working year.
                    if (opBal < 0)
                    {
                        break;
                    }
                }
                whatIfTable.TableName = "REWhatIfAnalysisData";
                dataSet.Tables.Add(whatIfTable);
            }
            return dataSet;
        }
        #endregion

        #endregion
    }
}
