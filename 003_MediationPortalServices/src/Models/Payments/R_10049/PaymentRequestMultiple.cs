/*
 * Defines the XML shape of a payment request that can carry several credit transfer orders, for
 * use with XmlSerializer. Every element is written namespace-qualified in the R-10049 segment
 * namespace set on the type and on the root. Every property also carries ScriptIgnore, so
 * JavaScriptSerializer writes none of them, and the type has no useful JSON form through that
 * serializer. CreditTransferOrders wraps a list so that the orders appear as repeated child
 * elements under one container element.
 */
using System;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.Payments.R_10049
{
    using System.Diagnostics.CodeAnalysis;
    using MediationPortal.Services.Models.Payments.R_0009_000002;
    using MediationPortal.Services.Models.Payments.R_0009_000003;
    using MediationPortal.Services.Models.Payments.R_0009_000015;
    using MediationPortal.Services.Models.Payments.R_10010;
    using MediationPortal.Services.Models.Payments.R_10034;

    /// <summary>
    /// XmlRoot lets an instance be the document root element named PaymentRequestMultiple.
    /// IsNullable false means a null root is not written as an xsi:nil element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName = "PaymentRequestMultiple", Namespace = "http://ereg.egov.bg/segment/R-10049")]
    [System.Xml.Serialization.XmlRootAttribute("PaymentRequestMultiple", Namespace = "http://ereg.egov.bg/segment/R-10049", IsNullable = false)]
    public class PaymentRequestMultiple
    {
        /// <summary>
        /// Reference-typed members set IsNullable false, so a null value leaves the element out
        /// rather than writing an empty nil element. EditorBrowsable Advanced on each member only
        /// hides it from default IntelliSense lists; it has no effect on serialization.
        /// </summary>
        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "DocumentTypeURI", IsNullable = false, Type = typeof(DocumentTypeURI), Namespace = "http://ereg.egov.bg/segment/R-10049", Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public DocumentTypeURI DocumentTypeURI { get; set; }

        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "DocumentTypeName", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", Namespace = "http://ereg.egov.bg/segment/R-10049")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string DocumentTypeName { get; set; }

        /// <summary>
        /// The string members use DataType string, which maps them to xs:string with no conversion
        /// of the text.
        /// </summary>
        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "PaymentCode", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", Namespace = "http://ereg.egov.bg/segment/R-10049")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string PaymentCode { get; set; }

        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Currency", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", Namespace = "http://ereg.egov.bg/segment/R-10049")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string Currency { get; set; }

        /// <summary>
        /// PaymentAmount is a value type, so it is always written; an unset amount appears as 0.
        /// XmlSerializer formats it with culture-invariant rules, so 12.5 is written as 12.5
        /// whatever the server locale.
        /// </summary>
        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "PaymentAmount", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "double", Namespace = "http://ereg.egov.bg/segment/R-10049")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public double PaymentAmount { get; set; }

        /// <summary>
        /// These typed members come from model namespaces imported above. Their element name and
        /// namespace here are fixed by this attribute, not by their own types.
        /// </summary>
        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ElectronicServiceProviderBasicData", IsNullable = false, Type = typeof(ElectronicServiceProviderBasicData), Namespace = "http://ereg.egov.bg/segment/R-10049", Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ElectronicServiceProviderBasicData ElectronicServiceProviderBasicData { get; set; }

        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ElectronicServiceProviderBankAccount", IsNullable = false, Type = typeof(ElectronicServiceProviderBankAccount), Namespace = "http://ereg.egov.bg/segment/R-10049", Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ElectronicServiceProviderBankAccount ElectronicServiceProviderBankAccount { get; set; }

        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ElectronicServiceRecipient", IsNullable = false, Type = typeof(ElectronicServiceRecipient), Namespace = "http://ereg.egov.bg/segment/R-10049", Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ElectronicServiceRecipient ElectronicServiceRecipient { get; set; }

        /// <summary>
        /// Holds the wrapper element. If it is null, no CreditTransferOrders element is written at
        /// all.
        /// </summary>
        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CreditTransferOrders", Type = typeof(CreditTransferOrders), Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, Namespace = "http://ereg.egov.bg/segment/R-10049")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public CreditTransferOrders CreditTransferOrders { get; set; }

        /// <summary>
        /// The expiration date is a nullable DateTime mapped to xs:dateTime. Unlike the other
        /// members, its attribute does not set IsNullable.
        /// </summary>
        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "PaymentRequestExpirationDate", DataType = "dateTime", Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://ereg.egov.bg/segment/R-10049")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.Nullable<System.DateTime> PaymentRequestExpirationDate { get; set; }

        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "AdditionalInformationInPaymentRequest", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", Namespace = "http://ereg.egov.bg/segment/R-10049")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string AdditionalInformationInPaymentRequest { get; set; }

        /// <summary>
        /// The URI and URL members are plain strings, and the serializer does not check their
        /// format.
        /// </summary>
        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SUNAUServiceURI", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", Namespace = "http://ereg.egov.bg/segment/R-10049")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string SUNAUServiceURI { get; set; }

        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ElectronicAdministrativeServiceSupplierUriRA", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", Namespace = "http://ereg.egov.bg/segment/R-10049")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string ElectronicAdministrativeServiceSupplierUriRA { get; set; }

        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ElectronicAdministrativeServiceNotificationURL", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", Namespace = "http://ereg.egov.bg/segment/R-10049")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string ElectronicAdministrativeServiceNotificationURL { get; set; }
    }

    /// <summary>
    /// Wraps the order list so the XML nests the orders inside one CreditTransferOrders element.
    /// For example, two orders serialize as a CreditTransferOrders element holding two
    /// CreditTransferOrder elements, with no extra element for the list itself.
    /// </summary>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName = "CreditTransferOrders", Namespace = "http://ereg.egov.bg/segment/R-10049")]
    public class CreditTransferOrders
    {
        /// <summary>
        /// XmlElement on a collection property flattens it. When writing, each item becomes its own
        /// CreditTransferOrder element directly inside the wrapper. When reading, each such element
        /// is added to the list. A null or empty collection produces a wrapper with no children.
        /// </summary>
        [ScriptIgnore]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CreditTransferOrder", Type = typeof(CreditTransferOrder), Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, Namespace = "http://ereg.egov.bg/segment/R-10049")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public CreditTransferOrderCollection CreditTransferOrderCollection { get; set; }
    }
}
