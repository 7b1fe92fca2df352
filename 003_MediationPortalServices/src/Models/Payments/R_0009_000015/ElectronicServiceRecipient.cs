/*
 * Models the recipient of a payment request as four alternative party shapes: a person, an entity,
 * a foreign person and a foreign entity. XmlSerializer writes each property that is not null as
 * its own element and leaves out any that are null, so the class itself does not ensure that
 * exactly one of them is present. PaymentRequest holds an instance of it under its
 * ElectronicServiceRecipient element.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using MediationPortal.Services.Models.Payments.R_0009_000008;
using MediationPortal.Services.Models.Payments.R_0009_000013;
using MediationPortal.Services.Models.Payments.R_0009_000011;
using MediationPortal.Services.Models.Payments.R_0009_000014;

namespace MediationPortal.Services.Models.Payments.R_0009_000015
{
	/// <summary>
	/// There is no XmlRoot here, so the type is written only inside a parent element. XmlSerializer
	/// rebuilds it through the implicit public parameterless constructor, so a constructor with
	/// parameters would need a parameterless one beside it.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="ElectronicServiceRecipient", Namespace="http://ereg.egov.bg/segment/0009-000015")]
	[Serializable()]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
    public class ElectronicServiceRecipient
    {

		/// <summary>
		/// The Person element is named in this class's namespace, while the members inside it
		/// follow the XML mapping of their own type.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(PersonBasicData), ElementName="Person", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/0009-000015")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public PersonBasicData Person { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(EntityBasicData), ElementName="Entity", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/0009-000015")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public EntityBasicData Entity { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(ForeignCitizenBasicData), ElementName="ForeignPerson", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/0009-000015")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ForeignCitizenBasicData ForeignPerson { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(ForeignEntityBasicData), ElementName="ForeignEntity", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://ereg.egov.bg/segment/0009-000015")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ForeignEntityBasicData ForeignEntity { get; set; }
    }
}
