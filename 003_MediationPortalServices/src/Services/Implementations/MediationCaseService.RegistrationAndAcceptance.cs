/*
 * Moves a mediation case through its early steps. It edits the responding party's data while the
 * case is Initiated, validates and registers the applicant's form, records a mediator agreeing or
 * refusing, and emails the invitation to the responding party. Each case keeps its form as XML in
 * tbl_Case.FormXML; GetForm reads it back and SerializeFormContent writes it. A state change
 * stages a log_CaseLog row through AddLog and then calls db.SaveChanges once, so the log row and
 * the status persist together. Status goes from Registered to Initiated when the primary mediator
 * agrees, or to ChoosingNewMediator when the primary mediator refuses.
 */
using MediationPortal.RegisterData;
using MediationPortal.Services.Models.MediationCaseModels;
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Services.Models.MediatorModels;
using System.Data.Entity;
using System.Text;
using System.Threading.Tasks;
using static MediationPortal.Services.Helpers.BussinessNomenclatures;
using Constants = MediationPortal.Services.Helpers.Constants;

namespace MediationPortal.Services.Services.Implementations
{
    public partial class MediationCaseService : IMediationCaseService
    {
        /// <summary>
        /// Copies only the responding party's names, EGN, citizenships, mailing address and contact
        /// details onto the stored form, plus its legal-entity block when flagged. All applicant
        /// fields keep their saved values. This is allowed only while the status is Initiated,
        /// which AgreeToMediate sets. The caller gets back the incoming form, not the merged one.
        /// </summary>
        private OperationResult<MediationCaseForm> EditPartialForm(MediationCaseForm formContent)
        {
            var item = db.tbl_Case.Find(formContent.GUID);

            if (item.StatusGUID != eCaseStatus.Initiated)
            {
                throw new BusinessException("Формата не може да бъде редактирана в тази стъпка");
            }

            // Starts from the persisted form, loaded without an access token, so every field not
            // copied below stays as it was stored.
            MediationCaseForm form = GetForm((Guid)formContent.GUID, null).ResultData;

            form.RespondingPartyInfo.FirstName = formContent.RespondingPartyInfo.FirstName;
            form.RespondingPartyInfo.MiddleName = formContent.RespondingPartyInfo.MiddleName;
            form.RespondingPartyInfo.LastName = formContent.RespondingPartyInfo.LastName;
            form.RespondingPartyInfo.EGN = formContent.RespondingPartyInfo.EGN;
            form.RespondingPartyCitizenships = formContent.RespondingPartyCitizenships;

            form.RespondingPartyMailingAddress.CountryGUID = formContent.RespondingPartyMailingAddress.CountryGUID;
            form.RespondingPartyMailingAddress.DistrictGUID = formContent.RespondingPartyMailingAddress.DistrictGUID;
            form.RespondingPartyMailingAddress.MunicipalityGUID = formContent.RespondingPartyMailingAddress.MunicipalityGUID;
            form.RespondingPartyMailingAddress.SettlementGUID = formContent.RespondingPartyMailingAddress.SettlementGUID;
            form.RespondingPartyMailingAddress.Address = formContent.RespondingPartyMailingAddress.Address;

            form.RespondingPartyContactInfo.LandlinePhone = formContent.RespondingPartyContactInfo.LandlinePhone;
            form.RespondingPartyContactInfo.MobilePhone = formContent.RespondingPartyContactInfo.MobilePhone;
            form.RespondingPartyContactInfo.Fax = formContent.RespondingPartyContactInfo.Fax;
            form.RespondingPartyContactInfo.Email = formContent.RespondingPartyContactInfo.Email;

            // When the flag is false the stored legal-entity block is left as it is; it is not
            // cleared.
            if (formContent.RespondingPartyIsLegalEntity)
            {
                form.RespondingPartyLegalEntity = formContent.RespondingPartyLegalEntity;
            }

            // The merged form replaces the whole XML blob. LastModified takes local time, not UTC.
            item.FormXML = SerializeFormContent(form);
            item.LastModified = DateTime.Now;

            // The log row is only staged here; the SaveChanges below writes it in the same call as
            // the new XML.
            AddLog((Guid)item.GUID, eCaseActionType.Save);

            db.SaveChanges();

            return OperationResult<MediationCaseForm>.Success(formContent, "Промените са запазени.");
        }

