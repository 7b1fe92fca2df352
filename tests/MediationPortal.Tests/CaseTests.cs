using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class CaseTests
    {
        private readonly SiteFixture site;

        public CaseTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// A case form of the signed-in applicant against a responding party, before a mediator is chosen.
        /// </summary>
        private static JObject Case(HttpClient applicant, string egn)
        {
            var address = Forms.Address(applicant, "Варна");
            return JObject.FromObject(new
            {
                GUID = Guid.NewGuid(),
                ApplicantInfo = new { FirstName = "Иван", MiddleName = "Тестов", LastName = "Тестов", EGN = egn },
                ApplicantCitizenships = new[] { (string)Forms.Data(applicant, "api/MetaData/GetCitizenships")[0]["Key"] },
                ApplicantMailingAddress = address,
                ApplicantContactInfo = new { MobilePhone = "0888111222", Email = egn + "@example.bg" },
                RespondingPartyInfo = new { FirstName = "Петър", MiddleName = "Иванов", LastName = "Петров", EGN = "" },
                RespondingPartyContactInfo = new { MobilePhone = "0888333444", Email = "party" + egn + "@example.bg" },
                RespondingPartyMailingAddress = address,
                SubjectDisputeGUID = (string)Forms.Data(applicant, "Mediation/Case/GetDisputeSubjects")[0]["Key"],
                SubjectDisputeDescription = "Спор за общ имот",
                CaseMediators = new object[0],
                Documents = new object[0]
            });
        }

        [Fact]
        public void CaseIsFiledAndAcceptedByTheChosenMediator()
        {
            var egn = SiteFixture.NewEgn();
            var applicant = site.SignIn("Иван Тестов Тестов", egn + "@example.bg", egn, "Mediation/Case/Create");
            var form = Case(applicant, egn);
            Assert.Contains("Изберете медиатор", Forms.Json(applicant, "Mediation/Case/RegisterForm", new { form })["AdditionalMessages"].Select(m => (string)m));

            form["PrimaryMediatorGUID"] = Forms.Data(site.Client, "Register/Mediators/SearchMediators?page=1&perpage=10&filters.EGN=7803150047&filters.MediatorFullAddress.Address=&filters.MediatorEducation.EducationDegreeGUID=00000000-0000-0000-0000-000000000000")["Data"].Single()["MediatorGUID"];
            Assert.Equal("Подадено", (string)Forms.Data(applicant, "Mediation/Case/RegisterForm", new { form })["CaseStatusName"]);
            Assert.Contains(Forms.Data(applicant, "Mediation/Case/GetMyMediations"), c => (string)c["GUID"] == (string)form["GUID"]);

            var mediator = site.SignIn("Антон Георгиев Василев", "mediator0@example.bg", "7803150047", "Mediation/Case/Create");
            Assert.Equal("Започната", (string)Forms.Data(mediator, "Mediation/Case/AgreeToMediate?formGuid=" + form["GUID"])["CaseStatusName"]);
            Assert.True(Forms.Data(applicant, "Mediation/Case/GetCaseFormLog?id=" + form["GUID"]).Count() >= 2);
        }
    }
}
