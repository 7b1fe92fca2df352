namespace MediationPortal.Services.eDeliveryServiceReference {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="eProfileType", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.Enums")]
    public enum eProfileType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Person = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LegalPerson = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Institution = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Administrator = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="eRevokationResult", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.Enums")]
    public enum eRevokationResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OK = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Revoked = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CanNotDetermine = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="eSortOrder", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.Enums")]
    public enum eSortOrder : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Asc = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Desc = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="eVerificationInfoType", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.Enums")]
    public enum eVerificationInfoType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Certificate = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EID = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AdministrativeAct = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NOIToken = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="eVerificationResult", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.Enums")]
    public enum eVerificationResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidFile = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoSignatureFound = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DetachedSignature = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://edelivery.egov.bg/services/integration", ConfigurationName="eDeliveryServiceReference.IEDeliveryIntegrationService")]
    public interface IEDeliveryIntegrationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRegis" +
            "teredInstitutions", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRegis" +
            "teredInstitutionsResponse")]
        DcInstitutionInfo[] GetRegisteredInstitutions();
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRegis" +
            "teredInstitutions", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRegis" +
            "teredInstitutionsResponse")]
        System.Threading.Tasks.Task<DcInstitutionInfo[]> GetRegisteredInstitutionsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendEle" +
            "ctronicDocument", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendEle" +
            "ctronicDocumentResponse")]
        int SendElectronicDocument(string subject, byte[] docBytes, string docNameWithExtension, string docRegNumber, MediationPortal.Services.eDeliveryServiceReference.eProfileType receiverType, string receiverUniqueIdentifier, string receiverPhone, string receiverEmail, string serviceOID, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendEle" +
            "ctronicDocument", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendEle" +
            "ctronicDocumentResponse")]
        System.Threading.Tasks.Task<int> SendElectronicDocumentAsync(string subject, byte[] docBytes, string docNameWithExtension, string docRegNumber, MediationPortal.Services.eDeliveryServiceReference.eProfileType receiverType, string receiverUniqueIdentifier, string receiverPhone, string receiverEmail, string serviceOID, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendEle" +
            "ctronicDocumentOnBehalfOf", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendEle" +
            "ctronicDocumentOnBehalfOfResponse")]
        int SendElectronicDocumentOnBehalfOf(string subject, byte[] docBytes, string docNameWithExtension, string docRegNumber, MediationPortal.Services.eDeliveryServiceReference.eProfileType senderType, string senderUniqueIdentifier, string senderPhone, string senderEmail, string senderFirstName, string senderLastName, MediationPortal.Services.eDeliveryServiceReference.eProfileType receiverType, string receiverUniqueIdentifier, string serviceOID, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendEle" +
            "ctronicDocumentOnBehalfOf", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendEle" +
            "ctronicDocumentOnBehalfOfResponse")]
        System.Threading.Tasks.Task<int> SendElectronicDocumentOnBehalfOfAsync(string subject, byte[] docBytes, string docNameWithExtension, string docRegNumber, MediationPortal.Services.eDeliveryServiceReference.eProfileType senderType, string senderUniqueIdentifier, string senderPhone, string senderEmail, string senderFirstName, string senderLastName, MediationPortal.Services.eDeliveryServiceReference.eProfileType receiverType, string receiverUniqueIdentifier, string serviceOID, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sage", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sageResponse")]
        int SendMessage(DcMessageDetails message, MediationPortal.Services.eDeliveryServiceReference.eProfileType receiverType, string receiverUniqueIdentifier, string receiverPhone, string receiverEmail, string serviceOID, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sage", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sageResponse")]
        System.Threading.Tasks.Task<int> SendMessageAsync(DcMessageDetails message, MediationPortal.Services.eDeliveryServiceReference.eProfileType receiverType, string receiverUniqueIdentifier, string receiverPhone, string receiverEmail, string serviceOID, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sageInReplyTo", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sageInReplyToResponse")]
        int SendMessageInReplyTo(DcMessageDetails message, int replyToMessageId, string serviceOID, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sageInReplyTo", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sageInReplyToResponse")]
        System.Threading.Tasks.Task<int> SendMessageInReplyToAsync(DcMessageDetails message, int replyToMessageId, string serviceOID, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sageOnBehalfOf", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sageOnBehalfOfResponse")]
        int SendMessageOnBehalfOf(DcMessageDetails message, MediationPortal.Services.eDeliveryServiceReference.eProfileType senderType, string senderUniqueIdentifier, string senderPhone, string senderEmail, string senderFirstName, string senderLastName, MediationPortal.Services.eDeliveryServiceReference.eProfileType receiverType, string receiverUniqueIdentifier, string serviceOID, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sageOnBehalfOf", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/SendMes" +
            "sageOnBehalfOfResponse")]
        System.Threading.Tasks.Task<int> SendMessageOnBehalfOfAsync(DcMessageDetails message, MediationPortal.Services.eDeliveryServiceReference.eProfileType senderType, string senderUniqueIdentifier, string senderPhone, string senderEmail, string senderFirstName, string senderLastName, MediationPortal.Services.eDeliveryServiceReference.eProfileType receiverType, string receiverUniqueIdentifier, string serviceOID, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentStatusByRegNum", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentStatusByRegNumResponse")]
        DcMessageDetails GetSentDocumentStatusByRegNum(string documentRegistrationNumber, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentStatusByRegNum", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentStatusByRegNumResponse")]
        System.Threading.Tasks.Task<DcMessageDetails> GetSentDocumentStatusByRegNumAsync(string documentRegistrationNumber, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentContentByRegNum", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentContentByRegNumResponse")]
        DcDocument GetSentDocumentContentByRegNum(string documentRegistrationNumber, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentContentByRegNum", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentContentByRegNumResponse")]
        System.Threading.Tasks.Task<DcDocument> GetSentDocumentContentByRegNumAsync(string documentRegistrationNumber, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentsContent", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentsContentResponse")]
        DcDocument[] GetSentDocumentsContent(int messageId, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentsContent", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentsContentResponse")]
        System.Threading.Tasks.Task<DcDocument[]> GetSentDocumentsContentAsync(int messageId, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentContent", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentContentResponse")]
        DcDocument GetSentDocumentContent(int documentId, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentContent", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "DocumentContentResponse")]
        System.Threading.Tasks.Task<DcDocument> GetSentDocumentContentAsync(int documentId, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessageStatus", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessageStatusResponse")]
        DcMessageDetails GetSentMessageStatus(int messageId, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessageStatus", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessageStatusResponse")]
        System.Threading.Tasks.Task<DcMessageDetails> GetSentMessageStatusAsync(int messageId, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessagesList", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessagesListResponse")]
        DcMessage[] GetSentMessagesList(string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessagesList", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessagesListResponse")]
        System.Threading.Tasks.Task<DcMessage[]> GetSentMessagesListAsync(string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessagesListPaged", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessagesListPagedResponse")]
        DcPartialListOfDcMessageHR29gRRX GetSentMessagesListPaged(int pageNumber, int pageSize, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessagesListPaged", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessagesListPagedResponse")]
        System.Threading.Tasks.Task<DcPartialListOfDcMessageHR29gRRX> GetSentMessagesListPagedAsync(int pageNumber, int pageSize, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessagesList", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessagesListResponse")]
        DcMessage[] GetReceivedMessagesList(bool onlyNew, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessagesList", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessagesListResponse")]
        System.Threading.Tasks.Task<DcMessage[]> GetReceivedMessagesListAsync(bool onlyNew, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessagesListPaged", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessagesListPagedResponse")]
        DcPartialListOfDcMessageHR29gRRX GetReceivedMessagesListPaged(bool onlyNew, int pageNumber, int pageSize, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessagesListPaged", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessagesListPagedResponse")]
        System.Threading.Tasks.Task<DcPartialListOfDcMessageHR29gRRX> GetReceivedMessagesListPagedAsync(bool onlyNew, int pageNumber, int pageSize, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessageContent", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessageContentResponse")]
        DcMessageDetails GetSentMessageContent(int messageId, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessageContent", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSent" +
            "MessageContentResponse")]
        System.Threading.Tasks.Task<DcMessageDetails> GetSentMessageContentAsync(int messageId, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessageContent", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessageContentResponse")]
        DcMessageDetails GetReceivedMessageContent(int messageId, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessageContent", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetRece" +
            "ivedMessageContentResponse")]
        System.Threading.Tasks.Task<DcMessageDetails> GetReceivedMessageContentAsync(int messageId, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/CheckPe" +
            "rsonHasRegistration", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/CheckPe" +
            "rsonHasRegistrationResponse")]
        DcPersonRegistrationInfo CheckPersonHasRegistration(string personId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/CheckPe" +
            "rsonHasRegistration", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/CheckPe" +
            "rsonHasRegistrationResponse")]
        System.Threading.Tasks.Task<DcPersonRegistrationInfo> CheckPersonHasRegistrationAsync(string personId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSubj" +
            "ectInfo", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSubj" +
            "ectInfoResponse")]
        DcSubjectInfo GetSubjectInfo(System.Guid electronicSubjectId, string operatorEGN);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSubj" +
            "ectInfo", ReplyAction="https://edelivery.egov.bg/services/integration/IEDeliveryIntegrationService/GetSubj" +
            "ectInfoResponse")]
        System.Threading.Tasks.Task<DcSubjectInfo> GetSubjectInfoAsync(System.Guid electronicSubjectId, string operatorEGN);
    }
}
