/*
 * Name parts and EGN of a person. GUID is XmlIgnore, so a serialized person carries only the four
 * strings.
 */
using System;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class Person
    {
        [XmlIgnore]
        public Guid GUID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string EGN { get; set; }
    }
}
