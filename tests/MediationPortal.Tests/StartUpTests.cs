using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class StartUpTests
    {
        private readonly SiteFixture site;

        public StartUpTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void RootAddressShowsTheHomePage()
        {
            var body = site.Client.GetStringAsync("").Result;

            Assert.Contains("<h1>Портал за медиация</h1>", body);
        }

        [Fact]
        public void UnknownControllerIsNotFound()
        {
            // An unknown controller yields a 404, not the error-page redirect that unauthorized
            // actions get.
            var response = site.Client.GetAsync("NoSuchController/Index").Result;

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }

        [Fact]
        public void AreaActionAnswersWithItsViewInTheLayout()
        {
            var response = site.Client.GetAsync("Register/Mediators/Index").Result;
            var body = response.Content.ReadAsStringAsync().Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The title joins the view's own title with the layout's site name. Both must be
            // present for the view to be shown inside the layout.
            Assert.Contains("<title>Регистър на медиаторите - Портал за медиация</title>", body);
        }

        [Fact]
        public void JsonActionReachesItsServiceThroughTheResolver()
        {
            var body = site.Client.GetStringAsync("api/MetaData/GetCountries").Result;

            // The body must begin with the Type property. This checks the shape of the serialized
            // answer, not just the status code.
            Assert.StartsWith("{\"Type\":", body);
        }

        [Fact]
        public void FailedSignInAnswersWithTheErrorView()
        {
            // The field is valid base64 but not a SAML response.
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "SAMLResponse", "bm90IHNhbWw=" } });
            var response = site.Client.PostAsync("FormFiling/RegisterMediator/Create", form).Result;
            var body = response.Content.ReadAsStringAsync().Result;

            // A failed sign-in shows the error view with 200 OK rather than an error status.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("<h1>Грешка</h1>", body);
        }
    }
}
