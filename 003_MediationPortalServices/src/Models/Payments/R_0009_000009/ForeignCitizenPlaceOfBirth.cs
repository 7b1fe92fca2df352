/*
 * XML-serializable place-of-birth segment with country code, country name and settlement name,
 * each an optional qualified string element in this segment's namespace.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Script.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000009
{
	[Serializable]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "ForeignCitizenPlaceOfBirth", Namespace = "http://ereg.egov.bg/segment/0009-000009")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public partial class ForeignCitizenPlaceOfBirth
	{

		/// <summary>
		/// No check links CountryCode to CountryName; both are free strings. Either may be null, in
		/// which case IsNullable = false leaves its element out.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "CountryCode", Namespace = "http://ereg.egov.bg/segment/0009-000009")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string CountryCode { get; set; }

		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "CountryName", Namespace = "http://ereg.egov.bg/segment/0009-000009")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string CountryName { get; set; }

		/// <summary>
		/// SettlementName is likewise optional. ScriptIgnore on all three properties keeps them out
		/// of JavaScriptSerializer output.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "SettlementName", Namespace = "http://ereg.egov.bg/segment/0009-000009")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string SettlementName { get; set; }
	}
}
