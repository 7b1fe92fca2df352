/*
 * XML-serializable name segment with four optional string parts, each written as a qualified
 * element in this segment's namespace. The properties are auto-implemented, so no logic runs
 * behind them.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Script.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000005
{
	[Serializable]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "PersonNames", Namespace = "http://ereg.egov.bg/segment/0009-000005")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public partial class PersonNames
	{

		/// <summary>
		/// Because IsNullable is false, any part left null is simply not written, so a person with
		/// no Middle value yields no Middle element at all.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "First", Namespace = "http://ereg.egov.bg/segment/0009-000005")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string First { get; set; }

		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "Middle", Namespace = "http://ereg.egov.bg/segment/0009-000005")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string Middle { get; set; }

		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "Last", Namespace = "http://ereg.egov.bg/segment/0009-000005")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string Last { get; set; }

		/// <summary>
		/// The element name is spelled Pseudonim, and deserialization matches that spelling
		/// exactly, so changing the attribute value changes the XML this class expects.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, DataType = "string", ElementName = "Pseudonim", Namespace = "http://ereg.egov.bg/segment/0009-000005")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string Pseudonim { get; set; }
	}
}
