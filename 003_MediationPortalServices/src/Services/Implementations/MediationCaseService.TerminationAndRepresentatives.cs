/*
 * Handles several steps in a mediation case's lifecycle: a mediator ending a case, parties
 * appointing representatives, representatives accepting or refusing, the responding party
 * refusing, mediator fee notes and listing the current user's cases. Each step loads the tbl_Case
 * row, reads or changes its columns, and often round-trips the serialized MediationCaseForm in
 * FormXML through XMLHelper and SerializeFormContent before calling db.SaveChanges. The
 * representative flow runs in order: SignInRepresentativeParty stores the invited person in the
 * form XML, then ConfirmRepresentativePerson or RejectRepresentativePerson matches a token against
 * that stored person. Notification emails go out through _mailingService, usually after the
 * database changes are saved.
 */
using AutoMapper;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.MediationCaseModels;
using MediationPortal.Services.Models.MediatorModels;
using MediationPortal.Services.Services.Implementations;
using MediationPortal.Services.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Validation;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace MediationPortal.Services.Services.Implementations
{
    public partial class MediationCaseService : IMediationCaseService
    {
        /// <summary>
        /// Lets a mediator assigned to the case end it with a stated reason, then mails every
        /// party, representative and mediator of the case. Returns the refreshed case form, or an
        /// error or exception result.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> Termination(Guid caseGuid, string message)
        {
            try
            {
                // Find looks up by primary key and gives null for an unknown GUID. The later
                // mCase.StatusGUID assignment then throws, and the catch below returns that as an
                // exception result.
                var mCase = db.tbl_Case.Find(caseGuid);
                // The current user's mediator record, null when the user is not a mediator.
                Guid? mediatorGuid = _mediatorService.GetMediatorByUser(CustomAppContext.Current.UserId);
                // Requires a tbl_CaseMediator row that links this case to the caller's mediator
                // record. Being a mediator on some other case is not enough.
                if (db.tbl_CaseMediator.Where(x => x.CaseGUID == caseGuid).Where(x => x.MediatorGUID == mediatorGuid).FirstOrDefault() == null)
                {
                    // Thrown inside the try, so the caller receives it as
                    // OperationResult.Exception, not as an unhandled error.
                    throw new BusinessException("Вие не сте медиатор по тази онлайн медиация!");
                }
                // The reason is checked only after the membership check, so a non-mediator always
                // gets the membership error. A blank or whitespace-only reason returns an error
                // before anything is changed.
                if (String.IsNullOrWhiteSpace(message))
                {
                    return OperationResult<MediationCaseForm>.Error("Въведете какви са причините за прекратяване");
                }
                mCase.StatusGUID = BussinessNomenclatures.eCaseStatus.Terminated;
                // AddLog is called before SaveChanges, so the status change and the log entry are
                // saved by the same call.
                AddLog(caseGuid, BussinessNomenclatures.eCaseActionType.Termination, message);
                // The termination is committed before any mail is sent, so an exception while
                // mailing leaves the case terminated and still returns an exception result.
                db.SaveChanges();
                // The name of the person who terminated, which is quoted in every email body.
                var userInfo = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;
                string userFullName = this.getUserFullName(userInfo.FirstName, userInfo.MiddleName, userInfo.LastName);
                var recipients = new List<string>();
                // The applicant is always notified. AspNetUsers.Id is a string, so the user id is
                // compared directly.
                recipients.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.ApplicantUserId).Email);
                // The representative ids are Guid? and are turned into strings to match the string
                // Id column.
                if (mCase.RepresentativeApplicantUserId != null)
                {
                    recipients.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RepresentativeApplicantUserId.Value.ToString()).Email);
                }
                // The responding party's representative is looked up only inside this block, so it
                // is mailed only when a responding party is set on the case.
                if (mCase.RespondingPartyUserId != null)
                {
                    recipients.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RespondingPartyUserId).Email);
                    if (mCase.RepresentativeRespondingPartyUserId != null)
                    {
                        recipients.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RepresentativeRespondingPartyUserId.Value.ToString()).Email);
                    }
                }
                // Every mediator of the case is mailed, including the one terminating it.
                var mediatorsOfCase = _mediatorService.GetCaseMediators(caseGuid).ResultData;
                foreach (var med in mediatorsOfCase)
                {
                    recipients.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == med.MediatorUserId).Email);
                }
                // Each address gets its own SendEmail call, so recipients do not see each other's
                // addresses. An address that appears twice in the list receives the message twice.
                foreach (var item in recipients)
                {
                    await _mailingService.SendEmail("Онлайн медиация №:" + mCase.CaseNumber + " е прекратена от " + userFullName + " със следните причини: " + message,
                                                        "Онлайн медиация №:" + mCase.CaseNumber + " е прекратена от медиатор", new List<string> { item }, false, false);


                }

                // Rebuilds the form from the saved state so it shows the terminated status, and
                // replaces its message with a confirmation text.
                var mediatorForm = GetForm(caseGuid);
                mediatorForm.Message = "Процедурата е прекратена";
                return mediatorForm;
            }
            catch (Exception e)
            {
                return OperationResult<MediationCaseForm>.Exception(e);
            }
        }

        /// <summary>
        /// Saves changes made to an existing case form. Creating a new form is refused.
        /// </summary>
        public OperationResult<MediationCaseForm> SaveRespondingPartyChangedForm(MediationCaseForm form)
        {
            try
            {
                // Any exception raised by CheckFormIntegrity is caught below and returned as an
                // exception result, so EditPartialForm is never reached.
                CheckFormIntegrity(form);
                if (FormExist(form.GUID))
                {
                    return EditPartialForm(form);
                }
                else
                {
                    // An unknown form GUID ends as a BusinessException, which the catch turns into
                    // an exception result.
                    throw new BusinessException("Несъществуваща форма");
                }
            }
            catch (Exception e)
            {
                return OperationResult<MediationCaseForm>.Exception(e);
            }
        }

        /// <summary>
        /// Stores the mediator's fee note inside the serialized form XML rather than in a column of
        /// tbl_Case. The rest of the form is left as it was.
        /// </summary>
        public OperationResult<string> SaveMediatiorFeesNotes(Guid caseGuid, string note)
        {
            try
            {
                var mCase = db.tbl_Case.Find(caseGuid);
                // The whole form is deserialized and serialized again, so only MediatorFeesNotes
                // changes. A null note is stored as null.
                var mediationCaseForm = new XMLHelper().DeserializeXML<MediationCaseForm>(mCase.FormXML);
                mediationCaseForm.MediatorFeesNotes = note;
                mCase.FormXML = SerializeFormContent(mediationCaseForm);
                // LastModified uses local server time, as elsewhere in this class.
                mCase.LastModified = DateTime.Now;
                db.SaveChanges();

                return OperationResult<string>.Success();
            }
            catch (Exception e)
            {
                return OperationResult<string>.Exception(e);
            }
        }

        /// <summary>
        /// Lets a party invite a representative for its own side. The flag picks the side: true for
        /// the applicant, false for the responding party. The representative is stored only after
        /// the invitation email has been sent.
        /// </summary>
        public async Task<OperationResult<RepresentativePerson>> SignInRepresentativeParty(MediationCaseForm form, string url, bool isApplicantRepresentative)
        {
            try
            {
                var mCase = db.tbl_Case.Find(form.GUID);

                // The stored form is the one that gets saved. Only the representative block is
                // copied from the submitted form, so other fields the caller sent are ignored.
                var mCaseFormOld = new XMLHelper().DeserializeXML<MediationCaseForm>(mCase.FormXML);

                var validationProblems = new List<string>();
                if (isApplicantRepresentative)
                {
                    // Only the applicant of the case may appoint the applicant's representative.
                    // Any other caller gets a rights error before any validation runs.
                    if (mCase.ApplicantUserId != CustomAppContext.Current.UserId)
                    {
                        return OperationResult<RepresentativePerson>.Error("Нямате нужните права за посочената операция.");
                    }

                    // The checks collect every problem instead of stopping at the first one. They
                    // only test for null, so empty strings pass the presence checks. A null
                    // ApplicantRepresentativePerson throws here and ends as an exception result.
                    if (form.ApplicantRepresentativePerson.FirstName == null)
                    {
                        validationProblems.Add("Моля въведете име на упълномощеното лице.");
                    }
                    if (form.ApplicantRepresentativePerson.MiddleName == null)
                    {
                        validationProblems.Add("Моля въведете презиме на упълномощеното лице.");
                    }
                    if (form.ApplicantRepresentativePerson.LastName == null)
                    {
                        validationProblems.Add("Моля въведете фамилия на упълномощеното лице.");
                    }
                    if (form.ApplicantRepresentativePerson.EGN == null)
                    {
                        validationProblems.Add("Моля въведете ЕГН на упълномощеното лице.");
                    }
                    if (form.ApplicantRepresentativePerson.Email == null)
                    {
                        validationProblems.Add("Моля въведете Е-мейл на упълномощеното лице.");
                    }
                    if (form.ApplicantRepresentativePerson.MobilePhone == null)
                    {
                        validationProblems.Add("Моля въведете Мобилен телефон на упълномощеното лице.");
                    }
                    // The email format is checked only when an email was given, so a missing email
                    // produces one message, not two.
                    if (form.ApplicantRepresentativePerson.Email != null && !_mailingService.IsValidEmail(form.ApplicantRepresentativePerson.Email))
                    {
                        validationProblems.Add("Въведете валиден е-мейл на упълномощеното лице.");
                    }
                    // The value is accepted if it is valid as either an EGN or an LNCH. It is
                    // rejected only when both checks fail.
                    if (form.ApplicantRepresentativePerson.EGN != null && !_userManagementService.IsValidEGN(form.ApplicantRepresentativePerson.EGN) && !_userManagementService.IsValidLNCH(form.ApplicantRepresentativePerson.EGN))
                    {
                        validationProblems.Add("Въведете валидно ЕГН/ЛНЧ на упълномощеното лице.");
                    }
                }
                else
                {
                    // Mirrors the applicant branch: only the responding party itself may name its
                    // representative.
                    if (mCase.RespondingPartyUserId != CustomAppContext.Current.UserId)
                    {
                        return OperationResult<RepresentativePerson>.Error("Нямате нужните права за посочената операция.");
                    }

                    if (form.RespondingPartyRepresentativePerson.FirstName == null)
                    {
                        validationProblems.Add("Моля въведете име на упълномощеното лице.");
                    }
                    if (form.RespondingPartyRepresentativePerson.MiddleName == null)
                    {
                        validationProblems.Add("Моля въведете презиме на упълномощеното лице.");
                    }
                    if (form.RespondingPartyRepresentativePerson.LastName == null)
                    {
                        validationProblems.Add("Моля въведете фамилия на упълномощеното лице.");
                    }
                    if (form.RespondingPartyRepresentativePerson.EGN == null)
                    {
                        validationProblems.Add("Моля въведете ЕГН на упълномощеното лице.");
                    }
                    if (form.RespondingPartyRepresentativePerson.Email == null)
                    {
                        validationProblems.Add("Моля въведете Е-мейл на упълномощеното лице.");
                    }
                    if (form.RespondingPartyRepresentativePerson.MobilePhone == null)
                    {
                        validationProblems.Add("Моля въведете Мобилен телефон на упълномощеното лице.");
                    }
                    if (form.RespondingPartyRepresentativePerson.Email != null && !_mailingService.IsValidEmail(form.RespondingPartyRepresentativePerson.Email))
                    {
                        validationProblems.Add("Въведете валиден е-мейл на упълномощеното лице.");
                    }
                    if (form.RespondingPartyRepresentativePerson.EGN != null && !_userManagementService.IsValidEGN(form.RespondingPartyRepresentativePerson.EGN) && !_userManagementService.IsValidLNCH(form.RespondingPartyRepresentativePerson.EGN))
                    {
                        validationProblems.Add("Въведете валидно ЕГН/ЛНЧ на упълномощеното лице.");
                    }
                }
                // All collected messages are returned together under one general error, and
                // nothing is sent or saved.
                if (validationProblems.Count > 0)
                {
                    return OperationResult<RepresentativePerson>.Error("Невалидни данни", validationProblems);
                }

                // Only the block for the chosen side runs, so recipients holds at most the one
                // representative address, and sideFullName names the party being represented.
                var recipients = new List<string>();
                string sideFullName = "";
                if (form.ApplicantRepresentativePerson != null && form.ApplicantRepresentativePerson.Email != null && isApplicantRepresentative)
                {
                    recipients.Add(form.ApplicantRepresentativePerson.Email);
                    // The party's name comes from the ApplicantUserId in the submitted form, while
                    // its email comes from the stored case row.
                    var userInfo = _userManagementService.GetUserInfo(form.ApplicantUserId).ResultData;
                    sideFullName = this.getUserFullName(userInfo.FirstName, userInfo.MiddleName, userInfo.LastName);
                    // The party is told right away that the invitation went out. This notice is
                    // already sent even if the invitation mail below then fails.
                    await _mailingService.SendEmail("Успешно изпратена покана към упълномощено лице, което да Ви представлява в онлайн медиация №:" + mCase.CaseNumber, "Успешно изпратена покана на упълномощено лице", new List<string> { db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.ApplicantUserId).Email });
                }
                if (form.RespondingPartyRepresentativePerson != null && form.RespondingPartyRepresentativePerson.Email != null && !isApplicantRepresentative)
                {
                    recipients.Add(form.RespondingPartyRepresentativePerson.Email);
                    var userInfo = _userManagementService.GetUserInfo(mCase.RespondingPartyUserId).ResultData;
                    sideFullName = this.getUserFullName(userInfo.FirstName, userInfo.MiddleName, userInfo.LastName);
                    await _mailingService.SendEmail("Успешно изпратена покана към упълномощено лице, което да Ви представлява в онлайн медиация №:" + mCase.CaseNumber, "Успешно изпратена покана на упълномощено лице", new List<string> { db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RespondingPartyUserId).Email });
                }

                // Sends the invitation with the side number and the link. For example, an
                // applicant named "A B C" is shown as side "1 - A B C" and a responding party as
                // "2 - ...". A result other than Success returns an error before anything is
                // saved.
                if ((await _mailingService.SendEmail(
                                            "Изпратена е покана до Вас за участие в онлайн медиация №:" + mCase.CaseNumber + " като упълномощено лице на Страна "
                                                + (isApplicantRepresentative ? "1 - " : "2 - ") + sideFullName + ". За да прегледате медиацията моля натиснете линка: " + url,
                                            "Покана за участие в онлайн медиация №:" + mCase.CaseNumber + " като упълномощено лице", recipients)).Type != ResultType.Success)
                {
                    return OperationResult<RepresentativePerson>.Error("Грешка при изпращане на имейл");
                }

                // Only the chosen side's representative is replaced in the stored form, so the
                // other side's representative and its token stay as they were.
                if (isApplicantRepresentative)
                {
                    mCaseFormOld.ApplicantRepresentativePerson = form.ApplicantRepresentativePerson;
                }
                else
                {
                    mCaseFormOld.RespondingPartyRepresentativePerson = form.RespondingPartyRepresentativePerson;
                }
                mCase.FormXML = SerializeFormContent(mCaseFormOld);
                mCase.LastModified = DateTime.Now;
                db.SaveChanges();
                return OperationResult<RepresentativePerson>.Success("Успешно добавяне на упълномощено лице");
            }
            catch (Exception e)
            {
                return OperationResult<RepresentativePerson>.Exception(e);
            }
        }
        /// <summary>
        /// Binds the logged-in user as a representative when cred matches the access token stored
        /// in the form for either side. The token is then cleared, so the same cred works only
        /// once. Both the party and the representative are notified by email.
        /// </summary>
        public async Task<OperationResult<string>> ConfirmRepresentativePerson(Guid caseGuid, Guid cred)
        {
            try
            {
                var mCase = db.tbl_Case.Find(caseGuid);
                var mCaseOld = new XMLHelper().DeserializeXML<MediationCaseForm>(mCase.FormXML);

                var userEmail = _userManagementService.GetCurrentUserInfo(caseGuid: caseGuid, userId: CustomAppContext.Current.UserId).ResultData.Email;


                // The accepting user's own profile gives the representative's display name used in
                // the email to the party.
                var userInfo = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;
                string representativeFullName = this.getUserFullName(userInfo.FirstName, userInfo.MiddleName, userInfo.LastName);
                string representativeEmail = "";
                string emailSide = "";
                string sideFullName = "";

                // Guid.Empty never matches, so a token already cleared by an earlier confirmation
                // cannot be reused. For example, a first call with token T succeeds and sets the
                // stored token to Empty; a second call with T then falls through to the error. The
                // applicant side is tested first.
                if (cred != Guid.Empty && mCaseOld.ApplicantRepresentativePerson != null && mCaseOld.ApplicantRepresentativePerson.AccessToken == cred)
                {
                    // The user id string must parse as a GUID. A FormatException here is caught
                    // below and reported with the same generic error.
                    mCase.RepresentativeApplicantUserId = Guid.Parse(CustomAppContext.Current.UserId);
                    mCaseOld.ApplicantRepresentativePerson.AccessToken = Guid.Empty;
                    var userInfoFirm = _userManagementService.GetUserInfo(mCase.ApplicantUserId).ResultData;
                    sideFullName = this.getUserFullName(userInfoFirm.FirstName, userInfoFirm.MiddleName, userInfoFirm.LastName);
                    emailSide = db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.ApplicantUserId).Email;
                    representativeEmail = mCaseOld.ApplicantRepresentativePerson.Email;
                }
                else if (cred != Guid.Empty && mCaseOld.RespondingPartyRepresentativePerson != null && mCaseOld.RespondingPartyRepresentativePerson.AccessToken == cred)
                {
                    mCase.RepresentativeRespondingPartyUserId = Guid.Parse(CustomAppContext.Current.UserId);
                    mCaseOld.RespondingPartyRepresentativePerson.AccessToken = Guid.Empty;
                    var userInfoFirm = _userManagementService.GetUserInfo(mCase.RespondingPartyUserId).ResultData;
                    sideFullName = this.getUserFullName(userInfoFirm.FirstName, userInfoFirm.MiddleName, userInfoFirm.LastName);
                    emailSide = db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RespondingPartyUserId).Email;
                    representativeEmail = mCaseOld.RespondingPartyRepresentativePerson.Email;
                }
                else
                {
                    return OperationResult<string>.Error("Грешка при регистрация на упълномощено лице");
                }

                // Both the user link on tbl_Case and the cleared token in the form XML are saved
                // by this one SaveChanges, before either email goes out.
                mCase.FormXML = SerializeFormContent(mCaseOld);
                db.SaveChanges();
                await _mailingService.SendEmail("Успешно приета покана за участие в онлайн медиация №:" + mCase.CaseNumber + ", като упълномощено лице на " + sideFullName, "Успешно приета покана за участие в онлайн медиация №:" + mCase.CaseNumber, new List<string> { representativeEmail });
                await _mailingService.SendEmail("Упълномощеното от Вас лице " + representativeFullName + " прие поканата, която изпратихте до него за участие в онлайн медиация №:" + mCase.CaseNumber, "Упълномощеното лице прие покана за участие в онлайн медиация №:" + mCase.CaseNumber, new List<string> { emailSide });

                return OperationResult<string>.Success(message: "Успешна регистрация на упълномощено лице");
            }
            catch (Exception)
            {
                return OperationResult<string>.Error("Грешка при регистрация на упълномощено лице");
            }
        }
        /// <summary>
        /// Removes an invited representative whose token matches cred, clearing both the person in
        /// the form XML and the user link on the case, then mails the representative and the party.
        /// This method has no try/catch, so exceptions reach the caller.
        /// </summary>
        public async Task<OperationResult<string>> RejectRepresentativePerson(Guid caseGuid, Guid cred)
        {
            var mCase = db.tbl_Case.Find(caseGuid);
            var mCaseOld = new XMLHelper().DeserializeXML<MediationCaseForm>(mCase.FormXML);

            string representativeEmail = "";
            string emailSide = "";
            string sideFullName = "";
            string representativeFullName = "";
            if (cred != Guid.Empty && mCaseOld.ApplicantRepresentativePerson != null && mCaseOld.ApplicantRepresentativePerson.AccessToken == cred)
            {
                // The representative's name and email are read from the invitation data stored in
                // the form, before that data is set to null below.
                representativeFullName = this.getUserFullName(mCaseOld.ApplicantRepresentativePerson.FirstName, mCaseOld.ApplicantRepresentativePerson.MiddleName, mCaseOld.ApplicantRepresentativePerson.LastName);
                representativeEmail = mCaseOld.ApplicantRepresentativePerson.Email;
                emailSide = db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.ApplicantUserId).Email;
                var userInfoFirm = _userManagementService.GetUserInfo(mCase.ApplicantUserId).ResultData;
                sideFullName = this.getUserFullName(userInfoFirm.FirstName, userInfoFirm.MiddleName, userInfoFirm.LastName);
                mCaseOld.ApplicantRepresentativePerson = null;
                mCase.RepresentativeApplicantUserId = null;
            }
            // The two checks are separate ifs rather than else-if. With distinct tokens, at most
            // one side's token equals cred.
            if (cred != Guid.Empty && mCaseOld.RespondingPartyRepresentativePerson != null && mCaseOld.RespondingPartyRepresentativePerson.AccessToken == cred)
            {
                representativeFullName = this.getUserFullName(mCaseOld.RespondingPartyRepresentativePerson.FirstName, mCaseOld.RespondingPartyRepresentativePerson.MiddleName, mCaseOld.RespondingPartyRepresentativePerson.LastName);
                representativeEmail = mCaseOld.RespondingPartyRepresentativePerson.Email;
                emailSide = db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RespondingPartyUserId).Email;
                var userInfoFirm = _userManagementService.GetUserInfo(mCase.RespondingPartyUserId).ResultData;
                sideFullName = this.getUserFullName(userInfoFirm.FirstName, userInfoFirm.MiddleName, userInfoFirm.LastName);
                mCaseOld.RespondingPartyRepresentativePerson = null;
                mCase.RepresentativeRespondingPartyUserId = null;
            }
            // The form is serialized again and LastModified is updated before the two emails are
            // sent.
            mCase.FormXML = SerializeFormContent(mCaseOld);
            mCase.LastModified = DateTime.Now;
            db.SaveChanges();
            await _mailingService.SendEmail("Успешно отказахте участие като упълномощено лице на " + sideFullName + " в онлайн медиация №:" + mCase.CaseNumber, "Отказано участие като упълномощено лице в онлайн медиация №:" + mCase.CaseNumber, new List<string> { representativeEmail });
            await _mailingService.SendEmail("Упълномощеното от Вас лице " + representativeFullName + " отказа поканата, която изпратихте до него за участие в онлайн медиация №:" + mCase.CaseNumber, "Отказана покана от упълномощено лице в онлайн медиация №:" + mCase.CaseNumber, new List<string> { emailSide });
            return OperationResult<string>.Success(message: "Успешно отписване на упълномощено лице");
        }

        /// <summary>
        /// Called by the responding party to decline the mediation. The token sent with the request
        /// must match the one stored on the case.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> SendRefuseEmailForMediation(Guid caseGuid, Guid respondingPartyAccessToken)
        {
            try
            {
                var mCase = db.tbl_Case.Find(caseGuid);
                if (mCase == null)
                {
                    throw new BusinessException("Несъществуваща медиация");
                }
                // A mismatched token gives a generic error, which the catch returns as an
                // exception result.
                if (mCase.RespondingPartyAccessToken != respondingPartyAccessToken)
                {
                    throw new BusinessException("Грешка");
                }
                // Unlinks the responding party and replaces its token with a new random GUID. Any
                // link built on the old token then fails the check above.
                mCase.RespondingPartyUserId = null;
                mCase.RespondingPartyAccessToken = Guid.NewGuid();
                db.SaveChanges();
                var recipients = new List<string>();
                var mediatorsOfCase = _mediatorService.GetCaseMediators(caseGuid).ResultData;
                // Unlike Termination, only the mediators are told of the refusal, all in a single
                // email with every address in one recipient list.
                foreach (var mediator in mediatorsOfCase)
                {
                    recipients.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mediator.MediatorUserId.ToString()).Email);
                }

                await _mailingService.SendEmail("Страна 2 отказа участие онлайн в медиация №:" + mCase.CaseNumber + ".", "Страна 2 отказа участие в онлайн медиация №:" + mCase.CaseNumber, recipients, false, false);


                return OperationResult<MediationCaseForm>.Success(message: "Успешно отказване на участие в медиацията");
            }
            catch (Exception e)
            {
                return OperationResult<MediationCaseForm>.Exception(e);
            }
        }

        /// <summary>
        /// Combines the cases where the current user is a party with those where the user is a
        /// mediator, filtered by type. The party cases come first. The two lists are concatenated
        /// as they are, with no merging.
        /// </summary>
        public OperationResult<List<MediationCaseFormVM>> GetMyMediations(string type)
        {
            try
            {
                var userId = CustomAppContext.Current.UserId;
                Guid? mediator = _mediatorService.GetMediatorByUser(userId);
                List<MediationCaseFormVM> result = new List<MediationCaseFormVM>();

                result.AddRange(GetUserMediations(type, userId).ResultData);
                // Users without a mediator record get only their party cases.
                if (mediator != null)
                {
                    result.AddRange(GetMediatorMediations(type, mediator.Value).ResultData);
                }
                return OperationResult<List<MediationCaseFormVM>>.Success(result);
            }
            catch (Exception e)
            {
                return OperationResult<List<MediationCaseFormVM>>.Exception(e);
            }
        }

    }
}
