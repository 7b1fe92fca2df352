namespace MediationPortal.Services.RegixServiceReference {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class ServiceRequestData : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string operationField;
        
        private System.Xml.XmlElement argumentField;
        
        private string eIDTokenField;
        
        private CallContext callContextField;
        
        private string callbackURLField;
        
        private string employeeEGNField;
        
        private string citizenEGNField;
        
        private bool signResultField;
        
        private bool returnAccessMatrixField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Operation {
            get {
                return this.operationField;
            }
            set {
                this.operationField = value;
                this.RaisePropertyChanged("Operation");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.Xml.XmlElement Argument {
            get {
                return this.argumentField;
            }
            set {
                this.argumentField = value;
                this.RaisePropertyChanged("Argument");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string EIDToken {
            get {
                return this.eIDTokenField;
            }
            set {
                this.eIDTokenField = value;
                this.RaisePropertyChanged("EIDToken");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public CallContext CallContext {
            get {
                return this.callContextField;
            }
            set {
                this.callContextField = value;
                this.RaisePropertyChanged("CallContext");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string CallbackURL {
            get {
                return this.callbackURLField;
            }
            set {
                this.callbackURLField = value;
                this.RaisePropertyChanged("CallbackURL");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public string EmployeeEGN {
            get {
                return this.employeeEGNField;
            }
            set {
                this.employeeEGNField = value;
                this.RaisePropertyChanged("EmployeeEGN");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public string CitizenEGN {
            get {
                return this.citizenEGNField;
            }
            set {
                this.citizenEGNField = value;
                this.RaisePropertyChanged("CitizenEGN");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool SignResult {
            get {
                return this.signResultField;
            }
            set {
                this.signResultField = value;
                this.RaisePropertyChanged("SignResult");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public bool ReturnAccessMatrix {
            get {
                return this.returnAccessMatrixField;
            }
            set {
                this.returnAccessMatrixField = value;
                this.RaisePropertyChanged("ReturnAccessMatrix");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class CallContext : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string serviceURIField;
        
        private string serviceTypeField;
        
        private string employeeIdentifierField;
        
        private string employeeNamesField;
        
        private string employeeAditionalIdentifierField;
        
        private string employeePositionField;
        
        private string administrationOIdField;
        
        private string administrationNameField;
        
        private string responsiblePersonIdentifierField;
        
        private string lawReasonField;
        
        private string remarkField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ServiceURI {
            get {
                return this.serviceURIField;
            }
            set {
                this.serviceURIField = value;
                this.RaisePropertyChanged("ServiceURI");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ServiceType {
            get {
                return this.serviceTypeField;
            }
            set {
                this.serviceTypeField = value;
                this.RaisePropertyChanged("ServiceType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string EmployeeIdentifier {
            get {
                return this.employeeIdentifierField;
            }
            set {
                this.employeeIdentifierField = value;
                this.RaisePropertyChanged("EmployeeIdentifier");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public string EmployeeNames {
            get {
                return this.employeeNamesField;
            }
            set {
                this.employeeNamesField = value;
                this.RaisePropertyChanged("EmployeeNames");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string EmployeeAditionalIdentifier {
            get {
                return this.employeeAditionalIdentifierField;
            }
            set {
                this.employeeAditionalIdentifierField = value;
                this.RaisePropertyChanged("EmployeeAditionalIdentifier");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public string EmployeePosition {
            get {
                return this.employeePositionField;
            }
            set {
                this.employeePositionField = value;
                this.RaisePropertyChanged("EmployeePosition");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public string AdministrationOId {
            get {
                return this.administrationOIdField;
            }
            set {
                this.administrationOIdField = value;
                this.RaisePropertyChanged("AdministrationOId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
        public string AdministrationName {
            get {
                return this.administrationNameField;
            }
            set {
                this.administrationNameField = value;
                this.RaisePropertyChanged("AdministrationName");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public string ResponsiblePersonIdentifier {
            get {
                return this.responsiblePersonIdentifierField;
            }
            set {
                this.responsiblePersonIdentifierField = value;
                this.RaisePropertyChanged("ResponsiblePersonIdentifier");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string LawReason {
            get {
                return this.lawReasonField;
            }
            set {
                this.lawReasonField = value;
                this.RaisePropertyChanged("LawReason");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=10)]
        public string Remark {
            get {
                return this.remarkField;
            }
            set {
                this.remarkField = value;
                this.RaisePropertyChanged("Remark");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class AMPropertyType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool hasAccessField;
        
        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool HasAccess {
            get {
                return this.hasAccessField;
            }
            set {
                this.hasAccessField = value;
                this.RaisePropertyChanged("HasAccess");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
