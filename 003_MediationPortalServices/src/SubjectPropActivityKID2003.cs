[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/SubjectPropActivityKID2003")]
public class SubjectPropActivityKID2003 : Entry {
    
    private NomenclatureEntry nKID2003Field;
    
    /// <remarks/>
    public NomenclatureEntry NKID2003 {
        get {
            return this.nKID2003Field;
        }
        set {
            this.nKID2003Field = value;
        }
    }
}
