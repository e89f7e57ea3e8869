using System.Collections.Generic;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.DAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF
{
    /// <summary>
    /// Creates the data access class of each mutual-fund pre-sale report.
    /// </summary>
    public class MFREPreSaleDALFactory
    {
        private DataLib dataLibrary = null;

        /// <summary>
        /// Creates the factory on the caller's data library.
        /// </summary>
        public MFREPreSaleDALFactory(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// The data access class of a report that passes its query in the parameters.
        /// </summary>
        public IProcessReportData GetMFREPreSaleDAL(REPreSale reportType)
        {
            switch (reportType)
            {
                case REPreSale.GROWTH_CALCULATOR_FUND_BENCHMARK_DATA:
                    return new MFFundBenchMarkDAL(dataLibrary);
                case REPreSale.HISTORICAL_SIP:
                case REPreSale.SWP_PERFORMANCE:
                case REPreSale.STPPerformance:
                    return new MFNAVDAL(dataLibrary, true);
                default:
                    return new MFNAVDAL(dataLibrary, false);
            }
        }

        /// <summary>
        /// The data access class of a report on a saved quotation.
        /// </summary>
        public IProcessReportDataEx GetMFREPreSaleDALEx(REPreSale reportType)
        {
            Dictionary<string, string[]> queries = new Dictionary<string, string[]>();
            switch (reportType)
            {
                case REPreSale.FreedomULIP:
                    queries.Add("", new string[] { "QuotationData", "FundInvestmentData", "InsuranceData", "CashFlowData", "InvestmentpatternData", "PerformanceData", "RecommendedFundData" });
                    break;
                case REPreSale.MP:
                    queries.Add("", new string[] { "QuotationData", "ObjectiveData", "InvestmentpatternData", "FundInvestmentData", "PerformanceData", "RecommendedFundData" });
                    break;
                default:
                    queries.Add("GetWealthMachineData", new string[] { "QuotationData", "IncomeProjectionData", "InvestmentpatternData", "PerformanceData", "RecommendedFundData" });
                    break;
            }
            return new MFRecordDAL(dataLibrary, "QuotID", queries);
        }
    }

    /// <summary>
    /// Creates the data access class of each insurance pre-sale report.
    /// </summary>
    public static class MIREPreSalesDALFactoryMI
    {
        /// <summary>
        /// The data access class of the report.
        /// </summary>
        public static IProcessReportData GetMIREPreSalesDAL(DataLib dataLib, MIREPreSale reportType)
        {
            Dictionary<string, string[]> queries = new Dictionary<string, string[]>();
            queries.Add("", new string[] { "CounselorMaster", "EducationData", "LoansData", "DreamsData" });
            return new MFRecordDAL(dataLib, "CounselorID", queries);
        }
    }
}
