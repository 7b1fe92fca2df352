/*
 * Checks what the seeded site shows without filing anything: content pages and menus, mediator and
 * organization search and details, and the current user's data and roles. It also checks that full
 * details and the CSV export are limited by role, and that an attachment uploads and downloads
 * intact. Seeded values such as the "М-0002" mediator and EIK 131234567 are expected to exist in
 * the fixture's database.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class PublicJobsTests
    {
        private const string Filters = "filters.MediatorFullAddress.Address=&filters.MediatorEducation.EducationDegreeGUID=00000000-0000-0000-0000-000000000000";
        private readonly SiteFixture site;

        public PublicJobsTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void ContentPagesShowTheirSeededContent()
        {
            Assert.Equal("Портал за медиация", (string)Forms.Data(site.Client, "Home/GetData")["Content"]["PageHeader"]);
            Assert.Equal("Какво е медиация", (string)Forms.Data(site.Client, "Page/GetPageData?id=/mediation")["PageHeader"]);
            Assert.NotEmpty(Forms.Data(site.Client, "PublicInformation/getInfosBySection?section=news&page=1")["Data"]);
            Assert.Contains("Единния регистър", (string)Forms.Data(site.Client, "PublicInformation/getInformationContent?section=news&info=public-register")["HTMLContent"]);
            Assert.Contains(Forms.Data(site.Client, "ContentManagement/Menu/GetMenuDefinitions?pageSize=1000")["menus"], m => (string)m["URL"] == "/mediation");
            Assert.Equal("Декларация за поверителност на медиатора", (string)Forms.Data(site.Client, "ContentManagement/Services/GetMediatorsPrivacyStatement")["PreviousName"]);
        }

        [Fact]
        public void MediatorRegisterIsSearchedByAnyoneAndFullyByStaff()
        {
            // With perpage=2 the page holds two entries while Total still counts every match, at
            // least 3.
            var page = Forms.Data(site.Client, "Register/Mediators/SearchMediators?page=1&perpage=2&" + Filters);
            // A lowercase name finds the seeded mediator, and Single below requires exactly one
            // match.
            var byName = Forms.Data(site.Client, "Register/Mediators/SearchMediators?page=1&perpage=10&filters.FullName=" + WebUtility.UrlEncode("десислава") + "&" + Filters)["Data"];
            var guid = (string)byName[0]["MediatorGUID"];

            Assert.True((int)page["Total"] >= 3);
            Assert.Equal(2, page["Data"].Count());
            Assert.Equal("Колева", (string)byName.Single()["LastName"]);
            Assert.Equal("М-0002", (string)Forms.Data(site.Client, "Register/Mediators/GetMediatorDetails?id=" + guid)["RegistrationNumber"]);
            Assert.Contains(Forms.Data(site.Client, "Register/Mediators/GetMediatorStatuses"), s => (string)s["Value"] == "Вписан");
            Assert.Contains(Forms.Data(site.Client, "Register/Mediators/GetOrganizations"), o => (string)o["Value"] == "Академия по медиация Пловдив");
            Assert.Contains("М-0002", site.Client.GetStringAsync("Register/Mediators/ExportMediatorsToJsonDATA").Result);

            // An anonymous client is redirected to /Home/Error instead of getting full details.
            // The check reads the redirect's Location.
            var anonymous = site.NewClient().GetAsync("Register/Mediators/GetMediatorFullDetails?id=" + guid).Result;
            Assert.Equal("/Home/Error", anonymous.Headers.Location.OriginalString);
            var staff = site.SignIn("Георги Петров Стоянов", "employee@mediation.local", "7102020023");
            Assert.Equal("Иванова", (string)Forms.Data(staff, "Register/Mediators/GetMediatorFullDetails?id=" + guid)[0]["MiddleName"]);
            // An employee may read full details but is redirected from the CSV export, which only
            // the reports account can get.
            Assert.Equal("/Home/Error", staff.GetAsync("Register/Mediators/ExportMediatorsToCSV").Result.Headers.Location.OriginalString);
            var reports = site.SignIn("Ива Стоянова Маринова", "reports@mediation.local", "7607070072");
            var csv = reports.GetStringAsync("Register/Mediators/ExportMediatorsToCSV").Result;
            Assert.Contains("М-0002,", csv);
            Assert.Contains("Пловдив, ул. Шипка 2", csv);
        }

        [Fact]
        public void OrganizationRegisterIsSearchedByAnyoneAndFullyByStaff()
        {
            var found = Forms.Data(site.Client, "Register/TrainingOrganizations/SearchTrainingOrganizations?page=1&perpage=10&filters.OrgFullAddress.Address=&filters.EIK=131234567")["Data"].Single();
            var guid = (string)found["TrainingOrganizationGUID"];

            Assert.Equal("Център за медиация и обучение", (string)found["Name"]);
            Assert.Equal("131234567", (string)Forms.Data(site.Client, "Register/TrainingOrganizations/GetTrainingOrganizationDetails?id=" + guid)["EIK"]);
            Assert.Equal("/Home/Error", site.NewClient().GetAsync("Register/TrainingOrganizations/GetOrganizationsFullDetails?id=" + guid).Result.Headers.Location.OriginalString);
            var staff = site.SignIn("Георги Петров Стоянов", "employee@mediation.local", "7102020023");
            Assert.Equal("131234567", (string)Forms.Data(staff, "Register/TrainingOrganizations/GetOrganizationsFullDetails?id=" + guid)[0]["EIK"]);
        }

        [Fact]
        public void CurrentUserIsKnownWithRolesAndMediatorRecord()
        {
            var mediator = site.SignIn("Антон Георгиев Василев", "mediator0@example.bg", "7803150047");
            var user = Forms.Data(mediator, "UserManagement/GetCurrentUserInfo");
            // The register entry found by name must map back, through GetMediatorUserId, to the
            // signed-in user's id.
            var registered = Forms.Data(site.Client, "Register/Mediators/SearchMediators?page=1&perpage=10&filters.FullName=" + WebUtility.UrlEncode("антон") + "&" + Filters)["Data"][0];

            Assert.Equal("7803150047", (string)user["EGN"]);
            Assert.Equal((string)user["Id"], (string)Forms.Data(mediator, "UserManagement/GetMediatorUserId?id=" + registered["MediatorGUID"]));
            Assert.Contains("Потребител", Forms.Data(mediator, "UserManagement/GetUserRoles").Select(r => (string)r));
            Assert.Equal("Антон", (string)Forms.Data(mediator, "UserManagement/GetUserInfo?id=" + user["Id"])["FirstName"]);
            Assert.Contains(Forms.Data(mediator, "ContentManagement/Menu/GetMenuDefinitions?isGloballyVisible=true")["menus"], m => (string)m["URL"] == "/mediation");
            // Without a sign-in, GetCurrentUser answers with Type 0.
            Assert.Equal(0, (int)Forms.Json(site.NewClient(), "UserManagement/GetCurrentUser")["Type"]);
        }

        [Fact]
        public void AttachmentIsUploadedDescribedAndDownloadedUnchanged()
        {
            var client = site.SignIn("Антон Георгиев Василев", "mediator0@example.bg", "7803150047");
            var bytes = Encoding.UTF8.GetBytes("Удостоверение за преминато обучение");
            var file = new ByteArrayContent(bytes);
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/plain");
            var content = new MultipartFormDataContent { { file, "file", "training.txt" } };
            var guid = (string)JObject.Parse(client.PostAsync("AttachedDocument/UploadFile", content).Result.Content.ReadAsStringAsync().Result)["ResultData"];

            Assert.Equal("training.txt", (string)Forms.Data(client, "AttachedDocument/GetAttachedDocumentDetails?attDocumentGUID=" + guid)["FileName"]);
            // The file is downloaded through the shared client and must match the uploaded bytes
            // exactly.
            Assert.Equal(bytes, site.Client.GetByteArrayAsync("AttachedDocument/DownloadFile/" + guid).Result);
            Assert.NotEmpty(Forms.Data(client, "AttachedDocument/GetAttachedDocumentTypes"));
        }
    }
}
