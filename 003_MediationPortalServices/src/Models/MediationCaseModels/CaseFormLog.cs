using System;

namespace MediationPortal.Services.Models.MediationCaseModels
{
    /// <summary>
    /// CaseFormLog summary
    /// </summary>
    public class CaseFormLog
    {
        /// <summary>
        /// GUID
        /// </summary>
        public Guid GUID { get; set; }
        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Action type GUID
        /// </summary>
        public Guid ActionTypeGUID { get; set; }
        /// <summary>
        /// Action type name
        /// </summary>
        public string ActionTypeName { get; set; }
        /// <summary>
        /// Timestamp
        /// </summary>
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// User GUID
        /// </summary>
        public string UserGUID { get; set; }

        /// <summary>
        /// Get user information
        /// </summary>
        public UserInfo User { get; set; }
    }
}
