// Stand-in for the Crystal Reports report object that the report host hands to TaxCalculatorBL.
// Crystal Reports is not rebuilt: this object only keeps the field definitions written to it, so
// that the example and the tests can read them.
using Bralerio.Shared.Report.Crystal;

namespace Bralerio.Stubs
{
    /// <summary>
    /// A report object that holds the field definitions written to it.
    /// </summary>
    public class CrystalReport : IReport
    {
        private ReportFieldDefinitions reportFieldDefinitions = new ReportFieldDefinitions();

        /// <summary>
        /// The field definitions written to the report.
        /// </summary>
        public ReportFieldDefinitions ReportFieldDefinitions
        {
            get { return reportFieldDefinitions; }
        }
    }
}
