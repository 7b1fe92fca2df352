/*
 * Wraps a single access code string, with the property named accessCode in lower case.
 */
namespace MediationPortal.Services.Models.PaymentModels
{
    public class PaymentResponseAccessCode
    {
        public string accessCode { get; set; }
    }
}
