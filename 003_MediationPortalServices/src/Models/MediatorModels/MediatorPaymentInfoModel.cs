/*
 * Holds the payment view for a mediator application: applicant names, internal number, status,
 * creation date, applicant user id, a paid flag with description, a PaymentInfoModel, and the page
 * content shown with it.
 */
using MediationPortal.Services.Models.PaymentModels;
using System;

namespace MediationPortal.Services.Models.MediatorModels
{
    public class MediatorPaymentInfoModel
    {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName {  get; set; }
        public string InternalNumber { get; set; }
        public string StatusName { get; set; }
        public DateTime DateCreated { get; set; }
        public string ApplicantUserId { get; set; }
        public bool IsPaid { get; set; }
        public string PaymentDescription { get; set; }
        public PaymentInfoModel Payment { get; set; }
        public ContentPageMediatorPaymentInfo Content { get; set; }
    }

    /// <summary>
    /// Groups three PublicService entries for the mediator payment, the payment with code and the
    /// bank information, shown on the payment page.
    /// </summary>
    public class ContentPageMediatorPaymentInfo
    {
        public PublicService PaymentMediator { get; set; }
        public PublicService PaymentWithCode { get; set; }
        public PublicService PaymentBankInformation { get; set; }
    }
}
