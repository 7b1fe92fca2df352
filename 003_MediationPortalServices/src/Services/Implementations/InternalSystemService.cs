/*
 * Every public call ends in Send, which attaches a bearer token from Token, sends to a path under
 * the configured base URL and returns the response body as text. Token reads the newest valid row
 * of tbl_InternalSystemAccessTokens and calls RenewToken first when there is none or less than a
 * minute remains. A 401 answer triggers one more renewal and one retry. The correspondent calls
 * rebuild the applicant from the form's stored XML through Applicant, and CreateCorrespondent also
 * resolves the registry's location ids before posting. One database context serves both token
 * storage and the form look-ups.
 */
using MediationPortal.RegisterData;
using MediationPortal.Services.Enums;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.Enums;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.InternalSystem;
using MediationPortal.Services.Models.Others.Correspondent;
using MediationPortal.Services.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web.Configuration;
using System.Xml.Serialization;

namespace MediationPortal.Services.Services.Implementations
{
    /// <summary>
    /// Client of the internal document registry (REST/JSON). Each method returns the registry's answer as
    /// it came. Calls carry a bearer token kept in tbl_InternalSystemAccessTokens and renewed when it has
    /// expired or the registry refuses it.
    /// </summary>
    public class InternalSystemService : IInternalSystemService
    {
        /// <summary>
        /// These are read once, when the class is first used. Paths are appended straight to URL,
        /// so it must end with a slash for "token" and "docs" to land under it.
        /// </summary>
        private static string URL = WebConfigurationManager.AppSettings["InternalSystemUrl"];
        private static string USERNAME = WebConfigurationManager.AppSettings["InternalSystemUsername"];
        private static string PASSWORD = WebConfigurationManager.AppSettings["InternalSystemPassword"];

        /// <summary>
        /// RenewToken's SaveChanges also writes any other pending changes tracked by this same
        /// context.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;

        public InternalSystemService(MediationPortalEntitiesLoggable database)
        {
            this.db = database;
        }

        public Task<string> CheckCorrespondent(Guid guid)
        {
            string country, settlement;
            // Only the Uin is sent. For a person it is the masked form, so a stored EGN 8501011234
            // is looked up as 850101****.
            return Send(HttpMethod.Get, "correspondents/check?uin=" + WebUtility.UrlEncode(Applicant(guid, out country, out settlement).Uin));
        }

        public Task<string> GetCorrespondent(Guid guid)
        {
            string country, settlement;
            return Send(HttpMethod.Get, "correspondents?uin=" + WebUtility.UrlEncode(Applicant(guid, out country, out settlement).Uin));
        }

        /// <summary>
        /// Registers the applicant of the form as a correspondent, with a contact at the form's mailing
        /// address; the registry's own ids of the country and the settlement are looked up first.
        /// </summary>
        public async Task<string> CreateCorrespondent(Guid guid)
        {
            string countryCode, settlementCode;
            var correspondent = Applicant(guid, out countryCode, out settlementCode);
            var contact = correspondent.CorrespondentContacts.First();
            // When the registry returns no country for the code, FirstOrDefault leaves CountryId
            // null rather than throwing.
            var country = JsonConvert.DeserializeObject<CountryResponseModel>(await Send(HttpMethod.Get, "nomenclatures/countries?code=" + WebUtility.UrlEncode(countryCode)));
            contact.CountryId = country.result.Select(c => (int?)c.countryId).FirstOrDefault();
            // A form with no settlement skips the second look-up and leaves the settlement,
            // municipality and district ids unset.
            if (settlementCode != null)
            {
                var settlement = JsonConvert.DeserializeObject<SettlementResponseModel>(await Send(HttpMethod.Get, "nomenclatures/settlements?code=" + WebUtility.UrlEncode(settlementCode))).result.FirstOrDefault();
                contact.SettlementId = settlement?.settlementId;
                contact.MunicipalityId = settlement?.municipalityId;
                contact.DistrictId = settlement?.districtId;
            }
            // The correspondent, with the ids just filled into its contact, is serialized to JSON
            // as the request body.
            return await Send(HttpMethod.Post, "correspondents", correspondent);
        }

