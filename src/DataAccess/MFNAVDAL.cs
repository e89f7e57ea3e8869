using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.DAL.VMGold.MF
{
    /// <summary>
    /// The NAV, dividend and fund queries of the fund performance reports. One family names its
    /// parameters FundID, Type, StartDate, DateFrom and DateTo, with type codes 1 NAV at StartDate,
    /// 2 latest NAV, 3 dividends, 4 inception date and 5 NAV factor; the other spells the same names
    /// in upper case, with 1 latest NAV, 2 NAV at STARTDATE, 3 dividends and 4 fund option.
    /// </summary>
    public class MFNAVDAL : MFDALBase, IProcessReportData
    {
        private const string NAV_ON_DATE = "SELECT NAV, NAVDate FROM NAV WHERE FundID = @FundID AND NAVDate <= @StartDate ORDER BY NAVDate DESC LIMIT 1";
        private const string LATEST_NAV = "SELECT NAV, NAVDate FROM NAV WHERE FundID = @FundID ORDER BY NAVDate DESC LIMIT 1";
        private const string DIVIDENDS = "SELECT DiviAmou, RecoDate FROM Dividend WHERE FundID = @FundID AND RecoDate BETWEEN @DateFrom AND @DateTo ORDER BY RecoDate";
        private const string INCEPTION_DATE = "SELECT InceDate, FundOpti FROM Fund WHERE FundID = @FundID";
        private const string NAV_FACTOR = "SELECT Factor FROM NAVFactor WHERE FundID = @FundID AND EffeDate <= @StartDate ORDER BY EffeDate DESC LIMIT 1";
        private const string FUND_OPTION = "SELECT FundName, FundOpti FROM Fund WHERE FundID = @FundID";

        private bool upperCaseNames = false;

        /// <summary>
        /// Creates the class for the family whose parameter names are in upper case, or not.
        /// </summary>
        public MFNAVDAL(DataLib dataLib, bool upperCase) : base(dataLib)
        {
            upperCaseNames = upperCase;
        }

        /// <summary>
        /// Runs the query that the type code names and returns its table.
        /// </summary>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dataSet = new DataSet();
            object fundID = Parameter(processParameters, "FundID");
            byte type = Convert.ToByte(Parameter(processParameters, "Type"));
            // The upper-case family's codes 1 and 2 are the other family's 2 and 1.
            if (upperCaseNames && (type == 1 || type == 2))
                type = (byte)(3 - type);
            switch (type)
            {
                case 1:
                    LoadTable(dataSet, "NAVTable", NAV_ON_DATE, "FundID", fundID, "StartDate", Parameter(processParameters, "StartDate"));
                    break;
                case 2:
                    LoadTable(dataSet, "LatestNAVTable", LATEST_NAV, "FundID", fundID);
                    break;
                case 3:
                    LoadTable(dataSet, "DividendTable", DIVIDENDS, "FundID", fundID, "DateFrom", Parameter(processParameters, "DateFrom"), "DateTo", Parameter(processParameters, "DateTo"));
                    break;
                case 4:
                    if (upperCaseNames)
                        LoadTable(dataSet, "FundOptionTable", FUND_OPTION, "FundID", fundID);
                    else
                        LoadTable(dataSet, "InceptionDateTable", INCEPTION_DATE, "FundID", fundID);
                    break;
                case 5:
                    LoadTable(dataSet, "FactorDateTable", NAV_FACTOR, "FundID", fundID, "StartDate", Parameter(processParameters, "StartDate"));
                    break;
            }
            return dataSet;
        }

        /// <summary>
        /// The value of the parameter under this family's spelling of the name.
        /// </summary>
        private object Parameter(ProcessParameters processParameters, string name)
        {
            return Value(processParameters, upperCaseNames ? name.ToUpperInvariant() : name);
        }
    }
}
