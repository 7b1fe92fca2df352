[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:oasis:names:tc:SAML:2.0:protocol")]
public enum AuthnContextComparisonType {
    
    exact,
    
    minimum,
    
    maximum,
    
    better,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:oasis:names:tc:SAML:2.0:protocol", IncludeInSchema=false)]
public enum ItemsChoiceType7 {
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:oasis:names:tc:SAML:2.0:assertion:AuthnContextClassRef")]
    AuthnContextClassRef,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:oasis:names:tc:SAML:2.0:assertion:AuthnContextDeclRef")]
    AuthnContextDeclRef,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:bg:egov:eauth:1.0:saml:ext")]
public enum ClaimsTypeEnum {
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:eIdentifier")]
    urnegovbgeauth10attributeseIdentifier,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:givenName")]
    urnegovbgeauth10attributesgivenName,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:surname")]
    urnegovbgeauth10attributessurname,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:cannonicalName")]
    urnegovbgeauth10attributescannonicalName,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:gender")]
    urnegovbgeauth10attributesgender,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:dateOfBirth")]
    urnegovbgeauth10attributesdateOfBirth,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:nationalityCode")]
    urnegovbgeauth10attributesnationalityCode,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:canonicalResidenceAddress")]
    urnegovbgeauth10attributescanonicalResidenceAddress,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:eMail")]
    urnegovbgeauth10attributeseMail,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:adminOID")]
    urnegovbgeauth10attributesadminOID,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:adminLegalIdentifier")]
    urnegovbgeauth10attributesadminLegalIdentifier,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:admLegalName")]
    urnegovbgeauth10attributesadmLegalName,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:admPosition")]
    urnegovbgeauth10attributesadmPosition,
    
    [System.Xml.Serialization.XmlEnumAttribute("urn:egov:bg:eauth:1.0:attributes:admUnit")]
    urnegovbgeauth10attributesadmUnit,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#", IncludeInSchema=false)]
public enum ItemsChoiceType2 {
    
    [System.Xml.Serialization.XmlEnumAttribute("##any:")]
    Item,
    
    KeyName,
    
    KeyValue,
    
    MgmtData,
    
    PGPData,
    
    RetrievalMethod,
    
    SPKIData,
    
    X509Data,
}
