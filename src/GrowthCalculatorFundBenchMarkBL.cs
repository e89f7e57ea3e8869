using System.Data;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;

using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Passes the caller's parameters straight to the fund-versus-benchmark query and names the
    /// result tables for the report.
    /// </summary>
    public class GrowthCalculatorFundBenchMarkBL
    {

        private DataLib dataLibrary = null;

        /// <summary>
        /// Constructor of Growth Caluculator BL.
        /// 
        /// </summary>
        /// <param name="dataLib"></param>
        public GrowthCalculatorFundBenchMarkBL(DataLib dataLib)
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
            DataMembers dataMembers = null;
            IProcessReportData processReportData = null;

            try
            {
               
                processReportData = CreateDALInstance();
                DataSet ds = null;
                ds = (processReportData.ProcessReportData(processParameters));

                dataMembers = new DataMembers();

                DataMember dataMember = new DataMember();

                if (ds != null)
                {
                    // The report binds by name: the first result table is the fund series and the
                    // second is the benchmark.
                    if (ds.Tables.Count > 0)
                        ds.Tables[0].TableName = "Fund";
                    if (ds.Tables.Count > 1)
                        ds.Tables[1].TableName = "BenchMark";
                }

                // With no result from the data layer the collection stays empty.
                if (ds != null && ds.Tables.Count > 0)
                {
                    dataMember.DataSource = ds;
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

                return MFREPreSaleDALFactory.GetMFREPreSaleDAL(REPreSale.GROWTH_CALCULATOR_FUND_BENCHMARK_DATA);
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
