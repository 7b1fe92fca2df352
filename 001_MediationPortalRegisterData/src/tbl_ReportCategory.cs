/*
 * Groups report definitions under an integer-keyed category. ParentCategoryID is nullable, so a
 * category can carry no parent ID at all.
 */
using System;
using System.Collections.Generic;
    
namespace MediationPortal.RegisterData
{

    public class tbl_ReportCategory
    {
        public tbl_ReportCategory()
        {
            this.tbl_ReportDefinition = new HashSet<tbl_ReportDefinition>();
        }
    
        public int ReportCategoryID { get; set; }

        public string ReportCategoryDescription { get; set; }

        public Nullable<int> ParentCategoryID { get; set; }

        public virtual ICollection<tbl_ReportDefinition> tbl_ReportDefinition { get; set; }
    }
}
