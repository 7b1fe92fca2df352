/*
 * Defines the view and export shapes for training organizations. FullAddressVM holds an address
 * with every place as a name. The export model adds full address strings next to the structured
 * addresses, the view model carries the displayed record fields, and the payment info model joins
 * an organization's form data with its payment and three content blocks.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.PaymentModels;
using System;

namespace MediationPortal.Services.Models.TrainingOrganizationModels
{
    /// <summary>
    /// Places are kept as names, not ids, so the model can be shown or printed as it is.
    /// </summary>
    public class FullAddressVM
    {
        public string Address { get; set; }
        public string CountryName { get; set; }
        public string DistrictName { get; set; }
        public string MunicipalityName { get; set; }
        public string SettlementName { get; set; }
    }

    /// <summary>
    /// Has no access modifier, so it is internal and usable only inside this assembly.
    /// FullRegistrationAddress and FullMailingAddress hold address text beside the structured
    /// FullAddressVM values.
    /// </summary>
    class TrainingOrganizationExportModel
    {
        public Guid GUID { get; set; }
        public Guid TrainingOrganizationGUID { get; set; }
        public string Name { get; set; }
        public string EIK { get; set; }
        public string CourtRegistration { get; set; }
        public string RegistrationNumber { get; set; }
        public FullAddressVM RegistrationAddress { get; set; }
        public FullAddressVM MailingAddress { get; set; }
        public Contact Contact { get; set; }
        public string MinisterOrder { get; set; }
        public string FullRegistrationAddress { get; set; }
        public string FullMailingAddress { get; set; }
        public Guid? BasedOnFormGUID { get; set; }
    }

    /// <summary>
    /// Has the same members as TrainingOrganizationInfoModel except the Representatives list.
    /// </summary>
    public class TrainingOrganizationInfoModelView
    {
        public Guid GUID { get; set; }
        public Guid TrainingOrganizationGUID { get; set; }
        public string Name { get; set; }
        public string EIK { get; set; }
        public string CourtRegistration { get; set; }
        public string StatusName { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime EffectiveFrom { get; set; }
        public DateTime? EffectiveTo { get; set; }
        public FullAddressVM RegistrationAddress { get; set; }
        public FullAddressVM MailingAddress { get; set; }
        public Contact Contact { get; set; }
        public bool IsActive { get; set; }
        public string MinisterOrder { get; set; }
        public DateTime MinisterOrderTimestamp { get; set; }
        public Guid? BasedOnFormGUID { get; set; }

        public string FormType { get; set; }
    }

    public class TrainingOrganizationPaymentInfoModel
    {
        public string Name { get; set; }
        public string EIK { get; set; }
        public string InternalNumber { get; set; }
        public string StatusName { get; set; }
        public DateTime DateCreated { get; set; }
        public string ApplicantUserId { get; set; }
        /// <summary>
        /// IsPaid is a plain flag stored beside the Payment object, and nothing here keeps the two
        /// in agreement.
        /// </summary>
        public bool IsPaid { get; set; }
        public string PaymentDescription { get; set; }
        public PaymentInfoModel Payment { get; set; }
        public ContentPageTrainingOrganizationPaymentInfo Content { get; set; }
    }

    /// <summary>
    /// Holds three named content blocks, each a PublicService with a name and HTML content.
    /// </summary>
    public class ContentPageTrainingOrganizationPaymentInfo
    {
        public PublicService PaymentMediator { get; set; }
        public PublicService PaymentWithCode { get; set; }
        public PublicService PaymentBankInformation { get; set; }
    }

}
