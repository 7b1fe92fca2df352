/*
 * Attaches one filter to one report definition. It carries the stored-procedure filter name,
 * default value, type, format, order, text shown under the filter, hidden and numeric flags, and
 * an optional specific SQL statement.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_ReportDefinitionToReportFilterId
    {
        public int ID { get; set; }

        public int ReportDefinitionID { get; set; }

        public int ReportFilterID { get; set; }

        public string StoredProcedureFilterName { get; set; }

        public string DefaultFilterValue { get; set; }

        public string FilterType { get; set; }

        public string Format { get; set; }

        public Nullable<int> FilterOrderNumber { get; set; }

        public string TextUnderFilter { get; set; }

        /// <summary>
        /// Like IsHidden and FilterOrderNumber, this is nullable, so null means unset rather than
        /// false.
        /// </summary>
        public Nullable<bool> IsNumericField { get; set; }

        public string SpecificSQLStatement { get; set; }

        public Nullable<bool> IsHidden { get; set; }

        public string FilterDescription { get; set; }

        public virtual tbl_ReportFilters tbl_ReportFilters { get; set; }
    }
}
