/*
 * XML-serializable segment that composes a foreign citizen's names, birth date, place of birth and
 * identity document, each as a qualified element in this segment's namespace. The nested objects
 * come from their own segment types and write their children in those namespaces. This class only
 * stores and returns references through backing fields.
 */
using MediationPortal.Services.Models.Payments.R_0009_000007;
using MediationPortal.Services.Models.Payments.R_0009_000008;
using MediationPortal.Services.Models.Payments.R_0009_000009;
using MediationPortal.Services.Models.Payments.R_0009_000010;
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Script.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000011
{
	[Serializable]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "ForeignCitizenBasicData", Namespace = "http://ereg.egov.bg/segment/0009-000011")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public partial class ForeignCitizenBasicData
	{

		private ForeignCitizenNames namesField;

		/// <summary>
		/// This field is nullable so that a missing birth date can be represented; a plain DateTime
		/// would default to DateTime.MinValue.
		/// </summary>
		private System.Nullable<System.DateTime> birthDateField;

		private ForeignCitizenPlaceOfBirth placeOfBirthField;

		private ForeignCitizenIdentityDocument identityDocumentField;

		[XmlElement(ElementName = "Names", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, Namespace = "http://ereg.egov.bg/segment/0009-000011")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ForeignCitizenNames Names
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

		/// <summary>
		/// DataType = "date" writes only the calendar date, as yyyy-MM-dd, and drops the time of
		/// day. Unlike on the other elements, IsNullable is not set here.
		/// </summary>
		[XmlElement(ElementName = "BirthDate", Form = System.Xml.Schema.XmlSchemaForm.Qualified, DataType = "date", Namespace = "http://ereg.egov.bg/segment/0009-000011")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public System.Nullable<System.DateTime> BirthDate
		{
			get
			{
				return this.birthDateField;
			}
			set
			{
				this.birthDateField = value;
			}
		}

		/// <summary>
		/// As with Names, a new instance has null PlaceOfBirth and IdentityDocument, so callers
		/// must create those objects before filling them.
		/// </summary>
		[XmlElement(ElementName = "PlaceOfBirth", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, Namespace = "http://ereg.egov.bg/segment/0009-000011")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ForeignCitizenPlaceOfBirth PlaceOfBirth
		{
			get
			{
				return this.placeOfBirthField;
			}
			set
			{
				this.placeOfBirthField = value;
			}
		}

		[XmlElement(ElementName = "IdentityDocument", Form = System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable = false, Namespace = "http://ereg.egov.bg/segment/0009-000011")]
		[ScriptIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ForeignCitizenIdentityDocument IdentityDocument
		{
			get
			{
				return this.identityDocumentField;
			}
			set
			{
				this.identityDocumentField = value;
			}
		}
	}
}
