/*
 * Logs one payment exchange: the raw request and response text, the URL and a creation time. It
 * also holds optional payment and service GUIDs, which stay null when unset.
 */
using System;

namespace MediationPortal.RegisterData
{
    public class tbl_PaymentLog
    {
        public System.Guid Id { get; set; }

        public Nullable<System.Guid> AISPaymentId { get; set; }

        public Nullable<System.Guid> PaymentServiceGUID { get; set; }

        public string RequestData { get; set; }

        public string ResponseData { get; set; }

        public string URL { get; set; }

        public System.DateTime DateCreated { get; set; }

        public string AcceptedPaymentRequestID { get; set; }
    }
}
