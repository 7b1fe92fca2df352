[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://egov.bg/RegiX/AV/TR/ActualStateResponseV3")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://egov.bg/RegiX/AV/TR/ActualStateResponseV3", IsNullable=false)]
public class ActualStateResponseV3
{
    private DeedType deedField;

    private System.DateTime dataValidForDateField;

    private bool dataValidForDateFieldSpecified;

    private bool dataFoundField;

    private bool dataFoundFieldSpecified;

    /// <remarks/>
    public DeedType Deed
    {
        get
        {
            return this.deedField;
        }
        set
        {
            this.deedField = value;
        }
    }

    /// <remarks/>
    public System.DateTime DataValidForDate
    {
        get
        {
            return this.dataValidForDateField;
        }
        set
        {
            this.dataValidForDateField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DataValidForDateSpecified
    {
        get
        {
            return this.dataValidForDateFieldSpecified;
        }
        set
        {
            this.dataValidForDateFieldSpecified = value;
        }
    }

    /// <remarks/>
    public bool DataFound
    {
        get
        {
            return this.dataFoundField;
        }
        set
        {
            this.dataFoundField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DataFoundSpecified
    {
        get
        {
            return this.dataFoundFieldSpecified;
        }
        set
        {
            this.dataFoundFieldSpecified = value;
        }
    }
}
