/*
 * Gives the period a payment covers as two optional dates. CreditTransferOrder and PaymentRequest
 * nest it under a PaymentPeriod element.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;

namespace MediationPortal.Services.Models.Payments.R_10024
{
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="PaymentPeriod", Namespace="http://ereg.egov.bg/segment/R-10024")]
	[Serializable()]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
    public class PaymentPeriod
    {

		/// <summary>
		/// DataType date keeps only the day, so a value of 2 p.m. on some day reads back as
		/// midnight of that day. Nothing here checks that the from date comes before the to date.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="PaymentPeriodFromDate", Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="date", Namespace="http://ereg.egov.bg/segment/R-10024")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public Nullable<System.DateTime> PaymentPeriodFromDate { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="PaymentPeriodToDate", Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="date", Namespace="http://ereg.egov.bg/segment/R-10024")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public Nullable<System.DateTime> PaymentPeriodToDate { get; set; }
    }
}
