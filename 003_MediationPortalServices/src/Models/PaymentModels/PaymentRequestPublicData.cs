namespace MediationPortal.Services.Models.PaymentModels
{
    /// <summary>
    /// Signed data that the browser posts to the payment gateway.
    /// </summary>
    public class PaymentRequestPublicData
    {
        public string clientId { get; set; }
        public string hmac { get; set; }
        public string Data { get; set; }
    }
}
