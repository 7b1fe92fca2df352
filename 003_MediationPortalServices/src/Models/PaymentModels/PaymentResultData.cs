/*
 * Reports a payment outcome as a success flag with a message, tied to an application Guid and a
 * form type Guid.
 */
using System;

namespace MediationPortal.Services.Models.PaymentModels
{
    public class PaymentResultData
    {
        public bool result { get; set; }
        public Guid applicationGuid { get; set; }
        public string message { get; set; }
        public Guid FormTypeGuid { get; set; }
    }
}
