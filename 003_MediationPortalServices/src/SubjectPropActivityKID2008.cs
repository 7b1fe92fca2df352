[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/SubjectPropActivityKID2008")]
public class SubjectPropActivityKID2008 : Entry {
    
    private NomenclatureEntry kID2008Field;
    
    /// <remarks/>
    public NomenclatureEntry KID2008 {
        get {
            return this.kID2008Field;
        }
        set {
            this.kID2008Field = value;
        }
    }
}
