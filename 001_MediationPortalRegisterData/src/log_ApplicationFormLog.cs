/*
 * Log entry for an application form, recording the form, the action type, a message, a timestamp
 * and the acting user, with navigations to each of them.
 */
namespace MediationPortal.RegisterData
{
    using System;
    
    public partial class log_ApplicationFormLog
    {
        public System.Guid GUID { get; set; }
        public System.Guid ApplicationFormGUID { get; set; }
        public System.Guid ActionTypeGUID { get; set; }
        public string Message { get; set; }
        public System.DateTime Timestamp { get; set; }
        public string UserGUID { get; set; }
    
        public virtual nom_ApplicationFormActionType nom_ApplicationFormActionType { get; set; }
        public virtual AspNetUser AspNetUser { get; set; }
        public virtual tbl_ApplicationForm tbl_ApplicationForm { get; set; }
    }
}
