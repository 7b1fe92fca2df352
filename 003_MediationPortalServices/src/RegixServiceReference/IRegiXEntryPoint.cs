using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Threading.Tasks;

namespace MediationPortal.Services.RegixServiceReference
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "RegixServiceReference.IRegiXEntryPoint")]
    public interface IRegiXEntryPoint
    {
        [OperationContract(Action = "http://tempuri.org/IRegiXEntryPoint/Execute", ReplyAction = "http://tempuri.org/IRegiXEntryPoint/ExecuteResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        [ServiceKnownType(typeof(AccessMatrixType))]
        ServiceExecuteResult Execute(ServiceRequestData request);

        [OperationContract(Action = "http://tempuri.org/IRegiXEntryPoint/Execute", ReplyAction = "http://tempuri.org/IRegiXEntryPoint/ExecuteResponse")]
        Task<ServiceExecuteResult> ExecuteAsync(ServiceRequestData request);

        [OperationContract(Action = "http://tempuri.org/IRegiXEntryPoint/CheckResult", ReplyAction = "http://tempuri.org/IRegiXEntryPoint/CheckResultResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        [ServiceKnownType(typeof(AccessMatrixType))]
        ServiceResultData CheckResult(ServiceCheckResultArgument argument);

        [OperationContract(Action = "http://tempuri.org/IRegiXEntryPoint/CheckResult", ReplyAction = "http://tempuri.org/IRegiXEntryPoint/CheckResultResponse")]
        Task<ServiceResultData> CheckResultAsync(ServiceCheckResultArgument argument);

        [OperationContract(Action = "http://tempuri.org/IRegiXEntryPoint/ExecuteSynchronous", ReplyAction = "http://tempuri.org/IRegiXEntryPoint/ExecuteSynchronousResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        [ServiceKnownType(typeof(AccessMatrixType))]
        ServiceResultData ExecuteSynchronous(ServiceRequestData request);

        [OperationContract(Action = "http://tempuri.org/IRegiXEntryPoint/ExecuteSynchronous", ReplyAction = "http://tempuri.org/IRegiXEntryPoint/ExecuteSynchronousResponse")]
        Task<ServiceResultData> ExecuteSynchronousAsync(ServiceRequestData request);
    }
}
