/*
 * Models a payment request as a whole XML document. It holds a document type, a payment code, a
 * currency and an amount, provider data and a bank account, the recipient, a reason, a reference,
 * a period, an expiry and several service addresses. The nested parts reuse types from other
 * segment namespaces, so a single document mixes namespaces from one level to the next.
 * Deserializing sets only the properties whose elements are present; the rest stay null, or 0 for
 * the amount.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using MediationPortal.Services.Models.Payments.R_0009_000003;
using MediationPortal.Services.Models.Payments.R_0009_000002;
using MediationPortal.Services.Models.Payments.R_10010;
using MediationPortal.Services.Models.Payments.R_0009_000015;
using MediationPortal.Services.Models.Payments.R_10018;
using MediationPortal.Services.Models.Payments.R_10024;

namespace MediationPortal.Services.Models.Payments.R_10046
{
	/// <summary>
	/// XmlSerializer creates this type through its implicit public parameterless constructor. If a
	/// constructor with parameters is added, a parameterless one has to be kept alongside it.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute(ElementName="PaymentRequest", Namespace="http://ereg.egov.bg/segment/R-10046", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="PaymentRequest", Namespace="http://ereg.egov.bg/segment/R-10046")]
	[Serializable()]

    public class PaymentRequest 
    {

		/// <summary>
		/// The inner members of the document type follow the mapping of their own type. Its name
		/// travels separately in DocumentTypeName, and nothing here keeps the two in step.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(DocumentTypeURI), ElementName="DocumentTypeURI", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/R-10046")]		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public DocumentTypeURI DocumentTypeURI { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="DocumentTypeName", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string DocumentTypeName { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="PaymentCode", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string PaymentCode { get; set; }
		
		/// <summary>
		/// The currency is free text, and nothing in this class checks the amount against it.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="Currency", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string Currency { get; set; }
		
		/// <summary>
		/// Being a non-nullable double, the amount is always written and defaults to 0. It is
		/// formatted invariantly, so 25.5 is written as 25.5 even where the culture uses a decimal
		/// comma.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="PaymentAmount", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="double", Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public double PaymentAmount { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(ElectronicServiceProviderBasicData), ElementName="ElectronicServiceProviderBasicData", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ElectronicServiceProviderBasicData ElectronicServiceProviderBasicData { get; set; }
		
		/// <summary>
		/// This reuses the bank account type, so its inner BIC, IBAN and EntityBasicData elements
		/// are written in that type's namespace, not in the request's namespace.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(ElectronicServiceProviderBankAccount), ElementName="ElectronicServiceProviderBankAccount", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ElectronicServiceProviderBankAccount ElectronicServiceProviderBankAccount { get; set; }
		
		/// <summary>
		/// The recipient wrapper can hold any of its four party elements. Which of them appear
		/// depends only on which properties the caller fills.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(ElectronicServiceRecipient), ElementName="ElectronicServiceRecipient", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ElectronicServiceRecipient ElectronicServiceRecipient { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="PaymentReason", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string PaymentReason { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(PaymentReference), ElementName="PaymentReference", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public PaymentReference PaymentReference { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(PaymentPeriod), ElementName="PaymentPeriod", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public PaymentPeriod PaymentPeriod { get; set; }
		
		/// <summary>
		/// Unlike the date-only fields in PaymentReference and PaymentPeriod, DataType dateTime
		/// keeps the time of day. The DateTime Kind also changes the output: a Utc value ends in Z,
		/// a Local value carries the server's offset, and an Unspecified value has no zone.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="PaymentRequestExpirationDate", Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="dateTime", Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public Nullable<System.DateTime> PaymentRequestExpirationDate { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="AdditionalInformationInPaymentRequest", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string AdditionalInformationInPaymentRequest { get; set; }
		
		/// <summary>
		/// These three address members are plain strings, not Uri, so nothing here checks that they
		/// are well formed. Each is written exactly as given.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="SUNAUServiceURI", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string SUNAUServiceURI { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="ElectronicAdministrativeServiceSupplierUriRA", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string ElectronicAdministrativeServiceSupplierUriRA { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="ElectronicAdministrativeServiceNotificationURL", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10046")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string ElectronicAdministrativeServiceNotificationURL { get; set; }
    }
}
