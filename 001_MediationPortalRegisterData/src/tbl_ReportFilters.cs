/*
 * Defines a reusable report filter: its name, title and parameter name, a table name with ID and
 * value column names, and the report links that use it.
 */
using System.Collections.Generic;
    
namespace MediationPortal.RegisterData
{
    public class tbl_ReportFilters
    {
        public tbl_ReportFilters()
        {
            // Starts the link collection empty, so report assignments can be added at once.
            this.tbl_ReportDefinitionToReportFilterId = new HashSet<tbl_ReportDefinitionToReportFilterId>();
        }
    
        public int ReportFilterID { get; set; }

        public string FilterName { get; set; }

        public string FilterTitleName { get; set; }

        public string FilterParameterName { get; set; }

        public string TableName { get; set; }

        public string IdColumnName { get; set; }

        public string ValueColumnName { get; set; }

        public virtual ICollection<tbl_ReportDefinitionToReportFilterId> tbl_ReportDefinitionToReportFilterId { get; set; }
    }
}
