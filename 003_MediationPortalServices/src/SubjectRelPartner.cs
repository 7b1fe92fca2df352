[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/SubjectRelPartner")]
public class SubjectRelPartner : SubscriptionElement {
    
    private Subject relatedSubjectField;
    
    private NomenclatureEntry roleField;
    
    private decimal percentField;
    
    private bool percentFieldSpecified;
    
    private decimal amountField;
    
    private bool amountFieldSpecified;
    
    /// <remarks/>
    public Subject RelatedSubject {
        get {
            return this.relatedSubjectField;
        }
        set {
            this.relatedSubjectField = value;
        }
    }
    
    /// <remarks/>
    public NomenclatureEntry Role {
        get {
            return this.roleField;
        }
        set {
            this.roleField = value;
        }
    }
    
    /// <remarks/>
    public decimal Percent {
        get {
            return this.percentField;
        }
        set {
            this.percentField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool PercentSpecified {
        get {
            return this.percentFieldSpecified;
        }
        set {
            this.percentFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public decimal Amount {
        get {
            return this.amountField;
        }
        set {
            this.amountField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool AmountSpecified {
        get {
            return this.amountFieldSpecified;
        }
        set {
            this.amountFieldSpecified = value;
        }
    }
}
