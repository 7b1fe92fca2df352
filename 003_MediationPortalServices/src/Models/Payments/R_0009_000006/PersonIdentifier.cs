/*
 * XML-serializable identifier segment holding two optional strings, EGN and LNCh, each emitted as
 * a qualified element in this segment's namespace.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Script.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000006
{
	[Serializable]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "PersonIdentifier", Namespace = "http://ereg.egov.bg/segment/0009-000006")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public partial class PersonIdentifier
	{

		/// <summary>
		/// Nothing here requires exactly one of the two to be set. A null value is omitted from the
		/// XML because IsNullable is false, and ScriptIgnore hides the property from
		/// JavaScriptSerializer.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "EGN", Namespace = "http://ereg.egov.bg/segment/0009-000006")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string EGN { get; set; }

		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "LNCh", Namespace = "http://ereg.egov.bg/segment/0009-000006")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string LNCh { get; set; }
	}
}
