using System;
using System.Linq;
using System.Net;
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
        /// A gateway message: the JSON in Base64 with its HMAC-SHA256 under the given secret.
        /// </summary>
        public static FormUrlEncodedContent Signed(string json, string clientIdName, string hmacName, string dataName, string secret = "mediation-portal-secret")
        {
            var data = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            var hmac = Convert.ToBase64String(new System.Security.Cryptography.HMACSHA256(Encoding.UTF8.GetBytes(secret)).ComputeHash(Encoding.UTF8.GetBytes(data)));
            return new FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string> { { clientIdName, "mediation-portal" }, { hmacName, hmac }, { dataName, data } });
        }

        public static bool IsPaid(HttpClient client, string form, string controller = "RegisterMediator")
        {
            return (bool)Json(client, "FormFiling/" + controller + "/GetFormData?id=" + form)["ResultData"]["IsPaid"];
        }

        /// <summary>
        /// Pays the form's fee at the gateway, as the payer would, and waits for the portal to hear of it.
        /// </summary>
        public static void Pay(HttpClient client, string form, string controller = "RegisterMediator")
        {
            var request = (string)Json(client, "FormFiling/" + controller + "/GetApplicationForPaymentInstructionsForm?id=" + form)["ResultData"]["Payment"]["PaymentCode"];
            new HttpClient().PostAsync("http://127.0.0.1:8091/api/paymentRequest/setStatusPaid",
                Signed("{\"PaymentRequestId\":\"" + request + "\",\"PaymentMethod\":1,\"PaymentDescription\":\"Платено\"}", "ClientId", "Hmac", "Data")).Wait();
            for (var i = 0; i < 40 && !IsPaid(client, form, controller); i++) System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// Takes a filed and paid form through the employee (who approves it as it is, or with the
        /// modifications given), the minister and the execution, each by its staff user.
        /// </summary>
        public static void ApproveAndExecute(SiteFixture site, string controller, string form, JObject modified = null)
        {
            var employee = site.SignIn("Георги Петров Стоянов", "employee@mediation.local", "7102020023");
            if (modified == null)
            {
                Data(employee, "FormFiling/" + controller + "/EmployeeApproveForm?actionMessage=OK&formGuid=" + form);
            }
            else
            {
                Data(employee, "FormFiling/" + controller + "/EmployeeApproveFormWithModifications", new { form = modified, actionMessage = "Поправено от служителя" });
            }
            Data(site.SignIn("Елена Димитрова Николова", "minister@mediation.local", "7203030035"), "FormFiling/" + controller + "/MinisterApproveForm?actionMessage=" + WebUtility.UrlEncode("Заповед № " + form.Substring(0, 8)) + "&certificateGuid=" + Guid.Empty + "&formGuid=" + form);
            Data(site.SignIn("Стефан Колев Георгиев", "registers@mediation.local", "7304040047"), "FormFiling/" + controller + "/ExecuteForm?formGuid=" + form);
        }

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
            Xunit.Assert.True((int)result["Type"] == 1, url + ": " + result["Message"] + " " + result["AdditionalMessages"]);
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
        /// A valid EIK (nine digits with the register's check digit) that no test used before, most likely.
        /// </summary>
        public static string NewEik()
        {
            var digits = new Random().Next(10000000, 99999999).ToString();
            int sum = 0, alternative = 0;
            for (var i = 0; i < 8; i++)
            {
                sum += (digits[i] - '0') * (i + 1);
                alternative += (digits[i] - '0') * (i + 3);
            }
            var check = sum % 11 != 10 ? sum % 11 : alternative % 11 % 10;
            return digits + check;
        }

        /// <summary>
        /// A complete registration form of a training organization.
        /// </summary>
        public static JObject Organization(HttpClient client, string eik, string name)
        {
            var address = Address(client, "Пловдив");
            return JObject.FromObject(new
            {
                GUID = Guid.NewGuid(),
                OrganizationName = name,
                OrganizationEIK = eik,
                CourtRegistration = "Фирмено дело " + eik,
                TrainingOrganizationGUID = Guid.NewGuid(),
                OrganizationRepresentatives = new[] { new { FirstName = "Тест", MiddleName = "Тестов", LastName = "Тестов", EGN = "" } },
                RegistrationAddress = address,
                MailingAddress = address,
                OrganizationContact = new { LandlinePhone = "032 123 456", Email = eik + "@example.bg" },
                Documents = Attachments(client, "RegisterTrainingOrganization")
            });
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
