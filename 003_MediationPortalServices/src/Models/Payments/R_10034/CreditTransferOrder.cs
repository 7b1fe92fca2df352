/*
 * Models a credit transfer order as a whole XML document holding a payment code, an amount, a
 * reason, and the same PaymentReference and PaymentPeriod blocks that PaymentRequest uses. Because
 * of XmlRoot, an XmlSerializer built for this type reads or writes it as a document rooted at a
 * CreditTransferOrder element. Each member is written as an element in the order's own namespace.
 * The nested blocks keep their own namespaces for their inner elements.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using MediationPortal.Services.Models.Payments.R_10018;
using MediationPortal.Services.Models.Payments.R_10024;

namespace MediationPortal.Services.Models.Payments.R_10034
{
	[System.Xml.Serialization.XmlRootAttribute(ElementName="CreditTransferOrder", Namespace="http://ereg.egov.bg/segment/R-10034", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="CreditTransferOrder", Namespace="http://ereg.egov.bg/segment/R-10034")]
	[Serializable()]
    public class CreditTransferOrder
    {

		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="PaymentCode", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10034")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string PaymentCode { get; set; }
		
		/// <summary>
		/// A double is a value type and there is no matching Specified member, so this element is
		/// always written and shows 0 when the amount was never set. XmlSerializer formats the
		/// number with invariant rules, so 12.5 is written as 12.5 even when the server culture
		/// uses a decimal comma.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="CreditTransferAmount", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="double", Namespace="http://ereg.egov.bg/segment/R-10034")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public double CreditTransferAmount { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="PaymentReason", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10034")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string PaymentReason { get; set; }
		
		/// <summary>
		/// PaymentReference and PaymentPeriod here are the same types that PaymentRequest uses. A
		/// change to either of them alters both documents.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(PaymentReference), ElementName="PaymentReference", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/R-10034")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public PaymentReference PaymentReference { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(PaymentPeriod), ElementName="PaymentPeriod", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/R-10034")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public PaymentPeriod PaymentPeriod { get; set; }
    }
}