        /// <summary>
        /// An incoming document for the form, from its applicant, with the form's attachments.
        /// </summary>
        public Task<string> CreateDocument(tbl_ApplicationForm applicationForm = null, int correspondentId = 0)
        {
            var document = new DocCreation
            {
                Receivedoriginalstate = ReceivedOriginalState.ReceivedOriginal,
                Docsourcetypeid = 1,
                Doctypeid = 1,
                Registration = new RegistrationDTO { Docregistrationtype = DocRegistrationType.ByDocType },
                Correspondents = new List<DocCorrespondents>(),
                Incomingemailattachments = new List<Attachments>()
            };
            // Zero means no correspondent, so the document is created with an empty correspondent
            // list.
            if (correspondentId != 0)
            {
                document.Correspondents.Add(new DocCorrespondents { CorrespondentId = correspondentId, DocCorrespondentType = InternalSystemDocCorrespondentType.Applicant });
            }
            if (applicationForm != null)
            {
                // The subject is the form type's name, a space and the internal number. Find
                // returns null for an unknown form type, and reading Name then throws.
                document.Docsubject = db.nom_ApplicationFormType.Find(applicationForm.FormTypeGUID).Name + " " + applicationForm.InternalNumber;
                // ToList finishes the attachment query before the loop calls Find, so no data
                // reader stays open during the inner queries.
                foreach (var attachment in db.tbl_ApplicationFormAttachment.Where(x => x.ApplicationFormGUID == applicationForm.GUID).Select(x => x.tbl_AttachedDocument).ToList())
                {
                    // Json.NET writes the byte array as a base64 string, so the request is about a
                    // third larger than the files themselves.
                    document.Incomingemailattachments.Add(new Attachments { Name = attachment.FileName, Mimetype = attachment.ContentMimeType, Content = db.tbl_AttachedDocumentContent.Find(attachment.GUID).Blob });
                }
            }
            return Send(HttpMethod.Post, "docs", document);
        }

        /// <summary>
        /// The document's id, or the literal null when the registry knows no such number.
        /// </summary>
        public Task<string> GetDocumentIDByRegistrationNumber(string registerNumber)
        {
            return Send(HttpMethod.Get, "docs/byRegUri?regUri=" + WebUtility.UrlEncode(registerNumber));
        }

        public Task<string> GetDocumentByDocId(string docId)
        {
            return Send(HttpMethod.Get, "docs/" + WebUtility.UrlEncode(docId));
        }

