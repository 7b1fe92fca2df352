[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/SubjectRelBelonging")]
public class SubjectRelBelonging : SubscriptionElement {
    
    private Subject relatedSubjectField;
    
    private NomenclatureEntry typeField;
    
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
    public NomenclatureEntry Type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
}
