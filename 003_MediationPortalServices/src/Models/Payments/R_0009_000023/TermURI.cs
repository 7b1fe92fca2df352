using MediationPortal.Services.Models.Payments.R_0009_000022;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000023
{
	[Serializable]
	[XmlTypeAttribute(TypeName = "TermURI", Namespace = "http://ereg.egov.bg/segment/0009-000023")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public partial class TermURI : RegisterObjectURI
	{
	}
}
