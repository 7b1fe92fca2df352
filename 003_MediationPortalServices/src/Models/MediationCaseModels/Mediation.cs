/*
 * Holds one stored mediation case: identity, status, case number, both parties' user ids, the
 * responding party's access token and whether each party signed the agreement. FormXML keeps the
 * case form as a single string beside these fields.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.MediationCaseEventModels;
using System;

namespace MediationPortal.Services.Models.MediationCaseModels
{
    /// <summary>
    /// Mediation
    /// </summary>
    public class Mediation
    {
        public Guid GUID { get; set; }
        public string FormXML { get; set; }
        public Guid StatusGUID { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastModified { get; set; }
        public string CaseNumber { get; set; }
        public string ApplicantUserId { get; set; }
        public string RespondingPartyUserId { get; set; }
        public Guid RespondingPartyAccessToken { get; set; }
        public bool ApplicantSignedAgreement { get; set; }
        public bool RespondingPartySignedAgreement { get; set; }
    }
}
