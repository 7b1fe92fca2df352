/*
 * Drives the mediation case workflow over HTTP against the site held by the shared SiteFixture,
 * with each user signed in through its own HttpClient. Helpers build on each other: Case builds
 * the filing form, AcceptedCase files it and has the chosen mediator accept it, and OpenedCase
 * carries that case through the responding party's invitation and both sides' signatures. Each
 * test starts from one of these stages and then checks one branch: additional mediators, a
 * representative, or meetings. Every new person gets an EGN from SiteFixture.NewEgn, and sent mail
 * is checked through the files under SiteFixture.Stored("mail").
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediationPortal.Tests
{
    /// <summary>
    /// xUnit gives every class in the Site collection the same SiteFixture instance and does not
    /// run them in parallel with each other, so all these tests share one running site.
    /// </summary>
    [Collection("Site")]
    public class CaseTests
    {
        private readonly SiteFixture site;

        /// <summary>
        /// xUnit supplies the collection's fixture here; the tests reach the site only through it.
        /// </summary>
        public CaseTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// A case form of the signed-in applicant against a responding party, before a mediator is chosen.
        /// </summary>
        private static JObject Case(HttpClient applicant, string egn)
        {
            // One address object serves as both the applicant's and the responding party's mailing
            // address.
            var address = Forms.Address(applicant, "Варна");
            // Built as a JObject so callers can add PrimaryMediatorGUID and post it again.
            // Citizenship and dispute subject take the first Key of their metadata lists, so
            // indexing [0] throws if either list comes back empty. Both e-mails are derived from
            // the EGN, which keeps them distinct between applicants.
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
                ApplicantLegalEntity = new { EntityName = "", EntityContactInfo = new { Email = "" }, EntityAddress = new { Address = "" } },
                RespondingPartyLegalEntity = new { EntityName = "", EntityContactInfo = new { Email = "" }, EntityAddress = new { Address = "" } },
                SubjectDisputeGUID = (string)Forms.Data(applicant, "Mediation/Case/GetDisputeSubjects")[0]["Key"],
                SubjectDisputeDescription = "Спор за общ имот",
                CaseMediators = new object[0],
                Documents = new object[0]
            });
        }

        /// <summary>
        /// Used both to find the mediator in the register and to sign in as that mediator, so the
        /// register entry and the sign-in must refer to the same person.
        /// </summary>
        private const string MediatorEgn = "7803150047";

        private string PrimaryMediator()
        {
            // Single() throws unless the register search by this EGN returns exactly one mediator.
            // Its MediatorGUID is what a case form names as its primary mediator.
            return (string)Forms.Data(site.Client, "Register/Mediators/SearchMediators?page=1&perpage=10&filters.EGN=" + MediatorEgn + "&filters.MediatorFullAddress.Address=&filters.MediatorEducation.EducationDegreeGUID=00000000-0000-0000-0000-000000000000")["Data"].Single()["MediatorGUID"];
        }

        /// <summary>
        /// A case filed by a new applicant, accepted by the mediator, joined by the responding party and
        /// opened with both sides' signatures. Returns the case id and the three clients.
        /// </summary>
        private JObject AcceptedCase(out HttpClient applicant, out HttpClient mediator)
        {
            // Returns the form as this test posted it, not the site's reply, so callers read its
            // GUID rather than a server-assigned id.
            var egn = SiteFixture.NewEgn();
            applicant = site.SignIn("Иван Тестов Тестов", egn + "@example.bg", egn, "Mediation/Case/Create");
            var form = Case(applicant, egn);
            // Set before filing because a form without a primary mediator is refused, as
            // CaseIsFiledAndAcceptedByTheChosenMediator checks.
            form["PrimaryMediatorGUID"] = PrimaryMediator();
            Forms.Data(applicant, "Mediation/Case/RegisterForm", new { form });
            // Signs in as the mediator found by PrimaryMediator, so the acceptance comes from the
            // mediator the case names.
            mediator = site.SignIn("Антон Георгиев Василев", "mediator0@example.bg", MediatorEgn, "Mediation/Case/Create");
            Forms.Data(mediator, "Mediation/Case/AgreeToMediate?formGuid=" + form["GUID"]);
            return form;
        }

        private string OpenedCase(out HttpClient applicant, out HttpClient mediator, out HttpClient party)
        {
            // Continues from an accepted case; the steps below are run in the order the workflow
            // takes them.
            var form = AcceptedCase(out applicant, out mediator);
            var id = (string)form["GUID"];
            // The mediator signs the privacy statement whose GUID the site publishes, before any
            // invitation goes out.
            Forms.Data(mediator, "Mediation/Case/SignPrivacyStatement?caseGuid=" + id + "&privacyStatementGUID=" + Forms.Data(site.Client, "ContentManagement/Services/GetMediatorsPrivacyStatement")["GUID"]);
            // The access token is read from the case as the mediator sees it. It then serves as
            // the key in every URL the responding party uses.
            var token = (string)Forms.Data(mediator, "Mediation/Case/GetFormData?id=" + id)["RespondingPartyAccessTokenGUID"];
            Forms.Data(mediator, "Mediation/Case/SendRespondingPartyInvitation?caseGuid=" + id + "&respondingPartyAccessToken=" + token);

            // The party's sign-in is a SAML Response whose relay target is the invitation URL, so
            // the party lands on the invitation after eAuth. Its e-mail is the one the case form
            // names for the responding party; its EGN is new.
            var partyEgn = SiteFixture.NewEgn();
            party = site.NewClient();
            var invitation = "Mediation/Case/RespondingPartyAuthentication?id=" + id + "&respondingPartyAccessToken=" + token;
            site.PostSignIn(party, site.SamlResponse("Петър Иванов Петров", (string)form["RespondingPartyContactInfo"]["Email"], partyEgn, invitation), invitation);
            Forms.Data(party, "Mediation/Case/SendConfirmationEmailForActiveMediation?caseGuid=" + id + "&respondingPartyAccessToken=" + token);
            // Registration is a GET whose only check is a 200 status.
            Assert.Equal(HttpStatusCode.OK, party.GetAsync("Mediation/Case/RegisterRespondingParty?id=" + id + "&respondingPartyAccessToken=" + token).Result.StatusCode);

            // The mediator sends the opening agreement to both sides. The party and the applicant
            // then each sign it, after which the case is expected to show as opened.
            Forms.Data(mediator, "Mediation/Case/SendProcedureInitializationAgreementToSides?caseGuid=" + id + "&agreementContent=" + WebUtility.UrlEncode("Споразумение за започване"));
            Forms.Data(party, "Mediation/Case/SignAgreementForPocedureOpening?caseGuid=" + id);
            Forms.Data(applicant, "Mediation/Case/SignAgreementForPocedureOpening?caseGuid=" + id);
            return id;
        }

        [Fact]
        public void RespondingPartyJoinsAndTheProcedureOpens()
        {
            HttpClient applicant, mediator, party;
            // The party's user id must match the case's RespondingPartyUserId, so the join is tied
            // to the party's own sign-in.
            var id = OpenedCase(out applicant, out mediator, out party);
            var form = Forms.Data(applicant, "Mediation/Case/GetFormData?id=" + id);

            Assert.Equal("Открита процедура", (string)form["CaseStatusName"]);
            Assert.Equal((string)Forms.Data(party, "UserManagement/GetCurrentUser")["Id"], (string)form["RespondingPartyUserId"]);
        }

        [Fact]
        public void AdditionalMediatorIsInvitedAndJoins()
        {
            HttpClient applicant, mediator;
            var id = (string)AcceptedCase(out applicant, out mediator)["GUID"];
            var additional = (string)Forms.Data(site.Client, "Register/Mediators/SearchMediators?page=1&perpage=10&filters.EGN=8207220162&filters.MediatorFullAddress.Address=&filters.MediatorEducation.EducationDegreeGUID=00000000-0000-0000-0000-000000000000")["Data"].Single()["MediatorGUID"];
            // Naming the primary mediator as an additional one must fail with a Message. This is
            // checked before the real invitation so the refusal happens on a case that has no
            // second mediator yet.
            Assert.Equal("Невалидно действие", (string)Forms.Json(mediator, "Mediation/Case/SendInvitationToAdditionalMediator?caseGuid=" + id + "&newMediatorGuid=" + PrimaryMediator())["Message"]);

            Forms.Data(mediator, "Mediation/Case/SendInvitationToAdditionalMediator?caseGuid=" + id + "&newMediatorGuid=" + additional);
            var invited = site.SignIn("Десислава Иванова Колева", "mediator1@example.bg", "8207220162", "Mediation/Case/Create");
            // The case id in the reason makes it unique, so the mail check below cannot match a
            // mail sent by another test.
            var reason = "Зает до " + id;
            Forms.Json(invited, "Mediation/Case/AdditionalMediatorRefuseToMediate?caseGuid=" + id + "&message=" + WebUtility.UrlEncode(reason));
            // The refusal must reach the primary mediator's inbox: a stored mail addressed to that
            // mediator whose body carries the reason.
            Assert.Contains(Directory.GetFiles(SiteFixture.Stored("mail")), f => File.ReadAllText(f).Contains("To: mediator0@example.bg") && SiteFixture.MailBody(f).Contains(reason));
            // The same invited mediator then grants access, and the case must list them among its
            // mediators.
            Forms.Data(invited, "Mediation/Case/GrantAccessAdditionalMediator?caseGuid=" + id + "&newMediatorGuid=" + additional);

            Assert.Contains(Forms.Data(applicant, "Mediation/Case/GetFormData?id=" + id)["CaseMediators"], m => (string)m["MediatorGUID"] == additional);
            // Both the refusal reason and the joining message must appear in the case log.
            var log = Forms.Data(applicant, "Mediation/Case/GetCaseFormLog?id=" + id).Select(l => (string)l["Message"]).ToList();
            Assert.Contains(reason, log);
            Assert.Contains("Успешно вписан допълнителен медиатор", log);
        }

        [Fact]
        public void RepresentativeIsSignedInAndConfirmed()
        {
            HttpClient applicant, mediator;
            var id = (string)AcceptedCase(out applicant, out mediator)["GUID"];
            var form = (JObject)Forms.Data(applicant, "Mediation/Case/GetFormData?id=" + id);
            var egn = SiteFixture.NewEgn();
            var cred = Guid.NewGuid().ToString();
            // The EGN is left blank on purpose so the first attempt is rejected with a validation
            // message. cred is a fresh GUID stored as the representative's access token, and it is
            // the key in the confirmation link below.
            form["ApplicantRepresentativePerson"] = JObject.FromObject(new { AccessToken = cred, FirstName = "Мария", MiddleName = "Петрова", LastName = "Илиева", EGN = "", Email = egn + "@example.bg", MobilePhone = "0888555666", FullAddress = Forms.Address(applicant, "Варна") });
            Assert.Contains("Моля въведете ЕГН на упълномощеното лице.", Forms.Json(applicant, "Mediation/Case/SignInRepresentativeApplicant", new { form })["AdditionalMessages"].Select(m => (string)m));

            form["ApplicantRepresentativePerson"]["EGN"] = egn;
            var subject = (string)form["SubjectDisputeDescription"];
            // The subject is changed before saving the representative so the next check can show
            // the change was not stored.
            form["SubjectDisputeDescription"] = "Променен предмет";
            Forms.Data(applicant, "Mediation/Case/SignInRepresentativeApplicant", new { form });
            Assert.Equal(subject, (string)Forms.Data(applicant, "Mediation/Case/GetFormData?id=" + id)["SubjectDisputeDescription"]);
            var representative = site.NewClient();
            var link = "Mediation/Case/RepresentativePartyConfirmation?caseGuid=" + id + "&cred=" + cred;
            // The representative signs in with the confirmation link as the relay target, and the
            // sign-in must answer 200.
            Assert.Equal(HttpStatusCode.OK, site.PostSignIn(representative, site.SamlResponse("Мария Петрова Илиева", egn + "@example.bg", egn, link), link).StatusCode);
            Forms.Data(representative, "Mediation/Case/ConfirmRepresentativePerson?caseGuid=" + id + "&cred=" + cred);
            // The applicant's confirm and reject calls use a different cred, and their replies go
            // unchecked. The final assertion shows the representative confirmed above is still the
            // one on the case.
            Forms.Json(applicant, "Mediation/Case/ConfirmRepresentativePerson?caseGuid=" + id + "&cred=" + Guid.Empty);
            Forms.Json(applicant, "Mediation/Case/RejectRepresentativePerson?caseGuid=" + id + "&cred=" + Guid.Empty);

            Assert.Equal((string)Forms.Data(representative, "UserManagement/GetCurrentUser")["Id"], (string)Forms.Data(applicant, "Mediation/Case/GetFormData?id=" + id)["RepresentativeApplicantUserId"]);
        }

        [Fact]
        public void CaseMeetingIsPlannedConfirmedAndEnded()
        {
            HttpClient applicant, mediator, party;
            var id = OpenedCase(out applicant, out mediator, out party);
            var participants = Forms.Data(mediator, "MediationCaseEvent/Event/GetCaseParticipants?caseGuid=" + id).Select(p => (string)p["Key"]).ToList();
            // This first submission has no participants, so it must come back with a validation
            // message. The same GUID is reused for the accepted submission below.
            var meeting = new { GUID = Guid.NewGuid(), CaseGuid = id, TypeGUID = "da7d6c25-196e-4cae-9e18-32527f04c120", StartDate = "2026-12-20T10:00:00", Duration = "60", Description = "Първа среща", CaseParticipants = new string[0] };
            Assert.Contains("Моля добавете участници в събитието.", Forms.Json(mediator, "MediationCaseEvent/Event/SubmitEvent", new { model = meeting })["AdditionalMessages"].Select(m => (string)m));

            var mediatorUser = (string)Forms.Data(mediator, "UserManagement/GetCurrentUser")["Id"];
            var thirdPerson = new { GUID = Guid.NewGuid(), FirstName = "Вещо", LastName = "Лице", Email = "third" + meeting.GUID + "@example.bg", MobilePhone = "0888000111" };
            // Participants are every key from GetCaseParticipants plus the mediator's own user id.
            // A third person is added by name and e-mail only.
            Forms.Data(mediator, "MediationCaseEvent/Event/SubmitEvent", new { model = new { meeting.GUID, meeting.CaseGuid, meeting.TypeGUID, meeting.StartDate, meeting.Duration, meeting.Description, CaseParticipants = participants.Concat(new[] { mediatorUser }), CaseThirdPerson = new[] { thirdPerson } } });
            var partyUser = (string)Forms.Data(party, "UserManagement/GetCurrentUser")["Id"];
            Assert.Equal("Първа среща", (string)Forms.Data(party, "MediationCaseEvent/Event/GetEventData?caseGuid=" + id + "&eventGuid=" + meeting.GUID + "&cred=" + partyUser)["Description"]);
            // The mediator answering with the party's cred must not get a reply of Type 1. Only
            // the party's own call below is expected to confirm.
            Assert.NotEqual(1, (int)Forms.Json(mediator, "MediationCaseEvent/Event/ConfirmEventParticipating?eventGuid=" + meeting.GUID + "&cred=" + partyUser)["Type"]);
            Forms.Data(party, "MediationCaseEvent/Event/ConfirmEventParticipating?eventGuid=" + meeting.GUID + "&cred=" + partyUser);
            Forms.Data(applicant, "MediationCaseEvent/Event/RejectEventParticipating?eventGuid=" + meeting.GUID + "&cred=" + Forms.Data(applicant, "UserManagement/GetCurrentUser")["Id"]);
            // The third person's cred is taken from the invitation mailed to them, as the first
            // 36-character GUID after "cred=". Their refusal is then sent without a signed-in
            // user.
            var invitation = SiteFixture.MailBody(Directory.GetFiles(SiteFixture.Stored("mail")).Single(f => File.ReadAllText(f).Contains("To: " + thirdPerson.Email)));
            Forms.Data(site.Client, "MediationCaseEvent/Event/RejectEventParticipating?eventGuid=" + meeting.GUID + "&cred=" + System.Text.RegularExpressions.Regex.Match(invitation, "cred=([0-9a-f-]{36})").Groups[1].Value);
            var file = new StringContent("протокол");
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/plain");
            // Upload returns the new file's GUID in ResultData, which links the file to the event.
            var upload = (string)JObject.Parse(mediator.PostAsync("AttachedDocument/UploadFile", new MultipartFormDataContent { { file, "file", "protocol.txt" } }).Result.Content.ReadAsStringAsync().Result)["ResultData"];
            Forms.Data(mediator, "MediationCaseEvent/Event/UploadEventFile?eventGuid=" + meeting.GUID + "&fileGuid=" + upload);
            Forms.Data(mediator, "MediationCaseEvent/Event/SaveEventNotes?eventGuid=" + meeting.GUID + "&notes=" + WebUtility.UrlEncode("Страните се съгласиха"));
            Forms.Data(mediator, "MediationCaseEvent/Event/EndEvent?eventGuid=" + meeting.GUID);

            // Single() holds because the second event has not been submitted yet. The ended event
            // must have an EndDate, two confirmed participants and the uploaded protocol as its
            // only document.
            var held = Forms.Data(mediator, "MediationCaseEvent/Event/GetCaseEvents?caseGuid=" + id).Single();
            Assert.NotNull((DateTime?)held["EndDate"]);
            Assert.Equal(2, (int)held["ConfirmedParticipants"]);
            Assert.Equal("protocol.txt", (string)held["Documents"].Single()["FileName"]);
            var withoutParty = Guid.NewGuid();
            // A second event leaves the party out of its participants. The party then attaches the
            // uploaded file to it.
            Forms.Data(mediator, "MediationCaseEvent/Event/SubmitEvent", new { model = new { GUID = withoutParty, meeting.CaseGuid, meeting.TypeGUID, meeting.StartDate, meeting.Duration, Description = "Среща с медиатора", CaseParticipants = new[] { mediatorUser, (string)Forms.Data(applicant, "UserManagement/GetCurrentUser")["Id"] } } });
            Forms.Data(party, "MediationCaseEvent/Event/UploadEventFile?eventGuid=" + withoutParty + "&fileGuid=" + upload);
        }

        [Fact]
        public void CaseIsFiledAndAcceptedByTheChosenMediator()
        {
            var egn = SiteFixture.NewEgn();
            var applicant = site.SignIn("Иван Тестов Тестов", egn + "@example.bg", egn, "Mediation/Case/Create");
            var form = Case(applicant, egn);
            // Filing without PrimaryMediatorGUID is refused with a message asking to choose a
            // mediator. The same form, with the mediator added, is then accepted.
            Assert.Contains("Изберете медиатор", Forms.Json(applicant, "Mediation/Case/RegisterForm", new { form })["AdditionalMessages"].Select(m => (string)m));

            form["PrimaryMediatorGUID"] = PrimaryMediator();
            Assert.Equal("Подадено", (string)Forms.Data(applicant, "Mediation/Case/RegisterForm", new { form })["CaseStatusName"]);
            // The filed case must appear in the applicant's list with the subject chosen and the
            // mediator's name.
            var listed = Forms.Data(applicant, "Mediation/Case/GetMyMediations").Single(c => (string)c["GUID"] == (string)form["GUID"]);
            Assert.Equal((string)form["SubjectDisputeGUID"], (string)listed["SubjectDisputeGUID"]);
            Assert.Equal("Антон Георгиев Василев", (string)listed["MediatorName"]);

            var mediator = site.SignIn("Антон Георгиев Василев", "mediator0@example.bg", "7803150047", "Mediation/Case/Create");
            Assert.Equal("Започната", (string)Forms.Data(mediator, "Mediation/Case/AgreeToMediate?formGuid=" + form["GUID"])["CaseStatusName"]);
            // At least two log entries are expected once the case has been both filed and
            // accepted.
            Assert.True(Forms.Data(applicant, "Mediation/Case/GetCaseFormLog?id=" + form["GUID"]).Count() >= 2);
        }
    }
}