        /// <summary>
        /// Asks the registry for a new token with the credentials from settings; the earlier tokens stop
        /// being used.
        /// </summary>
        public async Task<string> RenewToken()
        {
            using (var client = new HttpClient())
            {
                // The token request is form-encoded, not JSON, and goes out with no bearer header,
                // so it does not depend on any stored token.
                var response = await client.PostAsync(URL + "token", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "password" }, { "username", USERNAME }, { "password", PASSWORD }
                }));
                var answer = await response.Content.ReadAsStringAsync();
                // The status is checked only after the body is read. On failure,
                // HttpRequestException is thrown and the stored tokens stay as they were.
                response.EnsureSuccessStatusCode();
                // The anonymous object only gives the shape. A field missing from the answer
                // leaves an empty token or zero seconds, and zero seconds makes Token renew again
                // on its next call.
                var token = JsonConvert.DeserializeAnonymousType(answer, new { access_token = "", expires_in = 0 });
                // The older rows are marked invalid and the new row is added in the same
                // SaveChanges, so the newest valid row that Token picks is the one just added.
                foreach (var old in db.tbl_InternalSystemAccessTokens.Where(x => x.IsValid).ToList())
                {
                    old.IsValid = false;
                }
                db.tbl_InternalSystemAccessTokens.Add(new tbl_InternalSystemAccessTokens
                {
                    GUID = Guid.NewGuid(),
                    Token = token.access_token,
                    DateCreated = DateTime.UtcNow,
                    ExpiresIn = token.expires_in,
                    IsValid = true
                });
                db.SaveChanges();
                return answer;
            }
        }

        private async Task<string> Token()
        {
            var token = db.tbl_InternalSystemAccessTokens.Where(x => x.IsValid).OrderByDescending(x => x.DateCreated).FirstOrDefault();
            // The token is renewed a minute early. For example, a token created at 10:00:00 with
            // expires_in 3600 is replaced from 10:59:00 on.
            if (token == null || token.DateCreated.AddSeconds(token.ExpiresIn) <= DateTime.UtcNow.AddMinutes(1))
            {
                await RenewToken();
                // First is used, not FirstOrDefault, because RenewToken has just saved a valid
                // row.
                token = db.tbl_InternalSystemAccessTokens.Where(x => x.IsValid).OrderByDescending(x => x.DateCreated).First();
            }
            return token.Token;
        }

        /// <summary>
        /// The renewed flag limits the retry to one, so a second 401 reaches the error branch
        /// instead of looping.
        /// </summary>
        private async Task<string> Send(HttpMethod method, string path, object body = null, bool renewed = false)
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(method, URL + path);
                // Token may call RenewToken before this request goes out.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await Token());
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                var response = await client.SendAsync(request);
                if (response.StatusCode == HttpStatusCode.Unauthorized && !renewed)
                {
                    await RenewToken();
                    // The retry builds a new HttpRequestMessage, since one message cannot be sent
                    // twice, and it serializes the body again.
                    return await Send(method, path, body, true);
                }
                var answer = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    // Any other non-success status, including a 401 after renewal, becomes a
                    // BusinessException carrying the registry's answer text.
                    throw new BusinessException("Грешка от деловодната система: " + answer);
                }
                return answer;
            }
        }

        /// <summary>
        /// The applicant of a form as a correspondent: a person for the mediator forms, known by the first
        /// six digits of the EGN and four stars, or a legal entity known by its EIK. The codes of the
        /// mailing address's country (NUTS) and settlement (EKATTE) come out for the registry's look-ups.
        /// </summary>
        private Correspondent Applicant(Guid formGuid, out string countryCode, out string settlementCode)
        {
            var form = db.tbl_ApplicationForm.Find(formGuid);
            // Only these six form types are known. Any other FormTypeGUID makes the dictionary
            // lookup throw KeyNotFoundException.
            var types = new Dictionary<Guid, Type>
            {
                { BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm, typeof(RegisterMediatorForm) },
                { BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm, typeof(ModifyMediatorForm) },
                { BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm, typeof(CancelMediatorForm) },
                { BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm, typeof(RegisterOrganizationForm) },
                { BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm, typeof(ModifyOrganizationForm) },
                { BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm, typeof(CancelOrganizationForm) }
            };
            // dynamic lets one code path read members by name from six unrelated types. A type
            // that lacks a member read below fails only at run time.
            dynamic content = new XmlSerializer(types[form.FormTypeGUID]).Deserialize(new StringReader(form.FormXML));
            var correspondent = new Correspondent();
            Contact contactInfo;
            if (content is RegisterOrganizationForm || content is ModifyOrganizationForm || content is CancelOrganizationForm)
            {
                correspondent.CorrespondentType = CorrespondentType.LegalEntity;
                correspondent.Uin = content.OrganizationEIK;
                correspondent.Name = content.OrganizationName;
                contactInfo = content.OrganizationContact;
            }
            else
            {
                Person person = content.PersonInfo;
                correspondent.CorrespondentType = CorrespondentType.BulgarianCitizen;
                // This keeps the first six characters and masks the rest, so 8501011234 becomes
                // 850101****. An EGN shorter than six characters throws here.
                correspondent.Uin = person.EGN.Substring(0, 6) + "****";
                correspondent.FirstName = person.FirstName;
                correspondent.MiddleName = person.MiddleName;
                correspondent.LastName = person.LastName;
                // A null MiddleName leaves two spaces between the first and last names.
                correspondent.Name = person.FirstName + " " + person.MiddleName + " " + person.LastName;
                contactInfo = content.ContactInfo;
            }
            correspondent.Search = correspondent.Name;
            FullAddress address = content.MailingAddress;
            correspondent.CorrespondentContacts.Add(new CorrespondentContact
            {
                Name = correspondent.Name,
                Email = contactInfo?.Email,
                Phone = contactInfo?.MobilePhone ?? contactInfo?.LandlinePhone,
                Address = address?.Address,
                IsActive = true
            });
            // A missing country defaults to BG without a database read. A missing settlement gives
            // null, which tells CreateCorrespondent to skip its settlement look-up.
            countryCode = address?.CountryGUID == null ? "BG" : db.nom_Country.Find(address.CountryGUID).NutsCode;
            settlementCode = address?.SettlementGUID == null ? null : db.nom_Settlement.Find(address.SettlementGUID).LauCode;
            return correspondent;
        }
    }
}
