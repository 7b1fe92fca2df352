/*
 * XML-serializable segment that composes a PersonNames and a PersonIdentifier under Names and
 * Identifier elements in this segment's namespace. Each nested object writes its own children in
 * its own segment namespace.
 */
using System;
using System.Xml.Serialization;
using MediationPortal.Services.Models.Payments.R_0009_000005;
using MediationPortal.Services.Models.Payments.R_0009_000006;
using System.ComponentModel;
using System.Web.Script.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000008
{
	[Serializable]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "PersonBasicData", Namespace = "http://ereg.egov.bg/segment/0009-000008")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public partial class PersonBasicData
	{

		private PersonNames namesField;

		private PersonIdentifier identifierField;

		/// <summary>
		/// The getter returns the stored reference unchanged, so a new instance has null Names and
		/// Identifier. The caller must create them before setting nested fields.
		/// </summary>
		[XmlElement(ElementName = "Names", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, Namespace = "http://ereg.egov.bg/segment/0009-000008")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public PersonNames Names
		{
			get
			{
				return this.namesField;
			}
			set
			{
				this.namesField = value;
			}
		}

		[XmlElement(ElementName = "Identifier", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, Namespace = "http://ereg.egov.bg/segment/0009-000008")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public PersonIdentifier Identifier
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
