using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MediationPortal.Tests
{
    /// <summary>
    /// Fills in forms through the site as the browser's scripts do: the lists from MetaData and the registers,
    /// the required attachments uploaded, then the form posted as JSON.
    /// </summary>
    public static class Forms
    {
        /// <summary>
        /// Files a complete mediator registration up to the payment step and returns the form and the answer.
        /// </summary>
        public static JObject FileMediator(HttpClient client, string egn, string email, out JObject answer, string incomingNumber = null)
        {
            var form = Mediator(client, egn, email);
            form["IncomingNumber"] = incomingNumber;
            answer = Json(client, "FormFiling/RegisterMediator/PreregisterForm", new { form });
            return form;
        }

        /// <summary>
        /// The ResultData of an OperationResult that must have succeeded.
        /// </summary>
        public static JToken Data(HttpClient client, string url, object body = null)
        {
            var result = Json(client, url, body);
            Xunit.Assert.Equal(1, (int)result["Type"]);
            return result["ResultData"];
        }

        public static JObject Json(HttpClient client, string url, object body = null)
        {
            var response = body == null ? client.GetAsync(url).Result
                : client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        private static string First(HttpClient client, string url, string value = null)
        {
            return (string)((JArray)Json(client, url)["ResultData"]).First(x => value == null || (string)x["Value"] == value)["Key"];
        }

        public static JObject Address(HttpClient client, string district)
        {
            var districtGuid = First(client, "api/MetaData/GetDistricts", district);
            var municipality = First(client, "api/MetaData/GetMunicipalities?districtGUID=" + districtGuid);
            return JObject.FromObject(new
            {
                CountryGUID = "9e215f1e-7812-4123-ac40-4ec0335b1739",
                DistrictGUID = districtGuid,
                MunicipalityGUID = municipality,
                SettlementGUID = First(client, "api/MetaData/GetSettlements?municipalityGUID=" + municipality),
                Address = "ул. Тестова 1"
            });
        }

        /// <summary>
        /// Uploads a small file for each attachment type the form requires and returns the documents.
        /// </summary>
        public static JArray Attachments(HttpClient client, string controller)
        {
            var documents = new JArray();
            foreach (var type in (JArray)Json(client, "FormFiling/" + controller + "/GetRequiredAttachmentTypes")["ResultData"])
            {
                var content = new MultipartFormDataContent();
                content.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("%PDF-1.4 " + type["AttachmentTypeName"])), "file", "document.pdf");
                var upload = JObject.Parse(client.PostAsync("AttachedDocument/UploadFile", content).Result.Content.ReadAsStringAsync().Result);
                documents.Add(JObject.FromObject(new { GUID = (string)upload["ResultData"], AttachedDocumentTypeGUID = (string)type["AttachedDocumentTypeGUID"] }));
            }
            return documents;
        }

        /// <summary>
        /// A complete registration form of a mediator for the signed-in citizen.
        /// </summary>
        public static JObject Mediator(HttpClient client, string egn, string email)
        {
            var field = First(client, "api/MetaData/GetEducationFields");
            var address = Address(client, "Варна");
            return JObject.FromObject(new
            {
                GUID = Guid.NewGuid(),
                PersonInfo = new { FirstName = "Тест", MiddleName = "Тестов", LastName = "Тестов", EGN = egn },
                PermanentAddress = address,
                CurrentAddress = address,
                MailingAddress = address,
                ContactInfo = new { MobilePhone = "0888000000", Email = email },
                TrainingOrganizationGUID = First(client, "Register/Mediators/GetOrganizations"),
                Educations = new[] { new { EducationDegreeGUID = First(client, "api/MetaData/GetEducationDegrees"), EducationFieldGUID = field, ProfessionalDirectionGUID = First(client, "api/MetaData/GetProfessionalDirectionsFiltered?educationFieldGUID=" + field) } },
                Professions = new[] { First(client, "api/MetaData/GetProfessions") },
                Citizenships = new[] { First(client, "api/MetaData/GetCitizenships") },
                ForeignLanguages = new string[0],
                Specializations = new[] { First(client, "api/MetaData/GetSpecializations") },
                OrganizationMemberships = new string[0],
                AdditionalQualifications = new string[0],
                Documents = Attachments(client, "RegisterMediator")
            });
        }
    }
}
