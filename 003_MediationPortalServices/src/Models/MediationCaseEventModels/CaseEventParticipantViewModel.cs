using System;

namespace MediationPortal.Services.Models.MediationCaseEventModels
{
    /// <summary>
    /// View model for case event participants
    /// </summary>
    public class CaseEventParticipantViewModel
    {
        /// <summary>
        /// Mediation case event GUID
        /// </summary>
        public Guid CaseEventGUID { get; set; }
        /// <summary>
        /// User Guid
        /// </summary>
        public Guid? UserId { get; set; }
        /// <summary>
        /// Third person participating in the event GUID
        /// </summary>
        public Guid? CaseThirdPersonGUID { get; set; }
        /// <summary>
        /// Participation status
        /// </summary>
        public bool? IsParticipating { get; set; }
        /// <summary>
        /// Participant access token
        /// </summary>
        public virtual Guid? AccessToken { get; set; }

        /// <summary>
        /// Participant name
        /// </summary>
        public string ParticipantName { get; set; }
    }
}
