/*
 * Mediation case record holding status, case number, applicant and responding-party user links,
 * and signing flags with timestamps. It also has collections of log entries, events, mediators and
 * third persons. The computed primary-mediator property scans the case's mediator links, so
 * reading it walks tbl_CaseMediator and may trigger that collection's lazy load.
 */
namespace MediationPortal.RegisterData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    public partial class tbl_Case
    {
        /// <summary>
        /// Returns the MediatorGUID of the first mediator link with IsPrimary set, or null when
        /// none is flagged. If several are flagged, the first one the set yields wins, and HashSet
        /// order is not defined. Example: links A (IsPrimary false) and B (true) give B's GUID; an
        /// empty set gives null.
        /// </summary>
        public Nullable<System.Guid> PrimaryMediatorGuid
        {
            get
            {
                var primary = tbl_CaseMediator.FirstOrDefault(x => x.IsPrimary);
                if (primary != null) return primary.MediatorGUID;

                return null;
            }
        }
    
        public tbl_Case()
        {
            this.log_CaseLog = new HashSet<log_CaseLog>();
            this.tbl_CaseEvent = new HashSet<tbl_CaseEvent>();
            this.tbl_CaseMediator = new HashSet<tbl_CaseMediator>();
            this.tbl_CaseThirdPerson = new HashSet<tbl_CaseThirdPerson>();
        }
    
        public System.Guid GUID { get; set; }
        public string FormXML { get; set; }
        public System.Guid StatusGUID { get; set; }
        public System.DateTime DateCreated { get; set; }
        public Nullable<System.DateTime> LastModified { get; set; }
        public string CaseNumber { get; set; }
        public string ApplicantUserId { get; set; }
        public string RespondingPartyUserId { get; set; }
        /// <summary>
        /// Non-nullable, so a new case holds Guid.Empty here until a value is assigned.
        /// </summary>
        public System.Guid RespondingPartyAccessToken { get; set; }
        public Nullable<System.Guid> RepresentativeApplicantUserId { get; set; }
        public Nullable<System.Guid> RepresentativeRespondingPartyUserId { get; set; }
        /// <summary>
        /// Nothing in this class keeps each signed flag in step with its timestamp; set both
        /// together.
        /// </summary>
        public bool ApplicantSignedAgreement { get; set; }
        public bool RespondingPartySignedAgreement { get; set; }
        public bool SentProcedureInitialization { get; set; }
        public bool SentProcedureAgreement { get; set; }
        public bool ApplicantSignedClosing { get; set; }
        public bool RespondingPartySignedClosing { get; set; }
        public Nullable<System.DateTime> ApplicantSignedClosingTimestamp { get; set; }
        public Nullable<System.DateTime> RespondingPartySignedClosingTimestamp { get; set; }
        public Nullable<System.DateTime> ApplicantSignedAgreementTimestamp { get; set; }
        public Nullable<System.DateTime> RespondingPartySignedAgreementTimestamp { get; set; }
    
        public virtual AspNetUser AspNetUser { get; set; }
        public virtual AspNetUser AspNetUser1 { get; set; }
        public virtual ICollection<log_CaseLog> log_CaseLog { get; set; }
        public virtual nom_CaseStatus nom_CaseStatus { get; set; }
        public virtual ICollection<tbl_CaseEvent> tbl_CaseEvent { get; set; }
        public virtual ICollection<tbl_CaseMediator> tbl_CaseMediator { get; set; }
        public virtual ICollection<tbl_CaseThirdPerson> tbl_CaseThirdPerson { get; set; }
    }
}
