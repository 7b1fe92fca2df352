/*
 * Defines the record classes for addresses, application forms and their payments, revisions and
 * attachments, stored documents and their bytes, case events with participants, case mediators and
 * third persons, contacts, content pages, and a numeric counter. Foreign keys are held as Guid or
 * string ids next to a reference to the related object, and constructors pre-fill every collection
 * with an empty HashSet. The attachment classes are link records made of two GUIDs that join one
 * tbl_AttachedDocument to an owner, so a single stored document can be attached to several owners.
 * The revision classes keep the previous XML, HTML or name together with a timestamp and a user
 * id.
 */
using System;
using System.Collections.Generic;

namespace MediationPortal.RegisterData
{
    /// <summary>
    /// An address keeps its country, district, municipality and settlement as independent nullable
    /// keys. An address can therefore stop at any level, and nothing here checks that the
    /// settlement really lies in the municipality given.
    /// </summary>
    public class tbl_Address
    {
        public tbl_Address()
        {
            // The three mediator revision collections mean a revision can point at an address in
            // three separate roles. Each collection gathers the revisions that use this address in
            // one of those roles, and the numbered names do not say which role is which.
            this.tbl_MediatorRevision = new HashSet<tbl_MediatorRevision>();
            this.tbl_MediatorRevision1 = new HashSet<tbl_MediatorRevision>();
            this.tbl_MediatorRevision2 = new HashSet<tbl_MediatorRevision>();
            // In the same way, training organization revisions can reference an address in two
            // separate roles.
            this.tbl_TrainingOrganizationRevision = new HashSet<tbl_TrainingOrganizationRevision>();
            this.tbl_TrainingOrganizationRevision1 = new HashSet<tbl_TrainingOrganizationRevision>();
        }
    
        public System.Guid GUID { get; set; }
        public Nullable<System.Guid> CountryGUID { get; set; }
        public Nullable<System.Guid> DistrictGUID { get; set; }
        public Nullable<System.Guid> MunicipalityGUID { get; set; }
        public Nullable<System.Guid> SettlementGUID { get; set; }
        public string Address { get; set; }

        public virtual nom_Country nom_Country { get; set; }
        public virtual nom_District nom_District { get; set; }
        public virtual nom_Municipality nom_Municipality { get; set; }
        public virtual nom_Settlement nom_Settlement { get; set; }
        public virtual ICollection<tbl_MediatorRevision> tbl_MediatorRevision { get; set; }
        public virtual ICollection<tbl_MediatorRevision> tbl_MediatorRevision1 { get; set; }
        public virtual ICollection<tbl_MediatorRevision> tbl_MediatorRevision2 { get; set; }
        public virtual ICollection<tbl_TrainingOrganizationRevision> tbl_TrainingOrganizationRevision { get; set; }
        public virtual ICollection<tbl_TrainingOrganizationRevision> tbl_TrainingOrganizationRevision1 { get; set; }
    }

    /// <summary>
    /// Holds one submitted application as XML, with its signed XML, status, type, applicant,
    /// registration numbers and an optional link to the form it corrects.
    /// </summary>
    public class tbl_ApplicationForm
    {
        public tbl_ApplicationForm()
        {
            this.log_ApplicationFormLog = new HashSet<log_ApplicationFormLog>();
            this.tbl_ApplicationForm1 = new HashSet<tbl_ApplicationForm>();
            this.tbl_ApplicationFormPayment = new HashSet<tbl_ApplicationFormPayment>();
            this.tbl_ApplicationFormRevision = new HashSet<tbl_ApplicationFormRevision>();
            this.tbl_ApplicationFormAttachment = new HashSet<tbl_ApplicationFormAttachment>();
            this.tbl_MediatorRevision = new HashSet<tbl_MediatorRevision>();
            this.tbl_TrainingOrganizationRevision = new HashSet<tbl_TrainingOrganizationRevision>();
        }
    
        public System.Guid GUID { get; set; }
        public string FormXML { get; set; }
        /// <summary>
        /// DateCreated is required. DateLastModified stays null until a modification is recorded.
        /// </summary>
        public System.DateTime DateCreated { get; set; }
        public Nullable<System.DateTime> DateLastModified { get; set; }
        /// <summary>
        /// The status and type keys are non-nullable, so every form must have both.
        /// </summary>
        public System.Guid FormStatusGUID { get; set; }
        public System.Guid FormTypeGUID { get; set; }
        public string ApplicantUserId { get; set; }
        public string SignedXML { get; set; }
        /// <summary>
        /// This is the only self-referencing key. It pairs with tbl_ApplicationForm2, the single
        /// form being corrected, while tbl_ApplicationForm1 collects the forms that point back at
        /// this one. A null value means the form corrects nothing.
        /// </summary>
        public Nullable<System.Guid> CorrectiveToApplicationFormGUID { get; set; }
        /// <summary>
        /// DocumentId is a non-nullable int, so it reads as 0 until it is assigned.
        /// </summary>
        public int DocumentId { get; set; }
        public string IncomingRegisterNumber { get; set; }
        public string IncomingNumber { get; set; }
        public string InternalNumber { get; set; }
        public string EDeliveryMessageId { get; set; }

