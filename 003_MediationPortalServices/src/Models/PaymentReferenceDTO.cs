/*
 * Holds a payment reference's type and number as strings, plus an optional date.
 */
using System;

namespace MediationPortal.Services.Models
{
    public class PaymentReferenceDTO
    {
        public string PaymentReferenceType { get; set; }

        public string PaymentReferenceNumber { get; set; }

        public DateTime? PaymentReferenceDate { get; set; }
    }
}
