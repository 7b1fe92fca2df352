/*
 * Stored exception details: message, type, stack trace, IP address, user id and time. It has no
 * navigations, so UserId is only a plain value.
 */
namespace MediationPortal.RegisterData
{
    using System;
    
    public partial class log_ExceptionLog
    {
        public System.Guid GUID { get; set; }
        public string Message { get; set; }
        public string Type { get; set; }
        public string StackTrace { get; set; }
        public string IPAddress { get; set; }
        public string UserId { get; set; }
        public System.DateTime Timestamp { get; set; }
    }
}
