/*
 * Holds this segment's schema namespace as a compile-time constant string.
 */
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.Payments.R_10049
{
    public struct Declarations
    {
        public const string SchemaVersion = "http://ereg.egov.bg/segment/R-10049";
    }
}
