/*
 * Holds display settings for one report column header: title, comment, tooltip, bound property
 * name, hidden flag, an optional UTC modification time and an optional CodeID.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_ReportHeaders
    {
        public int Id { get; set; }

        public string ColumnTitle { get; set; }

        public string Comment { get; set; }

        public string Tooltip { get; set; }

        public string ClassPropertyName { get; set; }

        public bool IsHidden { get; set; }

        public Nullable<System.DateTime> LastTimeModifiedUTC { get; set; }

        public Nullable<int> CodeID { get; set; }
    }
}