        public virtual AspNetUser AspNetUser { get; set; }
        public virtual ICollection<log_ApplicationFormLog> log_ApplicationFormLog { get; set; }
        public virtual nom_ApplicationFormStatus nom_ApplicationFormStatus { get; set; }
        public virtual nom_ApplicationFormType nom_ApplicationFormType { get; set; }
        public virtual ICollection<tbl_ApplicationForm> tbl_ApplicationForm1 { get; set; }
        public virtual tbl_ApplicationForm tbl_ApplicationForm2 { get; set; }
        public virtual ICollection<tbl_ApplicationFormPayment> tbl_ApplicationFormPayment { get; set; }
        public virtual ICollection<tbl_ApplicationFormRevision> tbl_ApplicationFormRevision { get; set; }
        public virtual ICollection<tbl_ApplicationFormAttachment> tbl_ApplicationFormAttachment { get; set; }
        public virtual ICollection<tbl_MediatorRevision> tbl_MediatorRevision { get; set; }
        public virtual ICollection<tbl_TrainingOrganizationRevision> tbl_TrainingOrganizationRevision { get; set; }
    }
    
    /// <summary>
    /// Joins an application form to one stored document. Several of these link records can point to
    /// the same document.
    /// </summary>
    public class tbl_ApplicationFormAttachment
    {
        public System.Guid GUID { get; set; }
        public System.Guid ApplicationFormGUID { get; set; }
        public System.Guid AttachedDocumentGUID { get; set; }

        public virtual tbl_AttachedDocument tbl_AttachedDocument { get; set; }
        public virtual tbl_ApplicationForm tbl_ApplicationForm { get; set; }
    }

    /// <summary>
    /// A form can have several payments, each with its own timestamp. Amount is a decimal, so sums
    /// such as 0.1 + 0.2 come out exactly 0.3.
    /// </summary>
    public class tbl_ApplicationFormPayment
    {
        public System.Guid GUID { get; set; }
        public System.Guid ApplicationFormGUID { get; set; }
        public decimal Amount { get; set; }
        public System.DateTime Timestamp { get; set; }

        public virtual tbl_ApplicationForm tbl_ApplicationForm { get; set; }
    }
    
    /// <summary>
    /// Holds the form XML as it stood before a change, along with who made the change and when.
    /// ApplicationFormRevisionGUID is the only key here besides GUID, and the class has a single
    /// tbl_ApplicationForm reference.
    /// </summary>
    public class tbl_ApplicationFormRevision
    {
        public System.Guid GUID { get; set; }
        public System.Guid ApplicationFormRevisionGUID { get; set; }
        public string UserId { get; set; }
        public System.DateTime Timestamp { get; set; }
        public string PreviousFormXML { get; set; }

        public virtual AspNetUser AspNetUser { get; set; }
        public virtual tbl_ApplicationForm tbl_ApplicationForm { get; set; }
    }

    /// <summary>
    /// Keeps a document's metadata apart from its bytes: the content lives in the separate
    /// tbl_AttachedDocumentContent object, so this class holds no Blob itself. One document can be
    /// linked from forms, case events, menus, templates, content pages and information records.
    /// </summary>
    public class tbl_AttachedDocument
    {
        public tbl_AttachedDocument()
        {
            this.tbl_ApplicationFormAttachment = new HashSet<tbl_ApplicationFormAttachment>();
            this.tbl_CaseEventAttachement = new HashSet<tbl_CaseEventAttachement>();
            this.tbl_MenuDefinitionAttachment = new HashSet<tbl_MenuDefinitionAttachment>();
            this.tbl_TemplateAttachement = new HashSet<tbl_TemplateAttachement>();
            this.tbl_ContentManagementServicesAttachment = new HashSet<tbl_ContentManagementServicesAttachment>();
            this.tbl_InformationAttachment = new HashSet<tbl_InformationAttachment>();
        }
    
