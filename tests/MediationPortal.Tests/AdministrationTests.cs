/*
 * Drives the running portal over HTTP as several seeded users, each signed in through SiteFixture
 * by name, e-mail and EGN, and checks what each role may do with applications, public content,
 * mediator records and document templates. Forms.Data asserts success and returns ResultData,
 * while Forms.Json returns the raw OperationResult where a failure (Type 0) is expected. A role
 * without rights is expected to be redirected to /Home/Error, read from the Location header, so
 * the signed-in clients must not follow redirects.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class AdministrationTests
    {
        /// <summary>
        /// Section GUID under which the news items are filed; they are read back publicly with
        /// section=news, so the assertions hold only if this GUID is that section in the seeded
        /// data.
        /// </summary>
        private const string News = "2006a41b-6036-4603-b2af-cfafc5ad4381";
        private readonly SiteFixture site;

        public AdministrationTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void ApplicantSeesOwnApplicationsAndStaffFindsAll()
        {
            var egn = SiteFixture.NewEgn();
            var citizen = site.SignIn("Тест Тестов Тестов", egn + "@example.bg", egn);
            // SaveForm stores a draft only; its InternalNumber shows below that drafts appear in
            // the applicant's own list but not in the staff search.
            var draft = (string)Forms.Data(citizen, "FormFiling/RegisterMediator/SaveForm", new { form = Forms.Mediator(citizen, egn, egn + "@example.bg") })["InternalNumber"];
            JObject answer;
            var form = Forms.FileMediator(citizen, egn, egn + "@example.bg", out answer);
            // An admin records the fee as paid for the filed form before staff look for it, and
            // the search result is then expected to carry a DateRegistered.
            Forms.Data(site.SignIn("Мария Иванова Петрова", "admin@mediation.local", "7001010011"), "FormFiling/RegisterMediator/SavePayment", new { form = new { GUID = form["GUID"], IsPaid = true, PaymentDescription = "Платено на каса" } });
            // The filed form's InternalNumber is read back through GetFormData, since the form
            // FileMediator returns is the posted one and has no such number.
            var number = (string)Forms.Data(citizen, "FormFiling/RegisterMediator/GetFormData?id=" + form["GUID"])["InternalNumber"];
            var staff = site.SignIn("Георги Петров Стоянов", "employee@mediation.local", "7102020023");
            var all = Forms.Data(staff, "FormFiling/ApplicationForms/GetAllApplications?page=1&perpage=5&filters.InternalNumber=" + number);

            Assert.Contains(Forms.Data(citizen, "FormFiling/ApplicationForms/GetMyApplications"), a => (string)a["InternalNumber"] == draft);
            Assert.Equal(1, (int)all["Total"]);
            Assert.Equal("Тест Тестов Тестов", (string)all["Data"].Single()["ApplicantNameApplication"]);
            Assert.NotNull((DateTime?)all["Data"].Single()["DateRegistered"]);
            // The draft's number finds nothing in the staff search, though the citizen's own list
            // contains it.
            Assert.Equal(0, (int)Forms.Data(staff, "FormFiling/ApplicationForms/GetAllApplications?page=1&perpage=5&filters.InternalNumber=" + draft)["Total"]);
            Assert.True((int)Forms.Data(staff, "FormFiling/ApplicationForms/GetAllApplications?page=1&perpage=1")["Total"] >= 1);
            Assert.Equal(HttpStatusCode.OK, staff.GetAsync("FormFiling/ApplicationForms/AllApplications").Result.StatusCode);
            Assert.Equal("/Home/Error", citizen.GetAsync("FormFiling/ApplicationForms/GetAllApplications?page=1&perpage=5").Result.Headers.Location.OriginalString);
        }

        [Fact]
        public void ContentEditorsChangeWhatThePublicPagesShow()
        {
            var cms = site.SignIn("Анна Тодорова Илиева", "cms@mediation.local", "7405050059");
            // Eight random hex characters make the URL new on each run, so the first submission
            // never clashes with an earlier run's item.
            var url = "test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var info = new { GUID = Guid.NewGuid(), Title = "Новина", IsActive = true, HTMLContent = "<p>Първи текст</p>", URL = url, SectionGUID = News, Files = new Guid[0] };
            Forms.Data(cms, "ContentManagement/Information/SubmitInformation", new { info });
            // Same GUID again: the item is updated in place, and the public read below must show
            // the corrected title.
            Forms.Data(cms, "ContentManagement/Information/SubmitInformation", new { info = new { info.GUID, Title = "Поправена новина", info.IsActive, HTMLContent = "<p>Втори текст</p>", info.URL, info.SectionGUID, info.Files } });
            // A new GUID with a URL already in use is refused with Type 0; Json is used because
            // Data would fail the test.
            var duplicate = Forms.Json(cms, "ContentManagement/Information/SubmitInformation", new { info = new { GUID = Guid.NewGuid(), Title = "Друга", info.IsActive, info.URL, info.SectionGUID, info.Files } });
            Assert.Equal("Поправена новина", (string)Forms.Data(site.Client, "PublicInformation/getInformationContent?section=news&info=" + url)["Title"]);
            Assert.Equal(0, (int)duplicate["Type"]);
            Assert.Equal("Невалиден уникален идентификатор", (string)Forms.Json(cms, "ContentManagement/Information/SubmitInformation", new { info = new { GUID = Guid.Empty, info.Title, info.IsActive, info.URL, info.SectionGUID, info.Files } })["Message"]);
            Assert.Equal(0, (int)Forms.Json(site.Client, "PublicInformation/getInformationContent?section=news&info=no-such-" + url)["Type"]);
            Forms.Data(cms, "ContentManagement/Information/SubmitInformation", new { info = new { GUID = Guid.NewGuid(), Title = "Скрита", IsActive = false, HTMLContent = "<p>Скрит текст</p>", URL = "hidden-" + url, info.SectionGUID, info.Files } });
            // The inactive item's URL must not appear anywhere in the first page of the public
            // section list; later pages are not read.
            Assert.DoesNotContain("hidden-" + url, site.Client.GetStringAsync("PublicInformation/getInfosBySection?section=news&page=1").Result);

            var id = Guid.NewGuid();
            // Anonymous types are read-only, so each later submission builds a new object from
            // page's members with one member swapped.
            var page = new { Id = id, ParentGUID = id.ToString(), MenuLabel = "Страница", PageHeader = "Тестова страница", URL = "/" + url, Level = 1, HTMLContent = "<p>Съдържание</p>", IsGloballyVisible = true, Is_Active = true, AssignedToRoles = new[] { Guid.Empty.ToString() }, UploadedFiles = new string[0] };
            var attachment = new StringContent("приложение");
            attachment.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/plain");
            var file = (string)JObject.Parse(cms.PostAsync("AttachedDocument/UploadFile", new MultipartFormDataContent { { attachment, "file", "attachment.txt" } }).Result.Content.ReadAsStringAsync().Result)["ResultData"];
            Forms.Data(cms, "ContentManagement/Pages/SubmitPage", new { page = new { page.Id, page.ParentGUID, page.MenuLabel, page.PageHeader, page.URL, page.Level, page.HTMLContent, page.IsGloballyVisible, page.Is_Active, page.AssignedToRoles, UploadedFiles = new[] { file } } });
            // Anonymously the page is found by its path, "/" plus the random URL; the editor later
            // reads it by Id.
            Assert.Equal("Тестова страница", (string)Forms.Data(site.Client, "Page/GetPageData?id=/" + url)["PageHeader"]);
            Forms.Data(cms, "ContentManagement/Pages/SubmitPage", new { page = new { page.Id, page.ParentGUID, page.MenuLabel, PageHeader = "Поправена страница", page.URL, page.Level, page.HTMLContent, page.IsGloballyVisible, page.Is_Active, page.AssignedToRoles, UploadedFiles = new[] { file } } });
            Assert.Equal("Поправена страница", (string)Forms.Data(cms, "ContentManagement/Pages/GetPageData?id=" + id)["PageHeader"]);
            Assert.Contains(page.HTMLContent, cms.GetStringAsync("ContentManagement/Pages/GetPage?id=/" + url).Result);
            Assert.Equal("/" + url, (string)Forms.Data(cms, "ContentManagement/Menu/GetSingleMenuDefinitions?id=" + id)["url"]);
            Forms.Data(cms, "ContentManagement/Pages/DeletePageFile", new { pageGuid = id, attachmentGuid = file });
            // DeletePageFile detaches the uploaded file, leaving the page with an empty
            // UploadedFiles list.
            Assert.Empty(Forms.Data(cms, "ContentManagement/Pages/GetPageData?id=" + id)["UploadedFiles"]);

            // A fixed service GUID: the submission overwrites that service's content, which then
            // holds this run's URL.
            var service = "58faa6fa-e61c-41b4-9a37-389a45fb4b82";
            Forms.Data(cms, "ContentManagement/Services/SubmitService", new { model = new { GUID = service, Name = "Вписване на медиатор", HTMLContent = "<p>" + url + "</p>", Files = new Guid[0] } });
            Assert.Contains(url, (string)Forms.Data(cms, "ContentManagement/Services/GetServiceDetails?id=" + service)["HTMLContent"]);
            Assert.Contains(Forms.Data(cms, "ContentManagement/Menu/GetRolesDropdown"), r => (string)r["text"] == "Потребител");
            Assert.Equal("/Home/Error", site.SignIn("Георги Петров Стоянов", "employee@mediation.local", "7102020023").GetAsync("ContentManagement/Information/GetInformations").Result.Headers.Location.OriginalString);
        }

        /// <summary>
        /// Posts bytes as a .docx over the template with the given GUID and returns the whole
        /// OperationResult, so callers can check both success and the failure message.
        /// </summary>
        private static JObject UploadTemplate(HttpClient cms, string template, byte[] bytes)
        {
            var file = new ByteArrayContent(bytes);
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            return JObject.Parse(cms.PostAsync("Administration/DocumentTemplate/UploadFile?fileGuid=" + template, new MultipartFormDataContent { { file, "file", "template.docx" } }).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void SupportEditsAMediatorAndTemplatesAreReplaced()
        {
            var support = site.SignIn("Петър Николов Ангелов", "support@mediation.local", "7506060060");
            // Support finds the mediator with this EGN in the seeded data; Single fails the test
            // unless exactly one matches.
            var found = Forms.Data(support, "Administration/MediatorsForAdmins/SearchMediators?page=1&perpage=10&filters.EGN=7511304408&filters.MediatorFullAddress.Address=&filters.MediatorEducation.EducationDegreeGUID=00000000-0000-0000-0000-000000000000")["Data"].Single();
            var mediator = (JObject)Forms.Data(support, "Administration/MediatorsForAdmins/GetMediatorFullDetails?id=" + found["MediatorGUID"]);
            // The phone carries the clock time, e.g. 14:03:07 gives "0899 140307", so the public
            // export shows this run's edit rather than an earlier one.
            var phone = "0899 " + DateTime.Now.ToString("HHmmss");
            mediator["ContactInfo"]["MobilePhone"] = phone;
            // The whole details object is posted back with only the phone changed, and the
            // anonymous JSON export must then list it.
            Forms.Data(support, "Administration/MediatorsForAdmins/Save", new { mediator });
            Assert.Contains(phone, site.Client.GetStringAsync("Register/Mediators/ExportMediatorsToJsonDATA").Result);

            var egn = SiteFixture.NewEgn();
            JObject filed;
            var filing = Forms.FileMediator(site.SignIn("Тест Тестов Тестов", egn + "@example.bg", egn), egn, egn + "@example.bg", out filed);
            var number = Forms.Data(site.SignIn("Мария Иванова Петрова", "admin@mediation.local", "7001010011"), "FormFiling/RegisterMediator/GetFormData?id=" + filing["GUID"])["IncomingNumber"];
            mediator["IncomingNumber"] = "МП-1-01.01.2000";
            // A number with no matching case file is refused, the message containing "Не е
            // намерена преписка".
            Assert.Contains("Не е намерена преписка", (string)Forms.Json(support, "Administration/MediatorsForAdmins/SaveIncomingNumber", new { mediator })["Message"]);
            mediator["IncomingNumber"] = number;
            Assert.Equal((string)number, (string)Forms.Data(support, "Administration/MediatorsForAdmins/SaveIncomingNumber", new { mediator })["IncomingNumber"]);

            var cms = site.SignIn("Анна Тодорова Илиева", "cms@mediation.local", "7405050059");
            var template = Forms.Data(cms, "Administration/DocumentTemplate/GetTemplateDocuments").First();
            // The original bytes are kept so the template can be put back after the replacement.
            var original = site.Client.GetByteArrayAsync("AttachedDocument/DownloadFile/" + template["GUID"]).Result;
            var bytes = Encoding.UTF8.GetBytes("нов шаблон " + phone);
            // The bytes are plain text labelled as a Word document, yet the upload succeeds and
            // the download returns them byte for byte.
            Assert.Equal(1, (int)UploadTemplate(cms, (string)template["GUID"], bytes)["Type"]);
            Assert.Equal(bytes, site.Client.GetByteArrayAsync("AttachedDocument/DownloadFile/" + template["GUID"]).Result);
            Assert.Equal(1, (int)UploadTemplate(cms, (string)template["GUID"], original)["Type"]);
            Assert.Equal("Несъществуващ файл", (string)UploadTemplate(cms, Guid.NewGuid().ToString(), bytes)["Message"]);
            Assert.Equal(HttpStatusCode.OK, cms.GetAsync("Administration/Index/Index").Result.StatusCode);
            // The content editor may open the administration start page but is redirected from the
            // mediators list that support uses.
            Assert.Equal("/Home/Error", cms.GetAsync("Administration/MediatorsForAdmins/List").Result.Headers.Location.OriginalString);
        }
    }
}
