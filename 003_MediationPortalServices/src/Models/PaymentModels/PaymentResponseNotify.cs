/*
 * Carries a payment notification's id, status and change time, all kept as unparsed strings.
 */
namespace MediationPortal.Services.Models.PaymentModels
{
    public class PaymentResponseNotify
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public string ChangeTime { get; set; }
    }
}
