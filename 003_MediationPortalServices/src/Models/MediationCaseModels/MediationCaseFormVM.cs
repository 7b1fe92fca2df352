using System;
using MediationPortal.Services.Models.MediationCaseEventModels;

namespace MediationPortal.Services.Models.MediationCaseModels
{
    /// <summary>
    /// Flat view of a case that holds display names next to their GUIDs.
    /// </summary>
    public class MediationCaseFormVM
    {
        /// <summary>
        /// GUID
        /// </summary>
        public Guid GUID { get; set; }
        /// <summary>
        /// CaseStatusName
        /// </summary>
        public string CaseStatusName { get; set; }
        /// <summary>
        /// CaseNumber
        /// </summary>
        public string CaseNumber { get; set; }
        /// <summary>
        /// DateCreated
        /// </summary>
        public DateTime? DateCreated { get; set; }
        /// <summary>
        /// RespondingPartyUserId
        /// </summary>
        public string RespondingPartyUserId { get; set; }
        /// <summary>
        /// RespondingPartyUserName
        /// </summary>
        public string RespondingPartyUserName { get; set; }
        /// <summary>
        /// SubjectDisputeGUID
        /// </summary>
        public Guid SubjectDisputeGUID { get; set; }
        /// <summary>
        /// SubjectDispute
        /// </summary>
        public string SubjectDispute { get; set; }

        /// <summary>
        /// Null when the case has no primary mediator. GUID, by contrast, is non-nullable and reads
        /// Guid.Empty when unset.
        /// </summary>
        public Guid? PrimaryMediatorGUID { get; set; }
        /// <summary>
        /// MediatorName
        /// </summary>
        public string MediatorName { get; set; }
    }
}
