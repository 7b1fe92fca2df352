/*
 * Handles the closing steps of a mediation case: a mediator sends an agreement text, the parties
 * sign it, mediators open and close case events, and a party asks for termination. Each public
 * method loads the case row, checks its status and whether the current user (from
 * CustomAppContext) is allowed to act, then updates the row or the XML form stored on it. It then
 * writes an audit entry through AddLog, calls SaveChanges, and emails the people involved through
 * _mailingService. Sending an agreement resets both signature flags, and signing moves the case to
 * Terminated once both flags are true. Every method returns the reloaded form from GetForm, and
 * any exception is wrapped by OperationResult.Exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.MediationCaseModels;
using MediationPortal.Services.Services.Interfaces;
using AutoMapper;
using MediationPortal.RegisterData;
using MediationPortal.Services.Models;
using System.Net.Http;
using System.Text.RegularExpressions;
using MediationPortal.Services.Models.MediatorModels;

namespace MediationPortal.Services.Services.Implementations
{
    public partial class MediationCaseService : IMediationCaseService
    {
        #region Public methods
        /// <summary>
        /// Stores the agreement text in the case's form XML and marks the agreement as sent. It
        /// then emails the parties, their representatives and the other mediators, and sends a
        /// confirmation to the sender. Only a mediator on the case may call it.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> SendAgreementForPocedureClosing(Guid caseGuid, string agreementContent, string url)
        {
            try
            {
                // Looks the case up by its GUID field with FirstOrDefault, so a missing case
                // reaches the explicit null check below.
                var caseDB = db.tbl_Case.FirstOrDefault(x => x.GUID == caseGuid);
                if (caseDB == null)
                {
                    throw new BusinessException("Несъществуваща медиация");
                }

                // The pattern matches runs of Cyrillic letters in the а–я and А–Я ranges. Text
                // with no such run, for example "Agreement 1", returns an error result before
                // anything is changed or sent.
                Regex russianLettersRegex = new Regex(@"[а-яА-Я]+", RegexOptions.Compiled);
                if (russianLettersRegex.Matches(agreementContent).Count == 0)
                {
                    return OperationResult<MediationCaseForm>.Error("Не може да изпратите към страните празен текст или текст само на латиница");
                }

                // Collects recipient addresses. Applicant and responding party are always added,
                // and each representative only when their id is set. Representative ids are
                // nullable values compared to AspNetUsers.Id as strings.
                var recipients = new List<string>();
                recipients.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseDB.ApplicantUserId).Email);
                recipients.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseDB.RespondingPartyUserId).Email);
                if (caseDB.RepresentativeApplicantUserId.HasValue)
                {
                    recipients.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseDB.RepresentativeApplicantUserId.Value.ToString()).Email);
                }
                if (caseDB.RepresentativeRespondingPartyUserId.HasValue)
                {
                    recipients.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == caseDB.RepresentativeRespondingPartyUserId.Value.ToString()).Email);
                }

                bool isMediator = false;
                // Adds every case mediator except the caller. The same pass decides whether the
                // caller is a mediator at all.
                foreach (MediatorInfoModel med in this._mediatorService.GetCaseMediators(caseGuid).ResultData)
                {
                    // The ids are compared lower-cased on both sides, so a difference in letter
                    // case still identifies the caller.
                    if (med.MediatorUserId.ToLower() != CustomAppContext.Current.UserId.ToLower())
                    {
                        recipients.Add(db.AspNetUsers.FirstOrDefault(x => x.Id == med.MediatorUserId).Email);
                    }
                    else
                    {
                        isMediator = true;
                    }
                }

                // A caller who is not among the case mediators is rejected here. This happens
                // after recipients are gathered but before the form or flags are touched.
                if (!isMediator)
                {
                    throw new BusinessException("Невалидни действия");
                }

                var xml = new XMLHelper();
                // The form lives as XML on the case row, so it is deserialized, changed, and
                // written back through SerializeFormContent.
                MediationCaseForm form = xml.DeserializeXML<MediationCaseForm>(caseDB.FormXML);

                form.ProcedureAgreementContent = agreementContent;
                form.ProcedureAgreementTimeStamp = DateTime.Now;

                caseDB.FormXML = this.SerializeFormContent(form);
                // Sending or resending an agreement clears both parties' signatures. Any earlier
                // signatures therefore do not count toward closing on the new text.
                caseDB.SentProcedureAgreement = true;
                caseDB.ApplicantSignedClosing = false;
                caseDB.RespondingPartySignedClosing = false;

                // Looks up the sending mediator's details for the case's primary mediator, to
                // build the name and role shown in the email.
                UserInfo userInfo = this._userManagementService.GetCurrentUserInfo(caseGuid, form.PrimaryMediatorGUID, CustomAppContext.Current.UserId).ResultData;
                // Joins first, optional middle and last name with single spaces. With no middle
                // name, "Ivan" and "Petrov" give "Ivan Petrov".
                string mediatorFullName = $"{userInfo.FirstName}{(String.IsNullOrEmpty(userInfo.MiddleName) ? " " : $" {userInfo.MiddleName} ")}{userInfo.LastName}";

                // Picks the wording for an additional or a primary mediator. A value whose string
                // form is empty counts as primary.
                bool additional = String.IsNullOrEmpty(userInfo.AdditinalMediatorGUID.ToString()) ?  false :  true;

                StringBuilder body = new StringBuilder();
                body.Append($"Изпратено споразумение (Спогодба) от {(additional ? "допълнителен медиатор" : "главен медиатор")} {mediatorFullName} в медиация №:{caseDB.CaseNumber}.");
                body.AppendLine();
                // The email body ends with the given url followed by the case GUID, so recipients
                // get a link to the case.
                body.Append($"{url}/{caseGuid}");

                // Changes are saved before any email is sent. A failure while mailing still
                // returns an exception result, but the stored agreement and flags are kept.
                this.db.SaveChanges();

                foreach (string recipient in recipients)
                {
                    // Sends one message per address, so no recipient sees the others in the same
                    // email.
                    await this._mailingService.SendEmail(body.ToString(), $"Получено споразумение за спогодба между страни по медиация №:{caseDB.CaseNumber}", new List<string>() { recipient }, false, true);
                }

                // Sends a separate confirmation only to the current user's own address.
                await this._mailingService.SendEmail($"Успешно изпратихте споразумение (Спогодба) към Страна 1 и Страна 2 за медиация №: {caseDB.CaseNumber}",
                    $"Успешно изпратено споразумение (Спогодба) за медиация №:{caseDB.CaseNumber}", new List<string>() { db.AspNetUsers.FirstOrDefault(x => x.Id == CustomAppContext.Current.UserId).Email },
                    false, false);

                // Returns the form read back through GetForm, so the caller sees the stored
                // agreement content and timestamp.
                return OperationResult<MediationCaseForm>.Success(this.GetForm(caseGuid).ResultData, "Успешно изпратено споразумение за спогодба към страни");
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Records the caller's signature for their side of the agreement and notifies everyone on
        /// the case. It terminates the case when both sides have signed.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> SignAgreementForPocedureClosing(Guid caseGuid)
        {
            try
            {
                // Find on the primary key; the case GUID is expected to exist.
                var mCase = db.tbl_Case.Find(caseGuid);
                // Signing is allowed only after an agreement was sent and while the case is not
                // already Terminated.
                if (mCase.SentProcedureAgreement != true || mCase.StatusGUID == BussinessNomenclatures.eCaseStatus.Terminated)
                {
                    throw new BusinessException("Невалидни действия");
                }
                // The caller must be the applicant, the responding party, or one of their
                // representatives. Representative ids are compared as strings.
                if ((mCase.ApplicantUserId != CustomAppContext.Current.UserId && mCase.RespondingPartyUserId != CustomAppContext.Current.UserId) &&
                    (mCase.RepresentativeApplicantUserId == null || mCase.RepresentativeApplicantUserId.Value.ToString() != CustomAppContext.Current.UserId) &&
                    (mCase.RepresentativeRespondingPartyUserId == null || mCase.RepresentativeRespondingPartyUserId.Value.ToString() != CustomAppContext.Current.UserId))
                {
                    throw new BusinessException("Вие не сте страна по тази процедура!");
                }

                var response = this._userManagementService.GetUserInfo(CustomAppContext.Current.UserId);
                var userFirstName = response.ResultData.FirstName;
                var userMiddleName = response.ResultData.MiddleName;
                var userLastName = response.ResultData.LastName;
                // getUserFullName builds the signer's name used in every notification below.
                string userFullName = this.getUserFullName(userFirstName, userMiddleName, userLastName);

                var recipients = new List<string>();

                // Applicant side: the applicant or the applicant's representative signs for side
                // 1.
                if ((mCase.ApplicantUserId == CustomAppContext.Current.UserId) || (mCase.RepresentativeApplicantUserId != null && mCase.RepresentativeApplicantUserId.Value.ToString() == CustomAppContext.Current.UserId))
                {
                    // A second signature for the same side returns an error without saving or
                    // mailing.
                    if (mCase.ApplicantSignedClosing)
                    {
                        return OperationResult<MediationCaseForm>.Error("Вие вече сте подписали споразумение за спогодба");
                    }

                    mCase.ApplicantSignedClosing = true;
                    mCase.ApplicantSignedClosingTimestamp = DateTime.Now;

                    // Recipients are the parties, any representatives and all case mediators. The
                    // signer is included here, unlike when an agreement is sent.
                    recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.ApplicantUserId).Email);
                    recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RespondingPartyUserId).Email);

                    if (mCase.RepresentativeApplicantUserId != null)
                    {
                        recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RepresentativeApplicantUserId.Value.ToString()).Email);
                    }
                    if (mCase.RepresentativeRespondingPartyUserId != null)
                    {
                        recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RepresentativeRespondingPartyUserId.Value.ToString()).Email);
                    }
                    foreach (var mediator in this._mediatorService.GetCaseMediators(caseGuid).ResultData)
                    {
                        recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mediator.MediatorUserId).Email);
                    }

                    foreach (var item in recipients)
                    {
                        await this._mailingService.SendEmail($"Споразумение (Спогодба) в онлайн медиация №:{mCase.CaseNumber} е успешно подписано от {userFullName} - Страна 1 в медиацията.",
                                        $"Успешно подписано споразумение (Спогодба) от Страна 1", new List<string>() { item }, false, false);
                    }
                }

                // Responding side: the responding party or their representative signs for side 2.
                // This block runs independently of the applicant block above.
                if ((mCase.RespondingPartyUserId == CustomAppContext.Current.UserId) || (mCase.RepresentativeRespondingPartyUserId != null && mCase.RepresentativeRespondingPartyUserId.Value.ToString() == CustomAppContext.Current.UserId))
                {
                    // A repeated signature for side 2 is rejected the same way, before any change.
                    if (mCase.RespondingPartySignedClosing)
                    {
                        return OperationResult<MediationCaseForm>.Error("Вие вече сте подписали споразумение за започване на процедура");
                    }

                    mCase.RespondingPartySignedClosing = true;
                    mCase.RespondingPartySignedClosingTimestamp = DateTime.Now;

                    recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.ApplicantUserId).Email);
                    recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RespondingPartyUserId).Email);
                    if (mCase.RepresentativeApplicantUserId != null)
                    {
                        recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RepresentativeApplicantUserId.Value.ToString()).Email);
                    }
                    if (mCase.RepresentativeRespondingPartyUserId != null)
                    {
                        recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RepresentativeRespondingPartyUserId.Value.ToString()).Email);
                    }
                    foreach (var mediator in this._mediatorService.GetCaseMediators(caseGuid).ResultData)
                    {
                        recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mediator.MediatorUserId).Email);
                    }
                    foreach (var item in recipients)
                    {
                        await this._mailingService.SendEmail($"Споразумение (Спогодба) в онлайн медиация №:{mCase.CaseNumber} е успешно подписано от {userFullName} - Страна 2 в медиацията.",
                                        $"Успешно подписано споразумение (Спогодба) от Страна 2", new List<string>() { item }, false, false);
                    }
                }

                // The signature is logged and saved before checking for completion. A single
                // signature is therefore stored even if the closing step below fails.
                this.AddLog(caseGuid, BussinessNomenclatures.eCaseActionType.EnteringAgreement, null);
                this.db.SaveChanges();
                var result = this.GetForm(caseGuid);
                result.Message = "Споразумение за спогодба е подписано";

                // Completion check: the case closes only when both flags are true. This is reached
                // either by this call or by an earlier signature from the other side.
                if (mCase.ApplicantSignedClosing && mCase.RespondingPartySignedClosing)
                {
                    // The status becomes Terminated, a termination log entry is added, and a
                    // second SaveChanges commits it.
                    mCase.StatusGUID = BussinessNomenclatures.eCaseStatus.Terminated;
                    this.AddLog(caseGuid, BussinessNomenclatures.eCaseActionType.Termination, "Споразуменито за спогодба е подписано от двете страни");
                    this.db.SaveChanges();

                    // Reuses the recipient list built in this call's branch to announce the
                    // successful end of the procedure.
                    foreach (var item in recipients)
                    {
                        await this._mailingService.SendEmail($"Споразумение (Спогодба) в онлайн медиация №:{mCase.CaseNumber} е успешно подписано от двете страни. Процедурата по онлайн медиация е прекратена успешно.", $"Процедурата по онлайн медиация №:{mCase.CaseNumber} е прекратена успешно",
                                        new List<string>() { item }, false, false);
                    }
                    // Reloads the form so the returned result shows the Terminated status, with a
                    // message that replaces the earlier one.
                    result = this.GetForm(caseGuid);
                    result.Message = "Споразуменито за спогодба е подписано от двете страни. Процедурата е прекратена.";
                }

                return result;
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Opens a new case event started by a mediator. The event is linked to the given parties
        /// and recorded in the case log.
        /// </summary>
        public OperationResult<MediationCaseForm> StartEvent(Guid caseGuid, Guid eventType, string Description, List<string> participantUserIds)
        {
            try
            {
                var mCase = db.tbl_Case.Find(caseGuid);
                // Events can be created only while the case status is ProcedureStarted.
                if (mCase.StatusGUID != BussinessNomenclatures.eCaseStatus.ProcedureStarted)
                {
                    throw new BusinessException("Събития могат да бъдат създавани само когато процедурата по онлайн медиация е започнала.");
                }
                // The caller's mediator GUID, resolved from the user id, must have a
                // tbl_CaseMediator row for this case.
                if (db.tbl_CaseMediator.Where(x => x.CaseGUID == caseGuid).Where(x => x.MediatorGUID == _mediatorService.GetMediatorByUser(CustomAppContext.Current.UserId)).FirstOrDefault() == null)
                {
                    throw new BusinessException("Вие не сте медиатор по тази процедура!");
                }
                // The event starts now and has no EndDate until EndEvent is called.
                var caseEvent = new tbl_CaseEvent
                {
                    GUID = Guid.NewGuid(),
                    CaseGUID = caseGuid,
                    Description = Description,
                    StartDate = DateTime.Now,
                    TypeGUID = eventType
                };
                // Each participant must be the applicant or the responding party user.
                // Representatives and mediators are rejected. A rejection throws before the event
                // is added, so nothing is saved.
                foreach (var userId in participantUserIds)
                {
                    if (userId != mCase.ApplicantUserId && userId != mCase.RespondingPartyUserId)
                        throw new BusinessException("Избраният потребител не е страна по тази процедура!");
                    caseEvent.tbl_CaseEventParticipant.Add(new tbl_CaseEventParticipant
                    {
                        GUID = Guid.NewGuid(),
                        UserId = userId
                    });
                }
                // The event and its participant rows are added together and committed by the
                // single SaveChanges below.
                db.tbl_CaseEvent.Add(caseEvent);

                // The log note is the event description passed through Truncate(2000).
                this.AddLog(caseGuid, BussinessNomenclatures.eCaseActionType.StartEvent, Description.Truncate(2000));
                this.db.SaveChanges();

                var result = this.GetForm(caseGuid);
                result.Message = "Създадено събитие";
                return result;
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Closes an existing event by setting its end time and result. Only a mediator on the
        /// event's case may do this.
        /// </summary>
        public OperationResult<MediationCaseForm> EndEvent(Guid eventGuid, string eventResult)
        {
            try
            {
                var caseEvent = db.tbl_CaseEvent.Find(eventGuid);
                // Unlike the case lookups, a missing event is reported with an explicit business
                // error.
                if (caseEvent == null)
                {
                    throw new BusinessException("Несъществуващо събитие!");
                }
                // Same mediator check as StartEvent, made against the case that owns the event.
                if (db.tbl_CaseMediator.Where(x => x.CaseGUID == caseEvent.CaseGUID).Where(x => x.MediatorGUID == _mediatorService.GetMediatorByUser(CustomAppContext.Current.UserId)).FirstOrDefault() == null)
                {
                    throw new BusinessException("Вие не сте медиатор по тази процедура!");
                }
                // No check is made for an already ended event, so a second call overwrites EndDate
                // and Result.
                caseEvent.EndDate = DateTime.Now;
                caseEvent.Result = eventResult;

                // The log note holds the event's original description, not the result text passed
                // in.
                this.AddLog(caseEvent.CaseGUID, BussinessNomenclatures.eCaseActionType.EndEvent, caseEvent.Description.Truncate(2000));
                this.db.SaveChanges();
                var result = this.GetForm(caseEvent.CaseGUID);
                result.Message = "Прекрането събитие";
                return result;
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Lets a party or representative ask for termination with a reason. It moves the case to
        /// TerminationRequested and notifies everyone on the case.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> RequestTermination(Guid caseGuid, string message)
        {
            try
            {
                var mCase = this.db.tbl_Case.Find(caseGuid);
                // A termination request is accepted only while the case is Initiated or
                // ProcedureStarted.
                if (mCase.StatusGUID != BussinessNomenclatures.eCaseStatus.Initiated && mCase.StatusGUID != BussinessNomenclatures.eCaseStatus.ProcedureStarted)
                {
                    throw new BusinessException("Не може да бъде искано прекратяване в тази стъпка");
                }

                if ((mCase.ApplicantUserId != CustomAppContext.Current.UserId && mCase.RespondingPartyUserId != CustomAppContext.Current.UserId) &&
                    (mCase.RepresentativeApplicantUserId == null || mCase.RepresentativeApplicantUserId.Value.ToString() != CustomAppContext.Current.UserId) &&
                    (mCase.RepresentativeRespondingPartyUserId == null || mCase.RepresentativeRespondingPartyUserId.Value.ToString() != CustomAppContext.Current.UserId))
                {
                    throw new BusinessException("Вие не сте страна по тази процедура!");
                }

                // A null, empty or whitespace reason returns an error result before the status
                // changes.
                if (String.IsNullOrWhiteSpace(message))
                {
                    return OperationResult<MediationCaseForm>.Error("Въведете какви са причините за прекратяване.");
                }

                // The side number appears in the email. After the party check it becomes 1 or 2;
                // if the caller matches both sides, 2 wins because it is assigned last.
                int side = -1;
                if ((mCase.ApplicantUserId == CustomAppContext.Current.UserId) || (mCase.RepresentativeApplicantUserId != null && mCase.RepresentativeApplicantUserId.Value.ToString() == CustomAppContext.Current.UserId))
                {
                    side = 1;
                }
                if ((mCase.RespondingPartyUserId == CustomAppContext.Current.UserId) || (mCase.RepresentativeRespondingPartyUserId != null && mCase.RepresentativeRespondingPartyUserId.Value.ToString() == CustomAppContext.Current.UserId))
                {
                    side = 2;
                }

                var response = this._userManagementService.GetUserInfo(CustomAppContext.Current.UserId);
                var userFirstName = response.ResultData.FirstName;
                var userMiddleName = response.ResultData.MiddleName;
                var userLastName = response.ResultData.LastName;
                string userFullName = this.getUserFullName(userFirstName, userMiddleName, userLastName);

                // Only the status changes here; the reason is kept in the log entry written next.
                mCase.StatusGUID = BussinessNomenclatures.eCaseStatus.TerminationRequested;

                this.AddLog(caseGuid, BussinessNomenclatures.eCaseActionType.RequestForTermination, message);
                // Saved before mailing, so the new status holds even if sending an email fails.
                this.db.SaveChanges();

                var recipients = new List<string>();
                recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.ApplicantUserId).Email);
                if (mCase.RepresentativeApplicantUserId != null)
                {
                    recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RepresentativeApplicantUserId.Value.ToString()).Email);
                }
                // The responding party and their representative are added only when a responding
                // party user is set on the case.
                if (mCase.RespondingPartyUserId != null)
                {
                    recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RespondingPartyUserId).Email);
                    if (mCase.RepresentativeRespondingPartyUserId != null)
                    {
                        recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mCase.RepresentativeRespondingPartyUserId.Value.ToString()).Email);
                    }
                }
                // All case mediators are notified, including one who might also be the caller.
                foreach (var mediator in this._mediatorService.GetCaseMediators(caseGuid).ResultData)
                {
                    recipients.Add(this.db.AspNetUsers.FirstOrDefault(x => x.Id == mediator.MediatorUserId).Email);
                }

                foreach (var item in recipients)
                {
                    await this._mailingService.SendEmail($"Поискано е прекратяване на онлайн медиация №:{mCase.CaseNumber} от {userFullName} - Страна {side} в медиацията.",
                                    $"Поискано прекратяване на медиация №:{mCase.CaseNumber}", new List<string>() { item }, false, false);
                }

                // Returns the reloaded form, which now shows the TerminationRequested status.
                var result = this.GetForm(caseGuid);
                result.Message = "Поискано е прекратяване на процедурата по онлайн медиация.";

                return result;
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }
        #endregion
    }
}
