/*
 * XML-serializable segment that pairs an entity's basic data with a provider type string. Both are
 * written as qualified child elements in this segment's namespace, while the nested
 * EntityBasicData writes its own fields in its own namespace, and both properties simply pass
 * through to backing fields.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Script.Serialization;
using MediationPortal.Services.Models.Payments.R_0009_000013;

namespace MediationPortal.Services.Models.Payments.R_0009_000002
{
	[Serializable]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "ElectronicServiceProviderBasicData", Namespace = "http://ereg.egov.bg/segment/0009-000002")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public partial class ElectronicServiceProviderBasicData
	{
		private MediationPortal.Services.Models.Payments.R_0009_000013.EntityBasicData entityBasicDataField;

		private string electronicServiceProviderTypeField;

		/// <summary>
		/// Because IsNullable is false, a null value is left out of the XML instead of being
		/// written as a nil element. ScriptIgnore keeps the property out of JavaScriptSerializer
		/// output.
		/// </summary>
		[XmlElement(ElementName = "EntityBasicData", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, Namespace = "http://ereg.egov.bg/segment/0009-000002")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public MediationPortal.Services.Models.Payments.R_0009_000013.EntityBasicData EntityBasicData
		{
			get
			{
				return this.entityBasicDataField;
			}
			set
			{
				this.entityBasicDataField = value;
			}
		}

		[XmlElement(ElementName = "ElectronicServiceProviderType", Form = System.Xml.Schema.XmlSchemaForm.Qualified, DataType = "string", IsNullable = false, Namespace = "http://ereg.egov.bg/segment/0009-000002")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string ElectronicServiceProviderType
		{
			get
			{
				return this.electronicServiceProviderTypeField;
			}
			set
			{
				this.electronicServiceProviderTypeField = value;
			}
		}
	}
}
