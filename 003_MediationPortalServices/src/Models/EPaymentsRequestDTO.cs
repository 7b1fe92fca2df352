namespace MediationPortal.Services.Models
{
    /// <summary>
    /// Optional reference and period of a payment request.
    /// </summary>
    public class EPaymentsRequestDTO
    {
        public PaymentReferenceDTO PaymentReference { get; set; }

        public PaymentPeriodDTO PaymentPeriod { get; set; }
    }
}
