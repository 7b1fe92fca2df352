/*
 * Calls the RegiX entry point over WCF and maps its XML answers onto the result classes declared
 * here. RegiXEntryPointClient takes its binding and address from a named endpoint in configuration
 * and forwards each call to the channel unchanged. A caller either runs ExecuteSynchronous and
 * gets a ServiceResultData back at once, or runs Execute, keeps the ServiceCallID it returns and
 * passes that id in a ServiceCheckResultArgument to CheckResult. A ServiceResultData carries an
 * error flag and error text beside the register's XML under Data.Response.Any.
 */
namespace MediationPortal.Services.RegixServiceReference {
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading.Tasks;
    using System.Xml.Serialization;

    // The RegiX entry point's client and the result types its operations return; only the
    // members the portal reads are held.

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class AccessMatrixType {

        /// <summary>
        /// Each repeated Property element becomes one array entry; the element name comes from the
        /// attribute, not from the property's name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Property", Order=0)]
        public AMPropertyType[] Properties { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class ServiceExecuteResult {

        /// <summary>
        /// The caller keeps this id and later passes it back through ServiceCheckResultArgument to
        /// fetch the answer with CheckResult.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.Guid ServiceCallID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class ServiceCheckResultArgument {

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.Guid ServiceCallID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class ServiceResultData {

        /// <summary>
        /// The Order values fix the element sequence. Once any member of a type has an Order,
        /// XmlSerializer needs one on every serialized member of that type, or it throws
        /// InvalidOperationException, so a member added here needs one too.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public DataContainer Data { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool HasError { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Error { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class DataContainer {

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ResponseContainer Response { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class ResponseContainer {

        /// <summary>
        /// The register's own answer, as XML in the register's namespace.
        /// </summary>
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement Any { get; set; }
    }

    public partial class RegiXEntryPointClient : ClientBase<IRegiXEntryPoint>, IRegiXEntryPoint {

        /// <summary>
        /// The name must match an endpoint configured for IRegiXEntryPoint in the configuration
        /// file, or ClientBase throws when the client is built.
        /// </summary>
        public RegiXEntryPointClient(string endpointConfigurationName) : base(endpointConfigurationName) {
        }

        public ServiceExecuteResult Execute(ServiceRequestData request) {
            return base.Channel.Execute(request);
        }

        public Task<ServiceExecuteResult> ExecuteAsync(ServiceRequestData request) {
            return base.Channel.ExecuteAsync(request);
        }

        public ServiceResultData CheckResult(ServiceCheckResultArgument argument) {
            return base.Channel.CheckResult(argument);
        }

        public Task<ServiceResultData> CheckResultAsync(ServiceCheckResultArgument argument) {
            return base.Channel.CheckResultAsync(argument);
        }

        /// <summary>
        /// Takes a single round trip that returns the answer itself, unlike Execute, which returns
        /// only a call id.
        /// </summary>
        public ServiceResultData ExecuteSynchronous(ServiceRequestData request) {
            return base.Channel.ExecuteSynchronous(request);
        }

        public Task<ServiceResultData> ExecuteSynchronousAsync(ServiceRequestData request) {
            return base.Channel.ExecuteSynchronousAsync(request);
        }
    }
}
