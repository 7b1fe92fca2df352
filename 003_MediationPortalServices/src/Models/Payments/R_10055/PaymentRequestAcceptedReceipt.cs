using System;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.Payments.R_10055
{
	/// <summary>
	/// The gateway's receipt for a payment request it accepted; PaymentRequestID identifies the
	/// request in every later call.
	/// </summary>
	[XmlRoot(ElementName = "PaymentRequestAcceptedReceipt", Namespace = Declarations.SchemaVersion, IsNullable = false)]
	[XmlType(TypeName = "PaymentRequestAcceptedReceipt", Namespace = Declarations.SchemaVersion)]
	[Serializable()]
	public class PaymentRequestAcceptedReceipt
	{
		[XmlElement(ElementName = "PaymentRequestID", Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = Declarations.SchemaVersion)]
		public string PaymentRequestID { get; set; }
	}

	/// <summary>
	/// The gateway's receipt for a payment request it refused.
	/// </summary>
	[XmlRoot(ElementName = "PaymentRequestUnacceptedReceipt", Namespace = Declarations.SchemaVersion, IsNullable = false)]
	[XmlType(TypeName = "PaymentRequestUnacceptedReceipt", Namespace = Declarations.SchemaVersion)]
	[Serializable()]
	public class PaymentRequestUnacceptedReceipt
	{
	}
}
