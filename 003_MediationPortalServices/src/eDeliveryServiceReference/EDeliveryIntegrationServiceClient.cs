/*
 * Declares the eDelivery integration service's data contracts and a WCF client that forwards three
 * of its operations to the channel unchanged. The serializer matches the DataContract names and
 * namespaces against the service's messages, so they must stay exactly as written. A message goes
 * out through SendMessage, which returns an int. GetSentMessageStatus takes an int of that kind
 * together with the operator's EGN and returns the message details.
 */
namespace MediationPortal.Services.eDeliveryServiceReference {
    using System.Runtime.Serialization;
    using System.ServiceModel;

    // The eDelivery integration service's client and its data contracts, with the members the
    // portal reads and writes.

    [DataContract(Name="DcInstitutionInfo", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.DataContracts")]
    public partial class DcInstitutionInfo {
    }

    [DataContract(Name="DcMessage", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.DataContracts")]
    public partial class DcMessage {
    }

    [DataContract(Name="DcPartialListOfDcMessageHR29gRRX", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.DataContracts")]
    public partial class DcPartialListOfDcMessageHR29gRRX {
    }

    [DataContract(Name="DcSubjectInfo", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.DataContracts")]
    public partial class DcSubjectInfo {
    }

    [DataContract(Name="DcMessageDetails", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.DataContracts")]
    public partial class DcMessageDetails {

        /// <summary>
        /// Each DcDocument carries its bytes, MIME type and file name inline, so a message grows by
        /// the full size of every attachment.
        /// </summary>
        [DataMember]
        public DcDocument[] AttachedDocuments { get; set; }

        /// <summary>
        /// This is nullable, so an absent date deserializes as null rather than as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public System.Nullable<System.DateTime> DateReceived { get; set; }

        [DataMember]
        public string MessageText { get; set; }

        [DataMember]
        public string Title { get; set; }
    }

    [DataContract(Name="DcDocument", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.DataContracts")]
    public partial class DcDocument {

        [DataMember]
        public byte[] Content { get; set; }

        [DataMember]
        public string ContentType { get; set; }

        [DataMember]
        public string DocumentName { get; set; }

        [DataMember]
        public string DocumentRegistrationNumber { get; set; }
    }

    [DataContract(Name="DcPersonRegistrationInfo", Namespace="http://schemas.datacontract.org/2004/07/EDelivery.Common.DataContracts")]
    public partial class DcPersonRegistrationInfo {

        [DataMember]
        public bool HasRegistration { get; set; }
    }

    public partial class EDeliveryIntegrationServiceClient : ClientBase<IEDeliveryIntegrationService> {

        /// <summary>
        /// With no arguments, ClientBase uses the single endpoint configured for
        /// IEDeliveryIntegrationService. It throws if there is none or more than one.
        /// </summary>
        public EDeliveryIntegrationServiceClient() {
        }

        public DcPersonRegistrationInfo CheckPersonHasRegistration(string personId) {
            return base.Channel.CheckPersonHasRegistration(personId);
        }

        /// <summary>
        /// The receiver's type, identifier, phone and email are passed through as given; nothing is
        /// checked before the call.
        /// </summary>
        public int SendMessage(DcMessageDetails message, eProfileType receiverType, string receiverUniqueIdentifier, string receiverPhone, string receiverEmail, string serviceOID, string operatorEGN) {
            return base.Channel.SendMessage(message, receiverType, receiverUniqueIdentifier, receiverPhone, receiverEmail, serviceOID, operatorEGN);
        }

        public DcMessageDetails GetSentMessageStatus(int messageId, string operatorEGN) {
            return base.Channel.GetSentMessageStatus(messageId, operatorEGN);
        }
    }
}
