/*
 * Defines document models exchanged with an internal system. Doc is the stored document: a tree
 * through Parent, Children, RootDoc and OfficialDoc, with a DocType and a collection of DocFile
 * entries. DocResponseModel is a flat view that repeats many Doc fields and adds alias and name
 * pairs, state flags, a JSON form and validation attributes. Each DocFile can link to an
 * ElectronicDocument, text content, history records and signature details. Doc's two file helpers
 * work on DocFiles and need it to be set before they are called.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace MediationPortal.Services.Models.InternalSystem
{
    /// <summary>
    /// Unlike Doc, DocId is nullable here while RootDocId is not, and registration and archive data
    /// sit in flat fields.
    /// </summary>
    public class DocResponseModel
    {
        /// <summary>
        /// Does nothing, so DocCopies and DocFiles stay null until a caller assigns them.
        /// </summary>
        public DocResponseModel() { }

        public int? DocId { get; set; }
        public int RootDocId { get; set; }
        public Doc RootDoc { get; set; }

        public int? OfficialDocId { get; set; }
        public int? OfficialOriginDocId { get; set; }

        public int? ParentId { get; set; }
        public Doc Parent { get; set; }

        public int CaseDocTypeId { get; set; }
        public bool ShouldRegisterManually { get; set; }
        public int? DocSourceTypeId { get; set; }
        public int? DocDestinationTypeId { get; set; }

        /// <summary>
        /// The Display attribute gives the subject a description. StringLength limits it to 255
        /// characters, with the error text taken from resource S1 in Resources.Global.
        /// </summary>
        [Display(Description = "Предмет на документа")]
        [StringLength(255, ErrorMessageResourceType = typeof(Resources.Global), ErrorMessageResourceName = "S1")]
        public string DocSubject { get; set; }
        /// <summary>
        /// Same check as DocSubject, but with a 4000 character limit.
        /// </summary>
        [Display(Description = "Текст на документа")]
        [StringLength(4000, ErrorMessageResourceType = typeof(Resources.Global), ErrorMessageResourceName = "S1")]
        public string DocBody { get; set; }
        public int? DocTypeId { set; get; }

        public int? DocRegisterId { set; get; }

        public string RegUri { get; set; }
        public string RegIndex { get; set; }
        public int? RegNumber { set; get; }

        public DateTime? RegDate { set; get; }

        public string ExternalRegNumber { get; set; }

        public string CorrRegNumber { get; set; }

        public DateTime? CorrRegDate { get; set; }

        public string AccessCode { set; get; }

        public DateTime? DateReceived { set; get; }

        public int? ReceiptOrder { set; get; }

        /// <summary>
        /// A separate count that is not computed from DocCopies, so the two can differ unless the
        /// code that fills them keeps them equal.
        /// </summary>
        public int DocCopiesCnt { set; get; }
        public List<DocCopy> DocCopies { set; get; }
        public int? ArchiveIndexId { set; get; }
        public int? ArchiveBoxNumber { set; get; }
        public int? ArchiveFolderNumber { set; get; }
        public int? ArchiveCaseNumber { set; get; }
        public int? ArchiveYear { set; get; }

        public DateTime? DeadlineDate { set; get; }
        
        public int? GdprId { set; get; }

        public int? ActivityId { set; get; }

        public int? DocCategoryId { set; get; }
        public string ArchiveNumber { set; get; }
        public DateTime? AssignmentDate { set; get; }
        public DateTime? AssignmentDeadline { set; get; }
        public bool IsCase { set; get; }

        public bool IsRegistered { set; get; }

        public bool IsSigned { set; get; }

        public bool HasRegisterArchiveIndexes { set; get; }

        public bool IsBookmarked { set; get; }
        public bool IsSelected { set; get; }
        public bool IsElectronic { set; get; }
        public bool HasIncommingDocs { set; get; }
        public bool HasChildDocs { set; get; }
        public bool CanBeDeleted { set; get; }
        public bool IsCaseFinished { set; get; }
        public bool SendEmailsForStages { get; set; }
        public bool IsActive { get; set; }
        public int Version { get; set; }

        public int? RegisterIndexId { get; set; }

        public int? SecondaryRegisterIndexId { get; set; }
        public bool UnregisterDoc { get; set; }
        public int? DocTypeGroupId { get; set; }
        public bool IsDocIncoming { get; set; }
        public bool IsDocInternal { get; set; }
        public bool IsDocOutgoing { get; set; }

        public bool IsCreatableRio { get; set; }

        public string RioType { get; set; }

        /// <summary>
        /// Typed as object, so any value can be assigned; its shape is up to whoever fills it.
        /// </summary>
        public object RioVo { get; set; }

        public bool IsDocInternalOutgoing { get; set; }

        public bool IsDocument { get; set; }

        public string DocEntryTypeAlias { get; set; }
        public string DocEntryTypeName { get; set; }

        public string DocDirectionAlias { get; set; }
        public string DocDirectionName { get; set; }

        public string DocTypeAlias { get; set; }
        public string DocTypeName { get; set; }
        public bool DocTypeIsElectronicService { get; set; }

        public string DocSourceTypeAlias { get; set; }
        public string DocSourceTypeName { get; set; }

        public string DocStatusAlias { get; set; }
        public string DocStatusName { get; set; }

        public List<DocFile> DocFiles { get; set; }

        /// <summary>
        /// Holds both the raw form string and a Newtonsoft JObject. Nothing here parses one into
        /// the other, so they are only consistent if the code that fills them makes them so.
        /// </summary>
        public string JObjectForm { get; set; }
        public JObject JObject { get; set; }

        public bool IsRead { get; set; }
    }

    /// <summary>
    /// The constructor starts both history records and signature infos as empty collections, so
    /// they can be added to right away.
    /// </summary>
    public class DocFile : Entity
    {
        public DocFile()
        {
            DocFileHistoryRecords = new List<DocFileHistoryRecord>();
            SignatureInfos = new List<SignatureInfo>();
        }
        public int DocId { get; set; }
        public bool IsPrimary { get; set; }
        public int? ElectronicDocumentId { get; set; }
        public ElectronicDocument ElectronicDocument { get; set; }

        public Guid Key { set; get; }
        public int DbId { set; get; }
        public string Name { get; set; }
        public string MimeType { set; get; }
        public string Description { get; set; }

        public TextExtractStatus TextExtractStatus { get; set; }
        public DocFileTextContent DocFileTextContent { get; set; }
        public string TextContentSearchResult { get; set; }
        /// <summary>
        /// Signature details are kept in three forms: raw bytes, a string and an optional signing
        /// date, next to the IsSigned flag.
        /// </summary>
        public byte[] Signature { get; set; }
        public int InsertOrder { get; set; }
        public string SignatureData { get; set; }
        public DateTime? SignDate { get; set; }

        public bool IsSigned { get; set; }

        public ICollection<DocFileHistoryRecord> DocFileHistoryRecords { get; set; }
        public ICollection<SignatureInfo> SignatureInfos { get; set; }
    }

    /// <summary>
    /// Electronic content with its own signature bytes and signature string, referred to from
    /// DocFile.
    /// </summary>
    public class ElectronicDocument : Entity
    {
        public string Content { get; set; }
        public byte[] Signature { get; set; }
        public string SignatureData { get; set; }
    }

    /// <summary>
    /// Repeats the InsertOrder, Key and DbId fields of a DocFile, tied to it by DocFileId.
    /// </summary>
    public class DocFileHistoryRecord
    {
        public int Id { get; set; }
        public int DocFileId { get; set; }
        public int InsertOrder { set; get; }
        public Guid Key { set; get; }
        public int DbId { set; get; }
    }

    public class SignatureInfo
    {
        public int Id { get; set; }
        public int DocFileId { set; get; }
        public string SignerName { get; set; }
    }

    /// <summary>
    /// Holds text content for one DocFile, tied to it both by DocFileId and by object reference.
    /// </summary>
    public class DocFileTextContent
    {
        public int DocFileId { set; get; }
        public DocFile DocFile { set; get; }

        public string Content { set; get; }
        public string ApiKey { set; get; }
    }

    /// <summary>
    /// Receive and create dates are required, while ReturnDate is nullable and may be unset.
    /// </summary>
    public class DocCopy
    {
        public int Id { set; get; }
        public int DocId { get; set; }
        public int DocCopyNumber { get; set; }
        public int UnitReceivedId { get; set; }
        public DateTime ReceiveDate { get; set; }

        public DateTime? ReturnDate { get; set; }
        public int DocDestinationTypeId { get; set; }
        public int UnitSentId { get; set; }

        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateDate { get; set; }
    }

    /// <summary>
    /// The type names are string constants on the class. Instances carry register, electronic
    /// service, deadline and signing settings.
    /// </summary>
    public class DocType
    {
        public const string Resolution = "Resolution";
        public const string ResolutionParentOnly = "ResolutionParentOnly";
        public const string Task = "Task";
        public const string TaskParentOnly = "TaskParentOnly";
        public const string Remark = "Remark";
        public const string EgovExchangeLetter = "EgovExchangeLetter";
        public const string ReceiptNotAcknowledgedMessage = "ReceiptNotAcknowledgedMessage";
        public const string ReceiptAcknowledgedMessage = "ReceiptAcknowledgedMessage";
        public const string RemovingIrregularitiesInstructions = "RemovingIrregularitiesInstructions";
        public const string InvalidService = "InvalidService";

        public int DocTypeGroupId { get; set; }

        public int? RegisterIndexId { get; set; }
        public RegisterIndex RegisterIndex { get; set; }

        public bool IsCreatableRio { get; set; }

        public bool IsCreatableElectronic { get; set; }

        public string ElectronicServiceFileTypeUri { get; set; }

        /// <summary>
        /// Computed, not stored: it is true only when ElectronicServiceFileTypeUri has at least one
        /// character. For example, null or "" give false, while "x" or even " " give true.
        /// </summary>
        public bool IsElectronicService => !string.IsNullOrEmpty(ElectronicServiceFileTypeUri);

        public string ElectronicServiceTypeApplication { get; set; }
        public string ElectronicServiceProvider { get; set; }
        public int? ExecutionDeadline { get; set; }
        public int? RemoveIrregularitiesDeadline { get; set; }
        public bool CanBeManuallyDSigned { get; set; }
        public bool CanBeAutomaticallyDSigned { get; set; }

        /// <summary>
        /// Nullable, so it has three states: true, false, or unset.
        /// </summary>
        public bool? ShouldValidateUniqueIdentifier { get; set; }

        public bool IsAdministrativeService { get; set; }

        public bool IsManuallyRegisterable { get; set; }
        public int? DocExternalLinkConfigurationId { get; set; }

        public string PortalAlias { get; set; }
        public int? CorrespondentGroupId { get; set; }
        public CorrespondentGroup CorrespondentGroup { get; set; }
    }

    /// <summary>
    /// Both helpers below read DocFiles, which this class never initializes, so they throw
    /// ArgumentNullException until DocFiles is assigned.
    /// </summary>
    public class Doc
    {
        public int? TenantId { get; set; }
        public int DocId { get; set; }
        public Guid? Guid { get; set; }

        public bool IsCase { get; set; }
        public int DocTypeId { get; set; }
        public DocType DocType { get; set; }

        public string DocDirection { get; set; }
        public string DocStatus { get; set; }
        public int? DocSourceTypeId { get; set; }
        public int? DocDestinationTypeId { get; set; }
        public string DocSubject { get; set; }
        public string DocBody { get; set; }
        public int? DocRegisterId { get; set; }
        public string RegistrationNumber { get; set; }

        /// <summary>
        /// A read-only alias with no storage of its own. It always returns RegistrationNumber.
        /// </summary>
        public string RegUri => RegistrationNumber;

        public string RegIndex { get; set; }
        public int? RegSequenceNumber { get; set; }
        /// <summary>
        /// Unlike RegDate in DocResponseModel, this is not nullable, so an unset value is
        /// DateTime's default rather than null.
        /// </summary>
        public DateTime RegDate { get; set; }

        public bool IsRegistered { get; set; }
        public DateTime? DeliveryDate { get; set; }

        public Nullable<DateTime> DateReceived { set; get; }
        public string AccessCode { set; get; }
        public DateTime? AssignmentDate { set; get; }
        public DateTime? AssignmentDeadline { set; get; }

        public bool IsSigned { get; set; }

        public int? ReceiptOrder { set; get; }
        public int? ArchiveIndexId { set; get; }
        public int? ArchiveYear { set; get; }
        public DateTime? DeadlineDate { get; set; }
        public int? GdprId { get; set; }

        public int? ActivityId { get; set; }

        public int? DocCategoryId { set; get; }
        public Nullable<int> ArchiveFolderNumber { set; get; }
        public Nullable<int> ArchiveBoxNumber { set; get; }
        public Nullable<int> ArchiveCaseNumber { set; get; }

        public int? IncomingDocId { get; set; }

        public bool SendEmailsForStages { get; set; }

        public ICollection<DocFile> DocFiles { get; set; }

        public int? OfficialDocId { get; set; }
        public Doc OfficialDoc { get; set; }

        public int? RootDocId { get; set; }
        public Doc RootDoc { get; set; }

        public int? ParentId { get; set; }
        public Doc Parent { get; set; }

        public ICollection<Doc> Children { get; set; }

        public int Level { get; set; }

        /// <summary>
        /// Does nothing, so DocFiles and Children stay null until they are assigned.
        /// </summary>
        public Doc()
        {
        }

        /// <summary>
        /// Връща основния файл на документа
        /// </summary>
        /// <returns></returns>
        public DocFile GetPrimaryDocFile()
        {
            // SingleOrDefault returns null when no file is primary and returns the file when
            // exactly one is primary. If two or more files are marked primary, it throws
            // InvalidOperationException.
            return DocFiles.SingleOrDefault(e => e.IsPrimary);
        }

        /// <summary>
        /// Връща приложенията
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DocFile> GetNonPrimaryDocFiles()
        {
            // Where is lazy: the filter runs each time the result is enumerated, so later changes
            // to DocFiles are reflected. For example, with three files of which one is primary,
            // enumeration yields two.
            return DocFiles.Where(e => !e.IsPrimary);
        }

    }

    /// <summary>
    /// Carries only the ids of the documents a registration created.
    /// </summary>
    public class RegistrationDocResult
    {
        public List<int> createdDocumentIds { get; set; }
    }
}
