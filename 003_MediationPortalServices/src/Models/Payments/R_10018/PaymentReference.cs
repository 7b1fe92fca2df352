/*
 * Describes one reference attached to a payment as a type, a number and an optional date.
 * CreditTransferOrder and PaymentRequest both nest it under a PaymentReference element.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;

namespace MediationPortal.Services.Models.Payments.R_10018
{
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="PaymentReference", Namespace="http://ereg.egov.bg/segment/R-10018")]
	[Serializable()]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
    public class PaymentReference
    {

		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="PaymentReferenceType", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10018")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string PaymentReferenceType { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="PaymentReferenceNumber", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10018")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string PaymentReferenceNumber { get; set; }
		
		/// <summary>
		/// DataType date writes only the calendar day, so any time of day on the DateTime is lost
		/// in XML. Unlike the string members, this property is a Nullable&lt;DateTime&gt; and has
		/// no IsNullable=false setting.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="PaymentReferenceDate", Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="date", Namespace="http://ereg.egov.bg/segment/R-10018")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public Nullable<System.DateTime> PaymentReferenceDate { get; set; }
    }
}
