// Types of the Bulstat register's GetStateOfPlay call through RegiX: the request, the answer and
// the entries they are built of, with the members the portal reads.

/// <remarks/>
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SubscriptionElement))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(Subject))]
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/Entry")]
public class Entry {
}

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/NomenclatureEntry")]
public class NomenclatureEntry : Entry {

    public string Code { get; set; }

    public string Value { get; set; }
}

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/Subject")]
public class Subject : Entry {

    public LegalEntity LegalEntitySubject { get; set; }

    public NaturalPerson NaturalPersonSubject { get; set; }
}

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/LegalEntity")]
public class LegalEntity {

    public string CyrillicFullName { get; set; }
}

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/NaturalPerson")]
public class NaturalPerson {

    public string EGN { get; set; }

    public string CyrillicName { get; set; }
}

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/StateOfPlay")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.bulstat.bg/StateOfPlay", IsNullable=false)]
public class StateOfPlay {

    public Subject Subject { get; set; }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Managers")]
    public SubjectRelManager[] Managers { get; set; }
}

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://egov.bg/RegiX/AV/Bulstat2/GetStateOfPlayRequest")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://egov.bg/RegiX/AV/Bulstat2/GetStateOfPlayRequest", IsNullable=false)]
public class GetStateOfPlayRequest {

    public string UIC { get; set; }
}
