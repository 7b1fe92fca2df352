namespace Reporting.Models
{
    /// <summary>
    /// One filter value the browser sends, by the filter's parameter name.
    /// </summary>
    public class ReportParams
    {
        public string FilterParameterName { get; set; }
        public object FilterValue { get; set; }
    }

    /// <summary>
    /// One choice of a dropdown filter: the id it sends and the text it shows.
    /// </summary>
    public class ReportDropdownModel
    {
        public string Id { get; set; }
        public string Value { get; set; }
    }
}

namespace Reporting.Models.MetaData
{
    public class MetadataReportDefinition
    {
        public int ReportDefintionId { get; set; }
        public string ReportName { get; set; }
        public string PurposeDesc { get; set; }
    }
}
