using System.Collections.Generic;

namespace Bralerio.Shared.Report.Crystal
{
    /// <summary>
    /// How a field definition is written to the report.
    /// </summary>
    public enum ReportFieldType
    {
        ObjectField
    }

    /// <summary>
    /// A value written to a named field of a report object.
    /// </summary>
    public class FieldDefinition
    {
        /// <summary>
        /// Creates the definition of a field of the report object.
        /// </summary>
        public FieldDefinition(ReportObjectType reportObjectType, string objectName, ReportFieldType reportFieldType, string fieldName, object value)
        {
            ReportObjectType = reportObjectType;
            ObjectName = objectName;
            ReportFieldType = reportFieldType;
            FieldName = fieldName;
            Value = value;
        }

        /// <summary>
        /// The kind of the report object.
        /// </summary>
        public ReportObjectType ReportObjectType { get; private set; }

        /// <summary>
        /// The name of the report object.
        /// </summary>
        public string ObjectName { get; private set; }

        /// <summary>
        /// How the field is written.
        /// </summary>
        public ReportFieldType ReportFieldType { get; private set; }

        /// <summary>
        /// The name of the field.
        /// </summary>
        public string FieldName { get; private set; }

        /// <summary>
        /// The value written to the field.
        /// </summary>
        public object Value { get; private set; }
    }

    /// <summary>
    /// The field definitions of a report, in the order they were added.
    /// </summary>
    public class ReportFieldDefinitions : List<FieldDefinition>
    {
    }

    /// <summary>
    /// The report object the renderer hands in.
    /// </summary>
    public interface IReport
    {
        /// <summary>
        /// The field definitions written to the report.
        /// </summary>
        ReportFieldDefinitions ReportFieldDefinitions { get; }
    }
}
