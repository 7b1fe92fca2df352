/*
 * Handles how participants join or act on a mediation case: the responding party's confirmation
 * email and registration, a mediator's fee agreement and privacy statement, third-person access,
 * and inviting and adding extra mediators. Most methods load the case row or its form through the
 * shared db context, check the case state and the current user from CustomAppContext.Current,
 * change the entity and its serialized FormXML, add a log entry with AddLog, and call
 * db.SaveChanges. Afterwards they reload the case through GetForm and set a Message for the
 * caller. Each method catches every exception, including the BusinessException thrown for rule
 * violations, and returns it as OperationResult.Exception instead of rethrowing.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.MediationCaseModels;
using MediationPortal.Services.Models.MediatorModels;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.RegisterData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static MediationPortal.Services.Helpers.BussinessNomenclatures;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Text;
using System.Transactions;
using System.Security.Claims;

namespace MediationPortal.Services.Services.Implementations
{
    public partial class MediationCaseService : IMediationCaseService
    {
        /// <summary>
        /// Emails the responding party a confirmation link for the case, found through GetForm with
        /// the party's access token. The mail goes to the personal address, the legal entity's
        /// address or both. It is sent only if at least one of them passes IsValidEmail.
        /// </summary>
        public async Task<OperationResult<string>> SendConfirmationEmailForActiveMediation(Guid caseGuid, Guid respondingPartyAccessToken, string respondingPartyConfirmationURL)
        {
            try
            {
                var formResult = GetForm(caseGuid, respondingPartyAccessToken);
                var mediationData = formResult.ResultData;

                List<string> emailList = new List<string>();
                string respondingPartyFullName = "";
                bool respondingPartyMailValid = false;
                // A non-empty address is added to the list whatever IsValidEmail returns. Validity
                // decides only whether the mail is sent at all, at the check further down.
                if (!string.IsNullOrEmpty(mediationData.RespondingPartyContactInfo.Email))
                {
                    respondingPartyMailValid = _mailingService.IsValidEmail(mediationData.RespondingPartyContactInfo.Email);
                    emailList.Add(mediationData.RespondingPartyContactInfo.Email);
                }

                bool respondingEntityMailValid = false;
                if (!string.IsNullOrEmpty(mediationData.RespondingPartyLegalEntity.EntityContactInfo.Email))
                {
                    respondingEntityMailValid = _mailingService.IsValidEmail(mediationData.RespondingPartyLegalEntity.EntityContactInfo.Email);
                    emailList.Add(mediationData.RespondingPartyLegalEntity.EntityContactInfo.Email);
                }

                if (!string.IsNullOrEmpty(mediationData.RespondingPartyInfo.FirstName))
                {
                    // The middle name is wrapped in spaces only when it is present. For example,
                    // first "A", middle "B", last "C" gives "A B C", and with no middle name it
                    // gives "A C". The last name is appended even if it is empty.
                    respondingPartyFullName = mediationData.RespondingPartyInfo.FirstName + (!string.IsNullOrEmpty(mediationData.RespondingPartyInfo.MiddleName) ? " " + mediationData.RespondingPartyInfo.MiddleName + " " : " ") + mediationData.RespondingPartyInfo.LastName;
                }

                // If there is no person name, the entity name stands alone. Otherwise it follows
                // the person's name after a fixed connecting phrase.
                if (!string.IsNullOrEmpty(mediationData.RespondingPartyLegalEntity.EntityName))
                {
                    if (string.IsNullOrEmpty(respondingPartyFullName))
                    {
                        respondingPartyFullName = mediationData.RespondingPartyLegalEntity.EntityName;
                    }
                    else
                    {
                        respondingPartyFullName = respondingPartyFullName + " от компания "+ mediationData.RespondingPartyLegalEntity.EntityName;
                    }
                }

                // Returns an error result rather than throwing, so nothing is mailed when neither
                // address is valid.
                if (!respondingPartyMailValid && !respondingEntityMailValid)
                {
                    return OperationResult<string>.Error("Няма въведен валиден е-мейл. Моля проверете данните отново.");
                }
                
                // "{0}" is a format placeholder. It is replaced by the full name in the
                // string.Format call after the body is built, and is left as an empty name if none
                // was found.
                StringBuilder body = new StringBuilder("Здравейте, {0},");
                body.AppendLine();
                body.Append("Чрез линка по-долу ще потвърдите Вашето участие в онлайн медиация №:"+mediationData.CaseNumber);
                body.AppendLine();
                body.Append(respondingPartyConfirmationURL);
                body.AppendLine();
                body.AppendLine();
                body.Append("Поздрави");

                string stringBody = string.Format(body.ToString(), respondingPartyFullName);

                // The addresses collected above are passed together in one SendEmail call with
                // sendPrivate set.
                return  await _mailingService.SendEmail(stringBody.ToString(), "Потвърждение за участие в онлайн медиация №:" + mediationData.CaseNumber, emailList,sendPrivate:true);
            }
            catch (Exception ex)
            {
                return MediationPortal.Services.Helpers.OperationResult<string>.Exception(ex);
            }
        }

        /// <summary>
        /// Attaches the currently signed-in user to the case as the responding party, then notifies
        /// the applicant, every case mediator and the new party. The access token that was sent to
        /// the responding party must match the token stored on the case.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> RegisterRespondingParty(Guid caseGuid, Guid accessToken)
        {
            try
            {
                var mCase = db.tbl_Case.Find(caseGuid);
                GetForm(caseGuid);
                var mediatorEmail = db.AspNetUsers
                            .Find(CustomAppContext.Current.UserId).Email;

                // Registration is allowed only while the case status is Initiated. The
                // BusinessException is caught below and returned as an exception result, not as an
                // error result.
                if (mCase.StatusGUID != eCaseStatus.Initiated)
                {
                    throw new BusinessException("Втора страна не може да бъде регистрирана в тази стъпка");
                }

                if (mCase.RespondingPartyAccessToken != accessToken)
                {
                    return OperationResult<MediationCaseForm>.Error("Невалиден ключ за достъп");
                }

                // A set RespondingPartyUserId means registration already happened, so a repeat
                // call stops here.
                if (mCase.RespondingPartyUserId != null)
                {
                    return OperationResult<MediationCaseForm>.Error("Втора страна вече е регистрирана");
                }

                // When the caller is not authenticated, this block is skipped. Only the log entry
                // below is then saved, and the success message is still returned.
                if (CustomAppContext.Current.IsAuthenticated && !string.IsNullOrWhiteSpace(CustomAppContext.Current.UserId))
                {
                    // The applicant cannot register as their own responding party.
                    if (mCase.ApplicantUserId == CustomAppContext.Current.UserId)
                    {
                        return OperationResult<MediationCaseForm>.Error("Втората страна трябва да е различна от първата");
                    }

                    mCase.RespondingPartyUserId = CustomAppContext.Current.UserId;
                    // Clearing the token to Guid.Empty means the original token no longer matches
                    // the check above.
                    mCase.RespondingPartyAccessToken = Guid.Empty;
                    XMLHelper xmlHelper = new MediationPortal.Services.Helpers.XMLHelper();
                    var formDataXml = xmlHelper.DeserializeXML<MediationCaseForm>(mCase.FormXML);

                    // These notifications are sent before db.SaveChanges. The new
                    // RespondingPartyUserId is therefore stored only after all mails have been
                    // handed to the mailing code.
                    await NotifyApplicantByMail(mCase.ApplicantUserId, "Страна 2 се включи към медиация №:" + mCase.CaseNumber);
                    var caseMediators = _mediatorService.GetCaseMediators(caseGuid).ResultData;
                    foreach (var mediator in caseMediators)
                    {
                       await NotifyMediatorByMail(mediator.MediatorUserId, "Страна 2 се включи към медиация №:" + mCase.CaseNumber);
                    }

                    await NotifyRespondingPartyByMail(mCase.RespondingPartyUserId, "Бяхте успешно регистрирани, като Страна 2 в онлайн медиация №:" + mCase.CaseNumber);
                }

                AddLog(caseGuid, eCaseActionType.RespondingPartyRegistration);
                db.SaveChanges();

                // The form is reloaded after the save, so the returned data includes the new
                // responding party.
                var mediationData = GetForm(caseGuid);
                mediationData.Message = "Регистрирани сте като втора страна в онлайн медиацията";
                return mediationData;
            }
            catch (Exception ex)
            {
                return MediationPortal.Services.Helpers.OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Lets a mediator of the case record that fees are agreed and store the fee notes in the
        /// case form XML. The mediator is found from the current user, and must already have agreed
        /// to lead the case.
        /// </summary>
        public OperationResult<MediationCaseForm> MarkTaxesAgreed(Guid caseGuid, string taxesNotes)
        {
            try
            {
                var mCase = db.tbl_Case.Find(caseGuid);
                Guid? mediatorGuid = _mediatorService.GetMediatorByUser(CustomAppContext.Current.UserId);
                // Links the current user's mediator record to this case. A null result means the
                // user is not a mediator on this case, which throws below.
                var caseMediator = db.tbl_CaseMediator.Where(x => x.CaseGUID == caseGuid).Where(x => x.MediatorGUID == mediatorGuid).FirstOrDefault();

                if (caseMediator == null)
                {
                    throw new BusinessException("Вие не сте медиатор по тази процедура!");
                }

                if (!caseMediator.HasAgreed)
                {
                    return OperationResult<MediationCaseForm>.Error("Вие още не сте приели да водите медиация по тази процедура!");
                }

                XMLHelper xmlHelper = new MediationPortal.Services.Helpers.XMLHelper();
                // The first call sets FeesAgreed and writes a TaxesAgreed log entry. Later calls
                // only replace the notes text and LastModified, with no new log entry, and return
                // a different message.
                if (!caseMediator.FeesAgreed)
                {
                    caseMediator.FeesAgreed = true;

                    // The notes live inside the serialized form, not in a column. The XML is
                    // deserialized, changed and serialized back with SerializeFormContent.
                    var formData = xmlHelper.DeserializeXML<MediationCaseForm>(mCase.FormXML);
                    formData.MediatorFeesNotes = taxesNotes;
                    mCase.FormXML = SerializeFormContent(formData);
                    mCase.LastModified = DateTime.Now;

                    AddLog(caseGuid, BussinessNomenclatures.eCaseActionType.TaxesAgreed);
                    db.SaveChanges();

                    var result = GetForm(caseGuid);
                    result.Message = "Таксите са отбелязани като уговорени";
                    return result;
                }
                else
                {
                    var formData = xmlHelper.DeserializeXML<MediationCaseForm>(mCase.FormXML);
                    formData.MediatorFeesNotes = taxesNotes;
                    mCase.FormXML = SerializeFormContent(formData);
                    mCase.LastModified = DateTime.Now;

                    db.SaveChanges();

                    var result = GetForm(caseGuid);
                    result.Message = "Промените по текста на таксите са запазени";
                    return result;
                }
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Gives a third person access to the case: the name is split into first and last name,
        /// the description goes into the case log, and the person gets an access token of its own.
        /// </summary>
        public OperationResult<MediationCaseForm> GrantAccessToThirdParty(Guid caseGuid, string name, string description, string RepresentingUserId = null)
        {
            try
            {
                var mCase = db.tbl_Case.Find(caseGuid);
                if (mCase == null)
                {
                    return OperationResult<MediationCaseForm>.Error("Процедурата не съществува");
                }

                // The name is split at the first space into at most two parts. For example, "  A B
                // C " is trimmed to "A B C" and gives FirstName "A" and LastName "B C". A single
                // word leaves LastName null, and a null or blank name leaves both names null.
                var names = (name ?? string.Empty).Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                db.tbl_CaseThirdPerson.Add(new tbl_CaseThirdPerson
                {
                    GUID = Guid.NewGuid(),
                    CaseGUID = caseGuid,
                    FirstName = names.Length > 0 ? names[0] : null,
                    LastName = names.Length > 1 ? names[1] : null,
                    RepresentingUserId = RepresentingUserId,
                    AccessToken = Guid.NewGuid()
                });

                AddLog(caseGuid, BussinessNomenclatures.eCaseActionType.ThirdPartyAccessGrant, description);
                db.SaveChanges();

                var result = GetForm(caseGuid);
                result.Message = "Достъпът е предоставен";
                return result;
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Adds the current user to the case as a non-primary mediator, then emails the case
        /// parties and the other mediators. The new row's HasAgreed, FeesAgreed and
        /// PrivacyStatementSigned flags are set to true at once.
        /// </summary>
        public async Task<OperationResult<string>> GrantAccessToAdditionalMediator(Guid caseGuid, Guid newMediatorGuid)
        {
            try
            {
                // A null lookup result for this case and mediator pair throws. It ends as an
                // exception result through the catch.
                var mediator = _userManagementService.GetAdditinalMediatorInfo(caseGuid, newMediatorGuid).ResultData;
                if (mediator == null)
                {
                    throw new BusinessException("Грешка или несъответствие в подадените данни");
                }

                // This list is read before the new row is added, so it holds only the mediators
                // who were already on the case.
                var existingMediators = _mediatorService.GetCaseMediators(caseGuid).ResultData;
                bool alreadyParticipates = false;
                foreach (var existingMed in existingMediators)
                {
                    // The already-participating check compares the current user's id, not
                    // newMediatorGuid. The comparison is case-insensitive through ToLower.
                    if (existingMed.MediatorUserId.ToLower() == CustomAppContext.Current.UserId.ToLower())
                    {
                        alreadyParticipates = true;
                    }
                }

                if (alreadyParticipates)
                {
                    throw new BusinessException("Грешка: Вече участвате в медиацията.");
                }

                var formData = GetFormDataForMediatorConfirmation(caseGuid, newMediatorGuid).ResultData;

                var caseMediator = new tbl_CaseMediator
                {
                    GUID = Guid.NewGuid(),
                    MediatorGUID = newMediatorGuid,
                    IsPrimary = false,
                    CaseGUID = caseGuid,
                    HasAgreed = true,
                    FeesAgreed = true,
                    PrivacyStatementSigned = true
                };

                // The mediator row is saved here on its own. The log entry written after the mails
                // is saved by a second SaveChanges.
                db.tbl_CaseMediator.Add(caseMediator);
                db.SaveChanges();

                var mailingList = new List<string>();

                var body = new StringBuilder();
                body.Append("Здравейте,");
                body.AppendLine();
                body.AppendLine();
                body.Append("Допълнителеният медиатор " + getUserFullName(mediator.FirstName, mediator.MiddleName, mediator.LastName) + " подписа декларация за конфиденциалност и се присъедини към медиация №:" + formData.CaseNumber);

                // The applicant's representative is added only when an applicant id is present.
                // The same nesting applies to the responding party below.
                if (!string.IsNullOrEmpty(formData.ApplicantUserId))
                {
                    mailingList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == formData.ApplicantUserId).Email);

                    if (!string.IsNullOrEmpty(formData.RepresentativeApplicantUserId))
                    {
                        mailingList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == formData.RepresentativeApplicantUserId).Email);
                    }


                }

                if (!string.IsNullOrEmpty(formData.RespondingPartyUserId))
                {
                    mailingList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == formData.RespondingPartyUserId).Email);

                    if (!string.IsNullOrEmpty(formData.RepresentativeRespondingPartyUserId))
                    {
                        mailingList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == formData.RepresentativeRespondingPartyUserId).Email);
                    }
                }

                // The current user is skipped so they do not get the participant notice; they get
                // their own confirmation further down instead.
                foreach (var med in existingMediators)
                {
                    if (med.MediatorUserId.ToLower() != CustomAppContext.Current.UserId.ToLower())
                    {
                        mailingList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == med.MediatorUserId).Email);
                    }
                }

                // Each recipient gets a separate SendEmail call with a one-address list. The
                // results of these calls are not checked.
                foreach (var recipient in mailingList)
                {
                    await _mailingService.SendEmail(body.ToString(), "Допълнителен медиатор се присъедини успешно към медиация №:" + formData.CaseNumber, new List<string> {
                        recipient
                    }, sendPrivate: true);
                }

                // This confirmation to the joining mediator is sent without the sendPrivate
                // argument, unlike the other mails here.
                await _mailingService.SendEmail("Успешно подписахте декларация за поверителност и се присъединихте към медиация  №: " + formData.CaseNumber, "Успешно присъединяване към медиация №:" + formData.CaseNumber, new List<string> {
                        db.AspNetUsers.FirstOrDefault(x => x.Id == CustomAppContext.Current.UserId).Email
                    });

                string successMsg = "Успешно вписан допълнителен медиатор";
                // The join is logged under the AgreeToMediate action type, with the success text
                // as the log description.
                AddLog(caseGuid, eCaseActionType.AgreeToMediate, successMsg);
                db.SaveChanges();
                return OperationResult<string>.Success(successMsg, successMsg);
            }
            catch (Exception ex)
            {
                return OperationResult<string>.Exception(ex);
            }
        }

        /// <summary>
        /// Emails a mediator an invitation link that carries the case and mediator GUIDs. It
        /// refuses the primary mediator and any mediator already listed in the form's
        /// CaseMediators.
        /// </summary>
        public async Task<OperationResult<string>> SendInvitationToAdditionalMediator(Guid caseGuid, Guid newMediatorGuid, string url)
        {

            try
            {
                var formData = GetForm(caseGuid).ResultData;

                if (formData.PrimaryMediatorGUID == newMediatorGuid)
                {
                    throw new BusinessException("Невалидно действие");
                }

                if (formData.CaseMediators.Any(x => x.CaseGUID == caseGuid && x.MediatorGUID == newMediatorGuid))
                {
                    throw new BusinessException("Медиатора вече е избран в медиация");
                }

                StringBuilder body = new StringBuilder();
                body.Append("Имате покана за участие в онлайн медиация");
                body.AppendLine();
                // The query string is appended to the given url. For example, a url of "{url}"
                // becomes "{url}?caseGuid=<case>&newMediatorGuid=<mediator>", with both GUIDs in
                // their default string format.
                body.Append(url).Append(string.Format("?caseGuid={0}&newMediatorGuid={1}", caseGuid, newMediatorGuid));

                // The recipient address comes from the user account linked to newMediatorGuid.
                var mailRecipient = _userManagementService.GetMediatorUser(newMediatorGuid).Email;

                var sent =  await _mailingService.SendEmail(body.ToString(), "Покана за онлайн медиация", new List<string> { mailRecipient }, sendPrivate:true);
                
                // The AdditionalMediatorAccessGrant log entry is written after SendEmail returns,
                // whatever its result. That result is passed straight back to the caller.
                AddLog(caseGuid, eCaseActionType.AdditionalMediatorAccessGrant);
                db.SaveChanges();
                return sent;
            }
            catch (Exception ex)
            {
                return OperationResult<string>.Exception(ex);
            }


        }

        /// <summary>
        /// Records that the current mediator signed the privacy statement by setting the row flag
        /// and storing the statement GUID in the form XML. It then emails the parties, the
        /// representatives and the other mediators, and confirms to the signer.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> SignPrivacyStatement(Guid caseGuid, Guid privacyStatementGUID)
        {
            try
            {
                var mCase = db.tbl_Case.Find(caseGuid);
                Guid? mediatorGuid = _mediatorService.GetMediatorByUser(CustomAppContext.Current.UserId);
                var caseMediator = db.tbl_CaseMediator.Where(x => x.CaseGUID == caseGuid).Where(x => x.MediatorGUID == mediatorGuid).FirstOrDefault();
                // The GUID check runs after the case and mediator lookups, but before anything is
                // changed.
                if (privacyStatementGUID == Guid.Empty)
                {
                    throw new BusinessException("Невалиден идентификатор на Декларация за поверителност");
                }

                if (caseMediator == null)
                {
                    throw new BusinessException("Вие не сте медиатор по тази процедура!");
                }

                // The mediator must have agreed to lead the case and must not have signed before.
                // Both cases return an error result without throwing.
                if (!caseMediator.HasAgreed)
                {
                    return OperationResult<MediationCaseForm>.Error("Вие не сте дали съгласието си да водите медиация по тази процедура");
                }

                if (caseMediator.PrivacyStatementSigned)
                {
                    return OperationResult<MediationCaseForm>.Error("Вие вече сте подписали декларация за конфиденциалност");
                }

                caseMediator.PrivacyStatementSigned = true;
                XMLHelper xmlHelper = new MediationPortal.Services.Helpers.XMLHelper();
                var formData = xmlHelper.DeserializeXML<MediationCaseForm>(mCase.FormXML);
                formData.PrivacyDeclarationGUID = privacyStatementGUID;
                // Unlike MarkTaxesAgreed, this path does not change LastModified.
                mCase.FormXML = SerializeFormContent(formData);

                // The signer's name for the mail text is looked up with the case, the primary
                // mediator GUID and the current user id.
                var mediatorData = _userManagementService.GetCurrentUserInfo(caseGuid, formData.PrimaryMediatorGUID, CustomAppContext.Current.UserId).ResultData;
                var mediatorFullName = getUserFullName(mediatorData.FirstName, mediatorData.MiddleName, mediatorData.LastName);
                List<string> emailList = new List<string>();
                // The applicant is always mailed. The representatives and the responding party
                // below are added only when their ids are set on the case row.
                emailList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.ApplicantUserId).Email);

                if (mCase.RepresentativeApplicantUserId != null)
                {
                    // The representative ids on the case row are nullable GUIDs, so they are
                    // turned into strings to match AspNetUsers.Id.
                    emailList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RepresentativeApplicantUserId.Value.ToString()).Email);

                }
                
                if (mCase.RespondingPartyUserId != null)
                {
                    emailList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RespondingPartyUserId).Email);

                    if (mCase.RepresentativeRespondingPartyUserId != null)
                    {
                        emailList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RepresentativeRespondingPartyUserId.Value.ToString()).Email);

                    }
                }


                var caseMediators = _mediatorService.GetCaseMediators(caseGuid).ResultData;
                foreach (var med in caseMediators)
                {
                    // The signer is left out here by a case-insensitive id compare, because they
                    // get a separate notice through NotifyMediatorByMail.
                    if (med.MediatorUserId.ToLower() != CustomAppContext.Current.UserId.ToLower())
                    {
                        emailList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == med.MediatorUserId).Email);
                    }
                }

                // Each participant gets their own SendEmail call. The mails go out before
                // db.SaveChanges, which later stores the flag and the form XML.
                foreach (var recipient in emailList)
                {
                    await _mailingService.SendEmail("Медиатор " + mediatorFullName + " подписа декларация за поверителност и безпристрастност и прие медиация  №:" + mCase.CaseNumber,
                  "Успешно подписана декларация за поверистелност и безпристрастност от медиатор към медиация №:" + mCase.CaseNumber, new List<string> { recipient }, sendPrivate: true);
                }
               await NotifyMediatorByMail(CustomAppContext.Current.UserId, "Успешно подписана декларация за поверителност и безпристрастност и приета медиация №:" + mCase.CaseNumber);

                AddLog(caseGuid, eCaseActionType.SigningPrivacyStatement);
                db.SaveChanges();

                // The form is reloaded after the save, so the returned data includes the stored
                // PrivacyDeclarationGUID.
                var result = GetForm(caseGuid);
                result.Message = "Декларацията за конфиденциалност е подписана";
                return result;
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }



    }
}
