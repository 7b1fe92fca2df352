[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://egov.bg/RegiX/AV/TR/ActualStateRequestV3")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://egov.bg/RegiX/AV/TR/ActualStateRequestV3", IsNullable=false)]
public class ActualStateRequestV3
{
    private string uICField;

    private string fieldListField;

    /// <remarks/>
    public string UIC
    {
        get
        {
            return this.uICField;
        }
        set
        {
            this.uICField = value;
        }
    }

    /// <remarks/>
    public string FieldList
    {
        get
        {
            return this.fieldListField;
        }
        set
        {
            this.fieldListField = value;
        }
    }
}
