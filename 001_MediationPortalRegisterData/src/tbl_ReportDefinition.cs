/*
 * Defines one report by reference number, name, purpose, category ID and type ID, together with a
 * stored procedure name and a table name. It also holds the user assignments that grant it.
 */
using System.Collections.Generic;
    
namespace MediationPortal.RegisterData
{
    public class tbl_ReportDefinition
    {
        public tbl_ReportDefinition()
        {
            // Starts the user assignments empty, so a new report can be granted without a null
            // check.
            this.tbl_ReportToUser = new HashSet<tbl_ReportToUser>();
        }
    
        public int ReportDefinitionID { get; set; }

        public string ReferenceNumber { get; set; }

        public string ReportName { get; set; }

        public int ReportCategoryID { get; set; }

        public string PurposeDesc { get; set; }

        public int ReportTypeID { get; set; }

        public string StoredProcedureName { get; set; }

        public string ReportTableName { get; set; }

        public virtual tbl_ReportCategory tbl_ReportCategory { get; set; }

        public virtual ICollection<tbl_ReportToUser> tbl_ReportToUser { get; set; }
    }
}
