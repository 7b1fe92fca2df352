/*
 * Configures one report column: order number, name, bound property, type, format and template. Its
 * nullable flags for sorting, grouping, filtering, dropdown filtering, summing and hiding each
 * have three states, so null leaves a flag unset rather than false.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_ReportDefinitionColumns
    {
        public int ID { get; set; }

        public int ColumnOrderNumber { get; set; }

        public string ColumnName { get; set; }

        public string ClassPropertyName { get; set; }

        public Nullable<bool> Sortable { get; set; }

        public Nullable<bool> Groupable { get; set; }

        public Nullable<bool> Filterable { get; set; }

        public string Type { get; set; }

        public Nullable<bool> DoSum { get; set; }

        public string Format { get; set; }

        public string Template { get; set; }

        public Nullable<bool> DropdownFilterable { get; set; }

        public Nullable<bool> Hidden { get; set; }
    }
}
