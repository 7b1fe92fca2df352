/*
 * Runs the opening stage of a mediation case. Each party, or that party's representative, signs
 * the agreement to open the procedure. Once both sides have signed, the case moves from Initiated
 * to ProcedureStarted, provided every precondition holds. A mediator of the case can also send the
 * proposed opening text to the parties; that text is stored inside the case's serialized form XML.
 * The methods load the case through the shared db context, change it, save, email each participant
 * separately and return the refreshed form from GetForm. Any exception is caught and handed back
 * as an OperationResult, so callers receive a result object rather than an exception.
 */
using AutoMapper;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.MediationCaseModels;
using MediationPortal.Services.Models.MediatorModels;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Serialization;
using static MediationPortal.Services.Helpers.BussinessNomenclatures;

namespace MediationPortal.Services.Services.Implementations
{
    public partial class MediationCaseService : IMediationCaseService
    {
        /// <summary>
        /// Marks the current user's side as having signed, notifies everyone on the case and, when
        /// this signature completes the pair, tries to start the procedure straight away.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> SignAgreementForPocedureOpening(Guid caseGuid)
        {
            try
            {
                // Find returns the entity the context is tracking, so later changes made on this
                // same key through db are visible on caseEntry.
                var caseEntry = db.tbl_Case.Find(caseGuid);

                // only the parties to the case or their representatives may sign
                if (
                    caseEntry.ApplicantUserId != CustomAppContext.Current.UserId &&
                    caseEntry.RespondingPartyUserId != CustomAppContext.Current.UserId &&
                    (caseEntry.RepresentativeApplicantUserId == null || caseEntry.RepresentativeApplicantUserId.Value.ToString() != CustomAppContext.Current.UserId) &&
                    (caseEntry.RepresentativeRespondingPartyUserId == null || caseEntry.RepresentativeRespondingPartyUserId.Value.ToString() != CustomAppContext.Current.UserId)
                )
                {
                    // The catch block below turns this exception into an Exception result rather
                    // than letting it escape.
                    throw new BusinessException("Вие не сте страна по тази процедура!");
                }

                // Fetches the signer's name parts only to build the notification text.
                var currentUserInfo = _userManagementService.GetCurrentUserInfo(caseGuid, caseEntry.PrimaryMediatorGuid, CustomAppContext.Current.UserId).ResultData;
                var fullName = getUserFullName(currentUserInfo.FirstName, currentUserInfo.MiddleName, currentUserInfo.LastName);

                // Applicant branch. It is entered when the user is the applicant or the
                // applicant's representative.
                if (caseEntry.ApplicantUserId == CustomAppContext.Current.UserId || (caseEntry.RepresentativeApplicantUserId != null && caseEntry.RepresentativeApplicantUserId.Value.ToString() == CustomAppContext.Current.UserId))
                {
                    // A repeat signature returns early, before AddLog and SaveChanges, so nothing
                    // about the case is changed or logged.
                    if (caseEntry.ApplicantSignedAgreement)
                    {
                        return OperationResult<MediationCaseForm>.Error("Вие вече сте подписали споразумение за започване на процедура", null);
                    }
                    else
                    {
                        // The flag and timestamp are only set on the tracked entity here; they are
                        // persisted by the SaveChanges call further down.
                        caseEntry.ApplicantSignedAgreement = true;
                        caseEntry.ApplicantSignedAgreementTimestamp = DateTime.Now;
                        // The recipients are both parties, any representatives and every mediator
                        // returned for the case. Each recipient gets a separate email rather than
                        // one shared message.
                        List<string> emailsApplicant = new List<string>();
                        emailsApplicant.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.ApplicantUserId).Email);
                        emailsApplicant.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.RespondingPartyUserId).Email);
                        if (caseEntry.RepresentativeApplicantUserId != null)
                        {
                            emailsApplicant.Add(
                                db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.RepresentativeApplicantUserId.Value.ToString()).Email
                            );
                        }
                        if (caseEntry.RepresentativeRespondingPartyUserId != null)
                        {
                            emailsApplicant.Add(
                                db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.RepresentativeRespondingPartyUserId.Value.ToString()).Email
                            );
                        }
                        foreach (var mediator in _mediatorService.GetCaseMediators(caseGuid).ResultData)
                        {
                            emailsApplicant.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mediator.MediatorUserId).Email);
                        }
                        foreach (var mailRecepient in emailsApplicant)
                        {
                            // The body names the signer as party 1 with the full name; the second
                            // argument is the subject line.
                            await _mailingService.SendEmail(
                                $"Споразумение за започване на онлайн медиация №:{caseEntry.CaseNumber} е успешно подписано от Страна 1 - {fullName}",
                                $"Подписано споразумение за започване на онлайн медиация №:{caseEntry.CaseNumber}",
                                new List<string>() { mailRecepient },
                                false,
                                true
                            );
                        }
                    }
                }

                // Responding-party branch. It mirrors the applicant branch, except that the email
                // names the signer as party 2.
                if (caseEntry.RespondingPartyUserId == CustomAppContext.Current.UserId || (caseEntry.RepresentativeRespondingPartyUserId != null && caseEntry.RepresentativeRespondingPartyUserId.Value.ToString() == CustomAppContext.Current.UserId))
                {
                    // As above, a repeat signature returns an error before any logging or saving.
                    if (caseEntry.RespondingPartySignedAgreement)
                    {
                        return OperationResult<MediationCaseForm>.Error("Вие вече сте подписали споразумение за започване на процедура", null);
                    }
                    else
                    {
                        caseEntry.RespondingPartySignedAgreement = true;
                        caseEntry.RespondingPartySignedAgreementTimestamp = DateTime.Now;
                        List<string> emailsApplicant = new List<string>();
                        emailsApplicant.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.ApplicantUserId).Email);
                        emailsApplicant.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.RespondingPartyUserId).Email);
                        if (caseEntry.RepresentativeApplicantUserId != null)
                        {
                            emailsApplicant.Add(
                                db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.RepresentativeApplicantUserId.Value.ToString()).Email
                            );
                        }
                        if (caseEntry.RepresentativeRespondingPartyUserId != null)
                        {
                            emailsApplicant.Add(
                                db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.RepresentativeRespondingPartyUserId.Value.ToString()).Email
                            );
                        }
                        foreach (var mediator in _mediatorService.GetCaseMediators(caseGuid).ResultData)
                        {
                            emailsApplicant.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mediator.MediatorUserId).Email);
                        }
                        foreach (var mailRecepient in emailsApplicant)
                        {
                            await _mailingService.SendEmail(
                                $"Споразумение за започване на онлайн медиация №:{caseEntry.CaseNumber} е успешно подписано от Страна 2 - {fullName}",
                                $"Подписано споразумение за започване на онлайн медиация №:{caseEntry.CaseNumber}",
                                new List<string>() { mailRecepient },
                                false,
                                true
                            );
                        }
                    }
                }

                // This runs whenever neither branch returned early, so one call logs one signing
                // action.
                AddLog(caseGuid, BussinessNomenclatures.eCaseActionType.SigningAgreementForPocedureOpening);
                // Persists the signature flags and timestamps before the form is read back.
                db.SaveChanges();
                // The default result is the refreshed form with a signing message. It is replaced
                // below if the procedure start is attempted.
                var result = GetForm(caseGuid);
                result.Message = "Споразумение за започване на процедура е подписано";
                // A start is attempted only when both flags are now true and the case is still
                // Initiated. For example, if the applicant signed earlier and the responding party
                // signs now, both flags are true and StartMediationProcedure runs.
                if (caseEntry.ApplicantSignedAgreement && caseEntry.RespondingPartySignedAgreement && caseEntry.StatusGUID == BussinessNomenclatures.eCaseStatus.Initiated)
                {
                    // StartMediationProcedure may return an error result listing unmet conditions.
                    // In that case it is returned as is, and the signature already saved above
                    // stays in place.
                    result = await StartMediationProcedure(caseGuid);
                    // caseEntry is the same tracked instance that StartMediationProcedure changed,
                    // so this check shows whether the status switch actually happened.
                    if (caseEntry.StatusGUID == BussinessNomenclatures.eCaseStatus.ProcedureStarted)
                        result.Message = "Споразуменито е подписано. Процедурата по медиация е започната";
                }

                return result;
            }
            catch (Exception ex)
            {
                // Converts any failure, business or otherwise, into an Exception result.
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Checks every precondition for starting the procedure. If all pass, it switches the
        /// status, logs the start, saves and notifies participants. Otherwise it returns every
        /// failed condition at once.
        /// </summary>
        private async Task<OperationResult<MediationCaseForm>> StartMediationProcedure(Guid caseGuid)
        {
            try
            {
                var caseEntry = db.tbl_Case.Find(caseGuid);

                // Starting is allowed only from Initiated. Any other status throws, and the catch
                // turns the exception into an Exception result.
                if (caseEntry.StatusGUID != BussinessNomenclatures.eCaseStatus.Initiated)
                {
                    throw new BusinessException("Процедурата по медиация може да бъде стартирана само от статус 'Инициирано'");
                }

                // Errors are collected rather than returned one at a time, so the caller sees
                // every unmet condition in one response.
                List<string> startProceduresErrors = new List<string>();

                if (caseEntry.RespondingPartyUserId == null)
                {
                    startProceduresErrors.Add("Втората страна трябва да бъде привлечена и регистрирана, за да започне процедурата по медиация.");
                }

                // This adds an error only when no case event has an end date and the two parties
                // have not both signed. If both signed, this check passes even with no finished
                // event. For example, with the applicant signed, the responding party unsigned and
                // no ended events, this message and the party-2 message below are both added.
                if (!caseEntry.tbl_CaseEvent.Where(x => x.EndDate != null).Any() && !(caseEntry.ApplicantSignedAgreement == true && caseEntry.RespondingPartySignedAgreement == true))
                {
                    // ако няма нито едно приключено събитие, и двамата нямат подписано споразумението за започване на походурата, тогава грешно
                    startProceduresErrors.Add("Няма приключило събитие между страна 1, страна 2 и Медиатор, за да започне процедурата по медиация.");
                }

                if (caseEntry.ApplicantSignedAgreement == false)
                {
                    startProceduresErrors.Add("Първата страна трябва да е подписала споразумение за започване на процедура по медиация.");
                }

                if (caseEntry.RespondingPartySignedAgreement == false)
                {
                    startProceduresErrors.Add("Втората страна трябва да е подписала споразумение за започване на процедура по медиация.");
                }

                // At least one mediator on the case must have signed the privacy statement. Other
                // mediators may still be unsigned.
                if (!caseEntry.tbl_CaseMediator.Any(x => x.PrivacyStatementSigned == true))
                {
                    startProceduresErrors.Add("Трябва да са подписани декларациите за конфиденциалност от медиатора/медиаторите");
                }

                // Any collected error stops the start. The messages are passed as the error
                // result's list.
                if (startProceduresErrors.Any())
                {
                    return OperationResult<MediationCaseForm>.Error("Условията за започване на процедурата не са изпълнени!", startProceduresErrors);
                }

                // The status switch, the log entry and the save happen together, before any email
                // is sent.
                caseEntry.StatusGUID = BussinessNomenclatures.eCaseStatus.ProcedureStarted;

                AddLog(caseGuid, BussinessNomenclatures.eCaseActionType.StartingProcedure);
                db.SaveChanges();

                // Recipients are the applicant, the applicant's representative, the responding
                // party, that party's representative and every case mediator. Each gets a separate
                // email.
                List<string> emailList = new List<string>();
                emailList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.ApplicantUserId).Email);
                if (caseEntry.RepresentativeApplicantUserId != null)
                {
                    emailList.Add(
                        db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.RepresentativeApplicantUserId.Value.ToString()).Email
                    );
                }
                emailList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.RespondingPartyUserId).Email);
                if (caseEntry.RepresentativeRespondingPartyUserId != null)
                {
                    emailList.Add(
                        db.AspNetUsers.FirstOrDefault(x => x.Id == caseEntry.RepresentativeRespondingPartyUserId.Value.ToString()).Email
                    );
                }
                foreach (var mediator in _mediatorService.GetCaseMediators(caseGuid).ResultData)
                {
                    emailList.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == mediator.MediatorUserId).Email);
                }
                foreach (var mailRecepient in emailList)
                {
                    await _mailingService.SendEmail(
                        $"Успешно стартирана процедура по онлайн медиация №:{caseEntry.CaseNumber}",
                        $"Стартирана процедура по онлайн медиация №:{caseEntry.CaseNumber}",
                        new List<string>() { mailRecepient },
                        false,
                        false
                    );
                }

                // Returns the refreshed form. Its Message is set by the caller when appropriate.
                return GetForm(caseGuid);
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Lets a mediator of the case send the opening-agreement text to the parties. The text is
        /// stored in the case form XML and the case is flagged as sent.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> SendMediationAdreementToSides(Guid caseGuid, string agreementContent, string url)
        {
            try
            {
                // Unlike the signing path, this lookup is checked for null and rejects an unknown
                // case.
                var caseDB = db.tbl_Case.FirstOrDefault(x => x.GUID == caseGuid);
                if (caseDB == null)
                    throw new BusinessException("Несъществуваща медиация");

                // The text must contain at least one Cyrillic letter in the а-я or А-Я ranges. For
                // example, "Agreement" gives 0 matches and is rejected, while "Споразумение" gives
                // 1 match and passes. Empty text also gives 0 matches.
                Regex regex = new Regex("[а-яА-Я]+", RegexOptions.Compiled);

                if (regex.Matches(agreementContent).Count == 0)
                    return OperationResult<MediationCaseForm>.Error("Не може да изпратите към страните празен текст или текст само на латиница", null);

                // hasMediator records whether the current user is one of the case mediators.
                List<string> emails = new List<string>();
                bool hasMediator = false;

                emails.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseDB.ApplicantUserId).Email);
                emails.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseDB.RespondingPartyUserId).Email);
                if (caseDB.RepresentativeApplicantUserId != null)
                {
                    emails.Add(
                        db.AspNetUsers.FirstOrDefault(x => x.Id == caseDB.RepresentativeApplicantUserId.Value.ToString()).Email
                    );
                }
                if (caseDB.RepresentativeRespondingPartyUserId != null)
                {
                    emails.Add(
                        db.AspNetUsers.FirstOrDefault(x => x.Id == caseDB.RepresentativeRespondingPartyUserId.Value.ToString()).Email
                    );
                }
                // The mediator ids are compared case-insensitively. The sending mediator is left
                // out of the recipient list because that mediator receives a separate confirmation
                // below.
                foreach (var med in _mediatorService.GetCaseMediators(caseGuid).ResultData)
                {
                    if (med.MediatorUserId.ToLower() != CustomAppContext.Current.UserId.ToLower())
                    {
                        emails.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == med.MediatorUserId).Email);
                    }
                    else
                    {
                        hasMediator = true;
                    }
                }

                // A user who is not a mediator of this case is rejected. This happens after the
                // recipient lookups but before anything is changed.
                if (!hasMediator)
                {
                    throw new BusinessException("Невалидни действия");
                }

                // update the tbl_case row so that the ProcedureInitializationContent tags are added in it's formxml
                var caseForm = new XMLHelper().DeserializeXML<MediationCaseForm>(caseDB.FormXML);
                caseForm.ProcedureInitializationContent = agreementContent;
                caseForm.ProcedureInitializationTimeStamp = DateTime.Now;
                caseDB.FormXML = SerializeFormContent(caseForm);

                // Sets the sent flag on the case row next to the new form XML. Both are saved by
                // the SaveChanges below.
                caseDB.SentProcedureInitialization = true;

                var userInfo = _userManagementService.GetCurrentUserInfo(caseGuid, caseForm.PrimaryMediatorGUID, CustomAppContext.Current.UserId).ResultData;
                var fullName = getUserFullName(userInfo.FirstName, userInfo.MiddleName, userInfo.LastName);
                // This is true when the string form of AdditinalMediatorGUID is not empty. It
                // chooses between two wordings for the sender in the email body.
                var isAdditionalMediator = string.IsNullOrEmpty(userInfo.AdditinalMediatorGUID.ToString()) ? false : true;

                // The body is one sentence naming the sender, then a line break, then the given
                // url joined to the case id. For example, a url of "base" gives "base/" followed
                // by the case guid.
                var body = new StringBuilder();
                body.Append($"Изпратено споразумение за започване на медиация от " + (isAdditionalMediator ? "допълнителен медиатор " : "главен медиатор ") + fullName + ".");
                body.AppendLine();
                body.Append(url).Append("/").Append(caseGuid);
                // The changes are saved before any email goes out.
                db.SaveChanges();

                // Every party, representative and other mediator gets the same body and subject,
                // each in a separate message.
                foreach (var em in emails)
                {
                    await _mailingService.SendEmail(
                        body.ToString(),
                        $"Изпратено споразумение за започване на медиация №:{caseDB.CaseNumber}",
                        new List<string>() { em },
                        false,
                        true
                    );
                }

                // The sending mediator gets a separate confirmation email at the address looked up
                // from the current user id.
                await _mailingService.SendEmail(
                    $"Успешно изпратихте споразумение за започване на медиация  №: {caseDB.CaseNumber} към Страна 1 и Страна 2.",
                    $"Успешно изпратено споразумение за започване на медиация №:{caseDB.CaseNumber}",
                    new List<string>() { db.AspNetUsers.FirstOrDefault(x => x.Id == CustomAppContext.Current.UserId).Email },
                    false,
                    false
                );
                // Wraps the refreshed form's data in a Success result with a fixed confirmation
                // message.
                return OperationResult<MediationCaseForm>.Success(this.GetForm(caseGuid).ResultData, "Успешно изпратено споразумение към страни");
            }
            catch (Exception ex)
            {
                // As in the other methods, any exception, including the business checks above,
                // becomes an Exception result.
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }
    }
}
