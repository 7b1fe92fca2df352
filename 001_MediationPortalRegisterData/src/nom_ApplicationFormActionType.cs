/*
 * Named lookup of application-form action types that log entries refer to. The constructor starts
 * the log collection empty, so a new type can take entries before it is saved.
 */
namespace MediationPortal.RegisterData
{
    using System;
    using System.Collections.Generic;
    
    public partial class nom_ApplicationFormActionType
    {
        public nom_ApplicationFormActionType()
        {
            this.log_ApplicationFormLog = new HashSet<log_ApplicationFormLog>();
        }
    
        public System.Guid GUID { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<log_ApplicationFormLog> log_ApplicationFormLog { get; set; }
    }
}
