/*
 * Declares payment operations keyed by a request id. They cover creating a request from an
 * application form Guid, fetching access codes, statuses and payment orders, suspending a request
 * or marking it paid, and preparing card or order data. Most calls return plain strings, and
 * GetPaymentOrder is the only asynchronous one. The last two calls each take a client id, an hmac
 * value and a data string, and return PaymentResultData.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Serialization;
using MediationPortal.Services.Models.Payments.R_10010;
using MediationPortal.Services.Models.Payments.R_10034;
using MediationPortal.Services.Models.Payments.R_10024;
using MediationPortal.RegisterData;
using MediationPortal.Services.Models.PaymentModels;

namespace MediationPortal.Services.PaymentServices.Intefraces
{
    public interface IPaymentService
    {
        string GeneratePaymentRequest(Guid applicationFormGuid);
        string GetAccessCode(string paymentRequestId, Guid? applicationFormGuid);
        string GetPaymentsById(string[] requestIds);
        string GetPaymentsStatusById(string[] requestIds);
        string SuspendPaymentRequest(string paymentRequestId);
        string SetStatusPaid(string paymentRequestId, int paymentMethod, string paymentDescription);
        Task<string> GetPaymentOrder(string paymentRequestId);
        string VposPayment(string paymentRequestId);
        PaymentRequestPublicData GetVposPaymentData(string paymentRequestId, string urlScheme);
        PaymentRequestPublicData GetPaymentOrderData(string paymentRequestId);
        PaymentResultData ValidatePaymentResponse(string clientId, string hmac, string data);
        PaymentResultData GetPaymentAsNotification(string clientId, string hmac, string data);
    }
}
