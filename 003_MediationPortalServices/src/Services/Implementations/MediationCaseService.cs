/*
 * Loads, checks access to and saves mediation case forms whose body is kept as XML in the case
 * table, with status, signature and mediator columns stored beside it. Each read method confirms
 * the case exists, deserializes FormXML into a MediationCaseForm, then copies column values onto
 * that object so callers get one merged view. SaveForm sends the form to CreateForm or EditForm
 * depending on whether a case with the form's GUID already exists, and each of those writes
 * through the shared db context with a single SaveChanges. Every public method catches all
 * exceptions and returns them as an OperationResult instead of throwing.
 */
using AutoMapper;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.MediationCaseModels;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace MediationPortal.Services.Services.Implementations
{
    public partial class MediationCaseService : IMediationCaseService
    {
        /// <summary>
        /// Limit on a user's cases in Draft, Registered, ChoosingNewMediator or Initiated status,
        /// checked in CreateForm with a strict greater-than: with exactly 100 such cases the count
        /// is not above the limit, so one more is still created.
        /// </summary>
        internal const int MAX_OPENED_APPLICATIONS_PER_USER = 100;

        /// <summary>
        /// Context used for every query and write in this class; the other fields are collaborators
        /// supplied with it. All stay null after the parameterless constructor, so a method called
        /// on such an instance fails on first use of them, and the public methods return that
        /// failure as an exception result.
        /// </summary>
        MediationPortalEntitiesLoggable db;
        IMapper _mapper;
        IMediatorsService _mediatorService;
        IMailingService _mailingService;
        IUserManagementService _userManagementService;

        public MediationCaseService()
        {
        }

        public MediationCaseService(MediationPortalEntitiesLoggable database,
            IMapper mapper,
            IMediatorsService mediatorService,
            IMailingService mailingService,
            IUserManagementService userManagementService)
        {
            this.db = database;
            this._mapper = mapper;
            this._mediatorService = mediatorService;
            this._mailingService = mailingService;
            this._userManagementService = userManagementService;
        }

        /// <summary>
        /// Returns the merged form only if the caller may see it: anonymous callers must pass a
        /// matching token, and signed-in callers are matched against the case's parties. A missing
        /// case and a refused caller get the same "does not exist" error, so the two cannot be told
        /// apart.
        /// </summary>
        public OperationResult<MediationCaseForm> GetForm(Guid caseGuid, Guid? respondingPartyAccessToken = null)
        {
            try
            {
                if (!FormExist(caseGuid))
                    return OperationResult<MediationCaseForm>.Error("Формата не съществува");

                var formCase = this.db.tbl_Case.Where(x => x.GUID == caseGuid).FirstOrDefault();

                var content = new XMLHelper().DeserializeXML<MediationCaseForm>(formCase.FormXML);

                //If the user is not registered in the system the only access is via the
                //responding party single access token
                if (!CustomAppContext.Current.IsAuthenticated &&
                    formCase.RespondingPartyAccessToken != respondingPartyAccessToken)
                {
                    // The empty blocks accept the call. An anonymous caller whose token is not the
                    // case's responding-party token is still let through if it equals the access
                    // token of either representative person stored in the XML, and is refused
                    // otherwise.
                    if (content.RespondingPartyRepresentativePerson != null
                        && content.RespondingPartyRepresentativePerson.AccessToken == respondingPartyAccessToken)
                    { }
                    else if (content.ApplicantRepresentativePerson != null
                        && content.ApplicantRepresentativePerson.AccessToken == respondingPartyAccessToken)
                    { }
                    else
                        return OperationResult<MediationCaseForm>.Error("Формата не съществува");

                }

                // Fetched here because its Email is compared with the party emails in the
                // signed-in check further down.
                var currentUser = this._userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;

                content.GUID = caseGuid;
                content.RespondingPartyAccessTokenGUID = formCase.RespondingPartyAccessToken;
                content.CaseStatusGUID = formCase.StatusGUID;
                content.CaseStatusName = this.db.nom_CaseStatus.Find(formCase.StatusGUID).Name;
                content.CaseNumber = formCase.CaseNumber;
                content.ApplicantUserId = formCase.ApplicantUserId;
                content.RespondingPartyUserId = formCase.RespondingPartyUserId;
                content.ApplicantSignedAgreement = formCase.ApplicantSignedAgreement;
                content.RespondingPartySignedAgreement = formCase.RespondingPartySignedAgreement;
                // Sorting descending on IsPrimary puts the primary mediator first, since true
                // orders after false; the others keep their mapped order because the LINQ sort is
                // stable.
                content.CaseMediators = _mapper.Map<List<CaseMediator>>(formCase.tbl_CaseMediator).OrderByDescending(x => x.IsPrimary).ToList();
                content.SentProcedureInitialization = formCase.SentProcedureInitialization;
                content.SentProcedureAgreement = formCase.SentProcedureAgreement;
                content.ApplicantSignedClosing = formCase.ApplicantSignedClosing;
                content.RespondingPartySignedClosing = formCase.RespondingPartySignedClosing;
                content.ApplicantSignedAgreementTimestamp = formCase.ApplicantSignedAgreementTimestamp;
                content.RespondingPartySignedAgreementTimestamp = formCase.RespondingPartySignedAgreementTimestamp;
                content.ApplicantSignedClosingTimestamp = formCase.ApplicantSignedClosingTimestamp;
                content.RespondingPartySignedClosingTimestamp = formCase.RespondingPartySignedClosingTimestamp;             
                content.RepresentativeApplicantUserId = formCase.RepresentativeApplicantUserId.ToString();
                content.RepresentativeRespondingPartyUserId = formCase.RepresentativeRespondingPartyUserId.ToString();

                // Details are loaded only when the XML names a primary mediator; otherwise
                // PrimaryMediatorInfo stays as deserialized.
                if (content.PrimaryMediatorGUID != null)
                    content.PrimaryMediatorInfo = this._mediatorService.GetMediatorDetails((Guid)content.PrimaryMediatorGUID).ResultData;

                // Local server time, whereas CreateForm stamps DateCreated in UTC.
                content.currentDate = DateTime.Now;

                if (CustomAppContext.Current.IsAuthenticated)
                {
                    var isAdditionalMediator = IsAdditionalMediator(caseGuid, CustomAppContext.Current.UserId);

                    // The applicant always passes. Any other signed-in user passes as the primary
                    // mediator, as an additional mediator on the case, or by having the email of
                    // the responding person, the responding legal entity or either representative;
                    // representatives absent from the XML are skipped rather than compared.
                    if (CustomAppContext.Current.UserId != content.ApplicantUserId)
                    {
                        var leggedUsermediatorGuid = this._mediatorService.GetMediatorByUser(CustomAppContext.Current.UserId);

                        if (leggedUsermediatorGuid != content.PrimaryMediatorGUID
                            && content.RespondingPartyContactInfo.Email != currentUser.Email
                            && content.RespondingPartyLegalEntity.EntityContactInfo.Email != currentUser.Email
                            && (content.RespondingPartyRepresentativePerson == null
                                || content.RespondingPartyRepresentativePerson.Email != currentUser.Email)
                            && (content.ApplicantRepresentativePerson == null
                                || content.ApplicantRepresentativePerson.Email != currentUser.Email)
                            && !isAdditionalMediator)
                        {
                            //If we are here, there is something wrong
                            return OperationResult<MediationCaseForm>.Error("Формата не съществува");
                        }
                    }
                }

                return OperationResult<MediationCaseForm>.Success(content);
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Decides mediator membership by identity number. The current user's EGN leads to a
        /// person, the person's first mediator revision gives a mediator GUID, and the answer is
        /// true when any case-mediator row links that GUID to the case, primary rows included. Any
        /// exception, such as a person with no revision row, makes the answer false.
        /// </summary>
        private bool IsAdditionalMediator(Guid caseGuid, string userId)
        {
            try
            {
                var currentUser = this._userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;
                var personInfo = this.db.tbl_Person.FirstOrDefault(x => x.EGN == currentUser.EGN);

                if (personInfo == null)
                {
                    return false;
                }

                var medatorGuid = this.db.tbl_MediatorRevision.FirstOrDefault(x => x.PersonGUID == personInfo.GUID).MediatorGUID;

                if (medatorGuid == Guid.Empty)
                {
                    return false;
                }

                return this.db.tbl_CaseMediator.FirstOrDefault(x => x.CaseGUID == caseGuid && x.MediatorGUID == medatorGuid) == null ? false : true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the form for confirming an event through a credential GUID, without the
        /// session-based access checks of GetForm. An empty credential is rejected before any case
        /// data is read.
        /// </summary>
        public OperationResult<MediationCaseForm> GetFormDataFormConfirmation(Guid caseGuid, Guid eventGuid, Guid cred)
        {
            try
            {
                if (!FormExist(caseGuid))
                    return OperationResult<MediationCaseForm>.Error("Формата не съществува");

                if (!this.EventExist(eventGuid))
                    return OperationResult<MediationCaseForm>.Error("Събитието не съществува");

                if (cred == Guid.Empty)
                    return OperationResult<MediationCaseForm>.Error("Грешка");

                var formCase = this.db.tbl_Case.Where(x => x.GUID == caseGuid).FirstOrDefault();

                var content = new XMLHelper().DeserializeXML<MediationCaseForm>(formCase.FormXML);

                // The cast requires the XML to name a primary mediator; if it does not, the cast
                // throws and the catch returns an exception result.
                var currentUserResult = this._userManagementService.GetCurrentUserForEvent(caseGuid, (Guid)content.PrimaryMediatorGUID, cred);

                // Only this first group of columns is copied here; signature timestamps, closing
                // flags and representative ids are left as deserialized, unlike in GetForm.
                content.GUID = caseGuid;
                content.RespondingPartyAccessTokenGUID = formCase.RespondingPartyAccessToken;
                content.CaseStatusGUID = formCase.StatusGUID;
                content.CaseStatusName = this.db.nom_CaseStatus.Find(formCase.StatusGUID).Name;
                content.CaseNumber = formCase.CaseNumber;
                content.ApplicantUserId = formCase.ApplicantUserId;
                content.RespondingPartyUserId = formCase.RespondingPartyUserId;
                content.ApplicantSignedAgreement = formCase.ApplicantSignedAgreement;
                content.RespondingPartySignedAgreement = formCase.RespondingPartySignedAgreement;
                content.CaseMediators = _mapper.Map<List<CaseMediator>>(formCase.tbl_CaseMediator);

                // When the credential resolves to a user without a primary mediator GUID, the fee
                // notes are blanked; a failed lookup leaves them as stored.
                if (currentUserResult.Type == ResultType.Success
                    && !currentUserResult.ResultData.PrimaryMediatorGUID.HasValue)
                    content.MediatorFeesNotes = "";


                return OperationResult<MediationCaseForm>.Success(content);
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Works like the event variant but for a proposed replacement mediator. The mediator GUID
        /// must be non-empty and exist in the mediator table, and the fee notes are then blanked
        /// unconditionally.
        /// </summary>
        public OperationResult<MediationCaseForm> GetFormDataForMediatorConfirmation(Guid caseGuid, Guid newMediatorGuid)
        {
            try
            {
                if (!FormExist(caseGuid))
                    return OperationResult<MediationCaseForm>.Error("Формата не съществува");

                if (newMediatorGuid == Guid.Empty)
                    return OperationResult<MediationCaseForm>.Error("Грешка");

                if (!this.db.tbl_Mediator.Any(x => x.GUID == newMediatorGuid))
                    return OperationResult<MediationCaseForm>.Error("Невалиден медиатор");

                var formCase = this.db.tbl_Case.Where(x => x.GUID == caseGuid).FirstOrDefault();

                var content = new XMLHelper().DeserializeXML<MediationCaseForm>(formCase.FormXML);

                content.GUID = caseGuid;
                content.RespondingPartyAccessTokenGUID = formCase.RespondingPartyAccessToken;
                content.CaseStatusGUID = formCase.StatusGUID;
                content.CaseStatusName = this.db.nom_CaseStatus.Find(formCase.StatusGUID).Name;
                content.CaseNumber = formCase.CaseNumber;
                content.ApplicantUserId = formCase.ApplicantUserId;
                content.RespondingPartyUserId = formCase.RespondingPartyUserId;
                content.ApplicantSignedAgreement = formCase.ApplicantSignedAgreement;
                content.RespondingPartySignedAgreement = formCase.RespondingPartySignedAgreement;
                content.CaseMediators = _mapper.Map<List<CaseMediator>>(formCase.tbl_CaseMediator);

                //The presence of the MediatorFeesNotes field indicates whether there will be fees from a mediator for this case or not
                content.MediatorFeesNotes = "";

                return OperationResult<MediationCaseForm>.Success(content);
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Anonymous callers must present the case's responding-party token; unlike GetForm,
        /// representative tokens are not accepted here. The person's email is preferred, and the
        /// legal entity's email is used only when it is null.
        /// </summary>
        public OperationResult<string> GetRespondingPartyEmail(Guid caseGuid, Guid? respondingPartyAccessToken)
        {
            try
            {
                if (!FormExist(caseGuid))
                    return OperationResult<string>.Error("Формата не съществува");

                var formCase = this.db.tbl_Case.Where(x => x.GUID == caseGuid).FirstOrDefault();

                if (!CustomAppContext.Current.IsAuthenticated &&
                   formCase.RespondingPartyAccessToken != respondingPartyAccessToken)
                    return OperationResult<string>.Error("Формата не съществува");

                var content = new XMLHelper().DeserializeXML<MediationCaseForm>(formCase.FormXML);

                return OperationResult<string>.Success(resultObject: content.RespondingPartyContactInfo.Email != null ?
                    content.RespondingPartyContactInfo.Email :
                    content.RespondingPartyLegalEntity.EntityContactInfo.Email);
            }
            catch (Exception ex)
            {
                return OperationResult<string>.Exception(ex);
            }
        }

        public OperationResult<string> GetRespondingPartyUserName(Guid caseGuid, Guid? respondingPartyAccessToken)
        {
            try
            {
                if (!FormExist(caseGuid))
                    return OperationResult<string>.Error("Формата не съществува");

                var formCase = this.db.tbl_Case.Where(x => x.GUID == caseGuid).FirstOrDefault();

                if (!CustomAppContext.Current.IsAuthenticated &&
                   formCase.RespondingPartyAccessToken != respondingPartyAccessToken)
                    return OperationResult<string>.Error("Формата не съществува");

                var content = new XMLHelper().DeserializeXML<MediationCaseForm>(formCase.FormXML);

                string email = content.RespondingPartyContactInfo.Email != null ?
                    content.RespondingPartyContactInfo.Email :
                    content.RespondingPartyLegalEntity.EntityContactInfo.Email;

                // Resolves the same email as GetRespondingPartyEmail to an account. If several
                // accounts share it, the first returned is used; with none, the result is a
                // success carrying null.
                var users = this.db.AspNetUsers.Where(x => x.Email == email);

                string username = null;

                if (users.Any())
                {
                    username = users.FirstOrDefault().UserName;
                }

                return OperationResult<string>.Success(resultObject: username);
            }
            catch (Exception ex)
            {
                return OperationResult<string>.Exception(ex);
            }
        }

        public OperationResult<MediationCaseForm> SaveForm(MediationCaseForm form)
        {
            try
            {
                // Whatever the integrity check throws stops the save before any write. A
                // BusinessException from it, CreateForm or EditForm ends in the catch below and
                // comes back as an exception result, not an error result.
                this.CheckFormIntegrity(form);

                if (FormExist(form.GUID))
                    return EditForm(form);
                else
                    return CreateForm(form);
            }
            catch (Exception ex)
            {
                return OperationResult<MediationCaseForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Counts the user's open cases, then creates a Draft case with a fresh random
        /// responding-party token and the next case number. The form must carry a GUID, because
        /// GUID.Value throws when it is null.
        /// </summary>
        private OperationResult<MediationCaseForm> CreateForm(MediationCaseForm formContent)
        {
            if (this.db.tbl_Case.Where(x => x.ApplicantUserId == CustomAppContext.Current.UserId
                && (x.StatusGUID == BussinessNomenclatures.eCaseStatus.Draft

                || x.StatusGUID == BussinessNomenclatures.eCaseStatus.Registered
                || x.StatusGUID == BussinessNomenclatures.eCaseStatus.ChoosingNewMediator
                || x.StatusGUID == BussinessNomenclatures.eCaseStatus.Initiated)).Count() > MAX_OPENED_APPLICATIONS_PER_USER)
            {
                throw new BusinessException("Превишили сте максималния брой на отворени (създадени, но незавършени) заявления");
            }


            var formCase = new tbl_Case
            {
                GUID = formContent.GUID.Value,
                ApplicantUserId = CustomAppContext.Current.UserId,
                DateCreated = DateTime.UtcNow,
                StatusGUID = BussinessNomenclatures.eCaseStatus.Draft,
                RespondingPartyAccessToken = System.Guid.NewGuid(),
                FormXML = SerializeFormContent(formContent),
                CaseNumber = GenerateCaseNumber()
            };

            // A case-mediator row marked primary is added only when the form names a mediator;
            // without one, the case is saved with no mediator row.
            if (formContent.PrimaryMediatorGUID != null)
            {
                var primaryMediator = new tbl_CaseMediator
                {
                    GUID = Guid.NewGuid(),
                    MediatorGUID = (Guid)formContent.PrimaryMediatorGUID,
                    IsPrimary = true,
                    CaseGUID = formCase.GUID
                };

                this.db.tbl_CaseMediator.Add(primaryMediator);
            }

            this.db.tbl_Case.Add(formCase);

            // One SaveChanges stores the case, the optional mediator row and the counter advanced
            // by GenerateCaseNumber together.
            this.db.SaveChanges();

            // Copied back so the returned form and the success message both show the assigned
            // number.
            formContent.CaseNumber = formCase.CaseNumber;

            return OperationResult<MediationCaseForm>.Success(formContent, "Заявлението е запазено под номер <b>" + formContent.CaseNumber + "</b>");
        }

        /// <summary>
        /// Post-increment returns the counter's current value and advances the tracked entity,
        /// which is persisted by the caller's SaveChanges. For a counter at 42, the case gets
        /// 000042, a slash and the four-digit local year, and the row then holds 43; values longer
        /// than six digits are kept whole. Single throws unless exactly one counter row matches.
        /// </summary>
        private string GenerateCaseNumber()
        {
            var increment = this.db.tbl_IncrementalNumber.Single(x => x.GUID == Constants.INC_NUM_MEDIATION_CASE);
            var nextNumberValue = increment.NextNumberValue++;

            return nextNumberValue.ToString().PadLeft(6, '0') + "/" + DateTime.Now.ToString("yyyy");
        }

        /// <summary>
        /// Only the applicant may edit, and only while the case is Draft or ChoosingNewMediator.
        /// Status is checked before ownership, so a non-owner of a locked case sees the status
        /// message.
        /// </summary>
        private OperationResult<MediationCaseForm> EditForm(MediationCaseForm formContent)
        {
            // SaveForm has already confirmed through FormExist that the row is there, so Find
            // returns it.
            var mCase = this.db.tbl_Case.Find(formContent.GUID);

            if (mCase.StatusGUID != BussinessNomenclatures.eCaseStatus.Draft
                && mCase.StatusGUID != BussinessNomenclatures.eCaseStatus.ChoosingNewMediator)
            {
                throw new BusinessException("Формата не може да бъде редактирана в тази стъпка");
            }

            if (mCase.ApplicantUserId != CustomAppContext.Current.UserId)
            {
                throw new BusinessException("Вие не сте подател на това заявление!");
            }

            // The whole XML is replaced with the submitted form; status and signature columns are
            // not touched.
            mCase.FormXML = SerializeFormContent(formContent);
            mCase.LastModified = DateTime.Now;

            // After the guard above this condition always holds, so the mediator sync runs on
            // every successful edit.
            if (mCase.StatusGUID == BussinessNomenclatures.eCaseStatus.Draft
                || mCase.StatusGUID == BussinessNomenclatures.eCaseStatus.ChoosingNewMediator)
            {
                var primaryMediator = this.db.tbl_CaseMediator.FirstOrDefault(x => x.CaseGUID == mCase.GUID && x.IsPrimary);

                if (primaryMediator != null)
                {
                    // An existing primary row is retargeted in place; a form with no mediator
                    // leaves that row as it is rather than removing it.
                    if (formContent.PrimaryMediatorGUID != null)
                    {
                        if (formContent.PrimaryMediatorGUID != primaryMediator.MediatorGUID)
                        {
                            primaryMediator.MediatorGUID = (Guid)formContent.PrimaryMediatorGUID;
                        }
                    }
                }
                else if (formContent.PrimaryMediatorGUID != null)
                {
                    var primaryMediatorToAdd = new tbl_CaseMediator
                    {
                        GUID = Guid.NewGuid(),
                        MediatorGUID = (Guid)formContent.PrimaryMediatorGUID,
                        IsPrimary = true,
                        CaseGUID = mCase.GUID
                    };

                    this.db.tbl_CaseMediator.Add(primaryMediatorToAdd);
                }
            }

            // Edits record a Save action; CreateForm records no such entry.
            AddLog(mCase.GUID, BussinessNomenclatures.eCaseActionType.Save);

            this.db.SaveChanges();

            return OperationResult<MediationCaseForm>.Success(formContent, "Промените са запазени.");
        }
    }
}
