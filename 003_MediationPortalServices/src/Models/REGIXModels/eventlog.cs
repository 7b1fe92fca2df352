/*
 * Maps the Manager XML type of the RegiX SubdeedsCommon namespace for XmlSerializer. Manager can
 * be a document root and wraps one ManagerPerson, whose Indent, Name, IndentType, CountryID and
 * CountryName are string child elements and whose foreign-trader flag is a byte attribute. The
 * person shape matches ActualOwnerPerson and RepresentativeSubject, but the types are separate, so
 * moving values between them means copying field by field.
 */
namespace MediationPortal.Services.Models.REGIXModels
{
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace= "http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace= "http://egov.bg/RegiX/AV/TR/SubdeedsCommon", IsNullable=false)]
    public class Manager {
    
        /// <summary>
        /// Stays null when the XML has no Person element, and a null value is left out on write.
        /// </summary>
        private ManagerPerson personField;
    
        public ManagerPerson Person {
            get {
                return this.personField;
            }
            set {
                this.personField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace= "http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
    public class ManagerPerson {
    
        /// <summary>
        /// All five text fields default to null and are written as elements only when set.
        /// </summary>
        private string indentField;
    
        private string nameField;
    
        private string indentTypeField;
    
        private string countryIDField;
    
        private string countryNameField;
    
        private byte isForeignTraderTextField;
    
        public string Indent {
            get {
                return this.indentField;
            }
            set {
                this.indentField = value;
            }
        }
    
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    
        public string IndentType {
            get {
                return this.indentTypeField;
            }
            set {
                this.indentTypeField = value;
            }
        }
    
        public string CountryID {
            get {
                return this.countryIDField;
            }
            set {
                this.countryIDField = value;
            }
        }
    
        public string CountryName {
            get {
                return this.countryNameField;
            }
            set {
                this.countryNameField = value;
            }
        }
    
        /// <summary>
        /// Serialized as an attribute of the person element. A value outside 0 to 255, or
        /// non-numeric text, makes deserialization fail.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte IsForeignTraderText {
            get {
                return this.isForeignTraderTextField;
            }
            set {
                this.isForeignTraderTextField = value;
            }
        }
    }
}
