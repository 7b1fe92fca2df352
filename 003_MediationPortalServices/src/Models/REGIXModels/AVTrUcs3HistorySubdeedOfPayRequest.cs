/*
 * Maps two XML types in the RegiX SubdeedsCommon namespace for use with XmlSerializer.
 * ActualOwner, which can be a document root, holds a person and an owned-rights text.
 * ActualOwnerPerson holds Indent, Name, IndentType, CountryID and CountryName as child elements,
 * plus a foreign-trader flag as an attribute. Each property only stores and returns its backing
 * field, and element names follow the property names.
 */
namespace MediationPortal.Services.Models.REGIXModels
{
    using System.Xml.Serialization;

    /// <summary>
    /// XmlRoot lets ActualOwner be read or written as the top element of a document. AnonymousType
    /// keeps the type from being named in a generated schema.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace= "http://egov.bg/RegiX/AV/TR/SubdeedsCommon", IsNullable = false)]
    public class ActualOwner
    {

        /// <summary>
        /// When Person is null, XmlSerializer writes no Person element, and a missing element
        /// leaves Person null on read.
        /// </summary>
        private ActualOwnerPerson personField;

        private string ownedRightsField;

        public ActualOwnerPerson Person
        {
            get
            {
                return this.personField;
            }
            set
            {
                this.personField = value;
            }
        }

        public string OwnedRights
        {
            get
            {
                return this.ownedRightsField;
            }
            set
            {
                this.ownedRightsField = value;
            }
        }
    }

    /// <summary>
    /// Person part of an actual owner. CountryID is a string, as in the manager and
    /// representative types.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
    public class ActualOwnerPerson
    {

        private string indentField;

        private string nameField;

        private string indentTypeField;

        private string countryIDField;

        private string countryNameField;

        private byte isForeignTraderTextField;

        public string Indent
        {
            get
            {
                return this.indentField;
            }
            set
            {
                this.indentField = value;
            }
        }

        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string IndentType
        {
            get
            {
                return this.indentTypeField;
            }
            set
            {
                this.indentTypeField = value;
            }
        }

        public string CountryID
        {
            get
            {
                return this.countryIDField;
            }
            set
            {
                this.countryIDField = value;
            }
        }

        public string CountryName
        {
            get
            {
                return this.countryNameField;
            }
            set
            {
                this.countryNameField = value;
            }
        }

        /// <summary>
        /// Written as an XML attribute, not an element. As a byte it accepts only whole numbers
        /// from 0 to 255, so text such as "true" makes deserialization fail.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte IsForeignTraderText
        {
            get
            {
                return this.isForeignTraderTextField;
            }
            set
            {
                this.isForeignTraderTextField = value;
            }
        }
    }
}
