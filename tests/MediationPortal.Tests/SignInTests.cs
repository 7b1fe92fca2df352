using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class SignInTests
    {
        private readonly SiteFixture site;

        public SignInTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void NewCitizenSignsInAsApplicant()
        {
            var egn = SiteFixture.NewEgn();
            var client = site.NewClient();
            // The relay target is the requested page. After sign-in the redirect goes to that page
            // with /1 appended.
            var response = site.PostSignIn(client, site.SamlResponse("Иван Петров Иванов", egn + "@example.bg", egn, "FormFiling/RegisterMediator/Create"), "FormFiling/RegisterMediator/Create");

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/FormFiling/RegisterMediator/Create/1", response.Headers.Location.OriginalString);
            var user = Forms.Data(client, "UserManagement/GetCurrentUser");
            Assert.Equal(egn, (string)user["EGN"]);
            Assert.Equal("Петров", (string)user["MiddleName"]);
            var actions = (JObject)Forms.Data(client, "UserManagement/GetAllowedActions");
            Assert.NotNull(actions["CreateOwnMediatorRegistrationForm"]);
            // A new citizen gets applicant actions but not the staff approval action.
            Assert.Null(actions["EmployeeApprove"]);
        }

        [Fact]
        public void SigningInAgainFindsTheSameUserByEgnButNotAnotherPersonsByEmail()
        {
            var egn = SiteFixture.NewEgn();
            var first = Forms.Data(site.SignIn("Мария Георгиева Петрова", egn + "@example.bg", egn), "UserManagement/GetCurrentUser");
            // Users are found by EGN. The same EGN with a new email is the same user, while the
            // same email with a new EGN is a different user.
            var again = Forms.Data(site.SignIn("Мария Георгиева Петрова", "other" + egn + "@example.bg", egn, "Mediation/Case/Create"), "UserManagement/GetCurrentUser");
            var otherPerson = Forms.Data(site.SignIn("Мария Георгиева Петрова", egn + "@example.bg", SiteFixture.NewEgn(), "FormFiling/CancelMediator/Create"), "UserManagement/GetCurrentUser");

            Assert.Equal((string)first["Id"], (string)again["Id"]);
            Assert.NotEqual((string)first["Id"], (string)otherPerson["Id"]);
        }

        [Fact]
        public void BrokenSignatureSignsNobodyInButATwoPartNameSignsIn()
        {
            var egn = SiteFixture.NewEgn();
            var page = "FormFiling/RegisterTrainingOrganization/Create";
            var signed = Encoding.UTF8.GetString(Convert.FromBase64String(site.SamlResponse("Петър Иванов Колев", egn + "@example.bg", egn, page)));
            // The EGN is replaced inside the signed XML without re-signing, so the signature no
            // longer matches.
            var forged = Convert.ToBase64String(Encoding.UTF8.GetBytes(signed.Replace(egn, "7001010011")));
            var shortName = site.SamlResponse("Петър Колев", egn + "@example.bg", egn, page);

            var client = site.NewClient();
            var answer = site.PostSignIn(client, forged, page);
            Assert.Contains("<h1>Грешка</h1>", answer.Content.ReadAsStringAsync().Result);
            // After the refused sign-in the client stays anonymous (Type 0).
            Assert.Equal(0, (int)JObject.Parse(client.GetStringAsync("UserManagement/GetCurrentUser").Result)["Type"]);
            var shortNamed = site.NewClient();
            // A name of only two parts is still accepted, and its second part becomes LastName.
            Assert.Equal(HttpStatusCode.Redirect, site.PostSignIn(shortNamed, shortName, page).StatusCode);
            Assert.Equal("Колев", (string)Forms.Data(shortNamed, "UserManagement/GetCurrentUser")["LastName"]);

            // eAuth refuses a request whose signed content was altered (here its return address).
            var request = Encoding.UTF8.GetString(Convert.FromBase64String(SiteFixture.Field(site.Client.GetStringAsync(page).Result, "SAMLRequest")));
            var altered = Convert.ToBase64String(Encoding.UTF8.GetBytes(request.Replace("RegisterTrainingOrganization", "RegisterMediator")));
            var refused = new HttpClient().PostAsync("http://127.0.0.1:8093/", new FormUrlEncodedContent(new Dictionary<string, string> { { "SAMLRequest", altered }, { "egn", egn } })).Result;
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        }

        [Fact]
        public void SeededStaffUserSignsInWithStaffActions()
        {
            var client = site.SignIn("Георги Петров Стоянов", "employee@mediation.local", "7102020023", "FormFiling/ModifyMediator/Create");

            Assert.Equal("Георги", (string)Forms.Data(client, "UserManagement/GetCurrentUser")["FirstName"]);
            Assert.NotNull(Forms.Data(client, "UserManagement/GetAllowedActions")["EmployeeApprove"]);
        }
    }
}
