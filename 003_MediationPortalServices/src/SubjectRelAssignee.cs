[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/SubjectRelAssignee")]
public class SubjectRelAssignee : SubscriptionElement {
    
    private Subject[] relatedSubjectsField;
    
    private NomenclatureEntry typeField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("RelatedSubjects")]
    public Subject[] RelatedSubjects {
        get {
            return this.relatedSubjectsField;
        }
        set {
            this.relatedSubjectsField = value;
        }
    }
    
    /// <remarks/>
    public NomenclatureEntry Type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
}
