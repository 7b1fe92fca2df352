/*
 * Describes one payment request error as a term name plus a TermURI reference.
 * PaymentRequestErrors holds a list of these.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using MediationPortal.Services.Models.Payments.R_0009_000023;

namespace MediationPortal.Services.Models.Payments.R_10036
{
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="PaymentRequestError", Namespace="http://ereg.egov.bg/segment/R-10036")]
	[Serializable()]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
    public class PaymentRequestError
    {

		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="TermName", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10036")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string TermName { get; set; }
		
		/// <summary>
		/// The TermURI element is named in this class's namespace, while its inner members follow
		/// the mapping of the TermURI type. A null value leaves the element out.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(TermURI), ElementName="TermURI", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/R-10036")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TermURI TermURI { get; set; }
    }
}
