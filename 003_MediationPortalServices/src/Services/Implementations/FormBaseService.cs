/*
 * Keeps application forms as XML in tbl_ApplicationForm and moves them through a status workflow,
 * with one service per form kind chosen by the FormBase subclass T. SaveForm sends new GUIDs to
 * CreateForm, which assigns an internal number and Draft status and links attachments. It sends
 * existing GUIDs to EditForm, which accepts only Draft forms and only from the applicant; staff
 * edit Registered forms through SaveFormChanges. PerformActionOnForm checks the current status for
 * each action, sets the next status, mails the applicant and logs the action. It then saves
 * everything in one SaveChanges and links or registers the form with the document registry through
 * IInternalSystemService. Database writes go through the shared context field db, and subclasses
 * supply validation and execution through the abstract members.
 */
using AutoMapper;
using DocumentFormat.OpenXml.Bibliography;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.ExportModels;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.InternalSystem;
using MediationPortal.Services.Models.MediatorModels;
using MediationPortal.Services.PaymentServices.Intefraces;
using MediationPortal.Services.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Configuration;

namespace MediationPortal.Services.Services.Implementations
{
    /// <summary>
    /// T selects the form kind: many methods compare typeof(T) with the six concrete form classes
    /// and map it to a form-type GUID. For a T outside those six, CreateForm sets no form type,
    /// GetInternalNumber returns null and the type checks in FormExist, EditForm and
    /// SaveFormChanges pass nothing through.
    /// </summary>
    public abstract class FormBaseService<T> where T : FormBase
    {
        #region Constants

        /// <summary>
        /// CreateForm counts the current user's forms in Draft, Registered or ForCorrection status
        /// and refuses to create another once that count is greater than this value.
        /// </summary>
        internal const int MAX_OPENED_APPLICATIONS_PER_USER = 100;

        #endregion Constants

        #region Fields

        /// <summary>
        /// One context serves every method of an instance, so changes staged in one step (status,
        /// counters, attachment rows) are committed together by whichever SaveChanges runs next on
        /// it.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;
        private readonly IAttachedDocumentService _attachedDocumentService;
        private readonly IMailingService _mailingService;
        private readonly IPaymentService _paymentService;
        private readonly IInternalSystemService _internalSystemService;
        private readonly IUserManagementService _userManagementService;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Leaves every dependency null, so any member that reaches db, the mapper or a service
        /// fails with a NullReferenceException on an instance built this way.
        /// </summary>
        public FormBaseService()
        {
        }

        public FormBaseService(MediationPortalEntitiesLoggable database, IMapper mapper, IAttachedDocumentService attachedDocumentService,
            IMailingService mailingService, IPaymentService paymentService, IInternalSystemService internalSystemService, IUserManagementService userManagementService)
        {
            db = database;
            _mapper = mapper;
            _attachedDocumentService = attachedDocumentService;
            _mailingService = mailingService;
            _paymentService = paymentService;
            _internalSystemService = internalSystemService;
            _userManagementService = userManagementService;
        }

        #endregion Constructors

        #region General

        /// <summary>
        /// Implemented per form type; SaveForm calls it before choosing between CreateForm and
        /// EditForm.
        /// </summary>
        internal abstract bool CheckFormIntegrity(T form);

        /// <summary>
        /// Takes only the form GUID. Callers that want new content checked first place it on the
        /// tracked entity, as SaveFormChanges does. Every caller treats any result type other than
        /// Success as a stop and returns that result unchanged.
        /// </summary>
        internal abstract OperationResult<T> ValidateForm(Guid formGuid);

        /// <summary>
        /// Called by PerformActionOnForm for the Execution action after the status is set to
        /// Executed and before SaveChanges. Its returned string becomes the message shown to the
        /// user.
        /// </summary>
        internal abstract string ExecuteForm(Guid formGuid);

        /// <summary>
        /// Called by PerformActionOnForm for the ExecuteRemoving action after the status is set to
        /// Executed and before SaveChanges. Its returned string becomes the result message.
        /// </summary>
        internal abstract string ExecuteRemoveForm(Guid formGuid);

        /// <summary>
        /// Rebuilds T from the stored XML and then overwrites its metadata with the row's columns,
        /// and also follows the correction chain in both directions. An unknown GUID gives an Error
        /// result. Any exception, including the type mismatch FormExist throws, comes back as an
        /// Exception result.
        /// </summary>
        public OperationResult<T> GetForm(Guid id)
        {
            try
            {
                // FormExist throws when the GUID belongs to another form type, and the catch below
                // turns that into an Exception result.
                if (!FormExist(id))
                {
                    return OperationResult<T>.Error("Формата не съществува");
                }

                tbl_ApplicationForm form = db.tbl_ApplicationForm.Where(x => x.GUID == id).FirstOrDefault();
                T formContent = new XMLHelper().DeserializeXML<T>(form.FormXML);
                // Status, numbers and applicant are taken from the row, not the XML, because
                // PerformActionOnForm and the registry methods update only the columns without
                // rewriting FormXML.
                formContent.GUID = id;
                formContent.FormStatusGUID = form.FormStatusGUID;
                // Find looks up the status nomenclature by GUID. A status without a nomenclature
                // row makes Find return null, and reading Name then throws, which is reported as
                // an Exception result.
                formContent.FormStatusName = this.db.nom_ApplicationFormStatus.Find(form.FormStatusGUID).Name;
                formContent.IncomingNumber = form.IncomingNumber;
                formContent.InternalNumber = form.InternalNumber;
                formContent.ApplicantUserId = form.ApplicantUserId;
                formContent.CorrectiveToApplicationFormGUID = form.CorrectiveToApplicationFormGUID;

                // Backward link: this form corrects an earlier one, and the earlier form's
                // internal number is exposed for display.
                if (form.CorrectiveToApplicationFormGUID != null)
                {
                    tbl_ApplicationForm firstForm = db.tbl_ApplicationForm.Where(x => x.GUID == form.CorrectiveToApplicationFormGUID).FirstOrDefault();
                    formContent.CorrectiveToApplicationFormInternalNumber = firstForm.InternalNumber;
                }

                // Forward link: a row whose CorrectiveToApplicationFormGUID points here is the
                // correction of this form. CancelProcedure relies on CorrectingApplicationGUID
                // staying null when no such row exists.
                tbl_ApplicationForm correctingForm = db.tbl_ApplicationForm.Where(x => x.CorrectiveToApplicationFormGUID == id).FirstOrDefault();
                if (correctingForm != null)
                {
                    formContent.CorrectingApplicationGUID = correctingForm.GUID;
                }

                return OperationResult<T>.Success(formContent);
            }
            catch (Exception ex)
            {
                return OperationResult<T>.Exception(ex);
            }
        }

        /// <summary>
        /// Looks the revision up by ApplicationFormRevisionGUID, which SaveFormRevision fills with
        /// the form's own GUID, not by the revision row's key. With several revisions for one form,
        /// FirstOrDefault takes one without any ordering. With none, formRevision is null and the
        /// resulting exception is returned as an Exception result.
        /// </summary>
        public OperationResult<T> GetFormRevision(Guid id)
        {
            try
            {
                tbl_ApplicationFormRevision formRevision = db.tbl_ApplicationFormRevision.Where(x => x.ApplicationFormRevisionGUID == id).FirstOrDefault();

                return OperationResult<T>.Success(new XMLHelper().DeserializeXML<T>(formRevision.PreviousFormXML));
            }
            catch (Exception ex)
            {
                return OperationResult<T>.Exception(ex);
            }
        }

        /// <summary>
        /// Creates new or modifies an existing application form
        /// </summary>
        /// <param name="form">Contains all information that will be saved to the database.</param>
        /// <returns></returns>
        public OperationResult<T> SaveForm(T form)
        {
            // The branch depends only on whether a row with form.GUID exists, so callers must set
            // the GUID before saving: CreateForm uses it as the new row's key. Exceptions from
            // either path are returned as an Exception result.
            try
            {
                CheckFormIntegrity(form);

                bool isExisting = FormExist(form.GUID);

                if (isExisting)
                {
                    return EditForm(form);
                }

                return CreateForm(form);
            }
            catch (Exception ex)
            {
                return OperationResult<T>.Exception(ex);
            }
        }

