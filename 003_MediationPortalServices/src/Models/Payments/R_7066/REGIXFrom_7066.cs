/*
 * Holds a nomenclature schema namespace constant and the same four-member modification-type enum.
 * Serialized XML uses the member names, and Empty, numbered 0, is the default.
 */
using System;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.Payments.R_7066
{
    public struct Declarations
    {
        public const string SchemaVersion = "http://ereg.egov.bg/nomenclature/R-7066";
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
