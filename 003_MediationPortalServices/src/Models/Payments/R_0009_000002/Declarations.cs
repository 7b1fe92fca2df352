/*
 * Exposes this payment segment's schema namespace as a constant string.
 */
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000002
{
    public struct Declarations
    {
        public const string SchemaVersion = "http://ereg.egov.bg/segment/0009-000002";
    }
}
