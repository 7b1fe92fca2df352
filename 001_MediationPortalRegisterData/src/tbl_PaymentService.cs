/*
 * Holds the settings for one payable service: provider name, bank, BIC and IBAN, currency, amount
 * and reason. It also holds the applicant UIN type, an expiry in days, a provider type code and
 * three service URIs, with no behavior of its own.
 */
using System;

namespace MediationPortal.RegisterData
{
    public class tbl_PaymentService
    {
        public System.Guid Id { get; set; }

        public string ServiceProviderName { get; set; }

        public string ServiceProviderBank { get; set; }

        public string ServiceProviderBIC { get; set; }

        public string ServiceProviderIBAN { get; set; }

        public string Currency { get; set; }

        public double PaymentAmount { get; set; }

        public string PaymentReason { get; set; }

        public System.Guid ApplicantUinTypeId { get; set; }

        public int ExpirationDateDays { get; set; }

        public string ProviderTypeCode { get; set; }

        public string AdministrativeServiceUri { get; set; }

        public string AdministrativeServiceSupplierUri { get; set; }

        public string AdministrativeServiceNotificationURL { get; set; }
    }
}
