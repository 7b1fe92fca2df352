/*
 * Checks that filings get a registry number and that a staff filing given an existing number is
 * bound to it, while one with an unknown number is refused and not saved. It also checks that
 * renewing the access token leaves a different single valid token in the database. Each test runs
 * against the shared SiteFixture and signs in with a fresh EGN so it does not clash with other
 * tests' data.
 */
using System.Linq;
using MediationPortal.Services.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediationPortal.Tests
{
    /// <summary>
    /// Joining the "Site" collection makes xUnit inject the one shared SiteFixture and keeps these
    /// tests from running in parallel with the other classes in that collection.
    /// </summary>
    [Collection("Site")]
    public class InternalRegistryTests
    {
        private readonly SiteFixture site;

        public InternalRegistryTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void FilingsAreRegisteredAndStaffFilingsBoundByTheirNumber()
        {
            var egn = SiteFixture.NewEgn();
            var citizen = site.SignIn("Тест Тестов Тестов", egn + "@example.bg", egn);
            JObject answer;
            var filed = Forms.FileMediator(citizen, egn, egn + "@example.bg", out answer);
            // The number is read back from the stored form data rather than from the answer. It
            // must start with the "МП-" prefix and also appear in the filing answer's message.
            var data = Forms.Json(citizen, "FormFiling/RegisterMediator/GetFormData?id=" + filed["GUID"])["ResultData"];
            var number = (string)data["IncomingNumber"];
            Assert.StartsWith("МП-", number);
            Assert.Contains(number, (string)answer["Message"]);

            var staff = site.SignIn("Мария Иванова Петрова", "admin@mediation.local", "7001010011");
            var other = SiteFixture.NewEgn();
            // The trailing argument passes the existing number, so this staff filing is bound to
            // that registry file instead of getting a new number.
            var bound = Forms.FileMediator(staff, other, other + "@example.bg", out answer, number);
            Assert.Contains("обвързано с преписка от деловодството с номер <b>" + number + "</b>", (string)answer["Message"]);

            // A number the registry does not know is refused. The database check below proves such
            // a form is never saved.
            var unknown = Forms.FileMediator(staff, SiteFixture.NewEgn(), "unknown@example.bg", out answer, "МП-1-01.01.2000");
            Assert.Contains("Не е намерена преписка в деловодната система с номер", (string)answer["Message"]);
            using (var db = new MediationPortalEntitiesLoggable())
            {
                Assert.Null(db.tbl_ApplicationForm.Find((System.Guid)unknown["GUID"]));
                Assert.Equal(number, db.tbl_ApplicationForm.Find((System.Guid)bound["GUID"]).IncomingNumber);
            }
        }

        [Fact]
        public void RenewTokenStoresANewValidToken()
        {
            // The first renewal makes sure a token exists before it is read. Single then requires
            // exactly one valid token, so each renewal must invalidate the previous one.
            site.Client.GetStringAsync("FormFiling/RegisterMediator/RenewToken").Wait();
            using (var db = new MediationPortalEntitiesLoggable())
            {
                var before = db.tbl_InternalSystemAccessTokens.Single(t => t.IsValid).Token;
                site.Client.GetStringAsync("FormFiling/RegisterMediator/RenewToken").Wait();

                // AsNoTracking reads the row from the database instead of returning the entity
                // this context already tracks from the read above.
                Assert.NotEqual(before, db.tbl_InternalSystemAccessTokens.AsNoTracking().Single(t => t.IsValid).Token);
            }
        }
    }
}
