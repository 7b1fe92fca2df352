/*
 * Log entry for a case, recording the action type, acting user, message and timestamp, with
 * navigations to the case, the action type and the user.
 */
namespace MediationPortal.RegisterData
{
    using System;
    
    public partial class log_CaseLog
    {
        public System.Guid GUID { get; set; }
        public System.Guid CaseGUID { get; set; }
        public System.Guid ActionTypeGUID { get; set; }
        public string UserId { get; set; }
        public string Message { get; set; }
        public System.DateTime Timestamp { get; set; }
    
        public virtual nom_CaseActionType nom_CaseActionType { get; set; }
        public virtual AspNetUser AspNetUser { get; set; }
        public virtual tbl_Case tbl_Case { get; set; }
    }
}
