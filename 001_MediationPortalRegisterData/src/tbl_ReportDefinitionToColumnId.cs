/*
 * Links a column ID to a report definition, whose ID may be null, and adds a description.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_ReportDefinitionToColumnId
    {
        public int ID { get; set; }

        public int ColumnID { get; set; }

        public Nullable<int> ReportDefinitionID { get; set; }

        public string ColumnDescription { get; set; }
    }
}
