using System;

namespace MediationPortal.Services.Models.MediationCaseModels
{
    /// <summary>
    /// CaseMediator summary
    /// </summary>
    public class CaseMediator
    {
        /// <summary>
        /// GUID
        /// </summary>
        public Guid GUID { get; set; }
        /// <summary>
        /// Mediator GUID
        /// </summary>
        public Guid MediatorGUID { get; set; }
        /// <summary>
        /// Primary
        /// </summary>
        public bool IsPrimary { get; set; }
        /// <summary>
        /// Case GUID
        /// </summary>
        public Guid CaseGUID { get; set; }
        /// <summary>
        /// HasAgreed
        /// </summary>
        public bool HasAgreed { get; set; }
        /// <summary>
        /// FeesAgreed
        /// </summary>
        public bool FeesAgreed { get; set; }
        /// <summary>
        /// Privacy statement signed
        /// </summary>
        public bool PrivacyStatementSigned { get; set; }
    }
}
