[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
public enum LegalFormType {
    
    ЕТ,
    
    СД,
    
    КД,
    
    ООД,
    
    АД,
    
    КДА,
    
    Кооперация,
    
    КЧТ,
    
    ТПП,
    
    ЕООД,
    
    ЕАД,
    
    АДСИЦ,
    
    ДП,
    
    ОП,
    
    ЕАДСИЦ,
    
    ЕОИИ,
    
    [System.Xml.Serialization.XmlEnumAttribute("Поделение на ЕОИИ")]
    ПоделениенаЕОИИ,
    
    ЕД,
    
    ЕКД,
    
    ЕКДОО,
    
    ЧДПР,
    
    ЧЮЛ,
    
    ЧФЛ,
    
    Сдружение,
    
    Фондация,
    
    [System.Xml.Serialization.XmlEnumAttribute("Клон на ЧЮЛНЦ")]
    КлоннаЧЮЛНЦ,
    
    НЧ,
    
    Неизвестно,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
public enum DeedStatusType {
    
    N,
    
    E,
    
    C,
    
    L,
}
