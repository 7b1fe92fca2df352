/*
 * Builds, signs and sends requests to an electronic payments gateway, and turns the gateway's
 * answers and callbacks into results for the portal. Each outbound call follows one path:
 * serialize a payload to JSON, encode it as UTF-8 Base64, sign that Base64 text with HMAC-SHA256
 * using the configured secret, and POST ClientId, Hmac and Data as a form body. GetVposPaymentData
 * and GetPaymentOrderData stop after signing and return the three values to the caller instead.
 * Incoming callbacks are checked the other way round, by recomputing the HMAC over the received
 * Data. Exchanges are written to tbl_PaymentLog through the shared db context, and both callback
 * handlers find the application form through an earlier log row whose AcceptedPaymentRequestID
 * matches, so a request must have been logged with its form GUID before its callback can succeed.
 */
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.Payments;
using MediationPortal.Services.Models.Payments.R_0009_000002;
using MediationPortal.Services.Models.Payments.R_0009_000005;
using MediationPortal.Services.Models.Payments.R_0009_000006;
using MediationPortal.Services.Models.Payments.R_0009_000008;
using MediationPortal.Services.Models.Payments.R_0009_000013;
using MediationPortal.Services.Models.Payments.R_0009_000015;
using MediationPortal.Services.Models.Payments.R_10010;
using MediationPortal.Services.Models.Payments.R_10018;
using MediationPortal.Services.Models.Payments.R_10024;
using MediationPortal.Services.Models.Payments.R_10046;
using MediationPortal.Services.Models.Payments.R_10052;
using MediationPortal.Services.Models.Payments.R_10055;
using MediationPortal.Services.Models.PaymentModels;
using MediationPortal.Services.PaymentServices.Intefraces;
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using Newtonsoft.Json.Linq;

namespace MediationPortal.Services.PaymentServices.Implementations
{
    /// <summary>
    /// Wraps the gateway client calls and the payment log. Methods that read or write the database,
    /// including every HTTP call that logs its exchange, need an instance built with a context.
    /// </summary>
    public class PaymentService : IPaymentService
    {
        /// <summary>
        /// Entity context shared by the form lookups, the payment-service lookups and the log
        /// writes. Each LogPaymentRequest call ends in SaveChanges, which commits everything
        /// tracked on this context, not only the new log row.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;

        /// <summary>
        /// Leaves db null, so only members that never touch the database can be used on this
        /// instance: the signing helpers GetVposPaymentData and GetPaymentOrderData, and
        /// CreatePaymentRequest when it is given a null DTO.
        /// </summary>
        public PaymentService()
        {
        }

        public PaymentService(MediationPortalEntitiesLoggable database)
        {
            this.db = database;
        }

        /// <summary>
        /// Returns the gateway's PaymentRequestID when the request is accepted. Returns null when
        /// no request could be built or when the gateway sends an unaccepted receipt. Throws
        /// BusinessException on a non-success HTTP status, after logging the raw body.
        /// </summary>
        public string GeneratePaymentRequest(Guid applicationFormGuid)
        {
            Guid? currentPaymentService;
            // The DTO is created empty, so CreatePaymentRequest always takes its default branches
            // for the payment reference and the payment period.
            EPaymentsRequestDTO ePaymentRequestDTO = new EPaymentsRequestDTO();

            // currentPaymentService receives the id of the tbl_PaymentService row that priced the
            // request; every log row written below carries it.
            var paymentRequest = CreatePaymentRequest(ePaymentRequestDTO, applicationFormGuid, out currentPaymentService);

            // A null request means there is nothing to send; the caller sees the same null as for
            // an unaccepted request.
            if (paymentRequest == null)
            {
                return null;
            }

            // The XML form of the request is both the payload and the RequestData stored in the
            // log.
            var serializedRequestData = new XMLHelper().XmlSerializeObjectToString(paymentRequest);

            // The gateway gets the XML wrapped in a JSON object with a single Request property,
            // e.g. {"Request":"<PaymentRequest ...>"}; that JSON text is what gets Base64-encoded.
            var jsonSerialized = JsonConvert.SerializeObject(new { Request = serializedRequestData });
            string requestBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonSerialized));

            var secret = WebConfigurationManager.AppSettings["EPaymentsSecretKey"];
            var clientId = WebConfigurationManager.AppSettings["EPaymentsClientId"];

            // The signature covers the Base64 text, not the JSON, so the Data field posted below
            // must be exactly requestBase64.
            string requestHmac = CalculateHmac(secret, requestBase64);

