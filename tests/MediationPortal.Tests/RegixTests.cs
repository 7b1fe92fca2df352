using System.Linq;
using System.Net;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class RegixTests
    {
        private readonly SiteFixture site;

        public RegixTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void CompaniesAreLookedUpByEikAndAnUnknownOneHasNoSubject()
        {
            var state = Forms.Data(site.Client, "FormFiling/RegisterTrainingOrganization/GetStateOfPlayRequest?Eik=115987654");
            var actual = Forms.Data(site.Client, "FormFiling/RegisterTrainingOrganization/GetActualState?Eik=115987654");

            Assert.Equal("АКАДЕМИЯ ПО МЕДИАЦИЯ ПЛОВДИВ ООД", (string)state["CompanyName"]);
            Assert.Equal("6602020020", (string)state["Owners"].Single()["EGN"]);
            // Representatives are compared in order, so a change in their ordering fails the test.
            Assert.Equal(new[] { "СВЕТЛА ПЕТРОВА ХРИСТОВА", "ИВАН ТОДОРОВ ИВАНОВ" }, actual["Representatives"].Select(r => (string)r["FullName"]));
            Assert.Equal("6602020020", (string)actual["Owners"].First()["EGN"]);

            // For an unknown EIK the two lookups differ. The state-of-play request yields a null
            // company name, while the actual-state request fails with 500. Both behaviours are
            // fixed here.
            Assert.Null((string)Forms.Data(site.Client, "FormFiling/RegisterTrainingOrganization/GetStateOfPlayRequest?Eik=999999999")["CompanyName"]);
            Assert.Equal(HttpStatusCode.InternalServerError, site.Client.GetAsync("FormFiling/RegisterTrainingOrganization/GetActualState?Eik=999999999").Result.StatusCode);
        }
    }
}
