using MediationPortal.Services.Models.Payments.R_0009_000022;
using System;
using System.ComponentModel;
using System.Xml.Serialization;


namespace MediationPortal.Services.Models.Payments.R_0009_000003
{
	[Serializable]
	[XmlTypeAttribute(TypeName = "DocumentTypeURI", Namespace = "http://ereg.egov.bg/segment/0009-000003")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public partial class DocumentTypeURI : RegisterObjectURI
	{
	}
}
