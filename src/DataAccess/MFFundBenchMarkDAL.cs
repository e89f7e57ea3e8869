using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.DAL.VMGold.MF
{
    /// <summary>
    /// A fund's NAVs and its benchmark index's values from FromDate to ToDate, both in date order.
    /// </summary>
    public class MFFundBenchMarkDAL : MFDALBase, IProcessReportData
    {
        private const string FUND_NAV = "SELECT NAVDate, NAV FROM NAV WHERE FundID = @FundID AND NAVDate BETWEEN @FromDate AND @ToDate ORDER BY NAVDate";
        private const string BENCHMARK_INDEX = "SELECT i.IndeDate, i.IndeValu FROM BenchMarkIndex i JOIN Fund f ON f.BencID = i.BencID WHERE f.FundID = @FundID AND i.IndeDate BETWEEN @FromDate AND @ToDate ORDER BY i.IndeDate";

        /// <summary>
        /// Creates the class on the caller's data library.
        /// </summary>
        public MFFundBenchMarkDAL(DataLib dataLib) : base(dataLib)
        {
        }

        /// <summary>
        /// Returns the fund's series as table 0 and the benchmark's as table 1.
        /// </summary>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dataSet = new DataSet();
            object[] parameters = { "FundID", Value(processParameters, "FundID"), "FromDate", Value(processParameters, "FromDate"), "ToDate", Value(processParameters, "ToDate") };
            LoadTable(dataSet, "FundNAV", FUND_NAV, parameters);
            LoadTable(dataSet, "BenchMarkIndex", BENCHMARK_INDEX, parameters);
            return dataSet;
        }
    }
}
