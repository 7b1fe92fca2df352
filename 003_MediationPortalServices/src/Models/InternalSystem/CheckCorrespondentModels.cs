/*
 * Defines the data shapes used to exchange correspondent data with an internal system.
 * CorrespondentFull is the full record, linking by id and by object to a CorrespondentGroup, a
 * RegisterIndex and an EGovDocExchangeProvider. Each provider holds a collection of
 * EGovDocExchangeService entries that point back to it. CoresspondentCheck and
 * CorrespondentResponseModel are small reply shapes: a boolean result, or an id with a message.
 */
using MediationPortal.Services.Enums;
using MediationPortal.Services.Models.Others.Correspondent;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.InternalSystem
{
    public class CoresspondentCheck
    {
        public bool result { get; set; }
    }

    /// <summary>
    /// Internal, so it can only be used inside this assembly, as can CorrespondentResponseModel
    /// below.
    /// </summary>
    internal class CorrespondentFull
    {
        /// <summary>
        /// A const is static, so it belongs to the class and is not part of any instance's state.
        /// </summary>
        public const string empty = "Empty";

        /// <summary>
        /// A new correspondent starts with an empty contact list and isActive set to true, so it
        /// counts as active unless a caller sets it otherwise.
        /// </summary>
        public CorrespondentFull()
        {
            correspondentContacts = new List<CorrespondentContact>();

            isActive = true;
        }

        public int correspondentId { get; set; }

        public Nullable<int> tenantId { get; set; }

        public CorrespondentType correspondentType { get; set; }

        /// <summary>
        /// Each id and navigation object pair here, including registerIndex and
        /// docsExchangeProvider, is set independently; nothing in this class keeps the id in step
        /// with the object.
        /// </summary>
        public int correspondentGroupId { get; set; }
        public CorrespondentGroup correspondentGroup { get; set; }

        public Nullable<int> registerIndexId { get; set; }
        public RegisterIndex registerIndex { get; set; }

        public string uin { get; set; }

        public string name { get; set; }

        public string search { get; set; }

        public string firstName { get; set; }

        public string middleName { get; set; }

        public string lastName { get; set; }

        public string foreignerUINType { get; set; }

        public DateTime? birthDate { get; set; }

        public string legalEntityRegisterName { get; set; }

        public string legalEntityOtherData { get; set; }

        public ICollection<CorrespondentContact> correspondentContacts { get; set; }

        public Nullable<int> docsExchangeProviderId { get; set; }
        public EGovDocExchangeProvider docsExchangeProvider { get; set; }

        public Nullable<DateTime> modifyDate { get; set; }

        public Nullable<int> modifyUserId { get; set; }

        public string alias { get; set; }

        public bool isActive { get; set; }

        /// <summary>
        /// Has no storage of its own and simply returns search, so setting search to "X" makes
        /// displayName read "X". It is read-only.
        /// </summary>
        public string displayName { get { return search; } }
    }

    /// <summary>
    /// The group names are string constants on the class. Instances only carry the optional
    /// register index link.
    /// </summary>
    public class CorrespondentGroup
    {
        public const string Applicants = "Applicants";
        public const string System = "System";
        public const string Others = "Others";

        public Nullable<int> RegisterIndexId { get; set; }
        public RegisterIndex RegisterIndex { get; set; }
    }

    public class RegisterIndex
    {
        /// <summary>
        /// These constants are strings, so "9999" is compared as text, not as a number.
        /// </summary>
        public const string InvalidService = "9999";
        public const string External = "External";
        public Nullable<int> TenantId { get; set; }
        public string Code { get; set; }

        public string NumberFormat { get; set; }

        /// <summary>
        /// Nullable, unlike the two bool flags below, so this flag can be left unset rather than
        /// false.
        /// </summary>
        public Nullable<bool> SubordinateHasUniqueNumber { get; set; }

        public bool PreserveCounter { get; set; }

        public bool IncludeCaseInSequenceNumber { get; set; }

        public Nullable<DateTime> StartWorkTime { get; set; }

        public Nullable<DateTime> EndWorkTime { get; set; }

        public Nullable<int> ClassificationId { get; set; }

        public int CurrentCount { get; set; }
    }

    /// <summary>
    /// The constructor fills Services with an empty list, so a new provider can have services added
    /// without a null check.
    /// </summary>
    public class EGovDocExchangeProvider
    {
        public int Id { get; set; }
        public string EntityIdentifier { get; set; }
        public Guid Guid { get; set; }
        public Nullable<Guid> ParentGuid { get; set; }
        public string Name { get; set; }

        public string CertificateSerialNumber { get; set; }

        public EGovDocExchangeStatus Status { get; set; }

        public DateTime ModifyDate { get; set; }

        public ICollection<EGovDocExchangeService> Services { get; set; }

        public EGovDocExchangeProvider()
        {
            this.Services = new List<EGovDocExchangeService>();
        }
    }

    /// <summary>
    /// Holds both the provider's id and a reference back to the provider object, mirroring the
    /// provider's Services collection.
    /// </summary>
    public class EGovDocExchangeService
    {
        public int Id { get; set; }
        public int EGovDocExchangeProviderId { get; set; }
        public EGovDocExchangeProvider EGovDocExchangeProvider { get; set; }
        public string Name { get; set; }
        public Guid Guid { get; set; }

        /// <summary>
        /// This property is written out over several lines but behaves like any other
        /// auto-property.
        /// </summary>
        public string Uri
        {
            get;
            set;
        }

        public EGovDocExchangeStatus Status { get; set; }

        public string Type { get; set; }

        public double Version { get; set; }
    }

    internal class CorrespondentResponseModel
    {
        public int id { get; set; }
        public string message { get; set; }
    }
}
