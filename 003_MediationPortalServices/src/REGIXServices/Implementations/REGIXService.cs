/*
 * Queries a remote registry web service over WCF for a company identified by its EIK and maps the
 * XML reply into the portal's own models. Each public Send method follows the same path: its
 * Generate method builds a ServiceRequestData with an operation name, a call context and the
 * serialized argument (turned into an XmlElement by GetElement); then a client is created from the
 * named endpoint configuration and given a client certificate loaded from a .pfx file; the call
 * runs through ExecuteAndClose. The reply's Response.Any element is deserialized with XMLHelper
 * and copied into StateOfPayInfoModel or ActualStateInfoModel, which is returned as a successful
 * OperationResult. No state is shared between calls, because each request builds, closes or aborts
 * its own client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MediationPortal.Services.Models.REGIXModels;
using MediationPortal.Services.RegixServiceReference;
using MediationPortal.Services.Helpers;
using System.Xml;
using System.ServiceModel.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using MediationPortal.Services.REGIXServices.Interfaces;

namespace MediationPortal.Services.REGIXServices.Implementations
{
    public class REGIXService : IREGIXService
    {
        
        #region Състояние на партидата

        /// <summary>
        /// Sends the state-of-play request for the given EIK and returns the company's Cyrillic
        /// full name, set only when the subject chain is present and the name is non-empty, plus
        /// the managers found. Exceptions from the call or from deserialization propagate to the
        /// caller rather than becoming a failed OperationResult.
        /// </summary>
        public OperationResult<StateOfPayInfoModel> SendStateOfPlayRequest(string EIK)
        {
            var regixReq = GenerateStateOfPlayRequest(EIK);


            var client = new RegiXEntryPointClient("WSHttpBinding_IRegiXEntryPoint");
            // Each call to GetProcCertificateByName loads the file again, so the client
            // credentials and the channel factory credentials get two separate certificate objects
            // read from the same .pfx.
            client.ClientCredentials.ClientCertificate.Certificate = GetProcCertificateByName("SRV-MED_PK");
            client.ChannelFactory.Credentials.ClientCertificate.Certificate = GetProcCertificateByName("SRV-MED_PK");
            // The server's SSL certificate is validated by chain trust, and its revocation status
            // is not checked.
            // Over plain HTTP there is no server certificate to check (Mono's WCF does not implement
            // SslCertificateAuthentication either).
            if (client.Endpoint.Address.Uri.Scheme == Uri.UriSchemeHttps)
            {
                client.ClientCredentials.ServiceCertificate.SslCertificateAuthentication = new X509ServiceCertificateAuthentication();
                client.ClientCredentials.ServiceCertificate.SslCertificateAuthentication.RevocationMode = X509RevocationMode.NoCheck;
                client.ClientCredentials.ServiceCertificate.SslCertificateAuthentication.CertificateValidationMode = X509CertificateValidationMode.ChainTrust;
            }

            // If the call succeeds, the client is closed before the result is used. If it throws,
            // the client is aborted and the exception is rethrown, so no mapping below runs.
            var regixResult = ExecuteAndClose(client, () => client.ExecuteSynchronous(regixReq));
            StateOfPlay statePLay = new StateOfPlay();
            // The instance created on the line above is discarded, and the deserialized object is
            // the one read below.
            statePLay = new XMLHelper().DeserializeXML<StateOfPlay>(regixResult.Data.Response.Any.OuterXml);
            StateOfPayInfoModel statInfoModel = new StateOfPayInfoModel();

            if (statePLay.Subject != null && statePLay.Subject.LegalEntitySubject!=null && !string.IsNullOrEmpty(statePLay.Subject.LegalEntitySubject.CyrillicFullName))
            {
                statInfoModel.CompanyName = statePLay.Subject.LegalEntitySubject.CyrillicFullName;
            }
            if (statePLay.Managers != null)
            {
                // Managers are added to Owners, not to a representatives list. A manager without
                // RelatedSubject or NaturalPersonSubject is skipped.
                foreach (var manager in statePLay.Managers)
                {
                    if (manager.RelatedSubject == null || manager.RelatedSubject.NaturalPersonSubject == null)
                        continue;
                    StateOfPayRepresentative dataPerson = new StateOfPayRepresentative();
                    dataPerson.FullName = manager.RelatedSubject.NaturalPersonSubject.CyrillicName;                   
                    dataPerson.EGN = manager.RelatedSubject.NaturalPersonSubject.EGN;
                    statInfoModel.Owners.Add(dataPerson);
                }
            }
            return OperationResult<StateOfPayInfoModel>.Success(resultObject: statInfoModel);
        }


        #endregion

        

        /// <summary>
        /// Builds the request for the state-of-play operation: the operation name selects the
        /// remote method, the call context identifies the calling administration and service, and
        /// the EIK goes into the UIC field of the argument.
        /// </summary>
        private static ServiceRequestData GenerateStateOfPlayRequest(string Eik)
        {
            var serviceRequestData = new ServiceRequestData()
            {
                Operation = "TechnoLogica.RegiX.AVBulstat2Adapter.APIService.IAVBulstat2API.GetStateOfPlay"
            };

            var callContext = new CallContext()
            {
                AdministrationName = "Министерство на правосъдието",
                ServiceType = "Портал за медиация"
            };
            serviceRequestData.CallContext = callContext;


            var argument = new GetStateOfPlayRequest();
            argument.UIC = Eik;

            // Argument expects an XmlElement, so the typed request is serialized to an XML string
            // and parsed back into an element.
            var element = GetElement(new XMLHelper().SerializeToXML(argument));
            serviceRequestData.Argument = element;

            return serviceRequestData;
        }


        #region Информация за последно вписване - GetActualStateV3

        /// <summary>
        /// Sends the actual-state request for the given EIK and walks every record of every subdeed
        /// in the reply, sorting records into Representatives or Owners by their MainFieldIdent.
        /// </summary>
        public OperationResult<ActualStateInfoModel> SendActualStateRequest(string EIK)
        {
            var regixReq = GenerateActualStateRequest(EIK);

            var client = new RegiXEntryPointClient("WSHttpBinding_IRegiXEntryPoint");
            client.ClientCredentials.ClientCertificate.Certificate = GetProcCertificateByName("SRV-MED_PK");
            client.ChannelFactory.Credentials.ClientCertificate.Certificate = GetProcCertificateByName("SRV-MED_PK");
            // Over plain HTTP there is no server certificate to check (Mono's WCF does not implement
            // SslCertificateAuthentication either).
            if (client.Endpoint.Address.Uri.Scheme == Uri.UriSchemeHttps)
            {
                client.ClientCredentials.ServiceCertificate.SslCertificateAuthentication = new X509ServiceCertificateAuthentication();
                client.ClientCredentials.ServiceCertificate.SslCertificateAuthentication.RevocationMode = X509RevocationMode.NoCheck;
                client.ClientCredentials.ServiceCertificate.SslCertificateAuthentication.CertificateValidationMode = X509CertificateValidationMode.ChainTrust;
            }

            var regixResult = ExecuteAndClose(client, () => client.ExecuteSynchronous(regixReq));
            ActualStateResponseV3 resp = new ActualStateResponseV3();
            resp = new XMLHelper().DeserializeXML<ActualStateResponseV3>(regixResult.Data.Response.Any.OuterXml);

            ActualStateInfoModel infoModel = new Models.REGIXModels.ActualStateInfoModel();
            infoModel.CompanyName = resp.Deed.CompanyName;


            // Only records whose MainFieldIdent appears in one of these lists are read, and any
            // other record is ignored. The two lists share no value, so a record feeds at most one
            // branch.
            List<string> representativeTypes = new List<string> { "00100", "00101", "00102" };
            List<string> ownerTypes = new List<string> { "05500", "00070" };

            for (int i = 0; i < resp.Deed.Subdeeds.Subdeed.Length; i++)
            {
                var subdeed = resp.Deed.Subdeeds.Subdeed[i];

                for (int j = 0; j < subdeed.Records.Length; j++)
                {
                    var record = subdeed.Records[j];
                    if (representativeTypes.Contains(record.MainField.MainFieldIdent))
                    {
                        // RecordData is cast to an object array, and each element is enumerated as
                        // an XmlNode whose OuterXml is deserialized into the model type.
                        var recordObjs = (object[])record.RecordData;
                        foreach (XmlNode item in recordObjs)
                        {
                            var person = new XMLHelper().DeserializeXML<Models.REGIXModels.Representative>(item.OuterXml);
                            ActualStateRepresentative reprezentative = new ActualStateRepresentative();
                            reprezentative.FullName = person.Subject.Name;
                            // Indent is converted with ToString to fill the string EGN field.
                            reprezentative.EGN = person.Subject.Indent.ToString();
                            infoModel.Representatives.Add(reprezentative);
                        }
                    }
                    if (ownerTypes.Contains(record.MainField.MainFieldIdent))
                    {
                        var recordObjs = (object[])record.RecordData;
                        // Both owner identifiers end up in Owners, but "05500" records are parsed
                        // as ActualOwner and "00070" records as Manager. Both shapes expose
                        // Person.Name and Person.Indent.
                        if (record.MainField.MainFieldIdent == "05500")
                        {
                            foreach (XmlNode item in recordObjs)
                            {
                                var person = new XMLHelper().DeserializeXML<Models.REGIXModels.ActualOwner>(item.OuterXml);
                                ActualStateRepresentative owner = new ActualStateRepresentative();
                                owner.FullName = person.Person.Name;
                                owner.EGN = person.Person.Indent.ToString();
                                infoModel.Owners.Add(owner);
                            }
                        }
                        else
                        {
                            foreach (XmlNode item in recordObjs)
                            {
                                var person = new XMLHelper().DeserializeXML<Models.REGIXModels.Manager>(item.OuterXml);
                                ActualStateRepresentative representative = new ActualStateRepresentative();
                                representative.FullName = person.Person.Name;
                                representative.EGN = person.Person.Indent.ToString();
                                infoModel.Owners.Add(representative);
                            }
                        }
                    }
                }
            }

            return OperationResult<ActualStateInfoModel>.Success(resultObject: infoModel);
        }

        /// <summary>
        /// Same request layout as the state-of-play generator, but it targets the GetActualStateV3
        /// operation and also sets FieldList on the argument. Unlike the other generator, it is
        /// public.
        /// </summary>
        public static ServiceRequestData GenerateActualStateRequest(string Eik)
        {

            
            var serviceRequestData = new ServiceRequestData()
            {
                Operation = "TechnoLogica.RegiX.AVTRAdapter.APIService.ITRAPI.GetActualStateV3"
            };

            var callContext = new CallContext()
            {
                AdministrationName = "Министерство на правосъдието",
                ServiceType = "Портал за медиация"
            };
            serviceRequestData.CallContext = callContext;


            var argument = new ActualStateRequestV3();
            argument.UIC = Eik;
            argument.FieldList = "";      

            var element = GetElement(new XMLHelper().SerializeToXML(argument));
            serviceRequestData.Argument = element;

            return serviceRequestData;
        }

        /// <summary>
        /// Turns a serialized XML string into the root element of a new XmlDocument. A leading
        /// UTF-8 byte order mark, decoded into the string as a preamble character, is stripped
        /// first because LoadXml rejects content before the root element.
        /// </summary>
        private static XmlElement GetElement(string xml)
        {
            string byteOrderMarkUtf8 = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
            if (xml.StartsWith(byteOrderMarkUtf8))
            {
                xml = xml.Remove(0, byteOrderMarkUtf8.Length);
            }

            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xml);

            return xmlDocument.DocumentElement;
        }

        /// <summary>
        /// Runs the service call and closes the client on success. Any exception, including one
        /// thrown by Close on a faulted channel, leads to Abort, and the bare throw rethrows the
        /// original exception with its stack trace.
        /// </summary>
        private static T ExecuteAndClose<T>(ICommunicationObject client, Func<T> call)
        {
            try
            {
                var result = call();
                client.Close();
                return result;
            }
            catch
            {
                client.Abort();
                throw;
            }
        }

        #endregion

        #region Certificate Helpers

        /// <summary>
        /// Loads a .pfx certificate from Content\cert\regix under the application base directory by
        /// string concatenation, so the name "SRV-MED_PK" resolves to that folder's SRV-MED_PK.pfx.
        /// A new X509Certificate2 is created on every call.
        /// </summary>
        private static X509Certificate2 GetProcCertificateByName(string name)
        {
            return new X509Certificate2(AppDomain.CurrentDomain.BaseDirectory + @"\Content\cert\regix\" + name + ".pfx", "<certificate-password>");
        }

        #endregion
        


    }
}
