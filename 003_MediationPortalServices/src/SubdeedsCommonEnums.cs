using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
public enum LiquidationOrInsolvency
{
    Liquidation,
    Insolvency,
    InsolvencySecIns,
    InsolvencyThirdIns,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
public enum SubUICType
{
    [XmlEnum("1")]
    Item1,
    [XmlEnum("2")]
    Item2,
    [XmlEnum("3")]
    Item3,
    [XmlEnum("4")]
    Item4,
    [XmlEnum("5")]
    Item5,
    [XmlEnum("6")]
    Item6,
    [XmlEnum("7")]
    Item7,
    [XmlEnum("500")]
    Item500,
    [XmlEnum("8")]
    Item8,
    [XmlEnum("9")]
    Item9,
    [XmlEnum("10")]
    Item10,
    [XmlEnum("11")]
    Item11,
    [XmlEnum("13")]
    Item13,
    [XmlEnum("15")]
    Item15,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
public enum SubdeedStatusType
{
    A,
    C,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(AnonymousType = true, Namespace = "http://www.bulstat.bg/SubscriptionElement")]
public enum SubscriptionElementOperationType
{
    register,
    erase,
}
