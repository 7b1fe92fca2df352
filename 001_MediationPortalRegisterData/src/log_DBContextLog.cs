/*
 * Change-log row naming a table, an optional row key and an action type, with old and new values
 * as strings, stamped with a time, a user and an optional activity id.
 */
namespace MediationPortal.RegisterData
{
    using System;
    
    public partial class log_DBContextLog
    {
        public long ID { get; set; }
        public string ActionTable { get; set; }
        public Nullable<System.Guid> TableRow { get; set; }
        public string ActionType { get; set; }
        public System.DateTime Timestamp { get; set; }
        public string UserID { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public Nullable<long> UserActivityLogID { get; set; }
    
        public virtual AspNetUser AspNetUser { get; set; }
    }
}
