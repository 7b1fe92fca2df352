/*
 * Carries the public answer to a payment lookup for an application: a result flag with a message,
 * an optional creation date and the applicant's payment data.
 */
using System;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class PaymentApplicationPublicInfo
    {
        public string Message { get; set; }

        public bool Result { get; set; }

        public DateTime? DateCreated { get; set; }
      
        public ApplicationPaymentData ApplicantInfo { get; set; }

        /// <summary>
        /// ApplicantInfo starts as an empty ApplicationPaymentData, so callers can set or read its
        /// fields without a null check. DateCreated starts null until a value is assigned.
        /// </summary>
        public PaymentApplicationPublicInfo()
        {
            this.ApplicantInfo = new ApplicationPaymentData();
            this.DateCreated = null;

        }
    }
    public class ApplicationPaymentData
    {
        public string ApplicationNumber { get; set; }

        public string ApplicantName { get; set; }

        public string PaymentDescription { get; set; }

        public bool IsPaid { get; set; }
    }
}
