/*
 * Plain classes that XmlSerializer maps to SAML XML. The attributes on each type and member fix
 * its element or attribute name and its namespace, so an AuthnRequestType instance is written as
 * an AuthnRequest element, and a Response element is read into ResponseType. Its Items lead to
 * AssertionType, then to the subject's NameID and the attribute values. Members without an
 * attribute become child elements in their type's namespace.
 */
using System;
using System.Xml.Serialization;

// SAML 2.0 messages exchanged with eAuth (the request sent and the signed response received),
// with the members the portal reads and writes.

[Serializable]
[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
[XmlRoot("AuthnRequest", Namespace = "urn:oasis:names:tc:SAML:2.0:protocol", IsNullable = false)]
public class AuthnRequestType
{
    /// <summary>
    /// Issuer is written in the assertion namespace even though the request itself is in the
    /// protocol namespace.
    /// </summary>
    [XmlElement(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public NameIDType Issuer { get; set; }

    public ExtensionsType Extensions { get; set; }

    [XmlAttribute]
    public string ID { get; set; }

    [XmlAttribute]
    public string Version { get; set; }

    /// <summary>
    /// XmlSerializer writes this in xsd:dateTime form, and the value's DateTime.Kind decides
    /// whether a time zone offset or Z is added.
    /// </summary>
    [XmlAttribute]
    public DateTime IssueInstant { get; set; }

    [XmlAttribute]
    public string Destination { get; set; }

    /// <summary>
    /// ForceAuthn and IsPassive are strings, so whatever text is set is written unchanged, and null
    /// leaves the attribute out.
    /// </summary>
    [XmlAttribute]
    public string ForceAuthn { get; set; }

    [XmlAttribute]
    public string IsPassive { get; set; }

    [XmlAttribute]
    public string ProtocolBinding { get; set; }

    [XmlAttribute]
    public string AssertionConsumerServiceURL { get; set; }

    [XmlAttribute]
    public string ProviderName { get; set; }
}

[Serializable]
[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
public class NameIDType
{
    [XmlAttribute]
    public string SPProvidedID { get; set; }

    /// <summary>
    /// The value is the element's text content, not a child element.
    /// </summary>
    [XmlText]
    public string Value { get; set; }
}

[Serializable]
[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
public class ExtensionsType
{
    /// <summary>
    /// The eAuth extension element uses its own namespace inside the protocol-namespace Extensions
    /// element.
    /// </summary>
    [XmlElement(Namespace = "urn:bg:egov:eauth:1.0:saml:ext")]
    public RequestedServiceType RequestedService { get; set; }
}

[Serializable]
[XmlType(Namespace = "urn:bg:egov:eauth:1.0:saml:ext")]
public class RequestedServiceType
{
    public string Service { get; set; }

    public string Provider { get; set; }
}

[Serializable]
[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
[XmlRoot("Response", Namespace = "urn:oasis:names:tc:SAML:2.0:protocol", IsNullable = false)]
public class ResponseType
{
    public StatusType Status { get; set; }

    /// <summary>
    /// Only Assertion elements in the assertion namespace fill Items, each read as an
    /// AssertionType, so readers must cast the objects.
    /// </summary>
    [XmlElement("Assertion", typeof(AssertionType), Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public object[] Items { get; set; }
}

[Serializable]
[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
public class StatusType
{
    public string StatusMessage { get; set; }
}

/// <summary>
/// The identity statement of a response: the subject's NameID (the EGN) and the attribute
/// statements, the full name first and the e-mail second.
/// </summary>
[Serializable]
[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
[XmlRoot("Assertion", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
public class AssertionType
{
    public SubjectType Subject { get; set; }

    /// <summary>
    /// Each AttributeStatement element becomes one array entry, with no wrapping element around
    /// them.
    /// </summary>
    [XmlElement("AttributeStatement")]
    public AttributeStatementType[] AttributeStatement { get; set; }
}

/// <summary>
/// The assertion as the portal reads it back after taking it out of a response.
/// </summary>
[Serializable]
[XmlType("AssertionRead", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
[XmlRoot("Assertion", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
public class Assertion : AssertionType
{
}

[Serializable]
[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
public class SubjectType
{
    public NameIDType NameID { get; set; }
}

[Serializable]
[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
public class AttributeStatementType
{
    /// <summary>
    /// Only the value text of a statement is mapped, not the attribute's name, so attributes are
    /// told apart by their position.
    /// </summary>
    public string AttributeValue { get; set; }
}