        public System.Guid GUID { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// FileSize is a double, which represents whole numbers exactly up to 2^53 (about 9 ×
        /// 10^15).
        /// </summary>
        public double FileSize { get; set; }
        public string ContentMimeType { get; set; }
        public System.DateTime DateCreated { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The type is optional, and AttachedByUserId pairs with the AspNetUser reference.
        /// </summary>
        public Nullable<System.Guid> AttachedDocumentTypeGUID { get; set; }
        public string AttachedByUserId { get; set; }

        public virtual nom_AttachedDocumentType nom_AttachedDocumentType { get; set; }
        public virtual ICollection<tbl_ApplicationFormAttachment> tbl_ApplicationFormAttachment { get; set; }
        public virtual tbl_AttachedDocumentContent tbl_AttachedDocumentContent { get; set; }
        public virtual ICollection<tbl_CaseEventAttachement> tbl_CaseEventAttachement { get; set; }
        public virtual ICollection<tbl_MenuDefinitionAttachment> tbl_MenuDefinitionAttachment { get; set; }
        public virtual ICollection<tbl_TemplateAttachement> tbl_TemplateAttachement { get; set; }
        public virtual ICollection<tbl_ContentManagementServicesAttachment> tbl_ContentManagementServicesAttachment { get; set; }
        public virtual ICollection<tbl_InformationAttachment> tbl_InformationAttachment { get; set; }
        public virtual AspNetUser AspNetUser { get; set; }
    }

    /// <summary>
    /// Holds only a GUID, the bytes and a single reference back to the document. It has no separate
    /// key naming the document, so the two are tied one-to-one through the reference.
    /// </summary>
    public class tbl_AttachedDocumentContent
    {
        public System.Guid GUID { get; set; }
        public byte[] Blob { get; set; }

        public virtual tbl_AttachedDocument tbl_AttachedDocument { get; set; }
    }
    
    /// <summary>
    /// A dated event inside one case, with its type, status, initiator, text notes, attachments and
    /// participants.
    /// </summary>
    public class tbl_CaseEvent
    {
        public tbl_CaseEvent()
        {
            this.tbl_CaseEventAttachement = new HashSet<tbl_CaseEventAttachement>();
            this.tbl_CaseEventParticipant = new HashSet<tbl_CaseEventParticipant>();
        }
    
        public System.Guid GUID { get; set; }
        public System.Guid CaseGUID { get; set; }
        public System.Guid TypeGUID { get; set; }
        /// <summary>
        /// StartDate is required, while EndDate is nullable for events with no end recorded.
        /// </summary>
        public System.DateTime StartDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Duration is free text. Nothing here derives it from StartDate and EndDate or keeps the
        /// three in step.
        /// </summary>
        public string Duration { get; set; }
        public string Result { get; set; }
        public string EventNotes { get; set; }
        public System.Guid CaseEventStatusGUID { get; set; }
        public string InitiatorUserId { get; set; }
    
        public virtual nom_CaseEventStatus nom_CaseEventStatus { get; set; }
        public virtual nom_CaseEventType nom_CaseEventType { get; set; }
        public virtual ICollection<tbl_CaseEventAttachement> tbl_CaseEventAttachement { get; set; }
        public virtual ICollection<tbl_CaseEventParticipant> tbl_CaseEventParticipant { get; set; }
        public virtual tbl_Case tbl_Case { get; set; }
    }

    /// <summary>
    /// Joins a case event to one stored document, in the same way as the form attachment records.
    /// </summary>
    public class tbl_CaseEventAttachement
    {
        public System.Guid GUID { get; set; }
        public System.Guid CaseEventGUID { get; set; }
        public System.Guid AttachedDocumentGUID { get; set; }
    
        public virtual tbl_AttachedDocument tbl_AttachedDocument { get; set; }
        public virtual tbl_CaseEvent tbl_CaseEvent { get; set; }
    }

    /// <summary>
    /// A participant is identified either by UserId, for registered users, or by the nullable
    /// CaseThirdPersonGUID.
    /// </summary>
    public class tbl_CaseEventParticipant
    {
        public System.Guid GUID { get; set; }
        public System.Guid CaseEventGUID { get; set; }
        public string UserId { get; set; }
        public Nullable<System.Guid> CaseThirdPersonGUID { get; set; }
        /// <summary>
        /// IsParticipating is a nullable bool, so null (unset) is kept apart from an explicit
        /// false.
        /// </summary>
        public Nullable<bool> IsParticipating { get; set; }

        public virtual tbl_CaseThirdPerson tbl_CaseThirdPerson { get; set; }
        public virtual tbl_CaseEvent tbl_CaseEvent { get; set; }
        public virtual AspNetUser AspNetUser { get; set; }
    }

    /// <summary>
    /// Links one mediator to one case, with per-case flags. The flags default to false. Nothing
    /// here stops several records for the same case from all having IsPrimary set to true.
    /// </summary>
    public class tbl_CaseMediator
    {
        public System.Guid GUID { get; set; }
        public System.Guid MediatorGUID { get; set; }
        public bool IsPrimary { get; set; }
        public System.Guid CaseGUID { get; set; }
        public bool HasAgreed { get; set; }
        public bool FeesAgreed { get; set; }
        public bool PrivacyStatementSigned { get; set; }
    
        public virtual tbl_Mediator tbl_Mediator { get; set; }
        public virtual tbl_Case tbl_Case { get; set; }
    }

    /// <summary>
    /// A person outside the system who takes part in a case. They are identified by name, email,
    /// phone and an AccessToken Guid, and may be represented by the user in RepresentingUserId.
    /// </summary>
    public class tbl_CaseThirdPerson
    {
        public tbl_CaseThirdPerson()
        {
            this.tbl_CaseEventParticipant = new HashSet<tbl_CaseEventParticipant>();
        }
    
        public System.Guid GUID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        public System.Guid CaseGUID { get; set; }
        public string RepresentingUserId { get; set; }
        public System.Guid AccessToken { get; set; }

        public virtual ICollection<tbl_CaseEventParticipant> tbl_CaseEventParticipant { get; set; }
        public virtual AspNetUser AspNetUser { get; set; }
        public virtual tbl_Case tbl_Case { get; set; }
    }

    /// <summary>
    /// Phone, fax and email data shared between mediator revisions and training organization
    /// revisions.
    /// </summary>
    public class tbl_Contact
    {
        public tbl_Contact()
        {
            this.tbl_MediatorRevision = new HashSet<tbl_MediatorRevision>();
            this.tbl_TrainingOrganizationRevision = new HashSet<tbl_TrainingOrganizationRevision>();
        }
    
        public System.Guid GUID { get; set; }
        public string LandlinePhone { get; set; }
        public string MobilePhone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }

        public virtual ICollection<tbl_MediatorRevision> tbl_MediatorRevision { get; set; }
        public virtual ICollection<tbl_TrainingOrganizationRevision> tbl_TrainingOrganizationRevision { get; set; }
    }

