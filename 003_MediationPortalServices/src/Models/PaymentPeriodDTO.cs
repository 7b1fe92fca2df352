/*
 * Holds an optional start date and end date for a payment period.
 */
using System;

namespace MediationPortal.Services.Models
{
    public class PaymentPeriodDTO
    {
        public DateTime? PaymentPeriodFromDate { get; set; }

        public DateTime? PaymentPeriodToDate { get; set; }
    }
}
