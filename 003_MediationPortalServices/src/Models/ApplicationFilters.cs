/*
 * Carries application search criteria: a status identifier plus internal, incoming and identity
 * numbers.
 */
using System;

namespace MediationPortal.Services.Models
{
    public class ApplicationFilters
    {
        public Guid StatusGUID { get; set; }

        public string InternalNumber { get; set; }

        public string IncomingNumber { get; set; }

        public string IdentityNumber { get; set; }
    }
}