            using (var httpClient = new HttpClient())
            {
                // PostAsync is given the same absolute URL; an absolute request URI takes
                // precedence over BaseAddress.
                httpClient.BaseAddress = new Uri(WebConfigurationManager.AppSettings["PaymentsRequestEndpoint"]);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                // UrlEncode is needed because Base64 and the HMAC can contain '+', '/' and '='; an
                // unencoded '+' would be read back as a space in a form body and break both the
                // data and the signature check.
                var paramtetrsToSend = string.Format("ClientId={0}&Hmac={1}&Data={2}", HttpUtility.UrlEncode(clientId),
                                                                                HttpUtility.UrlEncode(requestHmac),
                                                                                HttpUtility.UrlEncode(requestBase64));

                // .Result blocks the calling thread until the gateway answers.
                var response = httpClient.PostAsync(WebConfigurationManager.AppSettings["PaymentsRequestEndpoint"],
                                                    new StringContent(paramtetrsToSend, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

                if (response.IsSuccessStatusCode)
                {
                    // A success body is a JSON object that carries both receipt fields; only one
                    // of them is expected to hold XML.
                    JObject jObject = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                    var properties = jObject.Properties().ToList();
                    // Names are matched case-insensitively. Single throws if either property is
                    // missing or appears twice under different casing, so both fields must be
                    // present even though only one is used.
                    var unaceptedRecieptString = (string)properties.Single(e => e.Name.ToLower() == "unacceptedReceiptXml".ToLower()).Value;
                    var aceptedRecieptString = (string)properties.Single(e => e.Name.ToLower() == "acceptedReceiptXml".ToLower()).Value;

                    // A non-blank accepted receipt wins. Otherwise the unaccepted receipt is
                    // parsed, even if it is blank too.
                    if (!String.IsNullOrWhiteSpace(aceptedRecieptString))
                    {
                        var paymentAcceptedRecieptXML = new XMLHelper().DeserializeXML<PaymentRequestAcceptedReceipt>(aceptedRecieptString);

                        // The PaymentRequestID becomes AcceptedPaymentRequestID and
                        // applicationFormGuid becomes AISPaymentId. ValidatePaymentResponse and
                        // GetPaymentAsNotification later look up exactly these two columns.
                        LogPaymentRequest(serializedRequestData,
                                        new XMLHelper().RemoveXMLProlog(aceptedRecieptString),
                                        paymentAcceptedRecieptXML.PaymentRequestID,
                                        applicationFormGuid,
                                        currentPaymentService);

                        return paymentAcceptedRecieptXML.PaymentRequestID;
                    }
                    else
                    {
                        // The unaccepted receipt is logged without a request id, so no later
                        // callback can match this row.
                        var paymentUnacceptedRecieptXML = new XMLHelper().DeserializeXML<PaymentRequestUnacceptedReceipt>(unaceptedRecieptString);

                        LogPaymentRequest(serializedRequestData,
                                        new XMLHelper().RemoveXMLProlog(unaceptedRecieptString),
                                        null,
                                        applicationFormGuid,
                                        currentPaymentService);

                        return null;
                    }
                }

                // On a non-success status the raw body is logged before the exception leaves this
                // method.
                var paymentsAPIResponse = response.Content.ReadAsStringAsync().Result;

                LogPaymentRequest(serializedRequestData, paymentsAPIResponse, null, applicationFormGuid, currentPaymentService);

                // The gateway's body becomes the inner exception's message, so callers can inspect
                // it without reading the log.
                throw new BusinessException(
                                "Грешка при създаване на заявка за плащане",
                                new Exception(paymentsAPIResponse.ToString()));
            }
        }

        /// <summary>
        /// Maps a stored application form to a gateway PaymentRequest. The form type picks a fixed
        /// tbl_PaymentService row, which supplies the amount, currency, reason and provider bank
        /// data. The form's own XML supplies the payer.
        /// </summary>
        public PaymentRequest CreatePaymentRequest(EPaymentsRequestDTO ePaymentRequestDТO, Guid applicationFormGuid, out Guid? paymentServiceId)
        {
            // A null DTO yields no request and sets paymentServiceId to Guid.Empty, not null.
            if (ePaymentRequestDТO == null)
            {
                paymentServiceId = Guid.Empty;
                return null;
            }

            // This placeholder stays in use when the form type matches neither branch below, so
            // the request then carries default values from an empty row.
            tbl_PaymentService paymentService = new tbl_PaymentService();
            tbl_PaymentLog paymentLog = new tbl_PaymentLog();

            var recipient = new ElectronicServiceRecipientDTO();
            // The form must exist. If the GUID is unknown, FirstOrDefault returns null and reading
            // FormTypeGUID on the next line throws.
            var clientGUID = db.tbl_ApplicationForm.FirstOrDefault(x => x.GUID == applicationFormGuid);

            // A mediator form is charged through one fixed service row, and its payer is a person
            // identified by EGN.
            if (clientGUID.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
            {
                var registerMediatorForm = new RegisterMediatorForm();

                paymentService = db.tbl_PaymentService.Find(new Guid("4CCCD9AB-155B-487C-A500-5856360A5B84"));

                // The payer's names and EGN come from the PersonInfo element of the stored
                // FormXML.
                registerMediatorForm = new XMLHelper().DeserializeXML<RegisterMediatorForm>(clientGUID.FormXML);

                recipient.ServiceRecipientTypeId = eRecipientType.BulgarianCitizen;
                recipient.FirstName = registerMediatorForm.PersonInfo.FirstName;
                recipient.MiddleName = registerMediatorForm.PersonInfo.MiddleName;
                recipient.LastName = registerMediatorForm.PersonInfo.LastName;
                recipient.CitizenUin = registerMediatorForm.PersonInfo.EGN;
            }
            else if (clientGUID.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
            {
                // An organization form is charged through a different fixed service row, and its
                // payer is a legal entity identified by name and EIK.
                var registerOrganizationForm = new RegisterOrganizationForm();

                paymentService = db.tbl_PaymentService.Find(new Guid("ACBC7384-138F-43C5-9E9A-8AF9E00548B5"));

                registerOrganizationForm = new XMLHelper().DeserializeXML<RegisterOrganizationForm>(clientGUID.FormXML);

                recipient.ServiceRecipientTypeId = eRecipientType.LegalEntity;
                recipient.LegalEntityName = registerOrganizationForm.OrganizationName;
                recipient.LegalEntityIdentifier = registerOrganizationForm.OrganizationEIK;
            }

            // Every monetary and bank field is copied from the chosen service row. Changing the
            // amount or the account therefore means editing that row, not this code.
            PaymentRequest PaymentRequest = new PaymentRequest
            {
                DocumentTypeName = "Заявка за плащане",
                Currency = paymentService.Currency,
                PaymentAmount = paymentService.PaymentAmount,
                PaymentReason = paymentService.PaymentReason,
                ElectronicServiceProviderBankAccount = new ElectronicServiceProviderBankAccount
                {
                    BIC = paymentService.ServiceProviderBIC,
                    IBAN = paymentService.ServiceProviderIBAN,
                    EntityBasicData = new EntityBasicData
                    {
                        Name = paymentService.ServiceProviderBank
                    }
                },
                ElectronicServiceProviderBasicData = new ElectronicServiceProviderBasicData
                {
                    ElectronicServiceProviderType = paymentService.ProviderTypeCode,
                    EntityBasicData = new EntityBasicData
                    {
                        Name = paymentService.ServiceProviderName
                    }
                }
            };

            // The request expires 14 days after the server's local time at creation.
            PaymentRequest.PaymentRequestExpirationDate = DateTime.Now.AddDays(14);
            // The notification URL is taken from configuration and sent inside the request, so the
            // gateway is told where to post status changes.
            PaymentRequest.ElectronicAdministrativeServiceNotificationURL = WebConfigurationManager.AppSettings["PaymentsNotifyURL"];


            var paymentReference = new PaymentReference();
            // Default reference: type "1", the form's internal number and the form's creation
            // date.
            if (ePaymentRequestDТO.PaymentReference == null)
            {
                paymentReference.PaymentReferenceType = "1";
                paymentReference.PaymentReferenceNumber = clientGUID.InternalNumber;
                paymentReference.PaymentReferenceDate = clientGUID.DateCreated;
            }

            // The reference is assigned even when the DTO supplies one; in that case it is the
            // newly created object with the default branch skipped.
            PaymentRequest.PaymentReference = paymentReference;

            var paymentPeriod = new PaymentPeriod();
            // Default period: from now until 365 days from now.
            if (ePaymentRequestDТO.PaymentPeriod == null)
            {
                paymentPeriod.PaymentPeriodFromDate = DateTime.Now;
                paymentPeriod.PaymentPeriodToDate = DateTime.Now.AddDays(365);
            }

            PaymentRequest.PaymentPeriod = paymentPeriod;

            // The recipient DTO filled in above is converted to the gateway's recipient shape.
            PaymentRequest.ElectronicServiceRecipient = GetElectronicServiceRecipient(recipient);

            // Reports the id of whichever service row was used, for the caller's log rows.
            paymentServiceId = paymentService.Id;

            return PaymentRequest;
        }

        /// <summary>
        /// Chooses between Person and Entity by recipient type; exactly one of them is set.
        /// ServiceRecipientTypeId is compared as an int against the enum values. An unmatched type
        /// returns a recipient with neither Person nor Entity set.
        /// </summary>
        private static ElectronicServiceRecipient GetElectronicServiceRecipient(ElectronicServiceRecipientDTO recipient)
        {
            ElectronicServiceRecipient electronicServiceRecipient = new ElectronicServiceRecipient();

            if (recipient.ServiceRecipientTypeId == (int)eRecipientType.BulgarianCitizen)
            {
                // A Bulgarian citizen is identified by EGN, and the names go into First, Middle
                // and Last.
                electronicServiceRecipient.Person = new PersonBasicData
                {
                    Identifier = new PersonIdentifier
                    {
                        EGN = recipient.CitizenUin
                    },
                    Names = new PersonNames
                    {
                        First = recipient.FirstName,
                        Middle = recipient.MiddleName,
                        Last = recipient.LastName
                    }
                };
            }
            else if (recipient.ServiceRecipientTypeId == (int)eRecipientType.ForeignCitizen)
            {
                // A foreign citizen carries the same number field, but it is sent as LNCh instead
                // of EGN. CreatePaymentRequest only produces the citizen and legal-entity types.
                electronicServiceRecipient.Person = new PersonBasicData
                {
                    Identifier = new PersonIdentifier
                    {
                        LNCh = recipient.CitizenUin
                    },
                    Names = new PersonNames
                    {
                        First = recipient.FirstName,
                        Middle = recipient.MiddleName,
                        Last = recipient.LastName
                    }
                };
            }
            else if (recipient.ServiceRecipientTypeId == (int)eRecipientType.LegalEntity)
            {
                // A legal entity sets only Entity, with the organization name and its identifier
                // (EIK when it comes from CreatePaymentRequest).
                electronicServiceRecipient.Entity = new EntityBasicData
                {
                    Name = recipient.LegalEntityName,
                    Identifier = recipient.LegalEntityIdentifier
                };
            }

            return electronicServiceRecipient;
        }

        /// <summary>
        /// Asks the gateway for the access code of an existing payment request. Returns the
        /// accessCode field on success. Returns an empty string on any non-success status, and that
        /// case is not logged.
        /// </summary>
        public string GetAccessCode(string paymentRequestId, Guid? applicationFormGuid)
        {
            // The payload is a JSON object with one property, e.g. {"PaymentRequestId":"..."}; it
            // is signed and posted the same way as in GeneratePaymentRequest.
            var jsonSerialized = JsonConvert.SerializeObject(new { PaymentRequestId = paymentRequestId });

            string requestBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonSerialized));

            var secret = WebConfigurationManager.AppSettings["EPaymentsSecretKey"];
            string requestHmac = CalculateHmac(secret, requestBase64);

            using (var httpClient = new HttpClient())
            {
                var apiEndpoint = WebConfigurationManager.AppSettings["PaymentsGetAccessCodeEndpoint"];

                httpClient.BaseAddress = new Uri(apiEndpoint);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                var clientId = WebConfigurationManager.AppSettings["ePaymentsClientId"];
                var paramtetrsToSend = string.Format("ClientId={0}&Hmac={1}&Data={2}", HttpUtility.UrlEncode(clientId),
                                                                                HttpUtility.UrlEncode(requestHmac),
                                                                                HttpUtility.UrlEncode(requestBase64));

                var response = httpClient.PostAsync(WebConfigurationManager.AppSettings["PaymentsGetAccessCodeEndpoint"],
                                                    new StringContent(paramtetrsToSend, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

                if (response.IsSuccessStatusCode)
                {
                    var payment = response.Content.ReadAsStringAsync().Result;
                    JObject jObject = JObject.Parse(payment);
                    var properties = jObject.Properties().ToList();
                    // Single throws if the body has no accessCode property, or has two under
                    // different casing; the successful call is then not logged.
                    var accessCode = (string)properties.Single(e => e.Name.ToLower() == "accessCode".ToLower()).Value;

                    // This row carries both the request id and the form GUID when one is given, so
                    // it can also satisfy the callback lookups.
                    LogPaymentRequest(jsonSerialized, payment, paymentRequestId, applicationFormGuid, null);

                    return accessCode;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Fetches payment records for several request ids. Returns the body as indented JSON, or
        /// an empty string on failure; both outcomes are logged.
        /// </summary>
        public string GetPaymentsById(string[] requestIds)
        {
            // The property name is lower camel case, as the anonymous type declares it:
            // {"requestIds":["id1","id2"]}.
            var jsonSerialized = JsonConvert.SerializeObject(new { requestIds = requestIds });
            string requestBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonSerialized));

            var secret = WebConfigurationManager.AppSettings["EPaymentsSecretKey"];
            string requestHmac = CalculateHmac(secret, requestBase64);

            using (var httpClient = new HttpClient())
            {
                var apiEndpoint = WebConfigurationManager.AppSettings["PaymentsGetPaymentsByIdEndpoint"];

                httpClient.BaseAddress = new Uri(apiEndpoint);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                var clientId = WebConfigurationManager.AppSettings["ePaymentsClientId"];
                var paramtetrsToSend = string.Format("ClientId={0}&Hmac={1}&Data={2}", HttpUtility.UrlEncode(clientId),
                                                                                HttpUtility.UrlEncode(requestHmac),
                                                                                HttpUtility.UrlEncode(requestBase64));

                var response = httpClient.PostAsync(WebConfigurationManager.AppSettings["PaymentsGetPaymentsByIdEndpoint"],
                                                    new StringContent(paramtetrsToSend, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

                if (response.IsSuccessStatusCode)
                {
                    var payment = response.Content.ReadAsStringAsync().Result;
                    JObject jObject = JObject.Parse(payment);
                    // JObject.Parse requires a JSON object at the top level, and re-serializing
                    // with ToString() returns it indented.
                    var serializedObject = jObject.ToString();

                    // The ids are joined for the log, e.g. ["A","B"] becomes "A, B". This row has
                    // no form GUID, so the callback lookups, which need AISPaymentId, never pick
                    // it.
                    LogPaymentRequest(jsonSerialized, payment, string.Join(", ", requestIds.ToArray()));

                    return serializedObject;
                }

                var errorResponse = response.Content.ReadAsStringAsync().Result;

                LogPaymentRequest(jsonSerialized, errorResponse, string.Join(", ", requestIds.ToArray()));

                return string.Empty;
            }


        }

        /// <summary>
        /// Same flow as GetPaymentsById with the same payload shape. The post goes to the status
        /// endpoint named in configuration.
        /// </summary>
        public string GetPaymentsStatusById(string[] requestIds)
        {
            var jsonSerialized = JsonConvert.SerializeObject(new { requestIds = requestIds });
            string requestBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonSerialized));

            var secret = WebConfigurationManager.AppSettings["EPaymentsSecretKey"];
            string requestHmac = CalculateHmac(secret, requestBase64);

            using (var httpClient = new HttpClient())
            {
                var apiEndpoint = WebConfigurationManager.AppSettings["PaymentsGetPaymentsByIdEndpoint"];

                httpClient.BaseAddress = new Uri(apiEndpoint);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                var clientId = WebConfigurationManager.AppSettings["ePaymentsClientId"];
                var paramtetrsToSend = string.Format("ClientId={0}&Hmac={1}&Data={2}", HttpUtility.UrlEncode(clientId),
                                                                                HttpUtility.UrlEncode(requestHmac),
                                                                                HttpUtility.UrlEncode(requestBase64));

                // The absolute URL given here is where the request is sent; the BaseAddress set
                // above is not used for it.
                var response = httpClient.PostAsync(WebConfigurationManager.AppSettings["PaymentsGetPaymentsStatusByIdEndpoint"],
                                                    new StringContent(paramtetrsToSend, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

                if (response.IsSuccessStatusCode)
                {
                    var payment = response.Content.ReadAsStringAsync().Result;
                    JObject jObject = JObject.Parse(payment);
                    var serializedObject = jObject.ToString();

                    LogPaymentRequest(jsonSerialized, payment, string.Join(", ", requestIds.ToArray()));

                    return serializedObject;
                }

                var errorResponse = response.Content.ReadAsStringAsync().Result;

                LogPaymentRequest(jsonSerialized, errorResponse, string.Join(", ", requestIds.ToArray()));

                return string.Empty;
            }
        }

        /// <summary>
        /// Suspends a payment request. Returns "Success" or an empty string, and logs the literal
        /// word "Success" or "Error" instead of the gateway's body.
        /// </summary>
        public string SuspendPaymentRequest(string paymentRequestId)
        {
            var jsonSerialized = JsonConvert.SerializeObject(new { PaymentRequestId = paymentRequestId });

            string requestBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonSerialized));

            var secret = WebConfigurationManager.AppSettings["EPaymentsSecretKey"];
            string requestHmac = CalculateHmac(secret, requestBase64);

            using (var httpClient = new HttpClient())
            {
                var apiEndpoint = WebConfigurationManager.AppSettings["PaymentsGetAccessCodeEndpoint"];

                httpClient.BaseAddress = new Uri(apiEndpoint);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                var clientId = WebConfigurationManager.AppSettings["ePaymentsClientId"];
                var paramtetrsToSend = string.Format("ClientId={0}&Hmac={1}&Data={2}", HttpUtility.UrlEncode(clientId),
                                                                                HttpUtility.UrlEncode(requestHmac),
                                                                                HttpUtility.UrlEncode(requestBase64));

                // The post goes to the suspend endpoint; the absolute URL takes precedence over
                // BaseAddress.
                var response = httpClient.PostAsync(WebConfigurationManager.AppSettings["PaymentsSuspendPaymentRequestEndpoint"],
                                                    new StringContent(paramtetrsToSend, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

                if (response.IsSuccessStatusCode)
                {
                    LogPaymentRequest(jsonSerialized, "Success", paymentRequestId);

                    return "Success";
                }

                LogPaymentRequest(jsonSerialized, "Error", paymentRequestId);

                return string.Empty;
            }
        }

        /// <summary>
        /// Reports a request as paid, sending the method code and a free-text description along
        /// with the id. Uses the same result convention as SuspendPaymentRequest: "Success" or an
        /// empty string, logged as literal words.
        /// </summary>
        public string SetStatusPaid(string paymentRequestId, int paymentMethod, string paymentDescription)
        {
            var jsonSerialized = JsonConvert.SerializeObject(new
            {
                PaymentRequestId = paymentRequestId,
                PaymentMethod = paymentMethod,
                PaymentDescription = paymentDescription
            });

            string requestBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonSerialized));

            var secret = WebConfigurationManager.AppSettings["EPaymentsSecretKey"];
            string requestHmac = CalculateHmac(secret, requestBase64);

            using (var httpClient = new HttpClient())
            {
                var apiEndpoint = WebConfigurationManager.AppSettings["PaymentsSetStatusPaidEndpoint"];

                httpClient.BaseAddress = new Uri(apiEndpoint);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                var clientId = WebConfigurationManager.AppSettings["ePaymentsClientId"];
                var paramtetrsToSend = string.Format("ClientId={0}&Hmac={1}&Data={2}", HttpUtility.UrlEncode(clientId),
                                                                                HttpUtility.UrlEncode(requestHmac),
                                                                                HttpUtility.UrlEncode(requestBase64));

                var response = httpClient.PostAsync(WebConfigurationManager.AppSettings["PaymentsSetStatusPaidEndpoint"],
                                                    new StringContent(paramtetrsToSend, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

                if (response.IsSuccessStatusCode)
                {
                    LogPaymentRequest(jsonSerialized, "Success", paymentRequestId);

                    return "Success";
                }

                LogPaymentRequest(jsonSerialized, "Error", paymentRequestId);

                return string.Empty;
            }
        }

        /// <summary>
        /// Fetches the payment order for a request. On success it returns a Task that reads the
        /// body a second time; on failure it returns a null Task rather than a faulted one, so
        /// awaiting callers must check for null first.
        /// </summary>
        public Task<string> GetPaymentOrder(string paymentRequestId)
        {
            var jsonSerialized = JsonConvert.SerializeObject(new { PaymentRequestId = paymentRequestId });

            string requestBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonSerialized));

            var secret = WebConfigurationManager.AppSettings["EPaymentsSecretKey"];
            string requestHmac = CalculateHmac(secret, requestBase64);

            using (var httpClient = new HttpClient())
            {
                var apiEndpoint = WebConfigurationManager.AppSettings["PaymentsGetPaymentOrderEndpoint"];

                httpClient.BaseAddress = new Uri(apiEndpoint);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                var clientId = WebConfigurationManager.AppSettings["ePaymentsClientId"];
                var paramtetrsToSend = string.Format("ClientId={0}&Hmac={1}&Data={2}", HttpUtility.UrlEncode(clientId),
                                                                                HttpUtility.UrlEncode(requestHmac),
                                                                                HttpUtility.UrlEncode(requestBase64));

                var response = httpClient.PostAsync(WebConfigurationManager.AppSettings["PaymentsGetPaymentOrderEndpoint"],
                                                    new StringContent(paramtetrsToSend, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

                if (response.IsSuccessStatusCode)
                {
                    // This read is stored in the log, while the caller receives the separate read
                    // returned below.
                    var payment = response.Content.ReadAsStringAsync().Result;

                    LogPaymentRequest(jsonSerialized, payment, paymentRequestId);

                    return response.Content.ReadAsStringAsync();
                }

                var errorResponse = response.Content.ReadAsStringAsync().Result;

                LogPaymentRequest(jsonSerialized, errorResponse, paymentRequestId);

                return null;
            }
        }

        /// <summary>
        /// Registers a virtual POS payment, passing the configured OK and FAIL URLs as they are.
        /// Returns "Success", or null on failure; the gateway's body is logged either way.
        /// </summary>
        public string VposPayment(string paymentRequestId)
        {
            var jsonSerialized = JsonConvert.SerializeObject(new
            {
                PaymentRequestId = paymentRequestId,
                OKURL = WebConfigurationManager.AppSettings["VposOkUrl"],
                FAILURL = WebConfigurationManager.AppSettings["VposCancelUrl"]
            });

            string requestBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonSerialized));

            var secret = WebConfigurationManager.AppSettings["EPaymentsSecretKey"];
            string requestHmac = CalculateHmac(secret, requestBase64);

            using (var httpClient = new HttpClient())
            {
                var apiEndpoint = WebConfigurationManager.AppSettings["PaymentsVposPaymentEndpoint"];

                httpClient.BaseAddress = new Uri(apiEndpoint);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                var clientId = WebConfigurationManager.AppSettings["ePaymentsClientId"];
                var paramtetrsToSend = string.Format("ClientId={0}&Hmac={1}&Data={2}", HttpUtility.UrlEncode(clientId),
                                                                                HttpUtility.UrlEncode(requestHmac),
                                                                                HttpUtility.UrlEncode(requestBase64));

                var response = httpClient.PostAsync(WebConfigurationManager.AppSettings["PaymentsVposPaymentEndpoint"],
                                                    new StringContent(paramtetrsToSend, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

                if (response.IsSuccessStatusCode)
                {
                    var payment = response.Content.ReadAsStringAsync().Result;

                    LogPaymentRequest(jsonSerialized, payment, paymentRequestId);

                    return "Success";

                }

                var errorResponse = response.Content.ReadAsStringAsync().Result;

                LogPaymentRequest(jsonSerialized, errorResponse, paymentRequestId);

                return null;
            }
        }

        /// <summary>
        /// Signs value with HMAC-SHA256, using the UTF-8 bytes of the secret as the key. The
        /// 32-byte hash comes back as a 44-character Base64 string ending in one '='. The outbound
        /// calls and both callback checks all go through this method, so any change here breaks
        /// verification in both directions.
        /// </summary>
        private static string CalculateHmac(string secret, string value)
        {
            UTF8Encoding utf8Encoding = new UTF8Encoding();

            byte[] secretBytes = utf8Encoding.GetBytes(secret);
            byte[] dataBytes = utf8Encoding.GetBytes(value);

            string hmacValue;

            using (var hmac = new HMACSHA256(secretBytes))
            {
                hmacValue = Convert.ToBase64String(hmac.ComputeHash(dataBytes));
            }

            return hmacValue;
        }

        /// <summary>
        /// Writes one tbl_PaymentLog row and commits it immediately. Any failure, including in
        /// SaveChanges, is rethrown as BusinessException, so a logging error aborts the calling
        /// flow even after the gateway has accepted the request. In the two callback handlers that
        /// exception is caught, and they return their default result.
        /// </summary>
        private void LogPaymentRequest(string requestData, string responseData, string paymentRequestID, Guid? applicationFormGuid = null, Guid? paymentServiceId = null)
        {
            try
            {
                var logPayment = new tbl_PaymentLog();

                logPayment.Id = Guid.NewGuid();
                // AISPaymentId holds the application form GUID. The callback handlers pass it to
                // tbl_ApplicationForm.Find, and they ignore rows where it is null.
                logPayment.AISPaymentId = applicationFormGuid;
                logPayment.DateCreated = DateTime.Now;
                // Only GeneratePaymentRequest supplies the service id; all other calls leave it
                // null.
                logPayment.PaymentServiceGUID = paymentServiceId;
                logPayment.RequestData = requestData;
                logPayment.ResponseData = responseData;
                // This records the portal page being served, not the gateway endpoint. Mono goes on after an
                // await without HttpContext.Current, and then there is no page to record.
                logPayment.URL = HttpContext.Current?.Request.Url.AbsoluteUri;
                // An empty id is stored as null, so a callback that carries an empty id cannot
                // match this row.
                logPayment.AcceptedPaymentRequestID = String.IsNullOrEmpty(paymentRequestID) ? null : paymentRequestID;

                db.tbl_PaymentLog.Add(logPayment);
                db.SaveChanges();
            }
            catch (Exception ex)
            {
                throw new BusinessException("Грешка при запис на заявка за плащане", ex);
            }
        }

        public PaymentRequestPublicData GetVposPaymentData(string paymentRequestId, string urlScheme)
        {
            var jsonSerialized = JsonConvert.SerializeObject(new
            {
                PaymentRequestId = paymentRequestId,
                OKURL = urlScheme + WebConfigurationManager.AppSettings["VposOkUrl"],
                FAILURL = urlScheme + WebConfigurationManager.AppSettings["VposCancelUrl"]
            });

            string requestBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonSerialized));
            var clientId = WebConfigurationManager.AppSettings["EPaymentsClientId"];

            var secret = WebConfigurationManager.AppSettings["EPaymentsSecretKey"];
            string requestHmac = CalculateHmac(secret, requestBase64);

            return new PaymentRequestPublicData()
            {
                clientId = clientId,
                hmac = requestHmac,
                Data = requestBase64
            };
        }

        /// <summary>
        /// Builds the same signed triple for a payment-order lookup, with only the request id in
        /// the payload. It neither calls the gateway nor logs.
        /// </summary>
        public PaymentRequestPublicData GetPaymentOrderData(string paymentRequestId)
        {
            var jsonSerialized = JsonConvert.SerializeObject((new { PaymentRequestId = paymentRequestId }));
            string requestBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonSerialized));
            var clientId = WebConfigurationManager.AppSettings["EPaymentsClientId"];

            var secret = WebConfigurationManager.AppSettings["EPaymentsSecretKey"];
            string requestHmac = CalculateHmac(secret, requestBase64);

            return new PaymentRequestPublicData()
            {
                clientId = clientId,
                hmac = requestHmac,
                Data = requestBase64
            };
        }

        /// <summary>
        /// Handles the virtual POS return. The result stays at its defaults (false, empty GUIDs,
        /// the generic failure message) unless the signature checks out and a logged request with a
        /// form GUID matches RequestId. Only then are the form GUID, the form type and a
        /// status-specific message filled in.
        /// </summary>
        public PaymentResultData ValidatePaymentResponse(string clientId, string hmac, string data)
        {
            PaymentResultData paymentResult = new PaymentResultData()
            {
                result = false,
                applicationGuid = System.Guid.Empty,
                message = "Не успешно плащане",
                FormTypeGuid = System.Guid.Empty
            };

            // Message used only for the two paid statuses.
            var successMessage = "Заплатено от заявителя чрез Виртуален ПОС терминал";

            try
            {
                PaymentResponseVPost response;
                // Invalid Base64 throws FormatException here; the catch below turns it into the
                // default result.
                var responseBase64 = Convert.FromBase64String(data);
                string decodedString = System.Text.Encoding.UTF8.GetString(responseBase64);
                response = JsonConvert.DeserializeObject<PaymentResponseVPost>(decodedString);

                // The HMAC is recomputed over the Data string exactly as received, the same way
                // outbound requests are signed. Any re-encoding of data between the gateway and
                // this method makes the comparison fail.
                var calculatedHmac = CalculateHmac(WebConfigurationManager.AppSettings["EPaymentsSecretKey"], data);

                if (calculatedHmac == hmac)
                {
                    // Takes the first log row for this request id that carries a form GUID; rows
                    // written by GetPaymentsById and the other helpers have no GUID and are
                    // skipped.
                    tbl_PaymentLog paymentPVOS = db.tbl_PaymentLog.Where(x => x.AcceptedPaymentRequestID == response.RequestId && x.AISPaymentId != null).FirstOrDefault();

                    if (paymentPVOS != null)
                    {
                        // The decoded callback is logged against the same request id and form
                        // GUID, with no request data and no service id.
                        LogPaymentRequest(null, decodedString, response.RequestId, paymentPVOS.AISPaymentId);

                        // Find uses the GUID from the log row; the form is expected to still exist
                        // when the callback arrives.
                        var application = db.tbl_ApplicationForm.Find(paymentPVOS.AISPaymentId);

                        paymentResult.applicationGuid = paymentPVOS.AISPaymentId.Value;
                        paymentResult.FormTypeGuid = application.FormTypeGUID;

                        // Status is compared case-insensitively, and both Success and
                        // RequestIsPaid count as paid. A null Status throws here, after the
                        // callback has already been logged, and the catch returns the default
                        // result.
                        if (response.Status.ToLower() == "Success".ToLower() ||
                            response.Status.ToLower() == "RequestIsPaid".ToLower())
                        {
                            paymentResult.result = true;
                            paymentResult.message = successMessage;
                        }
                        else if (response.Status.ToLower() == "FAILURE".ToLower())
                        {
                            paymentResult.message = "Неуспешно плащане - електронни плащания.";
                        }
                        else if (response.Status.ToLower() == "CANCELEDBYUSER".ToLower())
                        {
                            paymentResult.message = "Отказано от потребителя - електронни плащания.";
                        }
                        else
                        {
                            // Any other status explicitly stays unpaid with the generic failure
                            // message.
                            paymentResult.result = false;
                            paymentResult.message = "Неуспешно плащане";
                        }

                        return paymentResult;
                    }
                }

                // Reached on an HMAC mismatch or when no logged request matches; the caller gets
                // the defaults.
                return paymentResult;
            }
            catch (Exception ex)
            {
                // Any failure (decoding, JSON, database or logging) ends in the default unpaid
                // result instead of an exception.
                return paymentResult;
            }
        }

        /// <summary>
        /// Handles the gateway's status notifications. It uses the same signature check and the
        /// same log lookup as ValidatePaymentResponse, but matches on Id and maps a larger set of
        /// statuses.
        /// </summary>
        public PaymentResultData GetPaymentAsNotification(string clientId, string hmac, string data)
        {
            PaymentResultData paymentResult = new PaymentResultData()
            {
                result = false,
                applicationGuid = System.Guid.Empty,
                message = "Неуспешно плащане",
                FormTypeGuid = System.Guid.Empty
            };

            try
            {
                PaymentResponseNotify response;
                var responseBase64 = Convert.FromBase64String(data);
                string decodedString = System.Text.Encoding.UTF8.GetString(responseBase64);
                response = JsonConvert.DeserializeObject<PaymentResponseNotify>(decodedString);

                var calculatedHmac = CalculateHmac(WebConfigurationManager.AppSettings["EPaymentsSecretKey"], data);

                if (calculatedHmac == hmac)
                {
                    tbl_PaymentLog paymentNotification = db.tbl_PaymentLog.Where(x => x.AcceptedPaymentRequestID == response.Id && x.AISPaymentId != null).FirstOrDefault();

                    if (paymentNotification != null)
                    {
                        // Only ChangeTime, Id and Status are re-serialized for the log; any other
                        // fields in the notification are dropped.
                        var responseForLogData = JsonConvert.SerializeObject(new { ChangeTime = response.ChangeTime, Id = response.Id, Status = response.Status });
                        LogPaymentRequest(null, responseForLogData, response.Id, paymentNotification.AISPaymentId);

                        // Here the form type is read from the form before the GUID is copied; a
                        // missing form throws, and the catch returns defaults with applicationGuid
                        // still empty.
                        var application = db.tbl_ApplicationForm.Find(paymentNotification.AISPaymentId);
                        paymentResult.FormTypeGuid = application.FormTypeGUID;
                        paymentResult.applicationGuid = paymentNotification.AISPaymentId.Value;

                        // PAID and AUTHORIZED set result to true. PENDING gets the same message as
                        // AUTHORIZED but leaves result false, so callers must go by result, not by
                        // the text.
                        if (response.Status.ToLower() == "PAID".ToLower())
                        {
                            paymentResult.result = true;
                            paymentResult.message = "Плащането е получено по сметката на Министерство на правосъдието - електронни плащания.";
                        }
                        else if (response.Status.ToLower() == "AUTHORIZED".ToLower())
                        {
                            paymentResult.result = true;
                            paymentResult.message = "Получена е авторизация от виртуалния ПОС терминал - електронни плащания.";
                        }
                        else if (response.Status.ToLower() == "PENDING".ToLower())
                        {
                            paymentResult.message = "Получена е авторизация от виртуалния ПОС терминал - електронни плащания.";
                        }
                        else if (response.Status.ToLower() == "EXPIRED".ToLower())
                        {
                            paymentResult.message = "Заявката за плащане е изтекла - електронни плащания.";
                        }
                        else if (response.Status.ToLower() == "CANCELED".ToLower())
                        {
                            paymentResult.message = "Заявката за плащане е отказана от потребителя - електронни плащания.";
                        }
                        else if (response.Status.ToLower() == "SUSPENDED".ToLower())
                        {
                            paymentResult.message = "Заявката за плащане е отказана от АИС - електронни плащания.";
                        }
                        else if (response.Status.ToLower() == "ORDERED".ToLower())
                        {
                            paymentResult.message = "Плащането е наредено - електронни плащания.";
                        }
                        else
                        {
                            // An unrecognised status leaves result false and clears the message to
                            // null, unlike ValidatePaymentResponse, which keeps a text.
                            paymentResult.message = null;
                        }

                        return paymentResult;
                    }
                }

                // Reached on an HMAC mismatch or when no logged request matches Id.
                return paymentResult;
            }
            catch (Exception ex)
            {
                // As in ValidatePaymentResponse, every exception is swallowed and the default
                // result is returned.
                return paymentResult;
            }
        }
    }
}
