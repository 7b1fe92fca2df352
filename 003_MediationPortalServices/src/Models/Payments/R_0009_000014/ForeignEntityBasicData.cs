using System;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.Payments.R_0009_000014
{
	/// <summary>
	/// A foreign legal entity as a service recipient; the portal never fills one.
	/// </summary>
	[Serializable]
	[XmlType(TypeName = "ForeignEntityBasicData", Namespace = Declarations.SchemaVersion)]
	public partial class ForeignEntityBasicData
	{
	}
}