        /// <summary>
        /// Stages an audit row for the case, stamped with the current user and local time. Nothing
        /// is written until the caller runs db.SaveChanges. message is optional; the refusal
        /// methods pass the reason through it.
        /// </summary>
        private void AddLog(Guid caseGuid, Guid actionTypeGUID, string message = null)
        {
            var log = new log_CaseLog
            {
                GUID = Guid.NewGuid(),
                CaseGUID = caseGuid,
                ActionTypeGUID = actionTypeGUID,
                UserId = CustomAppContext.Current.UserId,
                Message = message,
                Timestamp = DateTime.Now
            };
            db.log_CaseLog.Add(log);
        }

        /// <summary>
        /// Serializes with XMLHelper and then strips the XML declaration before the text is stored
        /// in FormXML.
        /// </summary>
        private string SerializeFormContent(MediationCaseForm formContent)
        {
            var xmlHelper = new XMLHelper();
            var result = xmlHelper.RemoveXMLProlog(xmlHelper.SerializeToXML(formContent));
            return result;
        }

        /// <summary>
        /// Any becomes an existence query on tbl_Case by GUID. The catch rethrows whatever the
        /// query raised.
        /// </summary>
        private bool FormExist(Guid? gUID)
        {
            try
            {
                return db.tbl_Case.Any(x => x.GUID == gUID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same existence check as FormExist, but against tbl_CaseEvent.
        /// </summary>
        private bool EventExist(Guid gUID)
        {
            try
            {
                return db.tbl_CaseEvent.Any(x => x.GUID == gUID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Checks that the form has a GUID and that all of its required parts are present.
        /// </summary>
        private bool CheckFormIntegrity(MediationCaseForm form)
        {
            // The checks run in order and stop at the first missing part, so a single exception
            // names only that part. Both legal-entity blocks must exist even when neither party is
            // a legal entity.
            if (form.GUID == Guid.Empty)
            {
                throw new BusinessException("Empty GUID");
            }
            if (form.ApplicantInfo == null)
            {
                throw new BusinessException("ApplicantInfo not defined");
            }
            if (form.RespondingPartyInfo == null)
            {
                throw new BusinessException("RespondingPartyInfo not defined");
            }
            if (form.ApplicantContactInfo == null)
            {
                throw new BusinessException("ApplicantContactInfo not defined");
            }
            if (form.RespondingPartyContactInfo == null)
            {
                throw new BusinessException("RespondingPartyContactInfo not defined");
            }
            if (form.ApplicantMailingAddress == null)
            {
                throw new BusinessException("ApplicantMailingAddress not defined");
            }
            if (form.RespondingPartyMailingAddress == null)
            {
                throw new BusinessException("RespondingPartyMailingAddress not defined");
            }
            if (form.ApplicantCitizenships == null)
            {
                throw new BusinessException("ApplicantCitizenships not defined");
            }
            if (form.RespondingPartyCitizenships == null)
            {
                throw new BusinessException("RespondingPartyCitizenships not defined");
            }
            if (form.ApplicantLegalEntity == null)
            {
                throw new BusinessException("ApplicantLegalEntity not defined");
            }
            if (form.RespondingPartyLegalEntity == null)
            {
                throw new BusinessException("RespondingPartyLegalEntity not defined");
            }

            return true;
        }

        /// <summary>
        /// Validates the stored form of the case before registration.
        /// </summary>
        private OperationResult<MediationCaseForm> ValidateForm(Guid caseGuid)
        {
            // Every failing rule adds a message here instead of stopping early, so the caller
            // receives all problems in one error result.
            var validationResult = new List<string>();

            // Validates the stored form, not the caller's object, so RegisterForm must save before
            // calling this.
            var form = GetForm((Guid)caseGuid, null).ResultData;
            // The EGN on the applicant's registered account must match the EGN entered in the
            // form.
            string applicantEGN = db.AspNetUsers.FirstOrDefault(x => x.Id == form.ApplicantUserId).EGN;

            if (applicantEGN != form.ApplicantInfo.EGN)
            {
                validationResult.Add("Въведеното ЕГН/ЛНЧ не съответства на Вашето по регистрация");
            }

            if (string.IsNullOrEmpty(form.ApplicantInfo.FirstName) ||
                string.IsNullOrEmpty(form.ApplicantInfo.MiddleName) ||
                string.IsNullOrEmpty(form.ApplicantInfo.LastName))
            {
                validationResult.Add("Въведете три имена на заявител");
            }

            // The number passes if it is a valid EGN or a valid LNCH; the message is added only
            // when both checks fail.
            if (!_userManagementService.IsValidEGN(form.ApplicantInfo.EGN) &&
                !_userManagementService.IsValidLNCH(form.ApplicantInfo.EGN))
            {
                validationResult.Add("Невалидно ЕГН/ЛНЧ");
            }

            if (!form.ApplicantCitizenships.Any())
            {
                validationResult.Add("Изберете поне едно гражданство на заявител");
            }

            // A country is always required, and so is the address text. For Bulgaria, district,
            // municipality and settlement are also required. Example: a foreign country with no
            // district but with address text passes. Bulgaria with a null settlement fails.
            if (form.ApplicantMailingAddress.CountryGUID == null ||
                (form.ApplicantMailingAddress.CountryGUID == Constants.BULGARIA_GUID &&
                (form.ApplicantMailingAddress.DistrictGUID == null ||
                 form.ApplicantMailingAddress.MunicipalityGUID == null ||
                 form.ApplicantMailingAddress.SettlementGUID == null)) ||
                string.IsNullOrWhiteSpace(form.ApplicantMailingAddress.Address))
            {
                validationResult.Add("Въведете всички полета за адрес на заявител");
            }

            // At least one of the mobile or landline phones must be filled.
            if (string.IsNullOrEmpty(form.ApplicantContactInfo.MobilePhone) && string.IsNullOrEmpty(form.ApplicantContactInfo.LandlinePhone))
            {
                validationResult.Add("Въведете мобилен или стационарен телефон на заявител");
            }

            if (!_mailingService.IsValidEmail(form.ApplicantContactInfo.Email))
            {
                validationResult.Add("Въведете валиден е-мейл на заявител");
            }

            // The legal-entity fields are checked only when the applicant is flagged as one.
            // Either the EIK or the court registration is enough.
            if (form.ApplicantIsLegalEntity)
            {
                if (string.IsNullOrEmpty(form.ApplicantLegalEntity.EntityName))
                {
                    validationResult.Add("Въведете име на юридическо лице (заявител)");
                }
                if (string.IsNullOrEmpty(form.ApplicantLegalEntity.EntityEIK) && string.IsNullOrEmpty(form.ApplicantLegalEntity.EntityCourtRegistration))
                {
                    validationResult.Add("Въвете ЕИК или съдебна регистрация на юридическо лице (заявител)");
                }
            }

            // The responding party's EGN is optional and is checked only when non-empty, with the
            // same EGN-or-LNCH rule as the applicant's.
            if (!string.IsNullOrEmpty(form.RespondingPartyInfo.EGN) &&
                !_userManagementService.IsValidEGN(form.RespondingPartyInfo.EGN) &&
                !_userManagementService.IsValidLNCH(form.RespondingPartyInfo.EGN))
            {
                validationResult.Add("Невалидно ЕГН/ЛНЧ");
            }

            // A null mediator and Guid.Empty both count as not chosen.
            if (form.PrimaryMediatorGUID == null || form.PrimaryMediatorGUID == Guid.Empty)
            {
                validationResult.Add("Изберете медиатор");
            }

            if (form.SubjectDisputeGUID == Guid.Empty)
            {
                validationResult.Add("Изберете предмет на спора");
            }

            // Returns Error carrying the whole list; an empty list gives a bare Success with no
            // data.
            if (validationResult.Any())
            {
                return OperationResult<MediationCaseForm>.Error("Невалидни данни!", validationResult);
            }

            return OperationResult<MediationCaseForm>.Success();

        }

        /// <summary>
        /// Returns the case's log rows newest first. ToList runs the query before Select, so the
        /// AutoMapper call happens in memory and not inside the LINQ-to-Entities query. Any
        /// exception comes back as an Exception result.
        /// </summary>
        public OperationResult<List<CaseFormLog>> GetCaseFormLog(Guid id)
        {
            try
            {
                return OperationResult<List<CaseFormLog>>.Success(db.log_CaseLog.Where(x => x.CaseGUID == id).OrderByDescending(x => x.Timestamp).ToList().Select((x) =>
                {
                    return _mapper.Map<CaseFormLog>(x);
                }).ToList());
            }
            catch (Exception exc)
            {
                return OperationResult<List<CaseFormLog>>.Exception(exc);
            }
        }

        /// <summary>
        /// Loads the form through the responding party's access token. It then builds a display
        /// name and mails the confirmation link to the party's personal and legal-entity addresses.
        /// Finally it tells the applicant and every mediator on the case that the invitation went
        /// out.
        /// </summary>
        public async Task<OperationResult<string>> SendRespondingPartyInvitation(Guid caseGuid, Guid respondingPartyAccessToken, string respondingPartyConfirmationURL)
        {
            try
            {
                var formContent =
                    this.GetForm(caseGuid, respondingPartyAccessToken).ResultData;
                List<String> emailRespondingPartys = new List<String>();
                String RespondingPartyFullName = "";
                bool isEmailRespondingParty = false;
                // A non-empty address joins the recipients even if it fails validation; the two
                // flags only decide whether at least one valid address exists.
                if (!string.IsNullOrEmpty(formContent.RespondingPartyContactInfo.Email))
                {
                    isEmailRespondingParty = _mailingService.IsValidEmail(formContent.RespondingPartyContactInfo.Email);
                    emailRespondingPartys.Add(formContent.RespondingPartyContactInfo.Email);
                }
                bool isEmailForRespondingPartyLegalEntity = false;
                if (!string.IsNullOrEmpty(formContent.RespondingPartyLegalEntity.EntityContactInfo.Email))
                {
                    isEmailForRespondingPartyLegalEntity = _mailingService.IsValidEmail(formContent.RespondingPartyLegalEntity.EntityContactInfo.Email);
                    emailRespondingPartys.Add(formContent.RespondingPartyLegalEntity.EntityContactInfo.Email);
                }
                if (!string.IsNullOrEmpty(formContent.RespondingPartyInfo.FirstName))
                {
                    // The middle name is added only when present. Example: "A", "", "C" gives "A
                    // C", and "A", "B", "C" gives "A B C".
                    RespondingPartyFullName = formContent.RespondingPartyInfo.FirstName + (!string.IsNullOrEmpty(formContent.RespondingPartyInfo.MiddleName) ? " " + formContent.RespondingPartyInfo.MiddleName + " " : " ") + formContent.RespondingPartyInfo.LastName;
                }
                // The entity name is appended after the personal name, or used alone when no first
                // name was given.
                if (!string.IsNullOrEmpty(formContent.RespondingPartyLegalEntity.EntityName))
                {
                    if (string.IsNullOrEmpty(RespondingPartyFullName))
                    {
                        RespondingPartyFullName = formContent.RespondingPartyLegalEntity.EntityName;
                    }
                    else
                    {
                        RespondingPartyFullName = RespondingPartyFullName + " от компания " + formContent.RespondingPartyLegalEntity.EntityName;
                    }
                }

                // If neither address is valid, returns Error before any mail is sent.
                if (!isEmailRespondingParty && !isEmailForRespondingPartyLegalEntity)
                    return OperationResult<string>.Error("Няма въведен валиден е-мейл. Моля проверете данните отново.");

                // The sender is the current user, looked up for this case and its primary
                // mediator. isAdditionalMediator is true when AdditinalMediatorGUID renders as
                // non-empty text.
                var formCaseMediator = this._userManagementService.GetCurrentUserInfo(caseGuid, formContent.PrimaryMediatorGUID, CustomAppContext.Current.UserId).ResultData;
                var mediatorFullName = formCaseMediator.FirstName + (string.IsNullOrEmpty(formCaseMediator.MiddleName) ? " " : " " + formCaseMediator.MiddleName + " ") + formCaseMediator.LastName;
                var isAdditionalMediator = !string.IsNullOrEmpty(formCaseMediator.AdditinalMediatorGUID.ToString());

                StringBuilder emailBody = new StringBuilder("Здравейте, " + RespondingPartyFullName + ", ");
                emailBody.AppendLine();
                emailBody.Append("Името ми е " + mediatorFullName + " и съм " + (isAdditionalMediator ? " допълнителен медиатор " : " главен медиатор ") + "към онлайн медиация №:" + formContent.CaseNumber + ". Изпращам Ви покана за присъединяване като Страна 2 в онлайн медиация, заявена от " + formContent.ApplicantInfo.FirstName + (string.IsNullOrEmpty(formContent.ApplicantInfo.MiddleName) ? " " : " " + formContent.ApplicantInfo.MiddleName + " ") + formContent.ApplicantInfo.LastName + ". Моля кликнете на посочения линк по-долу за да видите повече информация за медиацията.");
                emailBody.AppendLine();
                emailBody.Append(respondingPartyConfirmationURL);
                emailBody.AppendLine();
                emailBody.Append("Поздрави,");
                emailBody.AppendLine();
                emailBody.AppendLine();
                emailBody.Append(mediatorFullName);
                // The built body goes through string.Format as the format string. Its arguments
                // {0} to {3} are the concatenated party name, a fixed label, the form GUID and the
                // access-token GUID.
                var email = string.Format(emailBody.ToString(), (formContent.RespondingPartyInfo.FirstName + formContent.RespondingPartyInfo.MiddleName + formContent.RespondingPartyInfo.LastName), "Mediators name", formContent.GUID, formContent.RespondingPartyAccessTokenGUID);

                // One mail goes to every collected recipient. The subject carries the case number.
                var result = await _mailingService.SendEmail(email.ToString(), "Покана за участие в онлайн медиация №:" + formContent.CaseNumber, emailRespondingPartys, false, true);
                //Send notifications
                await NotifyApplicantByMail(formContent.ApplicantUserId, "Изпратена е покана до " + RespondingPartyFullName + " за включване като Страна 2 в онлайн медиация №:" + formContent.CaseNumber + ". Поканата е изпратена от " + (isAdditionalMediator ? " допълнителен медиатор " : " главен медиатор ") + mediatorFullName);
                // Each case mediator gets a notice. The user IDs are compared case-insensitively
                // through ToLower: the sender gets a confirmation, and the others get the same
                // text as the applicant.
                var mediators = _mediatorService.GetCaseMediators(caseGuid).ResultData;
                foreach (var item in mediators)
                {
                    if (item.MediatorUserId.ToLower() != CustomAppContext.Current.UserId.ToLower())
                        await NotifyMediatorByMail(item.MediatorUserId, "Изпратена е покана до " + RespondingPartyFullName + " за включване като Страна 2 в онлайн медиация №:" + formContent.CaseNumber + ". Поканата е изпратена от " + (isAdditionalMediator ? " допълнителен медиатор " : " главен медиатор ") + mediatorFullName);
                    else
                    {
                        await NotifyMediatorByMail(item.MediatorUserId, "Успешно изпратена покана за участие до Страна 2" + (string.IsNullOrEmpty(RespondingPartyFullName) ? "" : "(" + RespondingPartyFullName + ")") + " към онлайн медиация №:" + formContent.CaseNumber);
                    }
                }
                // Returns the invitation mail's result; the notification results are not checked.
                return result;
            }
            catch (Exception ex)
            {
                return OperationResult<string>.Exception(ex);
            }
        }

        /// <summary>
        /// Saves the submitted form first and returns any non-success save result unchanged. Then
        /// it checks that the current user is the applicant and validates the stored form. After
        /// that it sets Registered, assigns a case number and notifies both the applicant and the
        /// primary mediator.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> RegisterForm(MediationCaseForm caseForm)
        {
            try
            {
                var saveResult = SaveForm(caseForm);
                if (saveResult.Type != ResultType.Success)
                {
                    return saveResult;
                }

                var Case = db.tbl_Case.Find(caseForm.GUID);
                // Only the applicant who owns the case may register it. The thrown exception is
                // caught below and returned as an Exception result.
                if (Case.ApplicantUserId != CustomAppContext.Current.UserId)
                {
                    throw new BusinessException("Вие не сте подател на това заявление!");
                }

                var validationResult = ValidateForm((Guid)caseForm.GUID);
                if (validationResult.Type != ResultType.Success)
                {
                    // Validation failures come back as the Error result, with the status still
                    // unchanged.
                    return validationResult;
                }

                Case.StatusGUID = eCaseStatus.Registered;

                // A case number is generated only when none exists, so registering again keeps the
                // existing number.
                if (string.IsNullOrWhiteSpace(Case.CaseNumber))
                {
                    Case.CaseNumber = GenerateCaseNumber();
                }

                AddLog((Guid)caseForm.GUID, eCaseActionType.Register);

                // The status, case number and log row are persisted in this one call, before any
                // mail goes out.
                db.SaveChanges();

                await NotifyApplicantByMail(Case.ApplicantUserId, "Заявлението Ви за онлайн медиация е успешно регистрирано под входящ №:" + Case.CaseNumber);

                // Finds the primary mediator's user account by taking the EGN of the person linked
                // to the mediator's revision and matching it to AspNetUsers.EGN.
                var mediatorEGN = db.tbl_MediatorRevision.Where(x => x.MediatorGUID == caseForm.PrimaryMediatorGUID).Select(x => x.tbl_Person).FirstOrDefault().EGN;
                var mediatorUserId = db.AspNetUsers.FirstOrDefault(x => x.EGN == mediatorEGN).Id;

                await NotifyMediatorByMail(mediatorUserId, "Получено заявление за онлайн медиация в Централизирания електронен портал за медиация №:" + Case.CaseNumber);

                // Reloads the form so the caller sees the persisted state, including the new case
                // number.
                var result = GetForm((Guid)caseForm.GUID, null);
                result.Message = "Заявлението е регистрирано";
                return result;
            }
            catch (Exception e)
            {
                return OperationResult<MediationCaseForm>.Exception(e);
            }

        }


        /// <summary>
        /// Finds the current user's mediator link on this case. The link must exist and must not
        /// already be agreed, and a reason is required. Then the link is removed and the applicant
        /// is emailed the reason.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> RefuseToMediate(Guid caseGuid, string message)
        {
            try
            {
                var Case = db.tbl_Case.Find(caseGuid);
                var mediatorGuid = _mediatorService.GetMediatorByUser(CustomAppContext.Current.UserId);
                tbl_CaseMediator caseMediator = db.tbl_CaseMediator
                    .Where(x => x.CaseGUID == caseGuid).Where(x => x.MediatorGUID == mediatorGuid).FirstOrDefault();

                if (caseMediator == null)
                {
                    throw new BusinessException("Вие не сте медиатор по тази онлайн медиация!");
                }

                // A mediator who has already agreed cannot refuse. That case and a blank reason
                // come back as Error results rather than exceptions.
                if (caseMediator.HasAgreed)
                {
                    return OperationResult<MediationCaseForm>.Error("Вие вече сте приели да водите медиация по тази процедура.");
                }

                if (string.IsNullOrWhiteSpace(message))
                {
                    return OperationResult<MediationCaseForm>.Error("Въведете причина за отказ");
                }

                // A primary mediator may refuse only while the case is Registered, and the refusal
                // moves it to ChoosingNewMediator. An additional mediator's refusal leaves the
                // status alone.
                if (caseMediator.IsPrimary)
                {
                    if (Case.StatusGUID != eCaseStatus.Registered)
                    {
                        throw new BusinessException("The primary mediator cannot refuse mediation in this step");
                    }

                    Case.StatusGUID = eCaseStatus.ChoosingNewMediator;
                }
                // The link row is deleted in both cases, so the refusing mediator no longer
                // belongs to the case.
                db.tbl_CaseMediator.Remove(caseMediator);

                AddLog(caseGuid, eCaseActionType.RefuseToMediate, message);

                db.SaveChanges();

                await NotifyApplicantByMail(Case.ApplicantUserId, "Заявлението Ви за онлайн медиация е отказано от Медиатор. Причината е: " + message);

                var result = GetForm(caseGuid, null);
                result.Message = "Отказано водене на медиация";
                return result;
            }
            catch (Exception e)
            {
                return OperationResult<MediationCaseForm>.Exception(e);
            }
        }

        /// <summary>
        /// Emails the case's primary mediator the refusal reason and logs it. Unlike
        /// RefuseToMediate, it changes neither tbl_CaseMediator nor the case status.
        /// </summary>
        public async Task<OperationResult<string>> AdditionalMediatorRefuseToMediate(Guid caseGuid, string message)
        {
            try
            {
                var Case = db.tbl_Case.Find(caseGuid);
                var emailMessage = new StringBuilder();
                emailMessage.Append("Поканата Ви към допълнителен медиатор към процедура по онлайн медиация е отказана.")
                    .AppendLine()
                    .Append("Причина за отказ:")
                    .AppendLine()
                    .Append(message);
                // The mail is sent before the log row is saved. The recipient is the user behind
                // Case.PrimaryMediatorGuid.
                OperationResult<String> result = await NotifyMediatorByMail(_userManagementService.GetMediatorUserId((Guid)Case.PrimaryMediatorGuid).ResultData, emailMessage.ToString());
                AddLog(caseGuid, eCaseActionType.RefuseToMediate, message);
                db.SaveChanges();
                // Success gets an empty string as data and the notification's ResultData as the
                // message.
                return OperationResult<string>.Success("", result.ResultData);
            }
            catch (Exception e)
            {
                return OperationResult<string>.Exception(e);
            }
        }

        /// <summary>
        /// Marks the current user's mediator link on the case as agreed. When that mediator is the
        /// primary one, the case also moves from Registered to Initiated. The applicant is then
        /// emailed with the mediator's full name.
        /// </summary>
        public async Task<OperationResult<MediationCaseForm>> AgreeToMediate(Guid caseGuid)
        {
            try
            {
                var Case = db.tbl_Case.Find(caseGuid);
                var mediatorGuid = _mediatorService.GetMediatorByUser(CustomAppContext.Current.UserId);
                tbl_CaseMediator caseMediator = db.tbl_CaseMediator
                    .Where(x => x.CaseGUID == caseGuid).Where(x => x.MediatorGUID == mediatorGuid).FirstOrDefault();

                if (caseMediator == null)
                {
                    throw new BusinessException("Вие не сте медиатор по тази процедура!");
                }

                // Agreeing twice throws, which the catch turns into an Exception result.
                if (caseMediator.HasAgreed)
                {
                    throw new BusinessException("Вие вече сте приели да водите медиация по тази процедура!");
                }

                // Only the primary mediator's agreement changes the status, and only from
                // Registered. Initiated then enables EditPartialForm.
                if (caseMediator.IsPrimary)
                {
                    if (Case.StatusGUID != eCaseStatus.Registered)
                    {
                        throw new BusinessException("The primary mediator should have already agreed");
                    }

                    Case.StatusGUID = eCaseStatus.Initiated;
                }

                caseMediator.HasAgreed = true;

                AddLog(caseGuid, eCaseActionType.AgreeToMediate);
                db.SaveChanges();

                // Mediator details are read after saving and are used only for the name in the
                // applicant's mail.
                var mediatorInfo = _mediatorService.GetMediatorDetails((Guid)mediatorGuid).ResultData;

                await NotifyApplicantByMail(Case.ApplicantUserId, "Заявлението Ви за онлайн медиация е одобрено от медиатор " + getUserFullName(mediatorInfo.FirstName, mediatorInfo.MiddleName, mediatorInfo.LastName));

                var result = GetForm(caseGuid, null);
                result.Message = "Прието водене на медиация";
                return result;
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }


    }
}
