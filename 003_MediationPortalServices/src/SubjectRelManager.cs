[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/SubjectRelManager")]
public class SubjectRelManager : SubscriptionElement {
    
    private Subject relatedSubjectField;
    
    private NomenclatureEntry positionField;
    
    private Subject[] representedSubjectsField;
    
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
    public NomenclatureEntry Position {
        get {
            return this.positionField;
        }
        set {
            this.positionField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("RepresentedSubjects")]
    public Subject[] RepresentedSubjects {
        get {
            return this.representedSubjectsField;
        }
        set {
            this.representedSubjectsField = value;
        }
    }
}
