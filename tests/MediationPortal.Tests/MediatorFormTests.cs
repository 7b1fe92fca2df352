/*
 * Drives the mediator forms end to end over HTTP: filing, payment, approval and execution into the
 * register, then changes to and removal of a registered mediator, a correction request and
 * certificate delivery. Register and RegisteredMediator build the common starting state. ChangeOf
 * turns a registered mediator's data into a new change form, and SendCertificate generates,
 * uploads and sends the certificate. Results are checked through the register search, the form
 * data and log, and the files the site stores under its mail, opendata and edelivery folders.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using MediationPortal.Services.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class MediatorFormTests
    {
        /// <summary>
        /// Extra filter fields sent with every mediator search, appended after the EGN filter.
        /// </summary>
        private const string Filters = "filters.MediatorFullAddress.Address=&filters.MediatorEducation.EducationDegreeGUID=00000000-0000-0000-0000-000000000000";
        private readonly SiteFixture site;

        public MediatorFormTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Files, pays and takes a registration to the register; returns the form's id.
        /// </summary>
        private string Register(HttpClient citizen, string egn, string employeesPhone = null)
        {
            JObject answer;
            var filed = Forms.FileMediator(citizen, egn, egn + "@example.bg", out answer);
            var form = (string)filed["GUID"];
            Forms.Pay(citizen, form);
            JObject modified = null;
            // When a phone is given, the filed data is loaded and its mobile phone replaced, so
            // approval carries this edited copy. Without a phone, null is passed and the form is
            // executed as filed.
            if (employeesPhone != null)
            {
                modified = (JObject)Forms.Data(citizen, "FormFiling/RegisterMediator/GetFormData?id=" + form);
                modified["ContactInfo"]["MobilePhone"] = employeesPhone;
            }
            Forms.ApproveAndExecute(site, "RegisterMediator", form, modified);
            return form;
        }

        private string SendCertificate(HttpClient staff, string form)
        {
            // Generates the document from the fixed template id, uploads it as a .docx, and sends
            // it with the upload's id. The returned id is the value later used as
            // certificateAccessToken in the mail and the download link.
            var document = staff.GetByteArrayAsync("FormFiling/RegisterMediator/GenerateDocument?docGuid=8aaa6aaf-dcf3-46d4-8abb-7a96a4e923b8&formGuid=" + form).Result;
            var file = new ByteArrayContent(document);
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            var certificate = (string)JObject.Parse(staff.PostAsync("AttachedDocument/UploadFile", new MultipartFormDataContent { { file, "file", "certificate.docx" } }).Result.Content.ReadAsStringAsync().Result)["ResultData"];
            Assert.Equal("Успешно изпратено удостоверение", (string)Forms.Json(staff, "FormFiling/RegisterMediator/SendCertificate?formGuid=" + form + "&certificateGuid=" + certificate)["Message"]);
            return certificate;
        }

        [Fact]
        public void RegistrationGoesFromFilingToTheRegisterAndTheCertificateByMail()
        {
            var egn = SiteFixture.NewEgn();
            var citizen = site.SignIn("Тест Тестов Тестов", egn + "@example.bg", egn);
            var incomplete = Forms.Mediator(citizen, egn, egn + "@example.bg");
            // With the document list emptied, preregistration is refused, and one of the
            // additional messages asks for attachments ("Прикачете").
            incomplete["Documents"] = new JArray();
            var refused = Forms.Json(citizen, "FormFiling/RegisterMediator/PreregisterForm", new { form = incomplete });
            Assert.Contains(refused["AdditionalMessages"], m => ((string)m).StartsWith("Прикачете"));

            // The phone is set by staff at approval, so the check on the stored form data below
            // proves that edit was kept.
            var form = Register(citizen, egn, "0877 111 222");
            Assert.Contains(Forms.Data(citizen, "FormFiling/RegisterMediator/GetApplicationFormLog?id=" + form), l => (string)l["ActionTypeName"] == "Execution");
            Assert.Equal("0877 111 222", (string)Forms.Data(citizen, "FormFiling/RegisterMediator/GetFormData?id=" + form)["ContactInfo"]["MobilePhone"]);
            Assert.Contains("<dd>" + egn + "</dd>", citizen.GetStringAsync("FormFiling/RegisterMediator/PrintForm/" + form).Result);
            var staff = site.SignIn("Стефан Колев Георгиев", "registers@mediation.local", "7304040047");
            // Single requires exactly one register entry for this EGN.
            var found = Forms.Data(staff, "Register/Mediators/SearchMediators?page=1&perpage=10&filters.EGN=" + egn + "&" + Filters)["Data"].Single();
            Assert.Equal("Вписан", (string)found["StatusName"]);
            Assert.Equal("Изпълнено", (string)Forms.Data(citizen, "FormFiling/RegisterMediator/GetFormData?id=" + form)["FormStatusName"]);
            // Polls up to 20 times at 500 ms, about 10 seconds, until an opendata file contains
            // the new registration number. The assertion below runs whether or not that happened.
            for (var i = 0; i < 20 && !Directory.GetFiles(SiteFixture.Stored("opendata")).Any(f => File.ReadAllText(f).Contains((string)found["RegistrationNumber"])); i++) System.Threading.Thread.Sleep(500);
            // The expected minister order text is built from the first 8 characters of the form's
            // GUID.
            Assert.Contains(Directory.GetFiles(SiteFixture.Stored("opendata")), f => File.ReadAllText(f).Contains("\"MinisterOrder\":\"Заповед № " + form.Substring(0, 8) + "\""));

            var certificate = SendCertificate(staff, form);
            // The mail to the citizen must carry the certificate's upload id as the access token.
            Assert.Contains(Directory.GetFiles(SiteFixture.Stored("mail")), f => File.ReadAllText(f).Contains("To: " + egn + "@example.bg") && SiteFixture.MailBody(f).Contains("certificateAccessToken=" + certificate));
            // The download is made through the fixture's shared client, not the citizen's, so the
            // form id and token in the URL are what is checked.
            var download = site.Client.GetAsync("FormFiling/RegisterMediator/DownloadMediatorCertificate?formGUID=" + form + "&certificateAccessToken=" + certificate).Result;
            Assert.Equal(HttpStatusCode.OK, download.StatusCode);
        }

        /// <summary>
        /// A mediator registered by a new citizen, whose client is returned; the mediator's id comes back.
        /// </summary>
        private string RegisteredMediator(out HttpClient citizen)
        {
            var egn = SiteFixture.NewEgn();
            citizen = site.SignIn("Тест Тестов Тестов", egn + "@example.bg", egn);
            Register(citizen, egn);
            // The mediator's id is found by searching the register for the EGN through the shared
            // client.
            return (string)Forms.Data(site.Client, "Register/Mediators/SearchMediators?page=1&perpage=10&filters.EGN=" + egn + "&" + Filters)["Data"].Single()["MediatorGUID"];
        }

        /// <summary>
        /// Loads the mediator's current data as a new form. A new GUID makes it a separate filing,
        /// ModifiedMediatorGuid ties it to the mediator, and the numbers are cleared for the portal
        /// to assign. The documents are replaced by the attachments Forms.Attachments gives for
        /// that controller.
        /// </summary>
        private JObject ChangeOf(HttpClient citizen, string controller, string mediator)
        {
            var form = (JObject)Forms.Data(citizen, "FormFiling/" + controller + "/GetMediatorData?id=" + mediator);
            form["GUID"] = Guid.NewGuid();
            form["ModifiedMediatorGuid"] = mediator;
            form["InternalNumber"] = null;
            form["IncomingNumber"] = null;
            form["Documents"] = Forms.Attachments(citizen, controller);
            return form;
        }

        [Fact]
        public void RegisteredMediatorIsModified()
        {
            HttpClient citizen;
            var mediator = RegisteredMediator(out citizen);
            var form = ChangeOf(citizen, "ModifyMediator", mediator);
            // Using the time makes the phone differ between runs, for example 14:03:09 gives "0877
            // 140309", so finding it in the export shows this change was applied.
            var phone = "0877 " + DateTime.Now.ToString("HHmmss");
            form["ContactInfo"]["MobilePhone"] = phone;

            Forms.Data(citizen, "FormFiling/ModifyMediator/RegisterForm", new { form });
            Forms.ApproveAndExecute(site, "ModifyMediator", (string)form["GUID"]);
            Assert.Contains(phone, site.Client.GetStringAsync("Register/Mediators/ExportMediatorsToJsonDATA").Result);
        }

        [Fact]
        public void RegisteredMediatorIsRemoved()
        {
            HttpClient citizen;
            var mediator = RegisteredMediator(out citizen);
            var form = ChangeOf(citizen, "CancelMediator", mediator);

            Forms.Data(citizen, "FormFiling/CancelMediator/RegisterForm", new { form });
            Forms.ApproveAndExecute(site, "CancelMediator", (string)form["GUID"]);
            Assert.Equal("Отписан", (string)Forms.Data(site.Client, "Register/Mediators/GetMediatorDetails?id=" + mediator)["StatusName"]);
        }

        [Fact]
        public void ProcedureAskedForCorrectionIsCancelledOnlyAfterFourteenDays()
        {
            var egn = SiteFixture.NewEgn();
            var citizen = site.SignIn("Тест Тестов Тестов", egn + "@example.bg", egn);
            JObject answer;
            var form = (string)Forms.FileMediator(citizen, egn, egn + "@example.bg", out answer)["GUID"];
            Forms.Pay(citizen, form);
            // Cancelling a paid form that was never sent back for correction is refused as being
            // in the wrong status.
            Assert.Contains("не е в статус", (string)Forms.Json(citizen, "FormFiling/RegisterMediator/CancelProcedure?formGuid=" + form + "&actionMessage=x")["Message"]);

            // An employee asks for correction, which moves the form to "За корекция".
            Forms.Data(site.SignIn("Георги Петров Стоянов", "employee@mediation.local", "7102020023"), "FormFiling/RegisterMediator/RequestCorrectingForm?actionMessage=" + WebUtility.UrlEncode("Липсва диплома") + "&formGuid=" + form);
            Assert.Equal("За корекция", (string)Forms.Data(citizen, "FormFiling/RegisterMediator/GetFormData?id=" + form)["FormStatusName"]);
            // Cancelling before the 14 days run out is refused, and the status check after it
            // shows the form unchanged.
            var early = Forms.Json(citizen, "FormFiling/RegisterMediator/CancelProcedure?formGuid=" + form + "&actionMessage=" + WebUtility.UrlEncode("Отказвам се"));
            Assert.Contains("до изтичане на 14 дневния срок", (string)early["Message"]);
            Assert.Equal("За корекция", (string)Forms.Data(citizen, "FormFiling/RegisterMediator/GetFormData?id=" + form)["FormStatusName"]);
        }

        [Fact]
        public void CertificateGoesThroughEDeliveryToAPersonWithAProfile()
        {
            var egn = SiteFixture.NewEgn();
            // The folder is created first because AppendAllText fails on a missing directory.
            // Listing the EGN in profiles.txt gives this person a profile, so the certificate goes
            // through e-delivery.
            Directory.CreateDirectory(SiteFixture.Stored("edelivery"));
            File.AppendAllText(Path.Combine(SiteFixture.Stored("edelivery"), "profiles.txt"), egn + "\n");
            var form = Register(site.SignIn("Тест Тестов Тестов", egn + "@example.bg", egn), egn);

            SendCertificate(site.SignIn("Стефан Колев Георгиев", "registers@mediation.local", "7304040047"), form);
            using (var db = new MediationPortalEntitiesLoggable())
            {
                // The e-delivery message id saved on the form names the stored XML file, which
                // ends in "-<id>.xml" and must contain the EGN.
                var message = db.tbl_ApplicationForm.Find(Guid.Parse(form)).EDeliveryMessageId;
                Assert.Contains(Directory.GetFiles(SiteFixture.Stored("edelivery")), f => f.EndsWith("-" + message + ".xml") && File.ReadAllText(f).Contains(egn));
            }
        }
    }
}
