using System.Collections.Generic;
using System.Data;

namespace Bralerio.Shared.Report
{
    /// <summary>
    /// The kind of report object a data source binds to. Sub and Subreport stand for SubReport,
    /// Main for MainReport.
    /// </summary>
    public enum ReportObjectType
    {
        MainReport,
        Report,
        SubReport,
        Page,
        Table,
        General,
        RestrainedGeneral,
        Main = MainReport,
        Sub = SubReport,
        Subreport = SubReport
    }

    /// <summary>
    /// A data source with the report object it binds to.
    /// </summary>
    public class DataMember
    {
        /// <summary>
        /// The data handed to the report object.
        /// </summary>
        public DataSet DataSource { get; set; }

        /// <summary>
        /// The name of the report object.
        /// </summary>
        public string ReportName { get; set; }

        /// <summary>
        /// The kind of the report object.
        /// </summary>
        public ReportObjectType ReportObjectType { get; set; }
    }

    /// <summary>
    /// The data members a report class hands to the renderer, in the order they were added.
    /// </summary>
    public class DataMembers : List<DataMember>
    {
    }

    /// <summary>
    /// A data access class that answers a report's query.
    /// </summary>
    public interface IProcessReportData
    {
        /// <summary>
        /// Runs the query the parameters ask for and returns its tables.
        /// </summary>
        DataSet ProcessReportData(ProcessParameters processParameters);
    }

    /// <summary>
    /// A data access class that answers a report's named query.
    /// </summary>
    public interface IProcessReportDataEx
    {
        /// <summary>
        /// Runs the named query with the parameters and returns its tables.
        /// </summary>
        DataSet ProcessReportDataEx(ProcessParameters processParameters, string queryName);
    }
}
