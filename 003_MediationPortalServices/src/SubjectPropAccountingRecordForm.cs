[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/SubjectPropAccountingRecordForm")]
public class SubjectPropAccountingRecordForm : Entry {
    
    private NomenclatureEntry formField;
    
    /// <remarks/>
    public NomenclatureEntry Form {
        get {
            return this.formField;
        }
        set {
            this.formField = value;
        }
    }
}
