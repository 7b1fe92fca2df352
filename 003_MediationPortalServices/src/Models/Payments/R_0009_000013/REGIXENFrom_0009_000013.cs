/*
 * Holds this segment's schema namespace constant and a modification-type enum. Its XmlEnum names
 * match the member names, so the XML text equals the identifier, and Empty, numbered 0, is the
 * default.
 */
using System;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000013
{
    public struct Declarations
    {
        public const string SchemaVersion = "http://ereg.egov.bg/segment/0009-000013";
    }

    [Serializable]
    public enum ModificationTypeNomenclature
    {
        [XmlEnum(Name = "Empty")]
        Empty,
        [XmlEnum(Name = "Create")]
        Create,
        [XmlEnum(Name = "Update")]
        Update,
        [XmlEnum(Name = "Delete")]
        Delete
    }
}
