/*
 * Wraps a list of payment request errors for XML. Each item becomes its own PaymentRequestError
 * element directly under this type's element, with no extra wrapper, and an empty or null list
 * writes no items.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using MediationPortal.Services.Models.Payments.R_10036;

namespace MediationPortal.Services.Models.Payments.R_10052
{
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="PaymentRequestErrors", Namespace="http://ereg.egov.bg/segment/R-10052")]
	[Serializable()]
    public class PaymentRequestErrors
    {

		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(PaymentRequestError), ElementName="PaymentRequestError", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/R-10052")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public PaymentRequestErrorCollection PaymentRequestErrorCollection { get; set; }
    }
}
