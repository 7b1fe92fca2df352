/*
 * Manages the events of a mediation case: it lists them with per-user visibility, creates them
 * with participants and emailed invitations, records document uploads, takes confirmations or
 * refusals by user id or third-person access token, ends events and saves event notes. Every
 * method works through the one shared entity context `db`, staging changes and persisting them
 * with SaveChanges. SaveCaseEvent and ConfirmEventParticipating both send mail through
 * GetParticipantsContent, which builds a link-to-email map whose `cred` values are what
 * GetEventData and DetermineCretentials later accept. The current user always comes from
 * CustomAppContext.Current.UserId, a string compared against participant ids. Event status moves
 * from waiting-confirmation or file-expectation to confirmed, rejected, file-received or ended.
 */
#pragma warning disable S1126 // Replace this if-then-else statement by a single return - Linq queries
#pragma warning disable S3267 // Convert this loop to a LINQ expression - This is a bit difficult in this case
#pragma warning disable S3628 // Remove this unnecessary cast. The 'List' class has a method 'Add' - This is a bug in SonarQube

namespace MediationPortal.Services.Services.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Mvc;

    using AutoMapper;

    using MediationPortal.RegisterData;
    using MediationPortal.Services.Helpers;
    using MediationPortal.Services.Models;
    using MediationPortal.Services.Models.MediationCaseEventModels;
    using MediationPortal.Services.Models.MediationCaseModels;
    using MediationPortal.Services.Models.MediatorModels;
    using MediationPortal.Services.Services.Interfaces;

    /// <summary>
    /// The Event service.
    /// </summary>
    public class EventService : IEventService
    {
        /// <summary>
        /// Entity context shared by every method; entities added or changed earlier in a method are
        /// all persisted by that method's single SaveChanges call.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;
        private readonly IMailingService _mailingService;
        private readonly IMediationCaseService _mediationCaseService;
        /// <summary>
        /// Resolves user ids to names and email addresses, both for participant lists and for
        /// invitation recipients.
        /// </summary>
        private readonly IUserManagementService _userManagementService;
        /// <summary>
        /// Supplies the case mediators for membership checks and, through GetMediatorByUser, the
        /// mediator id compared with the case's primary mediator.
        /// </summary>
        private readonly IMediatorsService _mediatorsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventService"/> class.
        /// </summary>
        public EventService()
        {
            // Constructor for resolving the class in AutoFac
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventService"/> class.
        /// </summary>
        /// <param name="database">
        /// The database.
        /// </param>
        /// <param name="mapper">
        /// The mapper.
        /// </param>
        public EventService(MediationPortalEntitiesLoggable database, IMapper mapper, IMailingService mailingService, IMediationCaseService mediationCaseService, IUserManagementService userManagementService, IMediatorsService mediatorsService)
        {
            // An instance built with the parameterless constructor leaves all of these fields
            // null, so every service method needs this constructor to have run first.
            this.db = database;
            _mapper = mapper;
            _mailingService = mailingService;
            _mediationCaseService = mediationCaseService;
            _userManagementService = userManagementService;
            _mediatorsService = mediatorsService;
        }

        /// <summary>
        /// Check if form exist
        /// </summary>
        /// <param name="gUID">
        /// The g uid.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool FormExist(Guid? gUID)
        {
            try
            {
                // Translated into an existence query; true when any case row carries the given
                // GUID.
                return this.db.tbl_Case.Any(x => x.GUID == gUID);
            }

            // catching all for the EF changes
            // ReSharper disable once CatchAllClause
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// The get case events.
        /// </summary>
        /// <param name="caseGuid">
        /// The case guid.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        public OperationResult<List<CaseEventViewModel>> GetCaseEvents(Guid caseGuid)
        {
            var currCase = this.db.tbl_Case.FirstOrDefault(x => x.GUID == caseGuid);
            var currentUser = CustomAppContext.Current.UserId;
            var isMediator = false;

            // The current user counts as a mediator when any mediator of the case has a matching
            // MediatorUserId; the loop keeps scanning after a match, which does not change the
            // result.
            foreach (var mediatorInfoModel in _mediatorsService.GetCaseMediators(caseGuid).ResultData)
            {
                if (mediatorInfoModel.MediatorUserId == currentUser)
                {
                    isMediator = true;
                }
            }

            // Mediators see every event of the case; anyone else sees only events where one of
            // their participant rows carries their id. Attachments and event type are included so
            // the mapper can fill them, ToList runs the query before mapping so the mapping
            // happens in memory, and the newest StartDate comes first.
            var list = this.db.tbl_CaseEvent.Where(x => x.CaseGUID == caseGuid).Where(x =>
                (isMediator ? true : x.tbl_CaseEventParticipant.Select(cs => cs.UserId).Where(id => id == currentUser).Any())).Include(x=>x.tbl_CaseEventAttachement).Include(x=>x.nom_CaseEventType)
                .OrderByDescending(x => x.StartDate).ToList().Select(x => this._mapper.Map<CaseEventViewModel>(x))
                .ToList();

            foreach (var cel in list)  
            {
                foreach (CaseEventParticipantViewModel item in cel.CaseParticipants)
                {
                    // A participant whose id matches a registered account is listed by account
                    // name; otherwise the row is resolved as a third person through
                    // CaseThirdPersonGUID.
                    var user = this.db.AspNetUsers.FirstOrDefault(x => x.Id == item.UserId.ToString());

                    if (user != null)
                    {
                        // The char space joins the two names into a single string; the same name
                        // is also added to the id-to-name pair list used for display.
                        item.ParticipantName = user.FirstName + ' ' + user.LastName;
                        cel.CaseEventParticipants.Add(new KeyValuePair<string, string>(user.Id, user.FirstName + ' ' + user.LastName));
                    }
                    else
                    {
                        // Third persons go into a separate list of plain names because they have
                        // no account id to pair with.
                        var thirdP = this.db.tbl_CaseThirdPerson.FirstOrDefault(x => x.GUID == item.CaseThirdPersonGUID);
                        cel.CaseEventThirdParticipants.Add(thirdP.FirstName + ' ' + thirdP.LastName);
                        item.ParticipantName = thirdP.FirstName + ' ' + thirdP.LastName;
                    }
                }

                List<AttachedDocumentInfo> tempDocs = new List<AttachedDocumentInfo>();
                // On document events viewed by a non-mediator, files attached by someone else stay
                // listed but their GUID is set to Guid.Empty, so only the viewer's own uploads
                // keep a usable id. Example: user A opens an event holding files from A and B; A's
                // file keeps its GUID and B's shows Guid.Empty.
                if (cel.TypeGUID == BussinessNomenclatures.eCaseEventType.Document && !isMediator)
                {
                    foreach (var attachedDocumentInfo in cel.Documents)
                    {
                        if (attachedDocumentInfo.AttachedByUserId != currentUser)
                        {
                            attachedDocumentInfo.GUID = Guid.Empty;
                        }
                        tempDocs.Add(attachedDocumentInfo);
                    }
                    cel.Documents = tempDocs;
                }

            }

          

            return OperationResult<List<CaseEventViewModel>>.Success(list);
        }

        /// <summary>
        /// The save case event.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public async Task<OperationResult<CaseEventViewModel>> SaveCaseEvent(CaseEventFormModel model, string url)
        {
            try
            {
                // Every later step reads parties and representatives from this case row.
                var _case = this.db.tbl_Case.FirstOrDefault(x => x.GUID == model.CaseGuid);


                // Validate Entries
                //START
                var errorMessages = new List<string>();
                var mediators = _mediatorsService.GetCaseMediators(_case.GUID).ResultData;
                var flag = false;

                foreach (var mediatorInfoModel in mediators)
                {
                    if (mediatorInfoModel.MediatorUserId == CustomAppContext.Current.UserId)
                    {
                        flag = true;
                    }
                }

                // Creating an event is allowed for the applicant, the responding party, either
                // representative (their ids are nullable GUIDs, so they are compared as strings)
                // or any case mediator. The checks are nested, and the error is returned only when
                // all of them fail, before anything is staged.
                if (_case.ApplicantUserId != CustomAppContext.Current.UserId && _case.RespondingPartyUserId != CustomAppContext.Current.UserId)
                {
                    // A missing representative makes this condition true, so the check simply
                    // falls through to the next role.
                    if (!_case.RepresentativeApplicantUserId.HasValue || _case.RepresentativeApplicantUserId.HasValue &&
                                                                          _case.RepresentativeApplicantUserId.Value
                                                                              .ToString() !=
                                                                          CustomAppContext.Current.UserId)
                    {
                        if (!_case.RepresentativeRespondingPartyUserId.HasValue || _case.RepresentativeRespondingPartyUserId.HasValue &&
                                                                                   _case
                                                                                       .RepresentativeRespondingPartyUserId
                                                                                       .Value.ToString() !=
                                                                                   CustomAppContext.Current.UserId)
                        {
                            if (!flag)
                            {
                                return OperationResult<CaseEventViewModel>.Error("Нямате нужните права за посочената операция.");
                            }
                        }
                    }
                }

                // The validation collects every problem instead of stopping at the first, so the
                // caller gets all messages in one result.
                if (model.Description == null)
                {
                    errorMessages.Add("Моля въведете описание на събитието.");
                }

                // At least two participant ids are required; an empty list or a list with one id,
                // such as only the initiator, is refused.
                if (model.CaseParticipants == null || model.CaseParticipants.Count() == 0 || model.CaseParticipants.Count() == 1)
                {
                    errorMessages.Add("Моля добавете участници в събитието.");
                }

                // Only audio and video calls need a start date and a duration; other event types
                // can be saved without them.
                if (model.TypeGUID == BussinessNomenclatures.eCaseEventType.AudioCall ||
                    model.TypeGUID == BussinessNomenclatures.eCaseEventType.VideoCall)
                {
                    if (!model.StartDate.HasValue)
                    {
                        errorMessages.Add("Моля въведете Дата и час на събитието.");
                    }

                    if (model.Duration == null)
                    {
                        errorMessages.Add("Моля въведете продължителност на събитието.");
                    }
                }

                // All collected messages are returned under one general invalid-data error.
                if (errorMessages.Count() > 0)
                {
                    return OperationResult<CaseEventViewModel>.Error("Невалидни данни.", errorMessages);
                }

                //END

                tbl_CaseEvent caseEvent = new tbl_CaseEvent();
                // Convert.ToDateTime turns a null StartDate into DateTime.MinValue; that text is
                // only parsed when a start date is present.
                var date = Convert.ToDateTime(model.StartDate).ToString();
                // The event GUID comes from the caller, so the same id is used for the participant
                // rows and for the mail links.
                caseEvent.GUID = model.GUID;
                caseEvent.CaseGUID = model.CaseGuid;
                caseEvent.TypeGUID = model.TypeGUID;
                // A null StartDate prints as an empty string and takes the current local time;
                // otherwise the date is parsed back from its current-culture text, which keeps
                // only the seconds that format prints.
                caseEvent.StartDate = string.IsNullOrEmpty(model.StartDate.ToString()) == true ? DateTime.Now : DateTime.Parse(date);
                caseEvent.Description = model.Description;
                caseEvent.Duration = model.Duration;
                caseEvent.Notes = model.Notes;
                caseEvent.Result = model.Result;
                caseEvent.EventNotes = model.EventNotes;
                caseEvent.InitiatorUserId = CustomAppContext.Current.UserId;
                // Calls start out waiting for confirmations; every other type starts out waiting
                // for a file, which UploadEventFile later moves on.
                if (model.TypeGUID == BussinessNomenclatures.eCaseEventType.AudioCall || model.TypeGUID == BussinessNomenclatures.eCaseEventType.VideoCall)
                {
                    caseEvent.CaseEventStatusGUID = BussinessNomenclatures.eCaseEventStatus.WaitingConfirmartion;
                }
                else
                {
                    caseEvent.CaseEventStatusGUID = BussinessNomenclatures.eCaseEventStatus.FileExpectation;
                }



                // The event is only staged here; it is written together with the participants and
                // third persons at the SaveChanges that follows a successful send.
                this.db.tbl_CaseEvent.Add(caseEvent);


                // Each selected user becomes a participant row. The initiator counts as already
                // participating, and everyone else stays null, meaning no answer yet, until they
                // confirm or reject.
                foreach (var participant in model.CaseParticipants)
                {
                    tbl_CaseEventParticipant caseEventParticipant = new tbl_CaseEventParticipant();
                    caseEventParticipant.GUID = Guid.NewGuid();
                    caseEventParticipant.CaseEventGUID = caseEvent.GUID;
                    caseEventParticipant.UserId = participant;
                    if (CustomAppContext.Current.UserId == participant)
                    {
                        caseEventParticipant.IsParticipating = true;
                    }
                    else
                    {
                        caseEventParticipant.IsParticipating = null;
                    }

                    this.db.tbl_CaseEventParticipant.Add(caseEventParticipant);


                    #region Representatives

                    // Choosing a party also adds that party's representative, and choosing a
                    // representative also adds the party. The companion row counts as
                    // participating only when the selected id is the current user. If a party and
                    // its representative are both selected, each pulls in the other: participants
                    // [applicant, applicant's representative] produce four rows.
                    if (participant == _case.ApplicantUserId)
                    {
                        if (_case.RepresentativeApplicantUserId.HasValue)
                        {
                            tbl_CaseEventParticipant caseEventRepParticipant = new tbl_CaseEventParticipant();
                            caseEventRepParticipant.GUID = Guid.NewGuid();
                            caseEventRepParticipant.CaseEventGUID = caseEvent.GUID;
                            caseEventRepParticipant.UserId = _case.RepresentativeApplicantUserId.ToString();
                            if (CustomAppContext.Current.UserId == participant)
                            {
                                caseEventRepParticipant.IsParticipating = true;
                            }
                            else
                            {
                                caseEventRepParticipant.IsParticipating = null;
                            }

                            this.db.tbl_CaseEventParticipant.Add(caseEventRepParticipant);
                        }
                    }

                    if (_case.RepresentativeApplicantUserId.HasValue)
                    {
                        if (_case.RepresentativeApplicantUserId.Value.ToString() == participant)
                        {
                            tbl_CaseEventParticipant caseEventRepParticipant = new tbl_CaseEventParticipant();
                            caseEventRepParticipant.GUID = Guid.NewGuid();
                            caseEventRepParticipant.CaseEventGUID = caseEvent.GUID;
                            caseEventRepParticipant.UserId = _case.ApplicantUserId.ToString();
                            if (CustomAppContext.Current.UserId == participant)
                            {
                                caseEventRepParticipant.IsParticipating = true;
                            }
                            else
                            {
                                caseEventRepParticipant.IsParticipating = null;
                            }

                            this.db.tbl_CaseEventParticipant.Add(caseEventRepParticipant);
                        }
                    }

                    // Same pairing for the responding party and its representative.
                    if (participant == _case.RespondingPartyUserId)
                    {
                        if (_case.RepresentativeRespondingPartyUserId.HasValue)
                        {
                            tbl_CaseEventParticipant caseEventRepParticipant = new tbl_CaseEventParticipant();
                            caseEventRepParticipant.GUID = Guid.NewGuid();
                            caseEventRepParticipant.CaseEventGUID = caseEvent.GUID;
                            caseEventRepParticipant.UserId = _case.RepresentativeRespondingPartyUserId.ToString();
                            if (CustomAppContext.Current.UserId == participant)
                            {
                                caseEventRepParticipant.IsParticipating = true;
                            }
                            else
                            {
                                caseEventRepParticipant.IsParticipating = null;
                            }

                            this.db.tbl_CaseEventParticipant.Add(caseEventRepParticipant);
                        }
                    }

                    if (_case.RepresentativeRespondingPartyUserId.HasValue)
                    {
                        if (_case.RepresentativeRespondingPartyUserId.Value.ToString() == participant)
                        {
                            tbl_CaseEventParticipant caseEventRepParticipant = new tbl_CaseEventParticipant();
                            caseEventRepParticipant.GUID = Guid.NewGuid();
                            caseEventRepParticipant.CaseEventGUID = caseEvent.GUID;
                            caseEventRepParticipant.UserId = _case.RespondingPartyUserId.ToString();
                            if (CustomAppContext.Current.UserId == participant)
                            {
                                caseEventRepParticipant.IsParticipating = true;
                            }
                            else
                            {
                                caseEventRepParticipant.IsParticipating = null;
                            }

                            this.db.tbl_CaseEventParticipant.Add(caseEventRepParticipant);
                        }
                    }
                    #endregion

                }

                #region Third Persons

                // Each third person is stored as a new case third-person row under the caller's
                // GUID, with a fresh access token. The token is also written back onto the model
                // so that GetParticipantsContent puts it into that person's link. The participant
                // row reuses the third person's GUID as its own key and points back through
                // CaseThirdPersonGUID.
                foreach (var thirdPerson in model.CaseThirdPerson)
                {
                    tbl_CaseThirdPerson tP = new tbl_CaseThirdPerson();
                    tP.GUID = thirdPerson.GUID;
                    tP.CaseGUID = model.CaseGuid;
                    tP.FirstName = thirdPerson.FirstName;
                    tP.LastName = thirdPerson.LastName;
                    tP.Email = thirdPerson.Email;
                    tP.MobilePhone = thirdPerson.MobilePhone;
                    thirdPerson.AccessToken = Guid.NewGuid();
                    tP.AccessToken = thirdPerson.AccessToken;
                    this.db.tbl_CaseThirdPerson.Add(tP);

                    tbl_CaseEventParticipant caseEventParticipant = new tbl_CaseEventParticipant();
                    caseEventParticipant.GUID = thirdPerson.GUID;
                    caseEventParticipant.CaseEventGUID = caseEvent.GUID;
                    caseEventParticipant.CaseThirdPersonGUID = tP.GUID;
                    caseEventParticipant.IsParticipating = null;
                    this.db.tbl_CaseEventParticipant.Add(caseEventParticipant);
                }

                #endregion

                // The initiator is removed from the recipient list so they get no invitation.
                // Representative rows added above are not in this list, so they are not mailed
                // here either.
                var index = model.CaseParticipants.IndexOf(CustomAppContext.Current.UserId);
                model.CaseParticipants.RemoveAt(index);
                // Builds the link-to-email map; each link carries the case, the event and the
                // recipient's own credential.
                var participants = this.GetParticipantsContent(model, caseEvent.GUID, url);

                StringBuilder sb = new StringBuilder();
                sb.Append("Здравейте,");
                sb.AppendLine();
                sb.AppendLine();
                sb.Append("Получихте покана за участие в събитие в онлайн медиация №:" + _case.CaseNumber);
                sb.AppendLine();
                sb.AppendLine();
                sb.Append("Moля натиснете линка по-долу за да потвърдите участието си.");
                sb.AppendLine();
                sb.AppendLine();

                // The greeting and instruction text is passed as a builder so the mailing service
                // can add each recipient's link.
                var resp = await this._mailingService.SendEventEmailsStrB(sb, "Покана за участие в събитие в онлайн медиация", participants, false);

                // Entities are persisted only when the mail call reports success; on failure the
                // error result returns without SaveChanges, so nothing from this call is written.
                if (resp.Type == ResultType.Success)
                {
                    this.db.SaveChanges();
                }
                else
                {
                    return OperationResult<CaseEventViewModel>.Error("Неуспешно изпратени имейли");
                }

             


                return OperationResult<CaseEventViewModel>.Success("Успешно създадено събитие");
            }
            catch (Exception e)
            {
                // Any failure, including a missing case or a null list, is wrapped in a
                // BusinessException carrying the original as inner exception.
                throw new Helpers.BusinessException("Грешка при записване не събитие", e);
            }
        }

        /// <summary>
        /// The get case participants.
        /// </summary>
        /// <param name="caseGuid">
        /// The case guid.
        /// </param>
        /// <returns>
        /// The <see cref="OperationResult{T}"/>.
        /// </returns>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetCaseParticipants(Guid caseGuid)
        {
            try
            {
                var participants = new List<KeyValuePair<Guid, string>>();
                // The case form supplies the ids of the applicant and the responding party.
                var model = this._mediationCaseService.GetForm(caseGuid).ResultData;
                var mediatorsList = _mediatorsService.GetCaseMediators(caseGuid).ResultData;

                // Despite its name, `mediator` holds the responding party's user info. It is added
                // only when found, while the applicant is added without a null check.
                var mediator = _userManagementService.GetUserInfo(model.RespondingPartyUserId)
                    .ResultData;
                var applicant = _userManagementService.GetUserInfo(model.ApplicantUserId).ResultData;

                if (mediator != null)
                {
                    // Guid.Parse throws on an id that is not a GUID; the catch below turns that
                    // into an exception result.
                    participants.Add(new KeyValuePair<Guid, string>(Guid.Parse(mediator.Id), mediator.FirstName + " " + mediator.LastName));
                }

                participants.Add(new KeyValuePair<Guid, string>(Guid.Parse(applicant.Id), applicant.FirstName + " " + applicant.LastName));

                // Mediators other than the current user are kept, so a mediator building an event
                // is not offered as a participant.
                List<MediatorInfoModel> mediators = new List<MediatorInfoModel>();

                foreach (MediatorInfoModel mediatorInfoModel in mediatorsList)
                {
                    if (mediatorInfoModel.MediatorUserId != CustomAppContext.Current.UserId)
                    {
                        mediators.Add(mediatorInfoModel);
                    }
                }

                foreach (MediatorInfoModel mediatorInfoModel in mediators)
                {
                    // Each remaining mediator is resolved to their user account through
                    // MediatorGUID to get an id and a display name.
                    var medUser = _userManagementService.GetMediatorUser(mediatorInfoModel.MediatorGUID);

                    participants.Add(new KeyValuePair<Guid, string>(Guid.Parse(medUser.Id),
                        medUser.FirstName + ' ' + medUser.LastName));
                }

                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(participants);
            }
            catch (Exception e)
            {
                // Failures come back as an exception result rather than being thrown to the
                // caller.
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(e);
            }
        }

        /// <summary>
        /// The upload event file.
        /// </summary>
        /// <param name="eventGuid">
        /// The event guid.
        /// </param>
        /// <param name="fileGuid">
        /// The file guid.
        /// </param>
        /// <returns>
        /// The <see cref="OperationResult{T}"/>.
        /// </returns>
        public OperationResult<string> UploadEventFile(Guid eventGuid, Guid fileGuid)
        {
            try
            {
                // Both the event and the document must exist; the BusinessExceptions are caught
                // below and returned as an exception result.
                var _event = this.db.tbl_CaseEvent.FirstOrDefault(x => x.GUID == eventGuid);

                if (_event == null)
                {
                    throw new BusinessException("Несъществуващо събитие");
                }

                var fileExist = this.db.tbl_AttachedDocument.FirstOrDefault(x => x.GUID == fileGuid);

                if (fileExist == null)
                {
                    throw new BusinessException("Несъществуващ документ");
                }

                // A new link row ties the existing document to the event; the document itself is
                // not copied.
                var eventDoc = new tbl_CaseEventAttachement() {GUID = Guid.NewGuid(), CaseEventGUID = eventGuid, AttachedDocumentGUID = fileGuid};
                _event.tbl_CaseEventAttachement.Add(eventDoc);

                var caseEventParticipants = this.db.tbl_CaseEventParticipant
                    .Where(x => x.CaseEventGUID == eventGuid)
                    .Include(x => x.tbl_CaseThirdPerson).ToList();
                if (caseEventParticipants.Count() > 0)
                {
                    // The uploader's participant row is marked participating only if it is still
                    // unanswered; rows already accepted or rejected are left as they are.
                    var participant = caseEventParticipants.FirstOrDefault(x => x.UserId == CustomAppContext.Current.UserId.ToString());

                    if (participant != null && participant.IsParticipating == null)
                    {
                        participant.IsParticipating = true;
                    }
                }


                // The event moves to FileReceived only when every participant row is true.
                // Example: three rows with two true and one null leave the status unchanged. With
                // no participant rows the flag stays true and the status still changes.
                var isAllApproved = true;
                foreach (var caseEventParticipant in caseEventParticipants)
                {
                    if (caseEventParticipant.IsParticipating != true)
                    {
                        isAllApproved = false;
                    }
                }

                if (isAllApproved)
                {
                    _event.CaseEventStatusGUID = BussinessNomenclatures.eCaseEventStatus.FileReceived;
                }
                

                // The attachment link, the participation flag and the status are saved together.
                this.db.SaveChanges();

                return OperationResult<string>.Success();
            }
            catch (Exception e)
            {
                return OperationResult<string>.Exception(e);
            }
        }

        /// <summary>
        /// The get event data.
        /// </summary>
        /// <param name="caseGuid">
        /// The case guid.
        /// </param>
        /// <param name="eventGuid">
        /// The event guid.
        /// </param>
        /// <param name="cred">
        /// The cred.
        /// </param>
        /// <returns>
        /// The <see cref="OperationResult{T}"/>.
        /// </returns>
        public OperationResult<CaseEventViewModel> GetEventData(Guid caseGuid, Guid eventGuid, Guid cred)
        {
            try
            {
                // The event and the case are checked for existence separately, so the caller can
                // tell which one is missing.
                var eventEx = this.db.tbl_CaseEvent.FirstOrDefault(x => x.GUID == eventGuid);

                if (eventEx == null)
                {
                    throw new BusinessException("Несъществуващо събитие");
                }

                var caseEx = this.db.tbl_Case.FirstOrDefault(x => x.GUID == caseGuid);
                if (caseEx == null)
                {
                    throw new BusinessException("Несъществуващa медиация");
                }

                // The event is loaded only when it belongs to the given case; participants are
                // included so the mapper can fill CaseParticipants.
                var _event = this.db.tbl_CaseEvent
                    .Where(x => x.CaseGUID == caseGuid && x.GUID == eventGuid).Include(x => x.tbl_CaseEventAttachement).Include(x => x.nom_CaseEventType).Include(x => x.tbl_CaseEventParticipant)
                    .ToList().Select(x => this._mapper.Map<CaseEventViewModel>(x)).FirstOrDefault();

                // Names are filled as in GetCaseEvents: account holders get id-name pairs, third
                // persons get plain names.
                foreach (CaseEventParticipantViewModel item in _event.CaseParticipants)
                {
                    var user = this.db.AspNetUsers.FirstOrDefault(x => x.Id == item.UserId.ToString());

                    if (user != null)
                    {
                        item.ParticipantName = user.FirstName + ' ' + user.LastName;
                        _event.CaseEventParticipants.Add(new KeyValuePair<string, string>(user.Id, user.FirstName + ' ' + user.LastName));
                    }
                    else
                    {
                        var thirdP = this.db.tbl_CaseThirdPerson.FirstOrDefault(x => x.GUID == item.CaseThirdPersonGUID);
                        _event.CaseEventThirdParticipants.Add(thirdP.FirstName + ' ' + thirdP.LastName);
                        item.ParticipantName = thirdP.FirstName + ' ' + thirdP.LastName;
                    }
                }

                // `cred` must match either a participant's user id or a third person's non-null
                // access token. These are the two kinds of value GetParticipantsContent puts into
                // invitation links; anything else gets a generic error.
                if (!_event.CaseParticipants.Any(x => x.UserId == cred || (x.AccessToken == null ? false : x.AccessToken == cred)))
                {
                    throw new BusinessException("Грешка");
                }

                return OperationResult<CaseEventViewModel>.Success(_event);
            }
            catch (Exception e)
            {
                return OperationResult<CaseEventViewModel>.Exception(e);
            }
        }

        /// <summary>
        /// The confirm event participating.
        /// </summary>
        /// <param name="eventGuid">
        /// The event guid.
        /// </param>
        /// <param name="cred">
        /// The cred.
        /// </param>
        /// <returns>
        /// The <see cref="OperationResult{T}"/>.
        /// </returns>
        public async Task<OperationResult<CaseEventViewModel>> ConfirmEventParticipating(Guid eventGuid, Guid cred)
        {
            try
            {
                // Third-person rows are included so access tokens can be matched without extra
                // queries; an event with no participants is refused.
                var eventParticipants = this.db.tbl_CaseEventParticipant
                    .Where(x => x.CaseEventGUID == eventGuid)
                    .Include(x => x.tbl_CaseThirdPerson)
                    .ToList();
                if (eventParticipants.Count() == 0)
                {
                    throw new BusinessException("Something went wrong");
                }

                // True means a registered user matching the signed-in user, false means a
                // third-person token, and null means neither.
                var determineCred = this.DetermineCretentials(cred);

                if (determineCred == null)
                {
                    throw new BusinessException("Something went wrong");
                }

                tbl_CaseEventParticipant ep = null;
                if (determineCred == true)
                {
                    // A registered participant is found by their id. An answer that is already
                    // recorded cannot be changed: any non-null value returns an error.
                    ep = eventParticipants.FirstOrDefault(x => x.UserId == cred.ToString());
                    if (ep.IsParticipating != null)
                    {
                        return OperationResult<CaseEventViewModel>.Error("Грешка");
                    }

                    if (eventParticipants == null)
                    {
                        throw new BusinessException("Something went wrong");
                    }

                    ep.IsParticipating = true;
                }
                else if (determineCred == false)
                {
                    // Third persons are matched through the token on their linked third-person
                    // row; rows without one are filtered out first.
                    ep = eventParticipants.Where(x => x.tbl_CaseThirdPerson != null).FirstOrDefault(x => x.tbl_CaseThirdPerson.AccessToken == cred);
                    if (ep.IsParticipating != null)
                    {
                        return OperationResult<CaseEventViewModel>.Error("Грешка");
                    }
    
                    if (ep == null)
                    {
                        throw new BusinessException("Something went wrong");
                    }
                    ep.IsParticipating = true;

                }

                // The confirmation is saved before the all-confirmed check, so it stays recorded
                // even if the later mailing fails.
                this.db.SaveChanges();

                // When this confirmation makes every row true, all participants are mailed the
                // meeting details. Example: three rows where two were already true and this call
                // sets the third.
                if (eventParticipants.Where(x => x.IsParticipating == true).Count() == eventParticipants.Count())
                {
                    // The event is reloaded as a form model so GetParticipantsContent can build
                    // links from its participant and third-person lists.
                    CaseEventFormModel invData = this.db.tbl_CaseEvent.Where(x => x.GUID == eventGuid)
                        .Include(x => x.tbl_CaseEventParticipant).ToList().Select(x => this._mapper.Map<CaseEventFormModel>(x)).FirstOrDefault();
                    // Only video and audio calls get a room URL; for other types `url` stays null,
                    // and the links consist of the query string alone.
                    string url = null;
                    if (invData.TypeGUID == BussinessNomenclatures.eCaseEventType.VideoCall)
                    {
                        url = this.GenerateUrlAction("VideoCall", "Event", "MediationCaseEvent");
                    }

                    if (invData.TypeGUID == BussinessNomenclatures.eCaseEventType.AudioCall)
                    {
                        url = this.GenerateUrlAction("AudioCall", "Event", "MediationCaseEvent");
                    }

                    var participants = this.GetParticipantsContent(invData, invData.GUID, url);

                    StringBuilder sb = new StringBuilder();
                    sb.Append("Здравейте,");
                    sb.AppendLine();
                    sb.AppendLine();
                    // StartDate is read with .Value because call events always have a start date,
                    // stored either from the form or from the current time in SaveCaseEvent.
                    sb.Append("Всички участници добавени в събитие \"" + invData.Description + "\" потвърдиха своето участие.");
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.Append(
                        "Събитието е насрочено за " +
                        invData.StartDate.Value.ToString("dd.MM.yyyyг. HH:mmч.") + ".");
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.Append("Стаята на Вашата среща може да достъпите чрез линка: ");
                    // The result of the send is not checked; the status update below runs whatever
                    // it returns.
                    await this._mailingService.SendEventEmailsStrB(sb, "Покана за разговор по медиация", participants, false);

                    var eventEntity = this.db.tbl_CaseEvent.FirstOrDefault(x => x.GUID == eventGuid);

                    // Document events keep their file-based status; all other types become
                    // Confirmed.
                    if (eventEntity.TypeGUID != BussinessNomenclatures.eCaseEventType.Document)
                    {
                        eventEntity.CaseEventStatusGUID = BussinessNomenclatures.eCaseEventStatus.Confirmed;
                    }

                   
                    this.db.SaveChanges();
                }

                return OperationResult<CaseEventViewModel>.Success("Вашето участие бе потвърдено успешно.");
            }
            catch (Exception e)
            {
                return OperationResult<CaseEventViewModel>.Exception(e);
            }
        }
        
        /// <summary>
        /// The reject event participating.
        /// </summary>
        /// <param name="eventGuid">
        /// The event guid.
        /// </param>
        /// <param name="cred">
        /// The cred.
        /// </param>
        /// <returns>
        /// The <see cref="OperationResult{T}"/>.
        /// </returns>
        public OperationResult<CaseEventViewModel> RejectEventParticipating(Guid eventGuid, Guid cred)
        {
            try
            {
                // Participants are loaded the same way as for confirmation, but without including
                // the third-person rows.
                var eventParticipants = this.db.tbl_CaseEventParticipant
                    .Where(x => x.CaseEventGUID == eventGuid).ToList();
                if (eventParticipants == null)
                {
                    throw new BusinessException("Something went wrong");
                }

                var determineCred = this.DetermineCretentials(cred);

                if (determineCred == null)
                {
                    throw new BusinessException("Something went wrong");
                }

                tbl_CaseEventParticipant ep = null;
                if (determineCred == true)
                {
                    // As with confirmation, only an unanswered row can be changed, here to false.
                    ep = eventParticipants.FirstOrDefault(x => x.UserId == cred.ToString());
                    if (ep.IsParticipating != null)
                    {
                        return OperationResult<CaseEventViewModel>.Error("Грешка");
                    }

                    if (eventParticipants == null)
                    {
                        throw new BusinessException("Something went wrong");
                    }

                    ep.IsParticipating = false;
                }
                else if (determineCred == false)
                {
                    ep = eventParticipants.Where(x => x.tbl_CaseThirdPerson != null).FirstOrDefault(x => x.tbl_CaseThirdPerson.AccessToken == cred);
                    if (ep.IsParticipating != null)
                    {
                        return OperationResult<CaseEventViewModel>.Error("Грешка");
                    }

                    if (ep == null)
                    {
                        throw new BusinessException("Something went wrong");
                    }

                    ep.IsParticipating = false;
                }

                // A single refusal marks a non-document event Rejected, whatever the other
                // participants answered.
                var eventEntity = this.db.tbl_CaseEvent.FirstOrDefault(x => x.GUID == eventGuid);

                if (eventEntity.TypeGUID != BussinessNomenclatures.eCaseEventType.Document)
                {
                    eventEntity.CaseEventStatusGUID = BussinessNomenclatures.eCaseEventStatus.Rejected;
                }
                
                this.db.SaveChanges();

                return OperationResult<CaseEventViewModel>.Success("Вашето участие бе отказано успешно.");
            }
            catch (Exception e)
            {
                return OperationResult<CaseEventViewModel>.Exception(e);
            }
        }

        /// <summary>
        /// The end event.
        /// </summary>
        /// <param name="eventGuid">
        /// The event guid.
        /// </param>
        /// <returns>
        /// The <see cref="OperationResult{T}"/>.
        /// </returns>
        public OperationResult<CaseEventViewModel> EndEvent(Guid eventGuid)
        {
            try
            {
                // Only the case's primary mediator may end an event, and the comparison uses the
                // mediator id resolved from the current user.
                var _event = this.db.tbl_CaseEvent.FirstOrDefault(x => x.GUID == eventGuid);
                var mediator = this._mediatorsService.GetMediatorByUser(CustomAppContext.Current.UserId);
                if (mediator != _event.tbl_Case.PrimaryMediatorGuid)
                {
                    throw new BusinessException("Нямате права за това действие");
                }
                // An event with an EndDate is already ended, so ending it twice is refused.
                if (_event.EndDate != null)
                {
                    throw new BusinessException("Събитието вече е прекратено");
                }

                // The end time is stored in UTC.
                _event.EndDate = DateTime.UtcNow;


                // Ending any event of the case sets the case status to ProcedureStarted.
                _event.tbl_Case.StatusGUID = BussinessNomenclatures.eCaseStatus.ProcedureStarted;
                if (_event.TypeGUID != BussinessNomenclatures.eCaseEventType.Document)
                {
                    _event.CaseEventStatusGUID = BussinessNomenclatures.eCaseEventStatus.Ended;
                }
               
                
                this.db.SaveChanges();
                
                // The result holds the event mapped after saving, with its new end date and
                // status.
                return OperationResult<CaseEventViewModel>.Success(this._mapper.Map<CaseEventViewModel>(_event), "Успешно прекратено събитие");
            }
            catch (Exception e)
            {
                return OperationResult<CaseEventViewModel>.Exception(e);
            }
        }
       
        /// <summary>
        /// The determine cretentials.
        /// </summary>
        /// <param name="cred">
        /// The cred.
        /// </param>
        /// <returns>
        /// The <see cref="bool?"/>.
        /// </returns>
        private bool? DetermineCretentials(Guid cred)
        {
            // An empty credential throws instead of returning null; callers catch it and return an
            // exception result.
            if (cred == Guid.Empty)
            {
                throw new BusinessException("Invalid credentials");
            }

            // A credential counts as a registered user only when it equals the signed-in user's id
            // and some participant row of any event carries that id. The lookup for the specific
            // event happens in the caller.
            var isEventParticipant = cred.ToString() == CustomAppContext.Current.UserId && this.db.tbl_CaseEventParticipant.Any(x => x.UserId == cred.ToString());
            // A token counts as third-person when any third-person row holds it, for any case.
            var isThirdPersen = this.db.tbl_CaseThirdPerson.Any(x => x.AccessToken == cred);

            // The registered-user check takes priority over the token check when both match.
            if (isEventParticipant)
            {
                return true;
            }

            if (isThirdPersen)
            {
                return false;
            }

            return null;
        }

        /// <summary>
        /// The case participant list.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <param name="eventGuid">
        /// The event guid.
        /// </param>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <returns>
        /// The <see cref="T:Dictionary{string, string}"/>.
        /// </returns>
        public Dictionary<string, string> GetParticipantsContent(CaseEventFormModel model, Guid eventGuid, string url)
        {
            try
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                var _case = this.db.tbl_Case.FirstOrDefault(x => x.GUID == model.CaseGuid);


                #region Participants
                // Participants

                string link = null;
                // Each registered participant gets a link made of `url` plus query parameters for
                // case, event and `cred` set to their account id. The full link is the dictionary
                // key and the email address the value, so listing the same user twice makes Add
                // throw.
                foreach (var participant in model.CaseParticipants)
                {
                    var user = this._userManagementService.GetUserInfo(participant).ResultData;
                    link = "?caseGuid=" + model.CaseGuid + "&eventGuid=" + eventGuid + "&cred=" + user.Id;
                    dictionary.Add(url + link, user.Email);
                }

                #endregion

                #region Third Persons
                //Third Participants

                string tp = null;

                foreach (var participant in model.CaseThirdPerson)
                {
                    // Third persons get the same link shape with their access token as `cred`;
                    // those are the tokens GetEventData and DetermineCretentials accept.
                    tp = "?caseGuid=" + model.CaseGuid + "&eventGuid=" + eventGuid + "&cred=" + participant.AccessToken;

                    dictionary.Add(url + tp, participant.Email);
                }

                #endregion

                return dictionary;

            }
            catch (Exception)
            {
                // The bare throw passes the exception on with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Combines the scheme, host and port of the current request with the route path for the
        /// action in the given area. It depends on HttpContext.Current, so it works only while a
        /// request is being handled.
        /// </summary>
        public string GenerateUrlAction(string actionName, string controllerName, string areaName)
        {
            var absoluteUri = HttpContext.Current.Request.Url.GetLeftPart(System.UriPartial.Authority);
            var url = new UrlHelper(HttpContext.Current.Request.RequestContext);
            var result = url.Action(actionName, controllerName, new { area = areaName });

            var response = absoluteUri + result;

            return response;
        }

        /// <summary>
        /// Same checks as EndEvent: only the primary mediator may write notes, and only while the
        /// event has no EndDate.
        /// </summary>
        public OperationResult<CaseEventViewModel> SaveEventNotes(Guid eventGuid, string notes)
        {
            try
            {
                var _event = this.db.tbl_CaseEvent.FirstOrDefault(x => x.GUID == eventGuid);
                var mediator = this._mediatorsService.GetMediatorByUser(CustomAppContext.Current.UserId);
                if (mediator != _event.tbl_Case.PrimaryMediatorGuid)
                {
                    throw new BusinessException("Нямате права за това действие");
                }
                if (_event.EndDate != null)
                {
                    throw new BusinessException("Събитието вече е прекратено");
                }

                // The notes replace any earlier value rather than being appended to it.
                _event.EventNotes = notes;

                this.db.SaveChanges();

                return OperationResult<CaseEventViewModel>.Success(this._mapper.Map<CaseEventViewModel>(_event), "Успешно записани бележки");

            }
            catch (Exception e)
            {
                return OperationResult<CaseEventViewModel>.Exception(e);
            }
        }
    }
}
