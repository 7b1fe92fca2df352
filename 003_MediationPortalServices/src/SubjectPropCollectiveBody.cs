[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/SubjectPropCollectiveBody")]
public class SubjectPropCollectiveBody : Entry {
    
    private NomenclatureEntry typeField;
    
    private SubjectRelCollectiveBodyMember[] membersField;
    
    /// <remarks/>
    public NomenclatureEntry Type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Members")]
    public SubjectRelCollectiveBodyMember[] Members {
        get {
            return this.membersField;
        }
        set {
            this.membersField = value;
        }
    }
}
