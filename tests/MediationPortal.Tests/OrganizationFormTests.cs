/*
 * Drives training-organization forms end to end: rejected and unpaid filings, registration through
 * payment and review, then a change and a removal. Register files, pays and approves a new
 * organization, and has both reviewers load the form first. It returns the register id and passes
 * back the citizen's client and EIK. ChangeOf builds a change form from the registered data, and
 * each test sets the controller-specific link field itself. Results are checked through the
 * register search, details, JSON export, form revisions, mail files and the generated .docx.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class OrganizationFormTests
    {
        private readonly SiteFixture site;

        public OrganizationFormTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Single requires exactly one register entry for the EIK, so a missing or duplicated
        /// registration fails here.
        /// </summary>
        private JToken Registered(string eik)
        {
            return Forms.Data(site.Client, "Register/TrainingOrganizations/SearchTrainingOrganizations?page=1&perpage=10&filters.OrgFullAddress.Address=&filters.EIK=" + eik)["Data"].Single();
        }

        /// <summary>
        /// A training organization registered by a new citizen, whose client is returned.
        /// </summary>
        private string Register(out HttpClient citizen, out string eik)
        {
            var egn = SiteFixture.NewEgn();
            citizen = site.SignIn("Тест Тестов Тестов", egn + "@example.bg", egn);
            eik = Forms.NewEik();
            // The name contains "&" so the generated document check can see that it is escaped.
            var form = Forms.Organization(citizen, eik, "Обучаваща организация & Ко " + eik);
            Forms.Data(citizen, "FormFiling/RegisterTrainingOrganization/PreregisterForm", new { form });
            Forms.Pay(citizen, (string)form["GUID"], "RegisterTrainingOrganization");
            // Each reviewer loads the form before approval, and must see the filed EIK.
            foreach (var reviewer in Reviewers())
            {
                Assert.Equal(eik, (string)Forms.Data(reviewer, "FormFiling/RegisterTrainingOrganization/GetFormData?id=" + form["GUID"])["OrganizationEIK"]);
            }
            Forms.ApproveAndExecute(site, "RegisterTrainingOrganization", (string)form["GUID"]);
            return (string)Registered(eik)["TrainingOrganizationGUID"];
        }

        /// <summary>
        /// The reviewing employee and the minister, who load a form before they approve it.
        /// </summary>
        private HttpClient[] Reviewers()
        {
            return new[] { site.SignIn("Георги Петров Стоянов", "employee@mediation.local", "7102020023"), site.SignIn("Елена Димитрова Николова", "minister@mediation.local", "7203030035") };
        }

        private JObject ChangeOf(HttpClient citizen, string controller, string organization)
        {
            // Loads the organization's data as a new form with a fresh GUID and cleared numbers.
            // The documents are replaced by the attachments for the controller. The link to the
            // organization is left to the caller, since its field name differs between the modify
            // and cancel forms.
            var form = (JObject)Forms.Data(citizen, "FormFiling/" + controller + "/GetOrganizationData?id=" + organization);
            form["GUID"] = Guid.NewGuid();
            form["InternalNumber"] = null;
            form["IncomingNumber"] = null;
            form["Documents"] = Forms.Attachments(citizen, controller);
            return form;
        }

        [Fact]
        public void OrganizationIsRegisteredFromFilingToTheRegister()
        {
            var egn = SiteFixture.NewEgn();
            var citizen = site.SignIn("Тест Тестов Тестов", egn + "@example.bg", egn);
            // "123456789" is refused as an invalid EIK.
            var invalid = Forms.Organization(citizen, "123456789", "Грешен ЕИК");
            Assert.Contains(Forms.Json(citizen, "FormFiling/RegisterTrainingOrganization/PreregisterForm", new { form = invalid })["AdditionalMessages"], m => (string)m == "Въведете валиден ЕИК");

            var unpaid = Forms.Organization(citizen, Forms.NewEik(), "Неплатена организация");
            Forms.Data(citizen, "FormFiling/RegisterTrainingOrganization/PreregisterForm", new { form = unpaid });
            // The employee records the payment as not made, so the form stays unpaid.
            Forms.Data(Reviewers()[0], "FormFiling/RegisterTrainingOrganization/SavePayment", new { form = new { GUID = unpaid["GUID"], IsPaid = false, PaymentDescription = "Очаква плащане" } });
            Assert.False(Forms.IsPaid(citizen, (string)unpaid["GUID"], "RegisterTrainingOrganization"));

            string eik;
            // The first citizen's client is kept, because Register replaces citizen with a new
            // one. It is used below to show that this client cannot open another person's form.
            var stranger = citizen;
            var organization = Register(out citizen, out eik);
            Assert.Equal("Одобрена", (string)Registered(eik)["StatusName"]);
            Assert.Equal("Фирмено дело " + eik, (string)Forms.Data(site.Client, "Register/TrainingOrganizations/GetTrainingOrganizationDetails?id=" + organization)["CourtRegistration"]);
            // In the export, the court registration must be followed directly by the minister
            // order field.
            Assert.Contains("\"CourtRegistration\":\"Фирмено дело " + eik + "\",\"MinisterOrder\":\"Заповед № ", site.Client.GetStringAsync("Register/TrainingOrganizations/ExportTrainingOrganizationsToJsonDATA").Result);

            var form = (string)Forms.Data(site.Client, "Register/TrainingOrganizations/GetTrainingOrganizationDetails?id=" + organization)["BasedOnFormGUID"];
            Assert.Equal("Нямате права да достъпвате това завление", (string)Forms.Json(stranger, "FormFiling/RegisterTrainingOrganization/GetApplicationForPaymentInstructionsForm?id=" + form)["Message"]);
            var document = Reviewers()[0].GetByteArrayAsync("FormFiling/RegisterTrainingOrganization/GenerateDocument?docGuid=8234db34-de59-4947-a51f-71b4c813cf88&formGuid=" + form).Result;
            // A .docx is a zip archive, and its text is in word/document.xml, where the "&" of the
            // name appears as "&amp;".
            using (var docx = new ZipArchive(new MemoryStream(document)))
            {
                Assert.Contains("организация Обучаваща организация &amp; Ко " + eik + ", ЕИК " + eik, new StreamReader(docx.GetEntry("word/document.xml").Open()).ReadToEnd());
            }
        }

        [Fact]
        public void RegisteredOrganizationIsModified()
        {
            HttpClient citizen;
            string eik;
            var organization = Register(out citizen, out eik);
            var form = ChangeOf(citizen, "ModifyTrainingOrganization", organization);
            form["ModifiedOrganizationGuid"] = organization;
            form["OrganizationName"] = "Преименувана организация " + eik;
            Assert.Equal("Фирмено дело " + eik, (string)form["CourtRegistration"]);

            Forms.Data(citizen, "FormFiling/ModifyTrainingOrganization/RegisterForm", new { form });
            // A deep copy is edited so that only the approval carries the new landline, and the
            // filed form keeps its own.
            var modified = (JObject)form.DeepClone();
            modified["OrganizationContact"]["LandlinePhone"] = "032 999 999";
            Forms.ApproveAndExecute(site, "ModifyTrainingOrganization", (string)form["GUID"], modified);
            Assert.Equal("Преименувана организация " + eik, (string)Registered(eik)["Name"]);
            // Both reviewers still see the landline as originally filed in the form revision,
            // although approval used an edited copy.
            foreach (var reviewer in Reviewers())
            {
                Assert.Equal("032 123 456", (string)Forms.Data(reviewer, "FormFiling/ModifyTrainingOrganization/GetFormRevision?id=" + form["GUID"])["OrganizationContact"]["LandlinePhone"]);
            }
        }

        [Fact]
        public void RegisteredOrganizationIsRemoved()
        {
            HttpClient citizen;
            string eik;
            var organization = Register(out citizen, out eik);
            var form = ChangeOf(citizen, "CancelTrainingOrganization", organization);
            form["CanceledOrganizationGuid"] = organization;
            // A fixed form status id is set before filing.
            form["FormStatusGUID"] = "014cbe0a-64fb-4d89-be04-891d4e3006dd";

            Forms.Data(citizen, "FormFiling/CancelTrainingOrganization/RegisterForm", new { form });
            // The internal number is read back to find the confirmation mail that quotes it.
            var number = (string)Forms.Data(citizen, "FormFiling/CancelTrainingOrganization/GetFormData?id=" + form["GUID"])["InternalNumber"];
            Assert.Contains(Directory.GetFiles(SiteFixture.Stored("mail")), f => SiteFixture.MailBody(f).Contains("Заявление №: " + number + " за отписване на обучителна организация беше успешно регистрирано"));
            Forms.ApproveAndExecute(site, "CancelTrainingOrganization", (string)form["GUID"]);
            // After execution the organization no longer appears in the register search.
            Assert.Empty(Forms.Data(site.Client, "Register/TrainingOrganizations/SearchTrainingOrganizations?page=1&perpage=10&filters.OrgFullAddress.Address=&filters.EIK=" + eik)["Data"]);
        }
    }
}