    /// <summary>
    /// An editable HTML page with a name, archive flag, last-change time and editing user. Its
    /// attachments and past revisions are held in the collections.
    /// </summary>
    public class tbl_ContentManagementServices
    {
        public tbl_ContentManagementServices()
        {
            this.tbl_ContentManagementServicesAttachment = new HashSet<tbl_ContentManagementServicesAttachment>();
            this.tbl_ContentManagementServicesRevision = new HashSet<tbl_ContentManagementServicesRevision>();
        }

        public System.Guid GUID { get; set; }
        public string Name { get; set; }
        public string HTMLContent { get; set; }
        /// <summary>
        /// IsArchived marks a page as retired while the record, its revisions and its attachments
        /// are kept.
        /// </summary>
        public bool IsArchived { get; set; }
        public System.DateTime LastModified { get; set; }
        public string UserId { get; set; }

        public virtual ICollection<tbl_ContentManagementServicesAttachment> tbl_ContentManagementServicesAttachment { get; set; }
        public virtual ICollection<tbl_ContentManagementServicesRevision> tbl_ContentManagementServicesRevision { get; set; }
    }

    public class tbl_ContentManagementServicesAttachment
    {
        public System.Guid GUID { get; set; }
        public System.Guid ServiceGUID { get; set; }
        public System.Guid AttachedDocumentGUID { get; set; }

        public virtual tbl_AttachedDocument tbl_AttachedDocument { get; set; }
        public virtual tbl_ContentManagementServices tbl_ContentManagementServices { get; set; }
    }

    /// <summary>
    /// Stores the name and HTML of a page before a change, with a timestamp and a user.
    /// PreviousAttachedDocuments records the attachments as a single string rather than as link
    /// records.
    /// </summary>
    public class tbl_ContentManagementServicesRevision
    {
        public System.Guid GUID { get; set; }
        public System.Guid ContentManagementServicesGUID { get; set; }
        public string PreviousName { get; set; }
        public string PreviousHTMLContent { get; set; }
        public System.DateTime Timestamp { get; set; }
        public string UserId { get; set; }
        public string PreviousAttachedDocuments { get; set; }

        public virtual tbl_ContentManagementServices tbl_ContentManagementServices { get; set; }
    }

    /// <summary>
    /// A standalone counter record with no links to other classes. NextNumberValue is an int, so it
    /// can hold at most 2,147,483,647.
    /// </summary>
    public class tbl_IncrementalNumber
    {
        public System.Guid GUID { get; set; }
        public int NextNumberValue { get; set; }
    }
}
