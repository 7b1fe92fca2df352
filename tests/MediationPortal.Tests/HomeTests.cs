using System.Net;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class HomeTests
    {
        private readonly SiteFixture site;

        public HomeTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void HomeIndexAnswersWithItsView()
        {
            var response = site.Client.GetAsync("Home/Index").Result;
            var body = response.Content.ReadAsStringAsync().Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("<h1>Портал за медиация</h1>", body);
        }

        [Fact]
        public void UnknownControllerIsNotFound()
        {
            var response = site.Client.GetAsync("NoSuchController/Index").Result;

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }
    }
}
