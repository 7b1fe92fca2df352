/*
 * Talks to the e-delivery integration service through a generated WCF client, authenticating with
 * a client certificate loaded from a PFX file under the application's base directory. Each method
 * builds a fresh client and gives it that certificate through GetProcCertificateByName.
 * SendMessage reads an application form from the database, deserializes its XML into a
 * RegisterMediatorForm, attaches the certificate document it references and sends it to the person
 * identified by the form's EGN. The other two methods query registration and sent-message status
 * and turn the service answers into a bool or a string.
 */
using MediationPortal.RegisterData;
using MediationPortal.Services.eDeliveryServiceReference;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Security.Cryptography.X509Certificates;

namespace MediationPortal.Services.Services.Implementations
{
    public class EDeliveryService : IEDeliveryService
    {

        /// <summary>
        /// The context is created at field initialization and owned by this instance; only
        /// SendMessage reads from it.
        /// </summary>
        MediationPortalEntities db = new MediationPortalEntities();

        public bool CheckPersonHasRegistration(string EGN)
        {
            EDeliveryIntegrationServiceClient eDeliveryIntegrationServiceClient
             = new EDeliveryIntegrationServiceClient();

            // Only this method sets chain-trust validation of the service certificate; the other
            // calls keep whatever mode the client configuration gives.
            eDeliveryIntegrationServiceClient.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
            eDeliveryIntegrationServiceClient.ClientCredentials.ClientCertificate.Certificate = GetProcCertificateByName();
            DcPersonRegistrationInfo dcPersonRegistrationInfo = new DcPersonRegistrationInfo();
            try
            {
                 // Any failure of this call, such as a network or certificate error, is reported
                 // to the caller as no registration.
                 dcPersonRegistrationInfo = eDeliveryIntegrationServiceClient.CheckPersonHasRegistration(EGN);
            }
            catch (Exception ex)
            {
                return false;
            }
            return dcPersonRegistrationInfo.HasRegistration;
        }

        public string SendMessage(Guid formGuid)
        {
            var form = db.tbl_ApplicationForm.Find(formGuid);
            XMLHelper helper = new XMLHelper();
            RegisterMediatorForm registerMediatorForm = helper
                .DeserializeXML<RegisterMediatorForm>(form.FormXML);

            EDeliveryIntegrationServiceClient eDeliveryIntegrationServiceClient
             = new EDeliveryIntegrationServiceClient();
            eDeliveryIntegrationServiceClient.ClientCredentials.ClientCertificate.Certificate = GetProcCertificateByName();
            DcMessageDetails dcMessageDetails = new DcMessageDetails()
            {
                Title = "Удостоврение за вписване на медиатор в единния регистър на медиаторите",
                MessageText = "Удостоврение за вписване на медиатор в единния регистър на медиаторите"
            };
            // The certificate document is found through the GUID stored in the form XML, and its
            // content row supplies the bytes that are sent.
            var atDoc= db.tbl_AttachedDocument.Find(registerMediatorForm.CertificateGUID);
            DcDocument[] dcDocuments = new DcDocument[]{
                new DcDocument(){
                     Content = atDoc.tbl_AttachedDocumentContent.Blob
                    ,ContentType = atDoc.ContentMimeType
                    ,DocumentName = atDoc.FileName
                    ,DocumentRegistrationNumber = registerMediatorForm.IncomingNumber
                }};
            dcMessageDetails.AttachedDocuments = dcDocuments;
            // The mobile phone is preferred; the landline is sent only when the mobile is null or
            // empty. The service's return value is converted to a string for the caller.
            return eDeliveryIntegrationServiceClient.SendMessage(
                dcMessageDetails
                , eProfileType.Person
                , registerMediatorForm.PersonInfo.EGN
                , string.IsNullOrEmpty(registerMediatorForm.ContactInfo.MobilePhone) ? registerMediatorForm.ContactInfo.LandlinePhone : registerMediatorForm.ContactInfo.MobilePhone
                , registerMediatorForm.ContactInfo.Email
                , "2.16.100.1.1.1.1.13.1.1.1"
                ,null)
                .ToString ();
        }

        public string GetSentMessageStatus(int sentMessageId)
        {
            EDeliveryIntegrationServiceClient eDeliveryIntegrationServiceClient
            = new EDeliveryIntegrationServiceClient();
            eDeliveryIntegrationServiceClient.ClientCredentials.ClientCertificate.Certificate = GetProcCertificateByName();
            DcMessageDetails dcMessageDetails = eDeliveryIntegrationServiceClient.GetSentMessageStatus(sentMessageId, null);
            if (dcMessageDetails != null)
            {
                // A message not received yet yields an empty string; received messages yield
                // a date string.
                return dcMessageDetails.DateReceived.ToString();
            }
            return "no result";
        }

        /// <summary>
        /// The PFX is loaded from Content\cert\edelivery under the base directory on every call, so
        /// each client creation reads the file again.
        /// </summary>
        public static X509Certificate2 GetProcCertificateByName()
        {
            return new X509Certificate2(AppDomain.CurrentDomain.BaseDirectory+"\\Content\\cert\\edelivery\\eDelivery-welvirix.pfx", "CERTIFICATE_PASSWORD");
        }
    }
}
