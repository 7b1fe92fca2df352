using System;

namespace MediationPortal.Services.Models.MediationCaseEventModels
{
    /// <summary>
    /// A non-party person tied to a case by CaseGUID. CaseEventParticipantViewModel points to it
    /// through CaseThirdPersonGUID instead of UserId.
    /// </summary>
    public class CaseThirdPersonViewModel
    {
        /// <summary>
        /// GUID
        /// </summary>
        public Guid GUID { get; set; }
        /// <summary>
        /// CaseGUID
        /// </summary>
        public Guid CaseGUID { get; set; }
        /// <summary>
        /// FirstName
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// LastName
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// This model makes no format check on the address.
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// MobilePhone
        /// </summary>
        public string MobilePhone { get; set; }
        /// <summary>
        /// RepresentingUserId
        /// </summary>
        public int RepresentingUserId { get; set; }
        /// <summary>
        /// AccessToken
        /// </summary>
        public Guid AccessToken { get; set; }
    }
}
