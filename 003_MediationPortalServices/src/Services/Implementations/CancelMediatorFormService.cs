/*
 * Handles the application that writes a mediator off the register, on top of the shared form
 * workflow in FormBaseService. It supplies the base class's abstract steps: an integrity check
 * that throws on the first missing part of the form, a validation pass that collects every error,
 * and an execute step that closes the mediator's active revision and saves a new active revision
 * with the written-off status. The public read methods load the mediator's active revision to
 * prefill a form, find the minister approval log entry behind that revision, and list the
 * mediators the current user may choose. PrintForm and GenerateDocument turn the form's
 * nomenclature GUIDs into display names through the private lookup helpers. PrintForm builds a
 * print model from them, and GenerateDocument fills a stored Word template with them.
 */
using AutoMapper;
using DocumentFormat.OpenXml.Packaging;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.PrintModels;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using MediationPortal.Services.PaymentServices.Intefraces;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace MediationPortal.Services.Services.Implementations
{
    /// <summary>
    /// The base class receives the same database, mapper and services as this class. This class
    /// keeps its own references to them so its queries and its save run through the same context
    /// object.
    /// </summary>
    public class CancelMediatorFormService : FormBaseService<CancelMediatorForm>, ICancelMediatorFormService
    {
        /// <summary>
        /// Every query in this class and the single SaveChanges in ExecuteForm go through this
        /// context. Because of that, the closed old revision and the new revision are tracked
        /// together and written in one save.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;
        private readonly IAttachedDocumentService _attachedDocumentService;
        private readonly IUserManagementService _userManagementService;
        private readonly IInternalSystemService _internalSystemService;

        /// <summary>
        /// The fields stay null with this constructor, so any method below that reads db, _mapper
        /// or the services throws a NullReferenceException on an instance built this way.
        /// </summary>
        public CancelMediatorFormService()
            : base()
        {
        }

        /// <summary>
        /// The mailing and payment services are passed only to the base class. This class keeps no
        /// field for them because nothing here uses them directly.
        /// </summary>
        public CancelMediatorFormService(
            MediationPortalEntitiesLoggable database,
            IMapper mapper,
            IAttachedDocumentService attachedDocumentService,
            IUserManagementService userManagementService,
            IMailingService mailingService,
            IPaymentService paymentService,
            IInternalSystemService internalSystemService)
            : base(database, mapper, attachedDocumentService, mailingService, paymentService, internalSystemService, userManagementService)
        {
            this.db = database;
            _mapper = mapper;
            _attachedDocumentService = attachedDocumentService;
            _userManagementService = userManagementService;
            _internalSystemService = internalSystemService;
        }

        #region Abstract
        /// <summary>
        /// This is a structural check. Each required part of the form must exist, and the first one
        /// found absent stops the check with a BusinessException naming that part.
        /// </summary>
        internal override bool CheckFormIntegrity(CancelMediatorForm form)
        {
            var errorList = new List<string>();

            // The checks run in a fixed order: GUID, person, current address, permanent address,
            // mailing address, contact. A form lacking both person info and contact info therefore
            // reports only the person info.
            if (form.GUID == Guid.Empty)
            {
                throw new BusinessException("Empty GUID");
            }
            if (form.PersonInfo == null)
            {
                throw new BusinessException("PersonInfo not defined");
            }
            if (form.CurrentAddress == null)
            {
                throw new BusinessException("CurrentAddress not defined");
            }
            if (form.PermanentAddress == null)
            {
                throw new BusinessException("PermanentAddress not defined");
            }
            if (form.MailingAddress == null)
            {
                throw new BusinessException("MailingAddress not defined");
            }
            if (form.ContactInfo == null)
            {
                throw new BusinessException("ContactInfo not defined");
            }

            // This is reached only when every checked part is present. The method reports failure
            // by throwing and never returns false.
            return true;
        }
        /// <summary>
        /// Writes the mediator off by retiring the active revision and adding a new active revision
        /// with status WrittenOff, built entirely from the form. It returns an HTML confirmation
        /// message. Any failure comes back as a BusinessException with a fixed message.
        /// </summary>
        internal override string ExecuteForm(Guid formGuid)
        {
            try
            {
                // GetForm reports failure through its result type rather than by throwing. The
                // captured exception is rethrown here so the catch below wraps it like any other
                // error.
                var currentForm = this.GetForm(formGuid);

                if (currentForm.Type != ResultType.Success)
                {
                    throw currentForm.exception;
                }

                var form = currentForm.ResultData;

                // Find the mediator
                var mediator = this.db.tbl_Mediator.Where(x => x.GUID == form.ModifiedMediatorGuid).FirstOrDefault();
                // Finds the revision currently flagged active for this mediator. This is the one
                // that gets closed, and at most one revision stays active after the save.
                var currentRevision = this.db.tbl_MediatorRevision.Where(x => x.MediatorGUID == form.ModifiedMediatorGuid).Where(x => x.IsActive).FirstOrDefault();

                // This check runs after both queries. It stops execution before the old revision
                // is changed or anything is saved.
                if (mediator == null)
                {
                    throw new BusinessException("В регистъра не е намерен този Медиатор");
                }

                // The old revision is stamped with an end time and deactivated, so after the save
                // only the new revision matches IsActive. Its EffectiveTo and the new
                // EffectiveFrom come from separate UtcNow calls, so they can differ by a few
                // ticks.
                currentRevision.EffectiveTo = DateTime.UtcNow;
                currentRevision.IsActive = false;
                
                // The new revision's person, addresses, contact and every list below are copied
                // from the form, not from the old revision. Each gets fresh GUIDs, and
                // BasedOnFormGUID links the revision back to this application.
                var revision = new tbl_MediatorRevision()
                {
                    GUID = Guid.NewGuid(),
                    MediatorGUID = (Guid)form.ModifiedMediatorGuid,
                    StatusGUID = BussinessNomenclatures.eMediatorStatus.WrittenOff,
                    EffectiveFrom = DateTime.UtcNow,
                    IsActive = true,

                    TrainingOrganizationGUID = form.TrainingOrganizationGUID,
                    BasedOnFormGUID = form.GUID,

                    // person
                    tbl_Person = new tbl_Person
                    {
                        GUID = Guid.NewGuid(),
                        FirstName = form.PersonInfo.FirstName,
                        MiddleName = form.PersonInfo.MiddleName,
                        LastName = form.PersonInfo.LastName,
                        EGN = form.PersonInfo.EGN,
                    },

                    // addresses
                    PermanentAddress = new tbl_Address
                    {
                        GUID = Guid.NewGuid(),
                        CountryGUID = form.PermanentAddress.CountryGUID,
                        MunicipalityGUID = form.PermanentAddress.MunicipalityGUID,
                        DistrictGUID = form.PermanentAddress.DistrictGUID,
                        SettlementGUID = form.PermanentAddress.SettlementGUID,
                        Address = form.PermanentAddress.Address,
                    },
                    CurrentAddress = new tbl_Address
                    {
                        GUID = Guid.NewGuid(),
                        CountryGUID = form.CurrentAddress.CountryGUID,
                        MunicipalityGUID = form.CurrentAddress.MunicipalityGUID,
                        DistrictGUID = form.CurrentAddress.DistrictGUID,
                        SettlementGUID = form.CurrentAddress.SettlementGUID,
                        Address = form.CurrentAddress.Address,
                    },
                    MailingAddress = new tbl_Address
                    {
                        GUID = Guid.NewGuid(),
                        CountryGUID = form.MailingAddress.CountryGUID,
                        MunicipalityGUID = form.MailingAddress.MunicipalityGUID,
                        DistrictGUID = form.MailingAddress.DistrictGUID,
                        SettlementGUID = form.MailingAddress.SettlementGUID,
                        Address = form.MailingAddress.Address,
                    },

                    // contact
                    tbl_Contact = new tbl_Contact
                    {
                        GUID = Guid.NewGuid(),
                        Email = form.ContactInfo.Email,
                        Fax = form.ContactInfo.Fax,
                        LandlinePhone = form.ContactInfo.LandlinePhone,
                        MobilePhone = form.ContactInfo.MobilePhone,
                    },
                };

                // Citizenship
                foreach (var citizenship in form.Citizenships)
                {
                    // One citizenship row is added per GUID in the form. Duplicates are not
                    // removed, so a GUID listed twice yields two rows.
                    revision.tbl_MediatorCitizenship.Add(new tbl_MediatorCitizenship()
                    {
                        GUID = Guid.NewGuid(),
                        CitizenshipGUID = citizenship,
                    });
                }

                // ForeignLanguage
                foreach (var foreignLanguage in form.ForeignLanguages)
                {
                    // Foreign languages are copied the same way, one row per GUID in the form's
                    // list.
                    revision.tbl_MediatorForeignLanguage.Add(new tbl_MediatorForeignLanguage()
                    {
                        GUID = Guid.NewGuid(),
                        ForeignLanuageGUID = foreignLanguage,
                    });
                }

                // OrganizationMemberships
                foreach (var organizationMembership in form.OrganizationMemberships)
                {
                    // Organization memberships are free text. Each string becomes a row's Name
                    // rather than a nomenclature reference.
                    revision.tbl_MediatorOrganizationMembership.Add(new tbl_MediatorOrganizationMembership()
                    {
                        GUID = Guid.NewGuid(),
                        Name = organizationMembership,
                    });
                }

                // Professions
                foreach (var professions in form.Professions)
                {
                    // Professions are stored as nomenclature GUIDs, one row each.
                    revision.tbl_MediatorProfession.Add(new tbl_MediatorProfession()
                    {
                        GUID = Guid.NewGuid(),
                        ProfessionGUID = professions,
                    });
                }

                // AdditionalQualifications
                foreach (var addQualification in form.AdditionalQualifications)
                {
                    // Additional qualifications are free text, stored one row per string.
                    revision.tbl_MediatorQualification.Add(new tbl_MediatorQualification()
                    {
                        GUID = Guid.NewGuid(),
                        Qualification = addQualification,
                    });
                }

                // Specialization
                foreach (var specialization in form.Specializations)
                {
                    // Specializations are stored as nomenclature GUIDs, one row each.
                    revision.tbl_MediatorSpecialization.Add(new tbl_MediatorSpecialization()
                    {
                        GUID = Guid.NewGuid(),
                        SpecializationGUID = specialization,
                    });
                }

                // Education
                foreach (var item in form.Educations)
                {
                    // Each education entry carries three GUIDs: degree, field and professional
                    // direction. All three are copied as they are.
                    revision.tbl_MediatorEducation.Add(new tbl_MediatorEducation()
                    {
                        GUID = Guid.NewGuid(),
                        EducationDegreeGUID = item.EducationDegreeGUID,
                        EducationFieldGUID = item.EducationFieldGUID,
                        ProfessionalDirectionGUID = item.ProfessionalDirectionGUID
                    });
                }

                // Only the root revision is added explicitly. Entity Framework adds the whole
                // reachable graph with it: person, three addresses, contact and every child row
                // added above.
                this.db.tbl_MediatorRevision.Add(revision);
                // A single SaveChanges persists both the deactivation of the old revision and the
                // insertion of the new graph. Entity Framework runs them in one transaction, so a
                // failure leaves neither change in place.
                this.db.SaveChanges();

                // The registration number is wrapped in HTML bold tags inside the returned message
                // string.
                return "Медиатор с рег.номер: <b>" + mediator.RegistrationNumber + "</b> беше успешно отписан от регистъра";
            }
            catch (Exception ex)
            {
                // Every exception is wrapped here, including the BusinessException for a missing
                // mediator. Callers therefore see the fixed outer message, with the specific cause
                // available as the inner exception.
                throw new BusinessException("Грешка при нанасяне на промени по обстоятелствата на медиатора", ex);
            }
        }
        /// <summary>
        /// Withdrawing this kind of form is not supported, so every call throws
        /// NotSupportedException.
        /// </summary>
        internal override string ExecuteRemoveForm(Guid formGuid)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Collects every business error rather than stopping at the first one. It returns an Error
        /// result carrying the whole list, or Success when the list is empty.
        /// </summary>
        internal override OperationResult<CancelMediatorForm> ValidateForm(Guid formGuid)
        {
            // ResultData is used directly, without checking whether GetForm succeeded.
            var form = GetForm(formGuid).ResultData;
            var errorList = new List<string>();

            // The revisions are loaded eagerly with the mediator so the status check below runs
            // over the full revision history in memory.
            var mediator = this.db.tbl_Mediator.Where(x => x.GUID == form.ModifiedMediatorGuid).Include(x => x.tbl_MediatorRevision).FirstOrDefault();
            if (mediator == null)
            {
                errorList.Add("Изберете Медиатор за промяна");
            }
            else if (mediator.tbl_MediatorRevision.Any(x => x.StatusGUID == BussinessNomenclatures.eMediatorStatus.Removed))
            {
                // A mediator is blocked if any revision in its history has the Removed status, not
                // just the active one. The mediator-missing and mediator-removed errors are
                // mutually exclusive because of the else.
                errorList.Add("Медиатора е заличен и статуса не подлежи на промяна");
            }


            #region Documents Validation
            // The attachment types this form type requires come from the base class. Each type
            // states whether it is mandatory.
            var requiredAttachments = this.GetRequiredFormAttachmentTypes().ResultData;

            foreach (var reqAtt in requiredAttachments)
            {
                // Only mandatory types are enforced, matched by type GUID. If two types are
                // mandatory and the form has documents of only one of them, exactly one error is
                // added, naming the other type.
                if (reqAtt.Mandatory && !form.Documents.Any(x => x.AttachedDocumentTypeGUID == reqAtt.AttachedDocumentTypeGUID)) //if not attached
                {
                    errorList.Add("Прикачете <b>" + reqAtt.AttachmentTypeName + "</b> към завлението");
                }
            }

            // Each attached document must have a type chosen. A single untyped document adds this
            // error once, however many untyped documents there are.
            if (form.Documents.Any(x => x.AttachedDocumentTypeGUID == null))
            {
                errorList.Add("Изберете тип на документа за всички прикачени документи");
            }

            #endregion

            // The error list is attached to the Error result so the caller can show all problems
            // at once.
            if (errorList.Any())
            {
                return OperationResult<CancelMediatorForm>.Error("Невалидни данни!", errorList);
            }

            return OperationResult<CancelMediatorForm>.Success();
        }

        #endregion

        /// <summary>
        /// Get the mediators current data by mediator Guid
        /// </summary>
        /// <param name="mediatorGuid">Mediator guid</param>
        /// <returns>Form filing model filled with current mediator data</returns>
        public OperationResult<CancelMediatorForm> GetMediatorsCurrentData(Guid mediatorGuid)
        {
            try
            {
                // Looks up the mediator's active revision. The form is prefilled from whatever
                // revision is currently in force.
                var revision = this.db.tbl_MediatorRevision
                    .Where(x => x.MediatorGUID == mediatorGuid && x.IsActive == true)
                    .FirstOrDefault();

                if (revision == null)
                {
                    // This is thrown only to reach the catch below, which turns it into an
                    // Exception result, so the method itself does not throw.
                    throw  new Exception("Несъществуващ медиатор");
                }

                // AutoMapper converts the revision entity into the form model. Which fields are
                // filled depends on the mapping profile configured for these two types.
                return OperationResult<CancelMediatorForm>.Success(this._mapper.Map<CancelMediatorForm>(revision));
            }
            catch (Exception ex)
            {
                return OperationResult<CancelMediatorForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Get the minister approval log entry of the form the mediator's current data is based on
        /// </summary>
        /// <param name="mediatorGuid">Mediator guid</param>
        /// <returns>Minister approval log entry</returns>
        public OperationResult<ApplicationFormLog> GetMediatorAdditionalInfo(Guid mediatorGuid)
        {
            try
            {
                // Uses the same active-revision lookup as GetMediatorsCurrentData. The approval
                // entry is therefore tied to the form that produced the current data.
                var revision = this.db.tbl_MediatorRevision
                                    .Where(x => x.MediatorGUID == mediatorGuid && x.IsActive == true)
                                    .FirstOrDefault();

                if (revision == null)
                {
                    throw  new Exception("Несъществуващ медиатор");
                }
                // A revision with no BasedOnFormGUID has no application to trace, so an Error
                // result is returned instead of a lookup.
                if (revision.BasedOnFormGUID != null)
                {
                    var formGUID = revision.BasedOnFormGUID;
                    // Picks a log entry for that form whose action type is MinisterApproval and
                    // whose Message is not null. FirstOrDefault takes one such entry without any
                    // ordering.
                    var OrderData = this.db.log_ApplicationFormLog
                    .Where(x => x.ApplicationFormGUID == formGUID
                        && x.Message != null
                        && x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval)
                    .FirstOrDefault();

                    // If no matching log entry exists, a null entity is passed to the mapper. The
                    // result then depends on how AutoMapper handles a null source for this
                    // mapping.
                    return OperationResult<ApplicationFormLog>.Success(this._mapper.Map<ApplicationFormLog>(OrderData));

                }
                else
                {
                    // This Error result carries no error list, only the fixed message.
                    return OperationResult<ApplicationFormLog>.Error("Грешка при зареждане на заповедта на Министър", null);
                }
            }
            catch (Exception ex)
            {
                return OperationResult<ApplicationFormLog>.Exception(ex);
            }
        }

        /// <summary>
        /// Get mediators for select in Add form
        /// </summary>
        /// <returns>List of mediators GUID and display name</returns>
        public OperationResult<List<MediatorSelectVM>> GetMediatorsForSelection()
        {
            try
            {
                // The current user is read from the database by the id in CustomAppContext and
                // then mapped to UserInfo for its EGN and role.
                AspNetUser dbUser = this.db.AspNetUsers.FirstOrDefault(x => x.Id == CustomAppContext.Current.UserId);
                UserInfo user = this._mapper.Map<UserInfo>(dbUser);
                // Ordinary users may pick only active revisions whose person's EGN equals their
                // own. This list is built before the role is checked.
                var list = this.db.tbl_MediatorRevision
                                .Include(x => x.tbl_Mediator)
                                .Include(x => x.tbl_Person)
                                .Where(x => x.tbl_Person.EGN == user.EGN
                                    && x.IsActive == true)
                                .ToList();

                // Roles are compared case-insensitively by lowercasing both sides. RoleId must
                // equal the enum member's name, Administrator or EmployeeRegister, for the user to
                // see every mediator.
                if (user.RoleId.ToLower() == BussinessNomenclatures.eUserRoles.Administrator.ToString().ToLower()
                    || user.RoleId.ToLower() == BussinessNomenclatures.eUserRoles.EmployeeRegister.ToString().ToLower())
                {
                    // Privileged users get every active revision. ToList runs the query first, so
                    // the AutoMapper projection and the FirstName sort happen in memory rather
                    // than in SQL.
                    return OperationResult<List<MediatorSelectVM>>.Success(
                                this.db.tbl_MediatorRevision
                                    .Include(x => x.tbl_Mediator)
                                    .Include(x => x.tbl_Person)
                                    .Where(x => x.IsActive == true)
                                    .ToList()
                                    .Select(x => this._mapper.Map<MediatorSelectVM>(x))
                                    .OrderBy(x => x.FirstName)
                                    .ToList());
                }
                // For other users the EGN-filtered list is mapped and sorted by first name the
                // same way.
                return OperationResult<List<MediatorSelectVM>>.Success(
                            list.Select(x => this._mapper.Map<MediatorSelectVM>(x))
                            .OrderBy(x => x.FirstName)
                            .ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<MediatorSelectVM>>.Exception(ex);
            }
        }

        /// <summary>
        /// Builds the printable view of a stored form by resolving every nomenclature GUID to its
        /// name. Any failure is returned as an Exception result instead of being thrown.
        /// </summary>
        public OperationResult<MediatorPrintVM> PrintForm(Guid id)
        {
            try
            {
                var form = this.GetForm(id).ResultData;

                // The address helpers return "-" for a GUID that matches no row, so an unknown
                // district prints as "-" rather than failing.
                var personalAddress = new FullAddressVM()
                {
                    CountryName = this.GetCountryName(form.PermanentAddress.CountryGUID),
                    DistrictName = this.GetDistrictName(form.PermanentAddress.DistrictGUID),
                    MunicipalityName = this.GetMunicipalityName(form.PermanentAddress.MunicipalityGUID),
                    SettlementName = this.GetSettlementName(form.PermanentAddress.SettlementGUID),
                    Address = form.PermanentAddress.Address,
                };

                var currentAddress = new FullAddressVM()
                {
                    CountryName = this.GetCountryName(form.CurrentAddress.CountryGUID),
                    DistrictName = this.GetDistrictName(form.CurrentAddress.DistrictGUID),
                    MunicipalityName = this.GetMunicipalityName(form.CurrentAddress.MunicipalityGUID),
                    SettlementName = this.GetSettlementName(form.CurrentAddress.SettlementGUID),
                    Address = form.CurrentAddress.Address,
                };

                var mailingAddress = new FullAddressVM()
                {
                    CountryName = this.GetCountryName(form.MailingAddress.CountryGUID),
                    DistrictName = this.GetDistrictName(form.MailingAddress.DistrictGUID),
                    MunicipalityName = this.GetMunicipalityName(form.MailingAddress.MunicipalityGUID),
                    SettlementName = this.GetSettlementName(form.MailingAddress.SettlementGUID),
                    Address = form.MailingAddress.Address,
                };

                // This takes the first revision of the training organization without filtering on
                // IsActive. GenerateDocument below selects the active revision instead.
                tbl_TrainingOrganizationRevision trainingOrganization = this.db.tbl_TrainingOrganizationRevision.Where(x => x.TrainingOrganizationGUID == form.TrainingOrganizationGUID).FirstOrDefault();

                List<MediatorEducationVM> educations = new List<MediatorEducationVM>();

                // Each education entry costs three separate nomenclature queries, one each for
                // degree, field and professional direction.
                foreach (var education in form.Educations)
                {
                    var edu = new MediatorEducationVM
                    {
                        EducationDegree = this.db.nom_EducationDegree.Where(x => x.GUID == education.EducationDegreeGUID).FirstOrDefault().Name,
                        EducationField = this.db.nom_EducationField.Where(x => x.GUID == education.EducationFieldGUID).FirstOrDefault().Name,
                        ProfessionalDirection = this.db.nom_ProfessionalDirection.Where(x => x.GUID == education.ProfessionalDirectionGUID).FirstOrDefault().Name,
                    };

                    educations.Add(edu);
                }

                // Citizenships, professions, languages and specializations are looked up directly,
                // not through the "-" helpers.
                List<string> citizenships = new List<string>();
                foreach (var guid in form.Citizenships)
                {
                    citizenships.Add(this.db.nom_Citizenship.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }

                List<string> professions = new List<string>();
                foreach (var guid in form.Professions)
                {
                    professions.Add(this.db.nom_Profession.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }

                List<string> foreignLanguages = new List<string>();
                foreach (var guid in form.ForeignLanguages)
                {
                    foreignLanguages.Add(this.db.nom_ForeignLanguage.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }

                List<string> specializations = new List<string>();
                foreach (var guid in form.Specializations)
                {
                    specializations.Add(this.db.nom_Specialization.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }

                // The form type name is read from the nomenclature row for the remove-mediator
                // form type.
                var formType = this.db.nom_ApplicationFormType.Where(x => x.GUID == BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm).FirstOrDefault().Name;

                List<string> docs = new List<string>();
                foreach (var doc in form.Documents)
                {
                    // Attached documents are listed by their stored file names, looked up by each
                    // document's GUID.
                    string fileName = this.db.tbl_AttachedDocument.Where(x => x.GUID == doc.GUID).FirstOrDefault().FileName;
                    docs.Add(fileName);
                }

                // The training organization falls back to a fixed text when no revision is found.
                // Status, incoming number and internal number fall back to a fixed placeholder
                // when null or empty.
                return OperationResult<MediatorPrintVM>.Success(new MediatorPrintVM
                {
                    PersonInfo = form.PersonInfo,
                    PermanentAddress = personalAddress,
                    CurrentAddress = currentAddress,
                    MailingAddress = mailingAddress,
                    ContactInfo = form.ContactInfo,
                    TrainingOrganization = trainingOrganization != null ? trainingOrganization.Name : "Няма информация",
                    Educations = educations,
                    Citizenships = citizenships,
                    Professions = professions,
                    ForeignLanguages = foreignLanguages,
                    Specializations = specializations,
                    OrganizationMemberships = form.OrganizationMemberships,
                    AdditionalQualifications = form.AdditionalQualifications,
                    FormType = formType,
                    FormStatusName = string.IsNullOrEmpty(form.FormStatusName) ? "няма" : form.FormStatusName,
                    IncomingNumber = string.IsNullOrEmpty(form.IncomingNumber) ? "няма" : form.IncomingNumber,
                    InternalNumber = string.IsNullOrEmpty(form.InternalNumber) ? "няма" : form.InternalNumber,
                    Documents = docs,
                });
            }
            catch (Exception ex)
            {
                return OperationResult<MediatorPrintVM>.Exception(ex);
            }
        }

        /// <summary>
        /// Fills a stored Word template with the form's data by replacing tokens in the document
        /// body. It returns the result as a file with the template's name and MIME type.
        /// </summary>
        public FileVM GenerateDocument(Guid docGuid, Guid formGuid)
        {
            try
            {
                // The template is itself an attached document. Its bytes live in the related
                // content row read below.
                var docTemplate = this.db.tbl_AttachedDocument.Where(x => x.GUID == docGuid).FirstOrDefault();
                var form = this.db.tbl_ApplicationForm.Where(x => x.GUID == formGuid).FirstOrDefault();

                // An unknown template GUID and an unknown form GUID fail the same way, before any
                // content is read.
                if (docTemplate == null || form == null)
                {
                    throw new BusinessException("Невалиден идентификатор на документ или форма!");
                }

                var formData = this.GetForm(formGuid).ResultData;

                // The template's binary content is read through the navigation property to its
                // content row.
                byte[] byteArray = docTemplate.tbl_AttachedDocumentContent.Blob;

                // The bytes are copied into an expandable MemoryStream first, because the document
                // is opened for editing and its changes must be written back into the same stream.
                using (MemoryStream stream = new MemoryStream())
                {
                    // Load the source document into the stream.
                    stream.Write(byteArray, 0, byteArray.Length);

                    // With editing enabled, the Open XML SDK saves the changed parts into the
                    // stream when this document is disposed. That is why the stream is read only
                    // after this block ends.
                    using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(stream, true))
                    {
                        // The employee name is taken from the user who generates the document, not
                        // from the applicant.
                        var user = this._userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;
                        string employeeName = user.FirstName + " " + user.LastName;
                        // Tokens are replaced in the raw body XML string. A token is found only if
                        // it is a contiguous run of text in the template's XML, not split across
                        // formatting runs. Each value is escaped first, since it is pasted into
                        // markup. A name such as "A & B" becomes "A &amp; B".
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.EMPLOYEE_NAME, EscapeXml(employeeName));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INCOMING_NUMBER, EscapeXml(formData.IncomingNumber));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INTERNAL_NUMBER, EscapeXml(formData.InternalNumber));

                        // First, middle and last name are joined with single spaces. An empty
                        // middle name therefore leaves two spaces between the first and last
                        // names.
                        string fullName = formData.PersonInfo.FirstName + " " + formData.PersonInfo.MiddleName + " " + formData.PersonInfo.LastName;

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_NAME, EscapeXml(fullName));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_FIRST_NAME, EscapeXml(formData.PersonInfo.FirstName));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MIDDLE_NAME, EscapeXml(formData.PersonInfo.MiddleName));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_LAST_NAME, EscapeXml(formData.PersonInfo.LastName));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EGN, EscapeXml(formData.PersonInfo.EGN));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EMAIL, EscapeXml(formData.ContactInfo.Email));
                        // The plain phone token receives the landline number, and the mobile token
                        // receives the mobile number.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PHONE, EscapeXml(formData.ContactInfo.LandlinePhone));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MOBILE_PHONE, EscapeXml(formData.ContactInfo.MobilePhone));

                        List<string> citizList = new List<string>();

                        // Each citizenship GUID is resolved directly and the names are joined with
                        // ", ". For example, two citizenships give "N1, N2".
                        foreach (Guid cit in formData.Citizenships)
                        {
                            citizList.Add(this.db.nom_Citizenship.Where(x => x.GUID == cit).FirstOrDefault().Name);
                        }

                        string citizCsv = string.Join(", ", citizList);

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CITIZENSHIP, EscapeXml(citizCsv));

                        // Each full address is country, district, municipality, settlement and
                        // street joined by ", ". With an unknown district this gives "C, -, M, S,
                        // street".
                        string perm = this.GetCountryName(formData.PermanentAddress.CountryGUID) + ", " + this.GetDistrictName(formData.PermanentAddress.DistrictGUID) + ", " + this.GetMunicipalityName(formData.PermanentAddress.MunicipalityGUID) + ", " + this.GetSettlementName(formData.PermanentAddress.SettlementGUID) + ", " + formData.PermanentAddress.Address;
                        string current = this.GetCountryName(formData.CurrentAddress.CountryGUID) + ", " + this.GetDistrictName(formData.CurrentAddress.DistrictGUID) + ", " + this.GetMunicipalityName(formData.CurrentAddress.MunicipalityGUID) + ", " + this.GetSettlementName(formData.CurrentAddress.SettlementGUID) + ", " + formData.CurrentAddress.Address;
                        string mailing = this.GetCountryName(formData.MailingAddress.CountryGUID) + ", " + this.GetDistrictName(formData.MailingAddress.DistrictGUID) + ", " + this.GetMunicipalityName(formData.MailingAddress.MunicipalityGUID) + ", " + this.GetSettlementName(formData.MailingAddress.SettlementGUID) + ", " + formData.MailingAddress.Address;

                        // Replacements run in sequence on the text left by earlier ones. If one
                        // token's text were contained in another's, replacing the shorter token
                        // first would consume part of the longer one, so the order of these lines
                        // matters.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS, EscapeXml(perm));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_COUNTRY, EscapeXml(this.GetCountryName(formData.PermanentAddress.CountryGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_DISTINCT, EscapeXml(this.GetDistrictName(formData.PermanentAddress.DistrictGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_MUNICIPALITY, EscapeXml(this.GetMunicipalityName(formData.PermanentAddress.MunicipalityGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_SETTLEMENT, EscapeXml(this.GetSettlementName(formData.PermanentAddress.SettlementGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_ADDRESS, EscapeXml(formData.PermanentAddress.Address));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS, EscapeXml(current));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_COUNTRY, EscapeXml(this.GetCountryName(formData.CurrentAddress.CountryGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_DISTINCT, EscapeXml(this.GetDistrictName(formData.CurrentAddress.DistrictGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_MUNICIPALITY, EscapeXml(this.GetMunicipalityName(formData.CurrentAddress.MunicipalityGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_SETTLEMENT, EscapeXml(this.GetSettlementName(formData.CurrentAddress.SettlementGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_ADDRESS, EscapeXml(formData.CurrentAddress.Address));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS, EscapeXml(mailing));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_COUNTRY, EscapeXml(this.GetCountryName(formData.MailingAddress.CountryGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_DISTINCT, EscapeXml(this.GetDistrictName(formData.MailingAddress.DistrictGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_MUNICIPALITY, EscapeXml(this.GetMunicipalityName(formData.MailingAddress.MunicipalityGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_SETTLEMENT, EscapeXml(this.GetSettlementName(formData.MailingAddress.SettlementGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_ADDRESS, EscapeXml(formData.MailingAddress.Address));

                        //Education

                        StringBuilder education = new StringBuilder();

                        // These three lists hold names that are already escaped. They are joined
                        // with raw Word markup below, so that markup has to stay unescaped while
                        // the names must not carry live markup.
                        List<string> degrees = new List<string>();
                        List<string> fields = new List<string>();
                        List<string> dirs = new List<string>();

                        // The counter numbers the combined education entries, starting at 1.
                        int counter = 1;

                        foreach (MediatorEducation edu in formData.Educations)
                        {
                            degrees.Add(EscapeXml(this.db.nom_EducationDegree.Where(x => x.GUID == edu.EducationDegreeGUID).FirstOrDefault().Name));
                            fields.Add(EscapeXml(this.db.nom_EducationField.Where(x => x.GUID == edu.EducationFieldGUID).FirstOrDefault().Name));
                            dirs.Add(EscapeXml(this.db.nom_ProfessionalDirection.Where(x => x.GUID == edu.ProfessionalDirectionGUID).FirstOrDefault().Name));

                            // Each entry is appended as "n. degree, field, direction ". For
                            // example, two entries build "1. D1, F1, P1 2. D2, F2, P2 ". The same
                            // three names are queried again here instead of reusing the lists
                            // above.
                            education.Append(counter).Append(". ")
                                .Append(this.db.nom_EducationDegree.Where(x => x.GUID == edu.EducationDegreeGUID).FirstOrDefault().Name).Append(", ")
                                .Append(this.db.nom_EducationField.Where(x => x.GUID == edu.EducationFieldGUID).FirstOrDefault().Name).Append(", ")
                                .Append(this.db.nom_ProfessionalDirection.Where(x => x.GUID == edu.ProfessionalDirectionGUID).FirstOrDefault().Name).Append(" ");

                            counter++;
                        }

                        string eduDegree = "";
                        string eduField = "";
                        string eduDir = "";

                        // The template GUID is compared case-insensitively with the mediator
                        // application template. Only that template gets the per-entry line breaks.
                        if (docGuid.ToString().ToLower() == BussinessNomenclatures.eDocumentTemplates.Application_Mediator.ToString().ToLower())
                        {
                            // "<w:br />" is a Word line break element. Because it is inserted as
                            // markup, each entry appears on its own line inside a single token.
                            eduDegree = string.Join("<w:br />", degrees);
                            eduField = string.Join("<w:br />", fields);
                            eduDir = string.Join("<w:br />", dirs);
                        }
                        else
                        {
                            // Every other template gets the names on one line, separated by
                            // commas.
                            eduDegree = string.Join(", ", degrees);
                            eduField = string.Join(", ", fields);
                            eduDir = string.Join(", ", dirs);
                        }

                        // TrimEnd drops the trailing space left by the last entry. With no
                        // education entries the result is an empty string.
                        string eudCsv = education.ToString().TrimEnd();

                        // The combined string was built from unescaped names, so it is escaped
                        // once here as a whole.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS, EscapeXml(eudCsv));
                        // These three values are not escaped again. Their names were escaped one
                        // by one, and the separator may be markup that must survive.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS_DEGREE, eduDegree);
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS_FIELD, eduField);
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS_PROFESSIONAL_DIRECTION, eduDir);

                        //Profetions
                        List<string> profNames = new List<string>();

                        // GetProfessionName yields "-" for an unknown GUID, so the list keeps one
                        // item per profession.
                        foreach (var prof in formData.Professions)
                        {
                            profNames.Add(this.GetProfessionName(prof));
                        }

                        string profsCsv = string.Join(", ", profNames);
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PROFESSIONS, EscapeXml(profsCsv));

                        //specializations
                        List<string> specNames = new List<string>();

                        foreach (var spec in formData.Specializations)
                        {
                            specNames.Add(this.GetSpecializationName(spec));
                        }

                        string specsCsv = string.Join(", ", specNames);
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_SPECIALIZATIONS, EscapeXml(specsCsv));

                        List<string> forLangs = new List<string>();

                        foreach (var lang in formData.ForeignLanguages)
                        {
                            forLangs.Add(this.GetForeignLanguageName(lang));
                        }

                        string langCsv = string.Join(", ", forLangs);
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_FOREIGNLANGUAGES, EscapeXml(langCsv));

                        // The training organization is looked up by GUID. Its active revision
                        // supplies the name, with a fixed text used when either the organization
                        // or the revision is absent.
                        var trainOrg = this.db.tbl_TrainingOrganization.Where(x => x.GUID == formData.TrainingOrganizationGUID).FirstOrDefault();
                        var activeRevision = trainOrg != null ? trainOrg.tbl_TrainingOrganizationRevision.Where(x => x.IsActive).FirstOrDefault() : null;
                        string activeName = activeRevision != null ? activeRevision.Name : "Няма информация";
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION, EscapeXml(activeName));

                        // With no organization, the value is null. EscapeXml passes null through,
                        // and string.Replace with a null replacement deletes the token, so the
                        // token's spot is left blank.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.COURT_REGISTRATION, EscapeXml(trainOrg != null ? trainOrg.RegistrationNumber : null));

                        var revision = activeRevision;

                        // The training organization's registration address uses the same five-part
                        // format as the applicant's addresses, or null when there is no active
                        // revision, which again removes the token.
                        string address = revision == null ? null : this.GetCountryName(revision.RegistrationAddress.CountryGUID) + ", " + this.GetDistrictName(revision.RegistrationAddress.DistrictGUID) + ", " + this.GetMunicipalityName(revision.RegistrationAddress.MunicipalityGUID) + ", " + this.GetSettlementName(revision.RegistrationAddress.SettlementGUID) + ", " + revision.RegistrationAddress.Address;

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION_ADDRESS, EscapeXml(address));

                        // Memberships and qualifications are free text. They are joined with ", "
                        // and escaped as one string.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(
                                                                                MediatorTemplateDocumentsConstants.APPLICANT_ORG_MEMBERSHIPS,
                                                                                EscapeXml(string.Join(", ", formData.OrganizationMemberships)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(
                                                                                MediatorTemplateDocumentsConstants.APPLICANT_ADDIT_QUALIFICATIONS,
                                                                                EscapeXml(string.Join(", ", formData.AdditionalQualifications)));

                        // The document list here uses the attachment type names, whereas PrintForm
                        // lists the stored file names.
                        List<string> docs = new List<string>();
                        foreach (var doc in formData.Documents)
                        {
                            docs.Add(doc.AttachmentTypeName);
                        }

                        string docsStr = string.Join(", ", docs);
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.DOCUMENTS, EscapeXml(docsStr));
                    }


                    // This return sits after the inner using has closed, so ToArray reads the
                    // template bytes with every replacement saved into them.
                    return new FileVM
                    {
                        FileName = docTemplate.FileName,
                        MimeType = docTemplate.ContentMimeType,
                        Content = stream.ToArray(),
                    };
                }

            }
            catch (Exception ex)
            {
                // The exception is passed back to the caller, unlike the other public methods
                // here, which return an Exception result.
                throw ex;
            }
        }

        #region Private Methods
        /// <summary>
        /// SecurityElement.Escape replaces the five XML special characters with entities. A null
        /// value stays null, so the Replace calls that receive it delete their token.
        /// </summary>
        private static string EscapeXml(string value)
        {
            return value == null ? null : System.Security.SecurityElement.Escape(value);
        }

        /// <summary>
        /// Each lookup helper below queries one nomenclature table by GUID and returns the row's
        /// name, or "-" when no row matches, including when the id is null.
        /// </summary>
        private string GetCountryName(Guid? id)
        {
            var country = this.db.nom_Country.Where(x => x.GUID == id).FirstOrDefault();
            if (country != null)
            {
                return country.Name;
            }

            return "-";
        }

        private string GetDistrictName(Guid? id)
        {
            var district = this.db.nom_District.Where(x => x.GUID == id).FirstOrDefault();
            if (district != null)
            {
                return district.Name;
            }

            return "-";
        }

        private string GetMunicipalityName(Guid? id)
        {
            var municipality = this.db.nom_Municipality.Where(x => x.GUID == id).FirstOrDefault();
            if (municipality != null)
            {
                return municipality.Name;
            }

            return "-";
        }

        private string GetSettlementName(Guid? id)
        {
            var settlement = this.db.nom_Settlement.Where(x => x.GUID == id).FirstOrDefault();
            if (settlement != null)
            {
                return settlement.Name;
            }

            return "-";
        }

        /// <summary>
        /// Used by GenerateDocument for foreign languages. PrintForm queries that table directly
        /// instead.
        /// </summary>
        private string GetForeignLanguageName(Guid? id)
        {
            var langugage = this.db.nom_ForeignLanguage.Where(x => x.GUID == id).FirstOrDefault();

            if (langugage != null)
            {
                return langugage.Name;
            }

            return "-";
        }

        /// <summary>
        /// Used by GenerateDocument for specializations, with the same "-" fallback as the address
        /// helpers.
        /// </summary>
        private string GetSpecializationName(Guid? id)
        {
            var spec = this.db.nom_Specialization.Where(x => x.GUID == id).FirstOrDefault();

            if (spec != null)
            {
                return spec.Name;
            }

            return "-";
        }

        /// <summary>
        /// Used by GenerateDocument for professions, with the same "-" fallback.
        /// </summary>
        private string GetProfessionName(Guid? id)
        {
            var pro = this.db.nom_Profession.Where(x => x.GUID == id).FirstOrDefault();

            if (pro != null)
            {
                return pro.Name;
            }

            return "-";
        }
        #endregion
    }
}
