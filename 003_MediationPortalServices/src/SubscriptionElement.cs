[System.Xml.Serialization.XmlIncludeAttribute(typeof(SubjectRelBelonging))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SubjectRelAssignee))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SubjectRelPartner))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SubjectRelManager))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SubjectRelCollectiveBodyMember))]
[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bulstat.bg/SubscriptionElement")]
public class SubscriptionElement : Entry {
    
    private SubscriptionElementOperationType operationTypeField;
    
    private bool operationTypeFieldSpecified;
    
    /// <remarks/>
    public SubscriptionElementOperationType OperationType {
        get {
            return this.operationTypeField;
        }
        set {
            this.operationTypeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool OperationTypeSpecified {
        get {
            return this.operationTypeFieldSpecified;
        }
        set {
            this.operationTypeFieldSpecified = value;
        }
    }
}
