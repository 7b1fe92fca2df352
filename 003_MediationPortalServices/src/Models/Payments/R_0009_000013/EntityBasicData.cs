/*
 * XML-serializable segment that describes an entity by name and identifier strings, plus a
 * modificationType attribute of type ModificationTypeNomenclature. Name and Identifier are
 * qualified elements in this segment's namespace, and all three properties simply wrap backing
 * fields.
 */
using MediationPortal.Services.Models.Payments.R_7066;
using System;
using System.ComponentModel;
using System.Web;
using System.Xml.Serialization;
using System.Web.Script.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000013
{
	[Serializable]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "EntityBasicData", Namespace = "http://ereg.egov.bg/segment/0009-000013")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public partial class EntityBasicData
	{

		private MediationPortal.Services.Models.Payments.R_7066.ModificationTypeNomenclature modificationTypeField;

		private string nameField;

		private string identifierField;

		/// <summary>
		/// This value is written as an XML attribute on this object's element rather than as a
		/// child element, and the attribute name modificationType keeps its lower camel case.
		/// </summary>
		[XmlAttribute(AttributeName = "modificationType")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public MediationPortal.Services.Models.Payments.R_7066.ModificationTypeNomenclature modificationType
		{
			get
			{
				return this.modificationTypeField;
			}
			set
			{
				this.modificationTypeField = value;
			}
		}

		[XmlElement(ElementName = "Name", Form = System.Xml.Schema.XmlSchemaForm.Qualified, DataType = "string", IsNullable = false, Namespace = "http://ereg.egov.bg/segment/0009-000013")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}

		/// <summary>
		/// Identifier is a free string with no format check here. A null value is left out of the
		/// XML because IsNullable is false.
		/// </summary>
		[XmlElement(ElementName = "Identifier", Form = System.Xml.Schema.XmlSchemaForm.Qualified, DataType = "string", IsNullable = false, Namespace = "http://ereg.egov.bg/segment/0009-000013")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string Identifier
		{
			get
			{
				return this.identifierField;
			}
			set
			{
				this.identifierField = value;
			}
		}
	}
}
