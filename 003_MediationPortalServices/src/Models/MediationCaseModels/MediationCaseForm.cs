/*
 * Holds the full mediation case form and sets how XmlSerializer writes it. Properties marked
 * XmlIgnore are left out of the XML: the case identity, status, party user ids, mediators and
 * signing flags. After a form is read back, those stay at their defaults until filled from another
 * source. Unmarked properties are what the XML carries, such as party details, dispute subject,
 * procedure contents and mediator data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.MediatorModels;

namespace MediationPortal.Services.Models.MediationCaseModels
{
    /// <summary>
    /// MediationCaseForm class
    /// </summary>
    public class MediationCaseForm
    {
        /// <summary>
        /// The case's own key is kept out of the serialized XML, so a form read back from XML has
        /// GUID null.
        /// </summary>
        [XmlIgnore]
        public Guid? GUID { get; set; }
        [XmlIgnore]
        public Guid? CaseStatusGUID { get; set; }
        [XmlIgnore]
        public string CaseStatusName { get; set; }
        [XmlIgnore]
        public string CaseNumber { get; set; }
        [XmlIgnore]
        public string ApplicantUserId { get; set; }
        [XmlIgnore]
        public string RespondingPartyUserId { get; set; }
        [XmlIgnore]
        public string RepresentativeApplicantUserId { get; set; }
        [XmlIgnore]
        public string RepresentativeRespondingPartyUserId { get; set; }
        [XmlIgnore]
        public List<CaseMediator> CaseMediators { get; set; }
        [XmlIgnore]
        public bool ApplicantSignedAgreement { get; set; }
        [XmlIgnore]
        public bool RespondingPartySignedAgreement { get; set; }
        [XmlIgnore]
        public bool ApplicantSignedClosing { get; set; }
        [XmlIgnore]
        public bool RespondingPartySignedClosing { get; set; }
        [XmlIgnore]
        public bool SentProcedureInitialization { get; set; }
        [XmlIgnore]
        public bool SentProcedureAgreement { get; set; }
        
        public Guid? PrimaryMediatorGUID { get; set; }
        public List<AttachedDocument> Documents { get; set; }
        public DateTime? DateCreated { get; set; }
        
        public Guid SubjectDisputeGUID { get; set; }
        public string SubjectDisputeDescription { get; set; }
        /// <summary>
        /// The responding party's access token stays out of the XML. Because it is a non-nullable
        /// Guid, it reads back as Guid.Empty.
        /// </summary>
        [XmlIgnore]
        public Guid RespondingPartyAccessTokenGUID { get; set; }
        public Person ApplicantInfo { get; set; }
        public Person RespondingPartyInfo { get; set; }
        public Contact ApplicantContactInfo { get; set; }
        public Contact RespondingPartyContactInfo { get; set; }
        public FullAddress ApplicantMailingAddress { get; set; }
        public FullAddress RespondingPartyMailingAddress { get; set; }
        public List<Guid> ApplicantCitizenships { get; set; }
        public List<Guid> RespondingPartyCitizenships { get; set; }
        public LegalEntity ApplicantLegalEntity { get; set; }
        public LegalEntity RespondingPartyLegalEntity { get; set; }
        public RepresentativePerson ApplicantRepresentativePerson { get; set; }
        public RepresentativePerson RespondingPartyRepresentativePerson { get; set; }
        public string ProcedureInitializationContent { get; set; }
        public DateTime? ProcedureInitializationTimeStamp { get; set; }
        public string ProcedureAgreementContent { get; set; }
        public DateTime? ProcedureAgreementTimeStamp { get; set; }
        /// <summary>
        /// The closing and agreement signing timestamps, like the signing flags above, are not
        /// written to the XML.
        /// </summary>
        [XmlIgnore]
        public DateTime? ApplicantSignedClosingTimestamp { get; set; }
        [XmlIgnore]
        public DateTime? RespondingPartySignedClosingTimestamp { get; set; }
        [XmlIgnore]
        public DateTime? ApplicantSignedAgreementTimestamp { get; set; }
        [XmlIgnore]
        public DateTime? RespondingPartySignedAgreementTimestamp { get; set; }
        public Guid? PrivacyDeclarationGUID { get; set; }
        public MediatorInfoModel PrimaryMediatorInfo { get; set; }
        public bool ApplicantIsLegalEntity { get; set; }
        public bool RespondingPartyIsLegalEntity { get; set; }
        public string MediatorFeesNotes { get; set; }
        /// <summary>
        /// A non-nullable DateTime that is serialized. If it is never set, it holds and writes
        /// DateTime.MinValue.
        /// </summary>
        public DateTime currentDate { get; set; }
        /// <summary>
        /// XmlSerializer calls this parameterless constructor when reading, so both citizenship
        /// lists and both legal entity objects exist before elements are applied. Documents and
        /// CaseMediators are not created here and stay null unless set.
        /// </summary>
        public MediationCaseForm()
        {
            ApplicantCitizenships = new List<Guid>();
            RespondingPartyCitizenships = new List<Guid>();
            ApplicantLegalEntity = new LegalEntity();
            RespondingPartyLegalEntity = new LegalEntity();
        }
    }
}
