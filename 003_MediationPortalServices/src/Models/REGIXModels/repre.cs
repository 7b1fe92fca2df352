/*
 * Maps the Representative XML type of the RegiX SubdeedsCommon namespace for XmlSerializer. A
 * Representative can be a document root and holds two optional parts: Subject, with string fields
 * like ManagerPerson, and Person, whose Indent, Name, CountryID and CountryName are typed object,
 * with only IndentType as a string. Both parts carry the same byte foreign-trader attribute, and
 * every property simply stores and returns its backing field.
 */
namespace MediationPortal.Services.Models.REGIXModels
{
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://egov.bg/RegiX/AV/TR/SubdeedsCommon", IsNullable=false)]
    public class Representative {
        
        /// <summary>
        /// Subject and Person are independent: either, both or neither may be present in the XML,
        /// and a null one is not written.
        /// </summary>
        private RepresentativeSubject subjectField;
        
        private RepresentativePerson personField;
        
        public RepresentativeSubject Subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        public RepresentativePerson Person {
            get {
                return this.personField;
            }
            set {
                this.personField = value;
            }
        }
    }
    
    /// <summary>
    /// Has the same member layout as ManagerPerson and ActualOwnerPerson, with every text field a
    /// string.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
    public class RepresentativeSubject {
        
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
        /// An XML attribute, not a child element. Being a non-nullable byte, it reads as 0 when the
        /// attribute is absent.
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
    
    /// <summary>
    /// Unlike RepresentativeSubject, four of its members are declared as object. Code reading them
    /// must check the runtime type the serializer produced before treating them as text.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
    public class RepresentativePerson {
        
        /// <summary>
        /// Object-typed fields take whatever the serializer creates from the element content.
        /// Writing a plain string value produces an element marked with an xsi:type of string.
        /// </summary>
        private object indentField;
        
        private object nameField;
        
        private string indentTypeField;
        
        private object countryIDField;
        
        private object countryNameField;
        
        private byte isForeignTraderTextField;
        
        public object Indent {
            get {
                return this.indentField;
            }
            set {
                this.indentField = value;
            }
        }
        
        public object Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// IndentType is the only text member kept as a string in this type.
        /// </summary>
        public string IndentType {
            get {
                return this.indentTypeField;
            }
            set {
                this.indentTypeField = value;
            }
        }
        
        /// <summary>
        /// IsNullable=true makes a null CountryID serialize as an empty element with xsi:nil="true"
        /// instead of being omitted, and such an element reads back as null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public object CountryID {
            get {
                return this.countryIDField;
            }
            set {
                this.countryIDField = value;
            }
        }
        
        public object CountryName {
            get {
                return this.countryNameField;
            }
            set {
                this.countryNameField = value;
            }
        }
        
        /// <summary>
        /// Defaults to 0 when the attribute is absent from the XML.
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
