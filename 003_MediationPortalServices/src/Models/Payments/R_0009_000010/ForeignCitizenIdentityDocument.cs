/*
 * XML-serializable identity-document segment with number, type, country code and country name. All
 * four are held as optional strings and written as qualified elements in this segment's namespace.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Script.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000010
{
	[Serializable]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "ForeignCitizenIdentityDocument", Namespace = "http://ereg.egov.bg/segment/0009-000010")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public partial class ForeignCitizenIdentityDocument
	{
		/// <summary>
		/// DocumentNumber and DocumentType are plain strings, so no format or set of allowed types
		/// is enforced here; whatever is assigned is written as text.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "DocumentNumber", Namespace = "http://ereg.egov.bg/segment/0009-000010")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string DocumentNumber { get; set; }

		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "DocumentType", Namespace = "http://ereg.egov.bg/segment/0009-000010")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string DocumentType { get; set; }

		/// <summary>
		/// CountryCode and CountryName repeat the pair used by ForeignCitizenPlaceOfBirth, but in
		/// this segment's own namespace, so the two sets of elements are not interchangeable in
		/// XML.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "CountryCode", Namespace = "http://ereg.egov.bg/segment/0009-000010")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string CountryCode { get; set; }

		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "CountryName", Namespace = "http://ereg.egov.bg/segment/0009-000010")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string CountryName { get; set; }
	}
}
