/*
 * Holds a payment reply whose fields, including status, request id and result time, are all kept
 * as plain strings.
 */
namespace MediationPortal.Services.Models.PaymentModels
{
    public class PaymentResponseVPost
    {
        public string ErrorMessage { get; set; }
        public string RequestId { get; set; }
        public string ResultTime { get; set; }
        public string Status { get; set; }
        public string VposResultGid { get; set; }
    }
}
