/*
 * Holds bank account details for XML: a BIC and an IBAN as plain strings, plus an EntityBasicData
 * block, each mapped to an element in this segment's namespace. PaymentRequest embeds it under its
 * ElectronicServiceProviderBankAccount element.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using MediationPortal.Services.Models.Payments.R_0009_000013;

namespace MediationPortal.Services.Models.Payments.R_10010
{
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="ElectronicServiceProviderBankAccount", Namespace="http://ereg.egov.bg/segment/R-10010")]
	[Serializable()]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
    public class ElectronicServiceProviderBankAccount
    {

		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="BIC", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10010")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string BIC { get; set; }
		
		/// <summary>
		/// The IBAN and the BIC are stored exactly as given. Nothing here checks their length,
		/// format or check digits, and a null value drops the element.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="IBAN", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string", Namespace="http://ereg.egov.bg/segment/R-10010")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string IBAN { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(EntityBasicData), ElementName="EntityBasicData", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/R-10010")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public EntityBasicData EntityBasicData { get; set; }
    }
}
