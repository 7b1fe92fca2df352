/*
 * Carries a register reference as two text values, a register index and a batch number, for XML
 * serialization.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;

namespace MediationPortal.Services.Models.Payments.R_0009_000022
{
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="RegisterObjectURI", Namespace="http://ereg.egov.bg/segment/0009-000022")]
	[Serializable()]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
    public class RegisterObjectURI
    {

		/// <summary>
		/// Because DataType integer is set on a string property, XmlSerializer carries the value as
		/// text rather than as a .NET numeric type. A null value leaves the element out.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="RegisterIndex", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="integer", Namespace="http://ereg.egov.bg/segment/0009-000022")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string RegisterIndex { get; set; }
		
		[System.Web.Script.Serialization.ScriptIgnore]
		[System.Xml.Serialization.XmlElementAttribute(ElementName="BatchNumber", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="integer", Namespace="http://ereg.egov.bg/segment/0009-000022")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string BatchNumber { get; set; }
    }
}
