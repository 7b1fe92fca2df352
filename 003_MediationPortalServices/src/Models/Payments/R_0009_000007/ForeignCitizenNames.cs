/*
 * XML-serializable name segment for a foreign citizen that holds first, last, other and pseudonym
 * parts twice, once in Cyrillic and once in Latin script. All eight properties are independent
 * auto-implemented strings written as qualified elements in this segment's namespace, so no check
 * ties a Cyrillic part to its Latin counterpart.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Script.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000007
{
	[Serializable]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "ForeignCitizenNames", Namespace = "http://ereg.egov.bg/segment/0009-000007")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public partial class ForeignCitizenNames
	{

		/// <summary>
		/// Each name part is optional, and a null value is dropped from the output because
		/// IsNullable is false. A document may therefore carry, for example, only FirstLatin and
		/// LastLatin.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "FirstCyrillic", Namespace = "http://ereg.egov.bg/segment/0009-000007")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string FirstCyrillic { get; set; }

		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "LastCyrillic", Namespace = "http://ereg.egov.bg/segment/0009-000007")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string LastCyrillic { get; set; }

		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "OtherCyrillic", Namespace = "http://ereg.egov.bg/segment/0009-000007")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string OtherCyrillic { get; set; }

		/// <summary>
		/// The element names use the spelling Pseudonim, and incoming XML must match it exactly to
		/// bind on deserialization.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "PseudonimCyrillic", Namespace = "http://ereg.egov.bg/segment/0009-000007")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string PseudonimCyrillic { get; set; }

		/// <summary>
		/// The Latin group mirrors the Cyrillic one property for property. Filling one group does
		/// not fill the other, so callers that need both scripts must set each of them.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "FirstLatin", Namespace = "http://ereg.egov.bg/segment/0009-000007")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string FirstLatin { get; set; }

		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "LastLatin", Namespace = "http://ereg.egov.bg/segment/0009-000007")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string LastLatin { get; set; }

		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "OtherLatin", Namespace = "http://ereg.egov.bg/segment/0009-000007")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string OtherLatin { get; set; }

		/// <summary>
		/// Because every property carries ScriptIgnore, JavaScriptSerializer output of this class
		/// contains none of the names, while XML output contains all that are set.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "PseudonimLatin", Namespace = "http://ereg.egov.bg/segment/0009-000007")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string PseudonimLatin { get; set; }
	}
}