        /// <summary>
        /// Edits an existing form that is in status Registered
        /// </summary>
        /// <returns></returns>
        public OperationResult<T> SaveFormChanges(T formContent)
        {
            try
            {
                // Find returns null for an unknown GUID, and the type checks below then throw a
                // NullReferenceException, which is reported as an Exception result.
                tbl_ApplicationForm currForm = db.tbl_ApplicationForm.Find(formContent.GUID);

                // Each typed service may change only rows of its own form type. The six checks
                // throw before anything on the entity is touched.
                if (typeof(T) == typeof(RegisterMediatorForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
                {
                    throw new BusinessException("This form is not of type Register Mediator");
                }

                if (typeof(T) == typeof(ModifyMediatorForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm)
                {
                    throw new BusinessException("This form is not of type Modify Mediator");
                }
                if (typeof(T) == typeof(CancelMediatorForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm)
                {
                    throw new BusinessException("This form is not of type Remove Mediator");
                }
                if (typeof(T) == typeof(RegisterOrganizationForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                {
                    throw new BusinessException("This form is not of type Register Organization");
                }

                if (typeof(T) == typeof(ModifyOrganizationForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
                {
                    throw new BusinessException("This form is not of type Modify Organization");
                }

                if (typeof(T) == typeof(CancelOrganizationForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
                {
                    throw new BusinessException("This form is not of type Remove Organization");
                }

                // SaveFormChanges is the staff path for editing forms in Registered status; drafts
                // are changed through SaveForm and EditForm. ValidateForm runs against the new XML
                // before it is saved.
                if (currForm.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Registered)
                {
                    throw new BusinessException("This form cannot be edited");
                }

                // The previous XML is kept so the tracked entity can be restored if validation
                // fails. Without the restore, the next SaveChanges on this shared context would
                // store the rejected content.
                string previousFormXML = currForm.FormXML;
                currForm.FormXML = SerializeFormContent(formContent);
                // Validation runs after the new XML is on the tracked entity, so it sees the
                // content the staff member just submitted rather than the stored version.
                OperationResult<T> validateForm = ValidateForm(formContent.GUID.Value);
                if (validateForm.Type != ResultType.Success)
                {
                    currForm.FormXML = previousFormXML;
                    return validateForm;
                }

                // Only the XML and the modified date change here. The form stays Registered, its
                // attachments are not synced and no log entry is written, unlike EditForm.
                currForm.DateLastModified = DateTime.UtcNow;
                db.SaveChanges();

                return OperationResult<T>.Success();
            }
            catch (Exception ex)
            {
                return OperationResult<T>.Exception(ex);
            }
        }

        /// <summary>
        /// Saves revision for a given form
        /// </summary>
        /// <returns></returns>
        public OperationResult<T> SaveFormRevision(Guid gUID)
        {
            try
            {
                // Snapshots the form as GetForm returns it, with the metadata taken from the row,
                // and stores it re-serialized as PreviousFormXML.
                T formContent = GetForm(gUID).ResultData;

                // ApplicationFormRevisionGUID holds the form's GUID, the key GetFormRevision
                // searches by, while GUID is a new key for the revision row itself. UserId and the
                // UTC Timestamp record who took the snapshot and when.
                tbl_ApplicationFormRevision formRevision = new tbl_ApplicationFormRevision
                {
                    GUID = Guid.NewGuid(),
                    ApplicationFormRevisionGUID = formContent.GUID.Value,
                    PreviousFormXML = SerializeFormContent(formContent),
                    UserId = CustomAppContext.Current.UserId,
                    Timestamp = DateTime.UtcNow
                };

                this.db.tbl_ApplicationFormRevision.Add(formRevision);
                db.SaveChanges();

                return OperationResult<T>.Success();
            }
            catch (Exception ex)
            {
                return OperationResult<T>.Exception(ex);
            }
        }

        /// <summary>
        /// Builds and saves a new Draft row from formContent for the current user, with the form
        /// type taken from T and a fresh internal number. correctingToFormGuid is passed by
        /// CreateCorrectingForm and links the new row to the form it corrects. Exceptions propagate
        /// to the caller.
        /// </summary>
        internal OperationResult<T> CreateForm(T formContent, Guid? correctingToFormGuid = null)
        {
            // The count covers only the current user's forms that are still open: Draft,
            // Registered or ForCorrection.
            int openedApplications = db.tbl_ApplicationForm.Where(x => x.ApplicantUserId == CustomAppContext.Current.UserId)
                                                           .Where(x => x.FormStatusGUID == BussinessNomenclatures.eApplicationFormStatus.Draft || x.FormStatusGUID == BussinessNomenclatures.eApplicationFormStatus.Registered || x.FormStatusGUID == BussinessNomenclatures.eApplicationFormStatus.ForCorrection)
                                                           .Count();

            if (openedApplications > MAX_OPENED_APPLICATIONS_PER_USER)
            {
                throw new BusinessException("Превишили сте максималния брой на отворени (създадени, но незавършени) заявления");
            }
            // RoleId is a string compared case-insensitively with the text of the User role. Any
            // other role counts as staff, and staff must supply the registry incoming number
            // unless the form arrives with status RemovingMediator. That status is reset to Draft
            // in formContent, so the serialized XML carries Draft.
            UserInfo currentUser = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;
            if (currentUser.RoleId.ToLower() != BussinessNomenclatures.eUserRoles.User.ToString().ToLower())
            {
                if (formContent.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.RemovingMediator)
                {
                    if (String.IsNullOrEmpty(formContent.IncomingNumber))
                    {
                        throw new BusinessException("Моля въведете входящ номер от деловодната система");
                    }
                }
                else
                {
                    formContent.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.Draft;

                }
            }
           
            // IncomingNumber starts as null and is copied only for staff, so a value an applicant
            // with the User role sends is not stored. A correction replaces it below with the
            // original form's number.
            tbl_ApplicationForm form = new tbl_ApplicationForm()
            {
                GUID = (Guid)formContent.GUID,
                IncomingNumber = null,
            };
            if (currentUser.RoleId.ToLower() != BussinessNomenclatures.eUserRoles.User.ToString().ToLower())
            {
                form.IncomingNumber = formContent.IncomingNumber;
            }
            form.ApplicantUserId = CustomAppContext.Current.UserId;


            form.DateCreated = DateTime.UtcNow;
            // Every new row starts as Draft whatever status formContent carries.
            // PerformActionOnForm moves it on from there.
            form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.Draft;
            form.FormXML = SerializeFormContent(formContent);

            // GetInternalNumber increments a counter row tracked by this context. That increment
            // is committed by the SaveChanges below together with the new form.
            form.InternalNumber = GetInternalNumber();

            // The form type comes from T alone. Each service can therefore create rows only of its
            // own kind, and FormExist and EditForm later enforce the same mapping.
            if (typeof(T) == typeof(RegisterMediatorForm))
            {
                form.FormTypeGUID = BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm;
            }
            if (typeof(T) == typeof(ModifyMediatorForm))
            {
                form.FormTypeGUID = BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm;
            }
            if (typeof(T) == typeof(CancelMediatorForm))
            {
                form.FormTypeGUID = BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm;
            }
            if (typeof(T) == typeof(RegisterOrganizationForm))
            {
                form.FormTypeGUID = BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm;
            }
            if (typeof(T) == typeof(ModifyOrganizationForm))
            {
                form.FormTypeGUID = BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm;
            }
            if (typeof(T) == typeof(CancelOrganizationForm))
            {
                form.FormTypeGUID = BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm;
            }

            form.CorrectiveToApplicationFormGUID = correctingToFormGuid;
            // A correction inherits IncomingNumber and IncomingRegisterNumber from the form it
            // corrects. Both registry methods skip forms whose IncomingRegisterNumber is already
            // set, so the correction stays on the original's registry document instead of creating
            // a new one.
            if (correctingToFormGuid != null)
            {
                tbl_ApplicationForm correctiveToForm = db.tbl_ApplicationForm.Where(x => x.GUID == correctingToFormGuid).FirstOrDefault();
                form.IncomingNumber = correctiveToForm.IncomingNumber;
                form.IncomingRegisterNumber = correctiveToForm.IncomingRegisterNumber;
            }

            // Each attachment is linked by its document GUID. The document rows must already
            // exist, and a document with a null GUID makes the cast throw before anything is
            // saved.
            foreach (AttachedDocument document in formContent.Documents)
            {
                tbl_ApplicationFormAttachment formAttachment = new tbl_ApplicationFormAttachment();
                formAttachment.ApplicationFormGUID = form.GUID;
                formAttachment.GUID = Guid.NewGuid();
                formAttachment.AttachedDocumentGUID = (Guid)document.GUID;

                db.tbl_ApplicationFormAttachment.Add(formAttachment);
            }

            this.db.tbl_ApplicationForm.Add(form);
            db.SaveChanges();

            // The returned content carries the assigned number so the caller can show it. The
            // success message wraps that number in HTML bold tags.
            formContent.InternalNumber = form.InternalNumber;

            return OperationResult<T>.Success(formContent, "Заявлението е запазено под номер <b>" + formContent.InternalNumber + "</b>");
        }

        /// <summary>
        /// Called only from SaveForm, after FormExist has confirmed the row. It overwrites a Draft
        /// form's XML, syncs its attachment links and writes a Save log entry. Only the applicant
        /// may do this, and all changes are committed by one SaveChanges.
        /// </summary>
        private OperationResult<T> EditForm(T formContent)
        {
            tbl_ApplicationForm currForm = db.tbl_ApplicationForm.Find(formContent.GUID);


            if (typeof(T) == typeof(RegisterMediatorForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
            {
                throw new BusinessException("This form is not of type Register Mediator");
            }

            if (typeof(T) == typeof(ModifyMediatorForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm)
            {
                throw new BusinessException("This form is not of type Modify Mediator");
            }
            if (typeof(T) == typeof(CancelMediatorForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm)
            {
                throw new BusinessException("This form is not of type Remove Mediator");
            }
            if (typeof(T) == typeof(RegisterOrganizationForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
            {
                throw new BusinessException("This form is not of type Register Organization");
            }

            if (typeof(T) == typeof(ModifyOrganizationForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
            {
                throw new BusinessException("This form is not of type Modify Organization");
            }

            if (typeof(T) == typeof(CancelOrganizationForm) && currForm.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
            {
                throw new BusinessException("This form is not of type Remove Organization");
            }


            // Drafts are the only forms applicants may change. Registered forms go through
            // SaveFormChanges, and the later statuses are set by PerformActionOnForm.
            if (currForm.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Draft)
            {
                throw new BusinessException("This form cannot be edited");
            }

            // Ownership is checked against the applicant stored on the row, so another user's
            // Draft cannot be overwritten even when its GUID is known.
            if (currForm.ApplicantUserId != CustomAppContext.Current.UserId)
            {
                throw new BusinessException("Вие не сте подател на това заявление!");
            }

            currForm.FormXML = SerializeFormContent(formContent);
            currForm.DateLastModified = DateTime.UtcNow;
            // UpdateAttachedFiles only stages its inserts and deletes. The SaveChanges below
            // commits them in one step with the new XML and the log entry.
            UpdateAttachedFiles((Guid)formContent.GUID, formContent.Documents);



            // The log entry records a Save action with no message. These entries appear in
            // GetApplicationFormLog together with the workflow actions.
            log_ApplicationFormLog log = new log_ApplicationFormLog();
            log.ApplicationFormGUID = currForm.GUID;
            log.Timestamp = DateTime.UtcNow;
            log.GUID = Guid.NewGuid();
            log.ActionTypeGUID = BussinessNomenclatures.eApplicationFormActionType.Save;
            log.Message = null;
            log.UserGUID = CustomAppContext.Current.UserId;

            db.log_ApplicationFormLog.Add(log);
            db.SaveChanges();

            return OperationResult<T>.Success(formContent, "Промените са запазени.");
        }

        #endregion General

        #region Internal

        /// <summary>
        /// Every write of FormXML and every revision snapshot goes through here. The serialized XML
        /// is passed through RemoveXMLProlog before it is returned.
        /// </summary>
        internal string SerializeFormContent(T formContent)
        {
            return new XMLHelper().RemoveXMLProlog(new XMLHelper().SerializeToXML(formContent));
        }

        /// <summary>
        /// Returns false when no row has the GUID, and true when one exists with T's form type. It
        /// throws BusinessException when the row exists with another type, so no caller can read or
        /// change a form through the wrong typed service. A null GUID matches no row.
        /// </summary>
        internal bool FormExist(Guid? gUID)
        {
            try
            {
                tbl_ApplicationForm form = db.tbl_ApplicationForm.Where(x => x.GUID == gUID).FirstOrDefault();
                if (form != null)
                {
                    if (typeof(T) == typeof(RegisterMediatorForm) && form.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
                    {
                        throw new BusinessException("This form is not of type Register Mediator");
                    }

                    if (typeof(T) == typeof(RegisterOrganizationForm) && form.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                    {
                        throw new BusinessException("This form is not of type Register Organization");
                    }

                    if (typeof(T) == typeof(ModifyMediatorForm) && form.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm)
                    {
                        throw new BusinessException("This form is not of type Modify Mediator");
                    }
                    if (typeof(T) == typeof(ModifyOrganizationForm) && form.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
                    {
                        throw new BusinessException("This form is not of type Modify Organization");
                    }
                    if (typeof(T) == typeof(CancelMediatorForm) && form.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm)
                    {
                        throw new BusinessException("This form is not of type Cancel Mediator");
                    }
                    if (typeof(T) == typeof(CancelOrganizationForm) && form.FormTypeGUID != BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
                    {
                        throw new BusinessException("This form is not of type Cancel Organization");
                    }

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists the attachment types configured for T's form type together with their Mandatory
        /// flag. The first ToList ends the database query, so the projection that reads the
        /// nom_AttachedDocumentType navigation for each row runs in memory.
        /// </summary>
        public OperationResult<List<AttachedDocumentType>> GetRequiredFormAttachmentTypes()
        {
            Guid formTypeGUID = Guid.Empty;

            if (typeof(T) == typeof(RegisterMediatorForm))
            {
                formTypeGUID = BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm;
            }
            if (typeof(T) == typeof(ModifyMediatorForm))
            {
                formTypeGUID = BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm;
            }
            if (typeof(T) == typeof(CancelMediatorForm))
            {
                formTypeGUID = BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm;
            }
            if (typeof(T) == typeof(RegisterOrganizationForm))
            {
                formTypeGUID = BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm;
            }

            if (typeof(T) == typeof(ModifyOrganizationForm))
            {
                formTypeGUID = BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm;
            }
            if (typeof(T) == typeof(CancelOrganizationForm))
            {
                formTypeGUID = BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm;
            }
            List<AttachedDocumentType> attachedDocumentsType = db.tbl_RequiredFormAttachmentType.Where(x => x.FormTypeGUID == formTypeGUID).ToList()
                                                                                                .Select(x => new AttachedDocumentType()
                                                                                                {
                                                                                                    AttachedDocumentTypeGUID = x.AttachedDocumentTypeGUID,
                                                                                                    AttachmentTypeName = x.nom_AttachedDocumentType.Name,
                                                                                                    Mandatory = x.Mandatory
                                                                                                })
                                                                                                .ToList();
            return OperationResult<List<AttachedDocumentType>>.Success(attachedDocumentsType);
        }

        /// <summary>
        /// Makes the form's stored links match formAttachments and only stages the changes; the
        /// caller saves. Example: with stored links A and B and incoming documents A (type changed)
        /// and C, document A gets its new type, C gets a link row, and B loses its link together
        /// with its document and content rows.
        /// </summary>
        internal void UpdateAttachedFiles(Guid formGuid, List<AttachedDocument> formAttachments)
        {
            tbl_ApplicationForm currForm = db.tbl_ApplicationForm.Find(formGuid);

            foreach (AttachedDocument currDoc in formAttachments)
            {
                // The match is made through the form's navigation collection, which holds the
                // links already tracked or loaded for this form.
                tbl_ApplicationFormAttachment oldDocInfo = currForm.tbl_ApplicationFormAttachment.FirstOrDefault(x => x.AttachedDocumentGUID == currDoc.GUID);
                if (oldDocInfo == null)
                {
                    // A GUID with no existing link gets a new link row. The cast throws for a
                    // document without a GUID.
                    tbl_ApplicationFormAttachment attacheHemntdDoc = new tbl_ApplicationFormAttachment();
                    attacheHemntdDoc.GUID = Guid.NewGuid();
                    attacheHemntdDoc.ApplicationFormGUID = currForm.GUID;
                    attacheHemntdDoc.AttachedDocumentGUID = (Guid)currDoc.GUID;
                    db.tbl_ApplicationFormAttachment.Add(attacheHemntdDoc);
                }
                else
                {
                    // Only the document type can be updated for a known document, and it is
                    // written to the tbl_AttachedDocument row itself, not to the link.
                    if (oldDocInfo.tbl_AttachedDocument.AttachedDocumentTypeGUID != currDoc.AttachedDocumentTypeGUID)
                    {
                        db.tbl_AttachedDocument.FirstOrDefault(x => x.GUID == currDoc.GUID).AttachedDocumentTypeGUID = currDoc.AttachedDocumentTypeGUID;
                    }
                }
            }

            // ToList copies the links first, because removing link rows while enumerating the live
            // navigation collection would change that collection during the loop.
            foreach (tbl_ApplicationFormAttachment oldDoc in currForm.tbl_ApplicationFormAttachment.ToList())
            {
                // A link is kept whenever its document GUID appears in formAttachments, so the
                // links added in the first loop always survive this pass.
                if (!formAttachments.Any(x => x.GUID == oldDoc.AttachedDocumentGUID))
                {
                    // Removal deletes the document and its content row, both keyed by the document
                    // GUID, not just the link. A document shared with another form would disappear
                    // for that form too.
                    db.tbl_AttachedDocument.Remove(db.tbl_AttachedDocument.Find(oldDoc.AttachedDocumentGUID));
                    db.tbl_AttachedDocumentContent.Remove(db.tbl_AttachedDocumentContent.Find(oldDoc.AttachedDocumentGUID));
                    db.tbl_ApplicationFormAttachment.Remove(db.tbl_ApplicationFormAttachment.Find(oldDoc.GUID));
                }
            }
        }

        #endregion Internal

        #region Workflow

        /// <summary>
        /// Acts as the status machine: each action GUID is allowed only from certain statuses,
        /// moves the form to one new status, and some actions also require actionMessage. Failed
        /// status or ownership checks throw BusinessException and come back as an Exception result.
        /// A missing message or failed validation returns early, before SaveChanges. After the
        /// branch, one log row is saved, the registry step runs, and the reloaded form is returned
        /// with a combined message.
        /// </summary>
        public async Task<OperationResult<T>> PerformActionOnForm(Guid formGuid, Guid action, string actionMessage = null, string url = null)
        {
            try
            {
                if (!FormExist(formGuid))
                {
                    return OperationResult<T>.Error("Формата не съществува");
                }

                tbl_ApplicationForm form = db.tbl_ApplicationForm.Find(formGuid);
                // The recipient address comes from the contact data in the form's XML, read
                // through GetApplicantEmail, not from the user account.
                string applicantEmail = GetApplicantEmail(form);

                // Saving has its own path through SaveForm, which also handles attachments, so
                // this method refuses the Save action outright.
                if (action == BussinessNomenclatures.eApplicationFormActionType.Save)
                {
                    throw new BusinessException("Save should be handled in SaveForm() method");
                }

                string resultMsg;
                // PendingPayment: the applicant submits their own Draft. Validation must pass
                // before anything changes.
                if (action == BussinessNomenclatures.eApplicationFormActionType.PendingPayment)
                {
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Draft)
                    {
                        throw new BusinessException("The Form should be a draft in order to register it");
                    }

                    if (form.ApplicantUserId != CustomAppContext.Current.UserId)
                    {
                        throw new BusinessException("Вие не сте подател на това заявление!");
                    }

                    OperationResult<T> validateForm = ValidateForm(formGuid);
                    if (validateForm.Type != ResultType.Success)
                    {
                        return validateForm;
                    }

                    // Only the two registration form types create a payment request. Modify and
                    // remove forms move to PendingPayment without one.
                    if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm || form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                    {

                        string accessCode = _paymentService.GeneratePaymentRequest(form.GUID);

                        if (accessCode != null)
                        {
                            var accessCodeResult = _paymentService.GetAccessCode(accessCode, form.GUID);
                        }
                    }

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.PendingPayment;

                    var user = db.AspNetUsers.Where(x => x.Id == CustomAppContext.Current.UserId).FirstOrDefault();
                    var userInfo = _mapper.Map<UserInfo>(user);
                    // Only callers with the User role get the pending-payment email. Guid.Parse
                    // throws here if RoleId is not GUID text. The template is chosen by form type,
                    // and %%NUMBER%% is replaced by the internal number.
                    if (Guid.Parse(userInfo.RoleId) == BussinessNomenclatures.eUserRoles.User)
                    {
                        await this._mailingService.SendEmail(BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Body.PendingPayment.Replace("%%NUMBER%%", form.InternalNumber), BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Title.PendingPayment, new List<string>() { applicantEmail }, false, false);
                    }

                    resultMsg = "Заявлението е подадено и се очаква плащане";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.Register)
                {
                    // Register is accepted from Draft or from PendingPayment. Someone other than
                    // the applicant may register only with the Administrator or EmployeeRegister
                    // role, compared case-insensitively as text.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Draft && form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.PendingPayment)
                    {
                        throw new BusinessException("The Form should be a draft in order to register it");
                    }


                    var user = db.AspNetUsers.Where(x => x.Id == CustomAppContext.Current.UserId).FirstOrDefault();
                    var userInfo = _mapper.Map<UserInfo>(user);

                    if (form.ApplicantUserId != CustomAppContext.Current.UserId)
                    {

                        if ((userInfo.RoleId.ToLower() != BussinessNomenclatures.eUserRoles.Administrator.ToString().ToLower()) 
                        && (userInfo.RoleId.ToLower() != BussinessNomenclatures.eUserRoles.EmployeeRegister.ToString().ToLower()))
                        {
                            throw new BusinessException("Вие не сте подател на това заявление!");
                        }
                    }

                    // Validation runs again at registration because the form may have been edited
                    // as a Draft after an earlier check.
                    OperationResult<T> validateForm = ValidateForm(formGuid);
                    if (validateForm.Type != ResultType.Success)
                    {
                        return validateForm;
                    }

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.Registered;

                    await this._mailingService.SendEmail(BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Body.Registered.Replace("%%NUMBER%%", form.InternalNumber), BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Title.Registered, new List<string>() { applicantEmail }, false, false);
                    // This message is built before the registry step below, so it shows the
                    // incoming number held at this moment. For staff that step may still replace
                    // IncomingNumber with the registry's number.
                    resultMsg = "Заявлението е регистрирано с вх.номер: <b>" + form.IncomingNumber + "</b>";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingForm)
                {
                    // RequestCorrectingForm: Registered changes to ForCorrection. The instructions
                    // for the applicant are required and are stored as the log message.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Registered)
                    {
                        throw new BusinessException("The Form should be in status Registered in order to Request a correction");
                    }

                    if (String.IsNullOrEmpty(actionMessage))
                    {
                        return OperationResult<T>.Error("Въведете какви са нужните коригиращи действия от страна на заявителя.");
                    }

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.ForCorrection;

                    await this._mailingService.SendEmail(BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Body.RequestCorrectingForm.Replace("%%NUMBER%%", form.InternalNumber), BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Title.RequestCorrectingForm, new List<string>() { applicantEmail }, false, false);
                    resultMsg = "Поискано е коригиращо заявление";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.Remove)
                {
                    // Remove is accepted from any status. It sets RemovingMediator, requires a
                    // reason, and sends no email.
                    if (String.IsNullOrEmpty(actionMessage))
                    {
                        return OperationResult<T>.Error("Въведете основание за заличаване на Медиатор");
                    }

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.RemovingMediator;

                    resultMsg = "Заявлението за заличаване е регистрирано.";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingFormWithModification)
                {
                    // Same transition as RequestCorrectingForm, Registered to ForCorrection, but
                    // it logs a different action and sends a different template.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Registered)
                    {
                        throw new BusinessException("The Form should be in status Registered in order to Request a correction");
                    }
                    if (String.IsNullOrEmpty(actionMessage))
                    {
                        return OperationResult<T>.Error("Въведете причина за корекция на заявление");
                    }
                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.ForCorrection;

                    await this._mailingService.SendEmail(BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Body.RequestCorrectingFormWithModification.Replace("%%NUMBER%%", form.InternalNumber), BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Title.RequestCorrectingFormWithModification, new List<string>() { applicantEmail }, false, false);
                    resultMsg = "Поискано е коригиращо заявление и са направени промени от Служител";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.CreateCorrectingForm)
                {
                    // CreateCorrectingForm: only the applicant of a ForCorrection form may do
                    // this. The copy is created and saved first by its own SaveChanges, and only
                    // then is this form marked Corrected, which is committed by the SaveChanges
                    // after the branches.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.ForCorrection)
                    {
                        throw new BusinessException("The Form should be in status ForCorrection in order to Create Correcting Form");
                    }
                    if (form.ApplicantUserId != CustomAppContext.Current.UserId)
                    {
                        throw new BusinessException("The applicant user is different from the current one. Can't initiate correcting form");
                    }

                    this.CreateCorrectingForm(form.GUID);

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.Corrected;
                    tbl_ApplicationForm correctingForm = db.tbl_ApplicationForm.Where(x => x.CorrectiveToApplicationFormGUID == form.GUID).FirstOrDefault();

                    await this._mailingService.SendEmail(BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Body.CreateCorrectingForm.Replace("%%NUMBER%%", form.InternalNumber), BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Title.CreateCorrectingForm, new List<string>() { applicantEmail }, false, false);
                    resultMsg = "Създадено е коригиращо заявление";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.EmployeeApproval)
                {
                    // EmployeeApproval: Registered changes to ApprovedByEmployee, and the
                    // applicant is mailed.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Registered)
                    {
                        throw new BusinessException("The Form should be in status Registered in order to Approval it by Employee");
                    }

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.ApprovedByEmployee;

                    await this._mailingService.SendEmail(BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Body.EmployeeApproval.Replace("%%NUMBER%%", form.InternalNumber), BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Title.EmployeeApproval, new List<string>() { applicantEmail }, false, false);
                    resultMsg = "Заявлението е отбелязано като одобрено от служител";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.EmployeeApprovalRemove)
                {
                    // EmployeeApprovalRemove continues the removal track: RemovingMediator changes
                    // to RemovingApprovedByEmployee, with no message required and no email sent.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.RemovingMediator)
                    {
                        throw new BusinessException("The Form should be in status Removed Mediator in order to Approval it by Employee");
                    }

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.RemovingApprovedByEmployee;

                    resultMsg = "Заявлението за заличаване е отбелязано като одобрено от служител";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.EmployeeApprovalWithModification)
                {
                    // Reaches the same ApprovedByEmployee status as EmployeeApproval, but requires
                    // a reason and sends the with-modification template.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Registered)
                    {
                        throw new BusinessException("The Form should be in status Registered in order to Approval it by Employee");
                    }
                    if (String.IsNullOrEmpty(actionMessage))
                    {
                        return OperationResult<T>.Error("Въведете причина за корекция на заявление");
                    }
                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.ApprovedByEmployee;

                    await this._mailingService.SendEmail(BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Body.EmployeeApprovalWithModification.Replace("%%NUMBER%%", form.InternalNumber), BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Title.EmployeeApprovalWithModification, new List<string>() { applicantEmail }, false, false);
                    resultMsg = "Заявлението е отбелязано като одобрено от служител и са направени промени от Служител";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval)
                {
                    // MinisterApproval: ApprovedByEmployee changes to ApprovedByMinister, and the
                    // minister's order number is required in actionMessage, which the log stores.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.ApprovedByEmployee)
                    {
                        throw new BusinessException("The Form should be in status ApprovedByEmployee in order to Approval it by Minister");
                    }

                    if (String.IsNullOrEmpty(actionMessage))
                    {
                        return OperationResult<T>.Error("Въведете номера на заповедта за одобрение от Министъра.");
                    }

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.ApprovedByMinister;

                    if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm || form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                    {
                        // For registration forms, the order number must not match the message of
                        // any earlier MinisterApproval log entry for any form, since the query has
                        // no form filter. Modify forms skip both this check and the email.
                        if (this.db.log_ApplicationFormLog.Where(x => x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval && x.Message == actionMessage).FirstOrDefault() != null)
                        {
                            return OperationResult<T>.Error("Въведената заповед на министър вече съществува в системата.");
                        }
                        await this._mailingService.SendEmail(BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Body.MinisterApproval.Replace("%%NUMBER%%", form.InternalNumber), BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Title.MinisterApproval, new List<string>() { applicantEmail }, false, false);
                    }
                    resultMsg = "Заявлението е отбелязано като одобрено от Министър";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.MinisterApprovalRemove)
                {
                    // MinisterApprovalRemove: RemovingApprovedByEmployee changes to
                    // RemovingApprovedByMinister. An order number is required, and no email is
                    // sent.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.RemovingApprovedByEmployee)
                    {
                        throw new BusinessException("The Form should be in status RemovingApprovedByEmployee in order to Approval it by Minister");
                    }

                    if (String.IsNullOrEmpty(actionMessage))
                    {
                        return OperationResult<T>.Error("Въведете номера на заповедта за одобрение от Министъра.");
                    }

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.RemovingApprovedByMinister;

                    resultMsg = "Заявлението за заличаване отбелязано като одобрено от Министър";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.MinisterRejection)
                {
                    // MinisterRejection is accepted from the same status as MinisterApproval,
                    // ApprovedByEmployee. It ends at RejectedByMinister, and the reason for
                    // refusal is required.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.ApprovedByEmployee)
                    {
                        throw new BusinessException("The Form should be in status ApprovedByEmployee in order to Approval it by Minister");
                    }

                    if (String.IsNullOrEmpty(actionMessage))
                    {
                        return OperationResult<T>.Error("Въведете каква е причината за отказ от страна на Министъра.");
                    }

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.RejectedByMinister;

                    await this._mailingService.SendEmail(BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Body.MinisterRejection.Replace("%%NUMBER%%", form.InternalNumber), BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Title.MinisterRejection, new List<string>() { applicantEmail }, false, false);

                    resultMsg = "Заявлението е отбелязано като отхвърлено от Министър";
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.Execution)
                {
                    // Execution: ApprovedByMinister changes to Executed, and the subclass applies
                    // the form through ExecuteForm. The string it returns is the result message.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.ApprovedByMinister)
                    {
                        throw new BusinessException("The Form should be in status ApprovedByMinister in order to Execute it");
                    }

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.Executed;
                    resultMsg = ExecuteForm(formGuid);
                    if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm || form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm ||form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm)
                    {
                        // For the three mediator form types, the open-data export starts on a
                        // thread-pool task that is not awaited. The export opens its own context
                        // rather than using db, which this method keeps using. Exceptions inside
                        // the task are not observed here.
                        Task.Run(() => { this.SendMediatorsDataToOpenData(); });
                    }
                    await this._mailingService.SendEmail(BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Body.Execution.Replace("%%NUMBER%%", form.InternalNumber), BussinessNomenclatures.eApplicationNotifications.GetRole(form.FormTypeGUID).Title.Execution, new List<string>() { applicantEmail }, false, false);
                }
                else if (action == BussinessNomenclatures.eApplicationFormActionType.ExecuteRemoving)
                {
                    // ExecuteRemoving ends the removal track: RemovingApprovedByMinister changes
                    // to Executed, the subclass applies it through ExecuteRemoveForm, and no email
                    // is sent.
                    if (form.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.RemovingApprovedByMinister)
                    {
                        throw new BusinessException("The Form should be in status RemovingApprovedByMinister in order to Execute it");
                    }

                    form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.Executed;
                    resultMsg = ExecuteRemoveForm(formGuid);
                }

                else
                {
                    throw new BusinessException("Unknown action");
                }

                // One log row per action stores the action GUID and actionMessage.
                // MinisterApproval's duplicate check and CancelProcedure's date lookup both read
                // these rows.
                log_ApplicationFormLog logEntry = new log_ApplicationFormLog();
                logEntry.ApplicationFormGUID = formGuid;
                logEntry.Timestamp = DateTime.UtcNow;
                logEntry.GUID = Guid.NewGuid();
                logEntry.ActionTypeGUID = action;
                logEntry.Message = actionMessage;
                logEntry.UserGUID = CustomAppContext.Current.UserId;

                db.log_ApplicationFormLog.Add(logEntry);
                // This single SaveChanges commits the status change, the log row and any changes
                // staged by ExecuteForm or ExecuteRemoveForm.
                db.SaveChanges();
                OperationResult<bool> internalSystemOperation;
                // The registry step depends on the caller's role. The User role registers the form
                // as a new registry document. Staff, except for the four removal actions, look up
                // the existing document from IncomingNumber. Removal actions skip the registry and
                // report false with an empty message.
                UserInfo currentUser = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;
                if (currentUser.RoleId.ToLower() == BussinessNomenclatures.eUserRoles.User.ToString().ToLower())
                {
                    internalSystemOperation = await RegisterApplicationInternalSystem(form);
                }
                else if (action!=BussinessNomenclatures.eApplicationFormActionType.Remove && 
                    action != BussinessNomenclatures.eApplicationFormActionType.EmployeeApprovalRemove && 
                    action != BussinessNomenclatures.eApplicationFormActionType.MinisterApprovalRemove &&
                    action != BussinessNomenclatures.eApplicationFormActionType.ExecuteRemoving
                    )
                {
                    // On the staff path, a registration number the registry does not know deletes
                    // the whole application inside GetApplicationRegistrationInternalDocumentID.
                    internalSystemOperation = await GetApplicationRegistrationInternalDocumentID(form);
                }
                else {
                    internalSystemOperation = new OperationResult<bool>() { ResultData = false, Message = ""};
                }
                // The form is reloaded so the caller sees the saved status and any numbers the
                // registry step wrote.
                OperationResult<T> formOperationResult = GetForm(form.GUID);
                // Message rules: a registry success puts the registry text first, then <br>, then
                // the action message. Otherwise the action message is shown alone, except in the
                // staff case below.
                if (internalSystemOperation.ResultData == true)
                {
                    formOperationResult.Message = internalSystemOperation.Message + "<br>" + resultMsg;
                }
                else
                {
                    if (currentUser.RoleId.ToLower() != BussinessNomenclatures.eUserRoles.User.ToString().ToLower())
                    {
                        // This text matches what GetApplicationRegistrationInternalDocumentID
                        // returns after deleting the form. GetForm above then found no row, and
                        // its Error message is replaced with the not-found notice.
                        if(internalSystemOperation.Message.Contains("Не е намерена преписка в деловодната система с номер"))
                        {

                            formOperationResult.Message = internalSystemOperation.Message;
                        }
                        else
                        {

                            formOperationResult.Message = resultMsg;
                        }
                    }
                    else {
                        formOperationResult.Message = resultMsg;
                    }
                }
               
                return formOperationResult;
            }
            catch (Exception ex)
            {
                return OperationResult<T>.Exception(ex);
            }
        }
        /// <summary>
        /// Registers an existing form with the registry through the same routine as the User-role
        /// path, without changing its status, and returns the reloaded form. When registration
        /// succeeds, the message is the registry text followed by &lt;br&gt;; otherwise GetForm's
        /// message is kept. Any exception is thrown to the caller as a BusinessException instead of
        /// being returned as a result.
        /// </summary>
        public async Task<OperationResult<T>> FillApplicationIntoInternalSystem(Guid formGuid)
        {
            try
            {
                string response = null;
                if (!FormExist(formGuid))
                {
                    return OperationResult<T>.Error("Формата не съществува");
                }

                tbl_ApplicationForm form = db.tbl_ApplicationForm.Find(formGuid);
                string applicantEmail = GetApplicantEmail(form);
                OperationResult<bool> internalSystemOperation = await RegisterApplicationInternalSystem(form);
                OperationResult<T> formOperationResult = GetForm(form.GUID);
                if (internalSystemOperation.ResultData == true)
                {
                    formOperationResult.Message = internalSystemOperation.Message + "<br>" + response;
                }


                return formOperationResult;
            }
            catch (Exception ex)
            {
                throw new BusinessException("error...");
            }
        }
        /// <summary>
        /// Staff path. When IncomingRegisterNumber is empty, it treats IncomingNumber as a registry
        /// registration number and asks the registry for the document id. On a hit it stores the
        /// id, replaces IncomingNumber with the document's RegUri, saves and reports true. On a
        /// miss it deletes the application and reports false. An already linked form, or any
        /// exception, also reports false, still wrapped in Success.
        /// </summary>
        private async Task<OperationResult<bool>> GetApplicationRegistrationInternalDocumentID(tbl_ApplicationForm form)
        {
            try
            {
                if (String.IsNullOrEmpty(form.IncomingRegisterNumber))
                {
                    string documensResult = await _internalSystemService.GetDocumentIDByRegistrationNumber(form.IncomingNumber);
                    // A miss is recognized by the literal text "null" in the response, not by a
                    // null reference.
                    if (documensResult != "null")
                    {

                        form.IncomingRegisterNumber = documensResult.ToString();
                    }
                    else
                    {
                        // The miss path removes the form's log rows, attachment link rows, payment
                        // log rows and finally the form row, and commits them all with one
                        // SaveChanges. The status and log just saved by PerformActionOnForm are
                        // removed with it.
                        this.db.log_ApplicationFormLog.RemoveRange(this.db.log_ApplicationFormLog.Where(x => x.ApplicationFormGUID ==  form.GUID).ToList());
                        this.db.tbl_ApplicationFormAttachment.RemoveRange(this.db.tbl_ApplicationFormAttachment.Where(x => x.ApplicationFormGUID == form.GUID).ToList());
                        // The payment request id is looked for first in a log whose response
                        // contains a JSON accessCode, then in one holding an XML
                        // PaymentRequestAcceptedReceipt. If neither gives an id,
                        // SuspendPaymentRequest still runs with the variable's initial value.
                        tbl_PaymentLog paymentLog = this.db.tbl_PaymentLog.Where(x => x.AISPaymentId == form.GUID && x.ResponseData.Contains("{\"accessCode\":")).FirstOrDefault();
                        string inPaymentId = "";
                        if (paymentLog != null)
                        {
                            inPaymentId = paymentLog.AcceptedPaymentRequestID;
                        }
                        else {
                            paymentLog = this.db.tbl_PaymentLog.Where(x => x.AISPaymentId == form.GUID && x.ResponseData.Contains("<PaymentRequestAcceptedReceipt")).FirstOrDefault();
                            if (paymentLog != null && paymentLog.AcceptedPaymentRequestID!=null)
                            {
                                inPaymentId = paymentLog.AcceptedPaymentRequestID;
                            }
                        }
                        _paymentService.SuspendPaymentRequest(inPaymentId);
                        this.db.tbl_PaymentLog.RemoveRange(this.db.tbl_PaymentLog.Where(x => x.AISPaymentId == form.GUID));
                        this.db.tbl_ApplicationForm.Remove(this.db.tbl_ApplicationForm.Where(x => x.GUID == form.GUID).FirstOrDefault());
                        this.db.SaveChanges();
                        
                        // PerformActionOnForm checks for the start of this exact text to tell a
                        // deleted application from other outcomes, so the wording must stay in
                        // step with that check.
                        return OperationResult<bool>.Success(false, "Не е намерена преписка в деловодната система с номер <b>" + form.IncomingNumber + "</b>");
                    }
                    // The document details are fetched by id so that IncomingNumber holds the
                    // registry's own RegUri instead of the number staff typed in.
                    DocResponseModel fullInfo = JsonConvert.DeserializeObject<DocResponseModel>(await _internalSystemService.GetDocumentByDocId(form.IncomingRegisterNumber));
                    form.IncomingNumber = fullInfo.RegUri;
                    this.db.SaveChanges();
                    return OperationResult<bool>.Success(true, "Заявлението е обвързано с преписка от деловодството с номер <b>" + form.IncomingNumber + "</b>");
                }
                else
                {
                    return OperationResult<bool>.Success(false, "Заявлението е вече регистрирано в деловодната система.");
                }
            }
            catch (Exception ex)
            {
                return OperationResult<bool>.Success(false, "Възникна грешка");
            }
        }
        /// <summary>
        /// User-role path: creates a registry document for a form that has none yet. It finds or
        /// creates the correspondent, creates the document, stores the returned id in
        /// IncomingRegisterNumber and the document's RegUri in IncomingNumber, then saves. A form
        /// already registered, or any exception, reports false with a message, still wrapped in
        /// Success.
        /// </summary>
        private async Task<OperationResult<bool>> RegisterApplicationInternalSystem(tbl_ApplicationForm form)
        {
            try
            {

                if (String.IsNullOrEmpty(form.IncomingRegisterNumber))
                {
                    // correspondentId stays 0 when the registry reports the correspondent as known
                    // but none of the returned entries matches the form's identifier.
                    int correspondentId = 0;
                    string bulstat = "";
                    CoresspondentCheck resGetCorrespondent = JsonConvert.DeserializeObject<CoresspondentCheck>(await _internalSystemService.CheckCorrespondent(form.GUID));
                    // When the registry already knows the correspondent, the match is made on the
                    // identifier read from the form's XML: the EGN from PersonInfo for mediator
                    // forms, and OrganizationEIK for organization forms.
                    if (resGetCorrespondent.result)
                    {
                        List<CorrespondentFull> correspondentFull = JsonConvert.DeserializeObject<List<CorrespondentFull>>(await _internalSystemService.GetCorrespondent(form.GUID));
                        bulstat = "";
                        if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
                        {
                            RegisterMediatorForm fullForm = new XMLHelper().DeserializeXML<RegisterMediatorForm>(form.FormXML);
                            bulstat = fullForm.PersonInfo.EGN;
                        }
                        if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm)
                        {
                            ModifyMediatorForm fullForm = new XMLHelper().DeserializeXML<ModifyMediatorForm>(form.FormXML);
                            bulstat = fullForm.PersonInfo.EGN;
                        }
                        if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm)
                        {
                            CancelMediatorForm fullForm = new XMLHelper().DeserializeXML<CancelMediatorForm>(form.FormXML);
                            bulstat = fullForm.PersonInfo.EGN;
                        }
                        if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                        {
                            RegisterOrganizationForm fullForm = new XMLHelper().DeserializeXML<RegisterOrganizationForm>(form.FormXML);
                            bulstat = fullForm.OrganizationEIK;
                        }
                        if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
                        {
                            ModifyOrganizationForm fullForm = new XMLHelper().DeserializeXML<ModifyOrganizationForm>(form.FormXML);
                            bulstat = fullForm.OrganizationEIK;
                        }
                        if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
                        {
                            CancelOrganizationForm fullForm = new XMLHelper().DeserializeXML<CancelOrganizationForm>(form.FormXML);
                            bulstat = fullForm.OrganizationEIK;
                        }

                        if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm ||
                            form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm ||
                            form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm)
                        {
                            // Mediator identifiers are compared in masked form, the first six
                            // characters followed by four asterisks. For example, 1234567890
                            // becomes 123456****. An identifier shorter than six characters makes
                            // Substring throw, and that case reports the generic failure.
                            bulstat = bulstat.Substring(0, 6) + "****";
                        }
                        foreach (CorrespondentFull c in correspondentFull)
                        {
                            if (c.uin == bulstat)
                            {
                                correspondentId = c.correspondentId;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // An unknown correspondent is created from the form GUID, and the id
                        // returned by the registry is used for the new document.
                        CorrespondentResponseModel resCreateCorrespondent = JsonConvert.DeserializeObject<CorrespondentResponseModel>(await _internalSystemService.CreateCorrespondent(form.GUID));
                        correspondentId = resCreateCorrespondent.id;
                    }
                    RegistrationDocResult registrationDocResult = JsonConvert.DeserializeObject<RegistrationDocResult>(await _internalSystemService.CreateDocument(form, correspondentId));
                    // If the registry returns several created ids, the loop leaves the last one in
                    // IncomingRegisterNumber.
                    foreach (int i in registrationDocResult.createdDocumentIds)
                    {

                        form.IncomingRegisterNumber = i.ToString();
                    }
                    DocResponseModel fullInfo = JsonConvert.DeserializeObject<DocResponseModel>(await _internalSystemService.GetDocumentByDocId(form.IncomingRegisterNumber));
                    form.IncomingNumber = fullInfo.RegUri;
                    // Saving sets IncomingRegisterNumber, so a later call for the same form takes
                    // the already-registered branch instead of creating a second document.
                    this.db.SaveChanges();
                    return OperationResult<bool>.Success(true, "Заявлението е входирано в деловодството под номер <b>" + form.IncomingNumber + "</b>");
                }
                else
                {
                    return OperationResult<bool>.Success(false, "Заявлението е вече регистрирано в деловодната система.");
                }


            }
            catch (Exception ex)
            {
                return OperationResult<bool>.Success(false, "Възникна грешка");
            }
        }
        private string GetIncomingNumberForForm()
        {
            return new Random().Next(1, 999).ToString().PadLeft(3, '0') + "/" + DateTime.UtcNow.ToString("yyyyMMdd");
        }
        /// <summary>
        /// Reads the counter row for T's form type, formats the value before incrementing it with a
        /// two-letter prefix and six-digit zero padding, and leaves the incremented value for the
        /// caller's SaveChanges to persist. For example, NextNumberValue 42 gives the prefix plus
        /// 000042, and the row then holds 43. Values above 999999 are not cut and give seven
        /// digits. Single throws if the counter row is missing.
        /// </summary>
        internal string GetInternalNumber()
        {
            string resultInternalNumber = null;
            if (typeof(T) == typeof(RegisterMediatorForm))
            {
                tbl_IncrementalNumber incrementalNumObject = db.tbl_IncrementalNumber.Single(x => x.GUID == Constants.INC_NUM_REGISTER_MEDIATOR_FORM);

                resultInternalNumber = "МР" + (incrementalNumObject.NextNumberValue++).ToString().PadLeft(6, '0');
            }
            if (typeof(T) == typeof(ModifyMediatorForm))
            {
                tbl_IncrementalNumber incrementalNumObject = db.tbl_IncrementalNumber.Single(x => x.GUID == Constants.INC_NUM_EDIT_MEDIATOR_FORM);

                resultInternalNumber = "МП" + (incrementalNumObject.NextNumberValue++).ToString().PadLeft(6, '0');
            }
            if (typeof(T) == typeof(CancelMediatorForm))
            {
                tbl_IncrementalNumber incrementalNumObject = db.tbl_IncrementalNumber.Single(x => x.GUID == Constants.INC_NUM_REMOVE_MEDIATOR_FORM);

                resultInternalNumber = "МО" + (incrementalNumObject.NextNumberValue++).ToString().PadLeft(6, '0');
            }
            if (typeof(T) == typeof(RegisterOrganizationForm))
            {
                tbl_IncrementalNumber incrementalNumObject = db.tbl_IncrementalNumber.Single(x => x.GUID == Constants.INC_NUM_REGISTER_TRAINING_ORGANZATION_FORM);

                resultInternalNumber = "ОР" + (incrementalNumObject.NextNumberValue++).ToString().PadLeft(6, '0');
            }
            if (typeof(T) == typeof(ModifyOrganizationForm))
            {
                tbl_IncrementalNumber incrementalNumObject = db.tbl_IncrementalNumber.Single(x => x.GUID == Constants.INC_NUM_EDIT_TRAINING_ORGANZATION_FORM);

                resultInternalNumber = "ОП" + (incrementalNumObject.NextNumberValue++).ToString().PadLeft(6, '0');
            }
            if (typeof(T) == typeof(CancelOrganizationForm))
            {
                tbl_IncrementalNumber incrementalNumObject = db.tbl_IncrementalNumber.Single(x => x.GUID == Constants.INC_NUM_EDIT_TRAINING_ORGANZATION_FORM);

                resultInternalNumber = "ОО" + (incrementalNumObject.NextNumberValue++).ToString().PadLeft(6, '0');
            }
            return resultInternalNumber;
        }




        /// <summary>
        /// Copies the origin form into a new Draft for the same applicant, then calls CreateForm
        /// with originFormGuid as the link, which also carries over the registry numbers. Failures
        /// are rethrown as exceptions, so PerformActionOnForm's catch reports them.
        /// </summary>
        internal bool CreateCorrectingForm(Guid originFormGuid)
        {
            OperationResult<T> originForm = GetForm(originFormGuid);
            if (originForm.Type != ResultType.Success)
            {
                throw originForm.exception;
            }

            T correctingForm = originForm.ResultData;

            if (correctingForm.ApplicantUserId != CustomAppContext.Current.UserId)
            {
                throw new BusinessException("Вие не сте подател на първичното заявление и не може да създадете коригиращо");
            }

            // CreateForm uses this GUID as the new row's key, so the copy cannot keep the origin's
            // GUID.
            correctingForm.GUID = Guid.NewGuid();

            foreach (AttachedDocument doc in correctingForm.Documents)
            {
                // Each attachment is duplicated because UpdateAttachedFiles deletes document rows
                // when a link is dropped. Without the copy, editing the correction could delete
                // the origin's files.
                doc.GUID = this._attachedDocumentService.CopyAttachedDocument((Guid)doc.GUID);
            }

            OperationResult<T> operResult = CreateForm(correctingForm, originFormGuid);
            if (operResult.Type != ResultType.Success)
            {
                throw operResult.exception;
            }

            return true;
        }

        /// <summary>
        /// Returns the form's log newest first. The first ToList ends the database query so the
        /// AutoMapper mapping runs in memory.
        /// </summary>
        public OperationResult<List<ApplicationFormLog>> GetApplicationFormLog(Guid formGuid)
        {
            try
            {
                var log = db.log_ApplicationFormLog.Where(x => x.ApplicationFormGUID == formGuid)
                                           .OrderByDescending(x=>x.Timestamp)
                                           .ToList()
                                           .Select(x => _mapper.Map<ApplicationFormLog>(x))
                                           .ToList();

                return OperationResult<List<ApplicationFormLog>>.Success(log);
            }
            catch (Exception ex)
            {
                return OperationResult<List<ApplicationFormLog>>.Exception(ex);
            }
        }

        private async Task<OperationResult<string>> NotifyApplicantByMail(string applicantId, string bodyText)
        {
            string applicantEmail = db.AspNetUsers.Where(x => x.Id == applicantId).FirstOrDefault().Email;
            return await _mailingService.SendEmail(bodyText, "Заявление за вписване на медиатор", new List<string>() { applicantEmail }, false, false);


        }

        private async Task<OperationResult<string>> NotifyApplicant(string applicantId, string titleText, string bodyText)
        {
            string applicantEmail = db.AspNetUsers.Where(x => x.Id == applicantId).FirstOrDefault().Email;
            return await _mailingService.SendEmail(bodyText, titleText, new List<string>() { applicantEmail }, false, false);


        }
        /// <summary>
        /// Deserializes the XML as the class that matches the row's form type and reads its contact
        /// email, from ContactInfo for mediator forms and OrganizationContact for organization
        /// forms. For any other form type the result keeps its initial value.
        /// </summary>
        public string GetApplicantEmail(tbl_ApplicationForm form)
        {
            string result = "";
            if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
            {
                RegisterMediatorForm fullForm = new XMLHelper().DeserializeXML<RegisterMediatorForm>(form.FormXML);
                result = fullForm.ContactInfo.Email;
            }
            else if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm)
            {
                ModifyMediatorForm fullForm = new XMLHelper().DeserializeXML<ModifyMediatorForm>(form.FormXML);
                result = fullForm.ContactInfo.Email;
            }
            else if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm)
            {
                CancelMediatorForm fullForm = new XMLHelper().DeserializeXML<CancelMediatorForm>(form.FormXML);
                result = fullForm.ContactInfo.Email;
            }
            else if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
            {
                RegisterOrganizationForm fullForm = new XMLHelper().DeserializeXML<RegisterOrganizationForm>(form.FormXML);
                result = fullForm.OrganizationContact.Email;
            }
            else if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
            {
                ModifyOrganizationForm fullForm = new XMLHelper().DeserializeXML<ModifyOrganizationForm>(form.FormXML);
                result = fullForm.OrganizationContact.Email;
            }
            else if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
            {
                CancelOrganizationForm fullForm = new XMLHelper().DeserializeXML<CancelOrganizationForm>(form.FormXML);
                result = fullForm.OrganizationContact.Email;
            }

            return result;

        }
        /// <summary>
        /// Ends a ForCorrection procedure by setting CancelledProcedure when no correcting form
        /// exists and at least 14 days have passed since the latest correction request. It logs the
        /// action and emails the applicant with message as the reason. Otherwise it returns an
        /// Error: the days left, a wrong status, or the number of the existing correction. Any
        /// exception becomes an Error with a fixed text.
        /// </summary>
        public async Task<OperationResult<T>> CancelProcedure(Guid formGuid, string message)
        {
            try
            {
                if (String.IsNullOrEmpty(message))
                {
                    return OperationResult<T>.Error("Моля дайте указания за прекратяването на производство.");
                }

                T formContent = this.GetForm(formGuid).ResultData;
                tbl_ApplicationForm form = this.db.tbl_ApplicationForm.Find(formContent.GUID);
                if (formContent.FormStatusGUID == BussinessNomenclatures.eApplicationFormStatus.ForCorrection)
                {
                    if (formContent.CorrectingApplicationGUID == null)
                    {
                        // The latest request of either kind, with or without staff modification,
                        // starts the 14-day count. If no such log exists, log is null, reading its
                        // timestamp throws, and the catch below reports the generic error.
                        var log = db.log_ApplicationFormLog.Where(x => x.ApplicationFormGUID == formGuid && (x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingForm || x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingFormWithModification))
                                           .OrderByDescending(x => x.Timestamp)
                                           .FirstOrDefault();

                        // The information in the DB is Utc so specified Utc kind and then convert to the right time zone by id or name 
                        TimeZoneInfo timeZone = TimeZoneInfo.GetSystemTimeZones().Any(z => z.Id == "FLE Standard Time")
                            ? TimeZoneInfo.FindSystemTimeZoneById("FLE Standard Time") // Windows
                            : TimeZoneInfo.FindSystemTimeZoneById("Europe/Sofia");
                        // log.Timestamp is stored in UTC and is converted to the "FLE Standard
                        // Time" zone (Europe/Sofia where the Windows id is unknown) so it can be
                        // compared with DateTime.Now. This assumes the server clock runs in that
                        // same zone.
                        DateTime applicationDate = TimeZoneInfo.ConvertTimeFromUtc(log.Timestamp, timeZone);

                        // Only whole days count. A request logged 13 days and 20 hours ago gives
                        // Days 13, which is still below the limit.
                        var timeDiff = DateTime.Now - applicationDate;

                        int daysLeftFromCancelation = Math.Abs(timeDiff.Days);

                        // Example: a request logged 15 days ago gives 15, so the procedure is
                        // cancelled. One logged 10 days ago gives 10 and falls through to the
                        // days-left message.
                        if (daysLeftFromCancelation >= 14)
                        {
                            form.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.CancelledProcedure;

                            log_ApplicationFormLog newLogEntry = new log_ApplicationFormLog();
                            newLogEntry.ApplicationFormGUID = formGuid;
                            newLogEntry.Timestamp = DateTime.UtcNow;
                            newLogEntry.GUID = Guid.NewGuid();
                            newLogEntry.ActionTypeGUID = BussinessNomenclatures.eApplicationFormActionType.CancelledProcedure;
                            newLogEntry.Message = message;
                            newLogEntry.UserGUID = CustomAppContext.Current.UserId;


                            this.db.log_ApplicationFormLog.Add(newLogEntry);
                            // The status and the log entry are saved before the email is built and
                            // sent.
                            this.db.SaveChanges();
                            StringBuilder bodyText = new StringBuilder();
                            bodyText.Append("Здравейте,");
                            bodyText.AppendLine();
                            bodyText.AppendLine();
                            string applicantEmail = GetApplicantEmail(form);
                            // The body text names the form kind and uses the incoming number, not
                            // the internal number, in both the body and the subject.
                            if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
                            {
                                bodyText.Append("Статуса на Вашето заявление №:" + formContent.IncomingNumber + " за вписване в Единния регистър на медиаторите е променен на \"Прекратена процедура\", поради следните причини: ");
                            }
                            else if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm)
                            {
                                bodyText.Append("Статуса на Вашето заявление №:" + formContent.IncomingNumber + " за промяна на обстоятелствата за медиатор в Единния регистър на медиаторите е променен на \"Прекратена процедура\", поради следните причини: ");
                            }
                            else if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm)
                            {
                                bodyText.Append("Статуса на Вашето заявление №:" + formContent.IncomingNumber + " за отписване на медиатор от Единния регистър на медиаторите е променен на \"Прекратена процедура\", поради следните причини: ");
                            }
                            else if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                            {
                                bodyText.Append("Статуса на Вашето заявление №:" + formContent.IncomingNumber + " за одобряване на обучителна организация на медиатори в Единния регистър на медиаторите е променен на \"Прекратена процедура\", поради следните причини: ");
                            }
                            else if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
                            {
                                bodyText.Append("Статуса на Вашето заявление №:" + formContent.IncomingNumber + " за промяна на обстоятелствата на обучителна организация на медиатори в Единния регистър на медиаторите е променен на \"Прекратена процедура\", поради следните причини: ");
                            }
                            else if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
                            {
                                bodyText.Append("Статуса на Вашето заявление №:" + formContent.IncomingNumber + " за отписване на обучителна организация на медиатори в Единния регистър на медиаторите е променен на \"Прекратена процедура\", поради следните причини: ");
                            }
                            bodyText.AppendLine();
                            bodyText.AppendLine();
                            bodyText.Append(message);
                            bodyText.AppendLine();
                            bodyText.AppendLine();
                            bodyText.Append("Поздрави");
                            await this._mailingService.SendEmail(bodyText.ToString(), "Променен статус на Заявление №: " + formContent.IncomingNumber, new List<string>() { applicantEmail }, false, false);

                            return OperationResult<T>.Success(GetForm(formContent.GUID.Value).ResultData, "Производството е прекратено успешно!");
                        }
                        else
                        {
                            // The count here is below 14, so daysLeft is at least 1. For example,
                            // 10 elapsed days give 4 and the plural wording, while 13 give 1 and
                            // the singular wording.
                            int daysLeft = 14 - daysLeftFromCancelation;
                            return OperationResult<T>.Error("Поисканите корекции са направени на дата " + applicationDate.ToString("dd.MM.yyyyг. HH:mmч.") + ". Има още " + (daysLeft == 0 || daysLeft == 1 ? (1).ToString() + " ден " : daysLeft.ToString() + " дни ") + "до изтичане на 14 дневния срок.");
                        }
                    }
                }

                // Reached for forms that are not ForCorrection, and for ForCorrection forms whose
                // correction already exists. The first case returns the wrong-status error.
                if (formContent.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.ForCorrection)
                {
                    return OperationResult<T>.Error("Заявлението не е в статус \"За корекции\"");
                }

                // A correction already exists, so the procedure cannot be cancelled, and the Error
                // names the correction's internal number.
                T correctingForm = GetForm(formContent.CorrectingApplicationGUID.Value).ResultData;
                return OperationResult<T>.Error("Вече има създадено коригиращо заявление №: " + correctingForm.InternalNumber);

            }
            catch (Exception ex)
            {
                return OperationResult<T>.Error("Възникна грешка при изпращане на сертификата");
            }
        }

        /// <summary>
        /// Exports every mediator revision with no EffectiveTo, mapped through AutoMapper and
        /// flattened to strings. It posts them as JSON to the open-data endpoint and with the API
        /// key and resource id from the app settings. It waits on the HTTP call, so it blocks
        /// whichever thread runs it.
        /// </summary>
        public void SendMediatorsDataToOpenData()
        {
            // A new context is used instead of the db field, so the background task
            // PerformActionOnForm starts does not share a context with the request still using db.
            MediationPortalEntitiesLoggable db = new MediationPortalEntitiesLoggable();
            // A null EffectiveTo marks the current revision of a mediator, so each active mediator
            // is exported once with its latest data.
            List<tbl_MediatorRevision> activeMediatorRevisions = db.tbl_MediatorRevision.Where(x => x.EffectiveTo == null).ToList();
            List<MediatorExportModel> activeMediators = _mapper.Map<List<MediatorExportModel>>(activeMediatorRevisions);
            List<ExportMediator> exportedMediators = new List<ExportMediator>();
            for (int i = 0; i < activeMediators.Count; i++)
            {
                ExportMediator mediator = new ExportMediator();
                // Null or empty text becomes an empty string. Semicolons in phones, email and
                // address are replaced by commas, and list fields are joined with a comma and a
                // space.
                mediator.RegistrationNumber = !String.IsNullOrEmpty(activeMediators[i].RegistrationNumber) ? activeMediators[i].RegistrationNumber : "";
                mediator.RegistrationDate = activeMediators[i].DateCreated.ToString("yyyy-MM-dd");
                mediator.FirstName = !String.IsNullOrEmpty(activeMediators[i].PersonInfo.FirstName) ? activeMediators[i].PersonInfo.FirstName : "";
                mediator.LastName = !String.IsNullOrEmpty(activeMediators[i].PersonInfo.LastName) ? activeMediators[i].PersonInfo.LastName : "";
                mediator.Citizenships = String.Join(", ", activeMediators[i].Citizenships);
                mediator.MinisterOrder = !String.IsNullOrEmpty(activeMediators[i].MinisterOrder) ? activeMediators[i].MinisterOrder : "";
                mediator.LandlinePhone = !String.IsNullOrEmpty(activeMediators[i].ContactInfo.LandlinePhone) ? activeMediators[i].ContactInfo.LandlinePhone.Replace(";", ",") : "";
                mediator.MobilePhone = !String.IsNullOrEmpty(activeMediators[i].ContactInfo.MobilePhone) ? activeMediators[i].ContactInfo.MobilePhone.Replace(";", ",") : "";
                mediator.Email = !String.IsNullOrEmpty(activeMediators[i].ContactInfo.Email) ? activeMediators[i].ContactInfo.Email.Replace(";", ",") : "";
                mediator.Address = !String.IsNullOrEmpty(activeMediators[i].FullMailingAddress) ? activeMediators[i].FullMailingAddress.Replace(";", ",") : "";
                mediator.ForeignLanguages = String.Join(", ", activeMediators[i].ForeignLanguages);
                mediator.Professions = String.Join(", ", activeMediators[i].Professions);
                // The single training organization is wrapped in a one-item list, so Join returns
                // it as it is, or an empty string when it is null.
                mediator.TrainingOrganization = String.Join(", ", new List<string>() { activeMediators[i].TrainingOrganization });
                mediator.Specializations = String.Join(", ", activeMediators[i].Specializations);
                mediator.AdditionalQualifications = String.Join(", ", activeMediators[i].AdditionalQualifications);
                mediator.OrganizationMemberships = String.Join(", ", activeMediators[i].OrganizationMemberships);

                exportedMediators.Add(mediator);
            }

            using (var httpClient = new System.Net.Http.HttpClient())
            {
                // The payload declares extension_format json and carries the whole mediator list
                // in data.
                string postDataMethod = JsonConvert.SerializeObject(new AddResourceEGOVModel()
                {
                    api_key = WebConfigurationManager.AppSettings["OpenDataApiKey"],
                    resource_uri = WebConfigurationManager.AppSettings["OpenDataMediatorsResourceId"],
                    extension_format = "json",
                    data = exportedMediators
                });
                var postData = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, WebConfigurationManager.AppSettings["OpenDataEndpoint"]);
                postData.Content = new System.Net.Http.StringContent(postDataMethod, Encoding.UTF8, "application/json");
                // GetAwaiter().GetResult() waits for the response, so the method returns only
                // after the post completes or throws.
                httpClient.SendAsync(postData).GetAwaiter().GetResult();

            }

        }





        #endregion Workflow
    }
}
