using System;

namespace MediationPortal.Services.Models.PaymentModels
{
    /// <summary>
    /// What the payment page shows: codes, the provider's bank data, the amount and the signed
    /// data for the virtual POS and the payment order.
    /// </summary>
    public class PaymentInfoModel
    {
        public string AccessCode { get; set; }
        public string PaymentCode { get; set; }
        public string ServiceProviderName { get; set; }
        public string ServiceProviderBank { get; set; }
        public string ServiceProviderIBAN { get; set; }
        public string ServiceProviderBIC { get; set; }
        public decimal PaymentAmount { get; set; }
        public DateTime ExpirationDate { get; set; }
        public PaymentRequestPublicData vpos { get; set; }
        public PaymentRequestPublicData order { get; set; }
    }
}
