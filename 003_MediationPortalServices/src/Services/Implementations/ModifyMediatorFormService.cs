/*
 * Handles the form that changes a registered mediator's recorded details: it checks the form's
 * structure, validates its content against the signed-in user, and on execution closes the
 * mediator's active revision and writes a new one built from the form. Read methods map the active
 * revision back into a form, fetch the approval log entry a revision came from, and list the
 * mediators a user may pick. PrintForm and GenerateDocument turn a stored form into a print model
 * or a filled Word template, resolving nomenclature GUIDs to names. All database work uses the db
 * context, and each execute method saves both revision changes in one SaveChanges call.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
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
using System.Linq;
using System.Security;
using System.Text;
using DocumentFormat.OpenXml.Office2010.Excel;

namespace MediationPortal.Services.Services.Implementations
{
    /// <summary>
    /// Specialises the generic form service for ModifyMediatorForm by overriding the integrity,
    /// validation and execution hooks, and adds public read, print and Word-generation methods. The
    /// dependencies it needs are kept in its own fields as well as being handed to the base
    /// constructor.
    /// </summary>
    public class ModifyMediatorFormService:FormBaseService<ModifyMediatorForm>,IModifyMediatorFormService
    {
        /// <summary>
        /// The one context used for every query and for every SaveChanges in this class. The same
        /// object is also handed to the base constructor.
        /// </summary>
        readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;
        private readonly IAttachedDocumentService _attachedDocumentService;
        private readonly IUserManagementService _userManagementService;
        private readonly IMailingService _mailingService;
        private readonly IInternalSystemService _internalSystemService;

        /// <summary>
        /// Leaves every field null and runs the base parameterless constructor. Any method here
        /// that reads db or a service would then throw a NullReferenceException, so working
        /// instances must come from the other constructor.
        /// </summary>
        public ModifyMediatorFormService()
        {

        }

        /// <summary>
        /// Passes the dependencies to the base in a different order from its own parameters. It
        /// keeps copies of all of them except the payment service, which only the base receives.
        /// </summary>
        public ModifyMediatorFormService(MediationPortalEntitiesLoggable database,
                                        IMapper mapper,
                                        IAttachedDocumentService attachedDocumentService,
                                        IUserManagementService userManagementService,
                                        IMailingService mailingService,
                                        IPaymentService paymentService,
                                        IInternalSystemService internalSystemService)
            : base(database, mapper, attachedDocumentService, mailingService,
                paymentService, internalSystemService, userManagementService)
        {
            db = database;
            _mapper = mapper;
            _attachedDocumentService = attachedDocumentService;
            _userManagementService = userManagementService;
            _mailingService = mailingService;
            _internalSystemService = internalSystemService;
        }

        /// <summary>
        /// Checks the form's structure and stops at the first problem by throwing
        /// BusinessException, unlike ValidateForm, which gathers user-facing messages. The only
        /// return is true, so callers see either true or an exception.
        /// </summary>
        internal override bool CheckFormIntegrity(ModifyMediatorForm form)
        {
            var errBuf = new List<string>();
            // A form without its own identity could not be linked to the revision it produces,
            // since execution stores form.GUID as the new revision's BasedOnFormGUID.
            if (form.GUID == Guid.Empty)
            {
                throw new BusinessException("Empty GUID");
            }

            // The execute, print and document methods read PersonInfo, the three addresses and
            // ContactInfo without null checks. Each must be present here, or the first use would
            // fail with a NullReferenceException.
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
                throw new BusinessException("CurrentAddress not defined");
            }
            if (form.MailingAddress == null)
            {
                throw new BusinessException("CurrentAddress not defined");
            }
            if (form.ContactInfo == null)
            {
                throw new BusinessException("ContactInfo not defined");
            }
            
            // Documents must be a non-null collection, since Any on null throws. Every attachment
            // needs a GUID that is neither null nor Guid.Empty. An empty list passes both this
            // check and the next one.
            if (form.Documents.Any(x=> !x.GUID.HasValue) || form.Documents.Any(x => x.GUID == Guid.Empty))
            {
                throw new BusinessException("Attachment GUID not defined");
            }
            // Duplicates are found by comparing the distinct count with the total. Example: GUIDs
            // a, b, a give 2 distinct values against 3 entries, so the form is rejected. Nulls
            // were already excluded above, so they cannot merge here.
            if (form.Documents.Select(x => x.GUID).Distinct().Count() < form.Documents.Count())
            {
                throw new BusinessException("Attachment GUID value(s) is found more than once");
            }
            return true;
        }

        /// <summary>
        /// Applies an approved change. It loads the form, closes the mediator's active revision,
        /// and adds a new active revision with status Listed. That revision's person, address,
        /// contact and list rows are all new records copied from the form. Any exception inside,
        /// including the BusinessException thrown by its own checks, reaches the catch and is
        /// wrapped in a BusinessException with a general message, with the original kept as the
        /// inner exception.
        /// </summary>
        internal override string ExecuteForm(Guid formGuid)
        {
            try
            {
                OperationResult<ModifyMediatorForm> model = GetForm(formGuid);
                // A failed load is turned into its stored exception. It then takes the same path
                // as every other failure and is wrapped by the catch below.
                if (model.Type != ResultType.Success)
                {
                    throw model.exception;
                }

                ModifyMediatorForm form = model.ResultData;

                // ModifiedMediatorGuid is nullable. A null value matches no mediator, so the check
                // below rejects it before .Value is read when the new revision is built.
                var mediator = db.tbl_Mediator.Where(x => x.GUID == form.ModifiedMediatorGuid).FirstOrDefault();
                // Looks up the revision flagged IsActive. The update relies on one active revision
                // per mediator; if several exist, only the first one returned is closed.
                var revision = db.tbl_MediatorRevision.Where(x => x.MediatorGUID == form.ModifiedMediatorGuid).Where(x => x.IsActive).FirstOrDefault();
                if (mediator == null)
                {
                    throw new BusinessException("В регистъра не е намерен този Медиатор");
                }

                // Closing the old revision stays a tracked change until SaveChanges below, where
                // it is written together with the insert. EffectiveTo and the new EffectiveFrom
                // come from separate DateTime.UtcNow calls, so they can differ by a few ticks.
                revision.EffectiveTo = DateTime.UtcNow;
                revision.IsActive = false;

                //insert revision
                var newRevision = new tbl_MediatorRevision
                {
                    GUID = Guid.NewGuid(),
                    MediatorGUID = form.ModifiedMediatorGuid.Value,
                    StatusGUID = BussinessNomenclatures.eMediatorStatus.Listed,
                    EffectiveFrom = DateTime.UtcNow,
                    IsActive = true,
                    TrainingOrganizationGUID = form.TrainingOrganizationGUID,
                    BasedOnFormGUID = form.GUID,

                    tbl_Person = new tbl_Person()
                    {
                        GUID = Guid.NewGuid(),
                        FirstName = form.PersonInfo.FirstName,
                        MiddleName = form.PersonInfo.MiddleName,
                        LastName = form.PersonInfo.LastName,
                        EGN = form.PersonInfo.EGN
                    },
                    PermanentAddress = new tbl_Address
                    {
                        GUID = Guid.NewGuid(),
                        CountryGUID = form.PermanentAddress.CountryGUID,
                        MunicipalityGUID = form.PermanentAddress.MunicipalityGUID,
                        DistrictGUID = form.PermanentAddress.DistrictGUID,
                        SettlementGUID = form.PermanentAddress.SettlementGUID,
                        Address = form.PermanentAddress.Address
                    },
                    CurrentAddress = new tbl_Address
                    {
                        GUID = Guid.NewGuid(),
                        CountryGUID = form.CurrentAddress.CountryGUID,
                        MunicipalityGUID = form.CurrentAddress.MunicipalityGUID,
                        DistrictGUID = form.CurrentAddress.DistrictGUID,
                        SettlementGUID = form.CurrentAddress.SettlementGUID,
                        Address = form.CurrentAddress.Address
                    },
                    MailingAddress = new tbl_Address
                    {
                        GUID = Guid.NewGuid(),
                        CountryGUID = form.MailingAddress.CountryGUID,
                        MunicipalityGUID = form.MailingAddress.MunicipalityGUID,
                        DistrictGUID = form.MailingAddress.DistrictGUID,
                        SettlementGUID = form.MailingAddress.SettlementGUID,
                        Address = form.MailingAddress.Address
                    },
                    tbl_Contact = new tbl_Contact
                    {
                        GUID = Guid.NewGuid(),
                        Email = form.ContactInfo.Email,
                        Fax = form.ContactInfo.Fax,
                        LandlinePhone = form.ContactInfo.LandlinePhone,
                        MobilePhone = form.ContactInfo.MobilePhone
                    }
                };

                // Each list on the form becomes child rows of the new revision, each with a fresh
                // GUID. An empty list adds no rows. Nothing removes repeats, so a value listed
                // twice gives two rows.
                foreach (var citizenship in form.Citizenships)
                {
                    newRevision.tbl_MediatorCitizenship.Add(new tbl_MediatorCitizenship
                    {
                        GUID = Guid.NewGuid(),
                        CitizenshipGUID = citizenship,
                    });
                }

                foreach (var foreignLanguage in form.ForeignLanguages)
                {
                    newRevision.tbl_MediatorForeignLanguage.Add(new tbl_MediatorForeignLanguage
                    {
                        GUID = Guid.NewGuid(),
                        ForeignLanuageGUID = foreignLanguage,
                    });
                }

                // Memberships and qualifications are free text, stored as Name and Qualification
                // strings, whereas the other lists hold nomenclature GUIDs.
                foreach (string member in form.OrganizationMemberships)
                {
                    newRevision.tbl_MediatorOrganizationMembership.Add(new tbl_MediatorOrganizationMembership
                    {
                        GUID = Guid.NewGuid(),
                        Name = member
                    });
                }

                foreach (var profession in form.Professions)
                {
                    newRevision.tbl_MediatorProfession.Add(new tbl_MediatorProfession
                    {
                        GUID = Guid.NewGuid(),
                        ProfessionGUID = profession,
                    });
                }

                foreach (string qualification in form.AdditionalQualifications)
                {
                    newRevision.tbl_MediatorQualification.Add(new tbl_MediatorQualification
                    {
                        GUID = Guid.NewGuid(),
                        Qualification = qualification
                    });
                }

                foreach (var specialization in form.Specializations)
                {
                    newRevision.tbl_MediatorSpecialization.Add(new tbl_MediatorSpecialization
                    {
                        GUID = Guid.NewGuid(),
                        SpecializationGUID = specialization,
                    });
                }

                // Each education copies its three GUIDs into one row. ValidateForm reports any of
                // them that is left as Guid.Empty.
                foreach (var education in form.Educations)
                {
                    newRevision.tbl_MediatorEducation.Add(new tbl_MediatorEducation
                    {
                        GUID = Guid.NewGuid(),
                        EducationDegreeGUID = education.EducationDegreeGUID,
                        EducationFieldGUID = education.EducationFieldGUID,
                        ProfessionalDirectionGUID = education.ProfessionalDirectionGUID
                    });
                }

                // Adding the root revision also adds the new person, addresses, contact and child
                // rows attached to it. Entity Framework runs SaveChanges in a single transaction,
                // so the closed old revision and the new one are stored together or not at all.
                db.tbl_MediatorRevision.Add(newRevision);
                db.SaveChanges();
                // The success text wraps the registration number in HTML bold tags, so whatever
                // displays it receives markup rather than plain text.
                return "Обстоятелствата на Медиатор с рег.номер: <b>" + mediator.RegistrationNumber + "</b> бяха успешно отбелязани в регистъра";
            }
            catch (Exception ex)
            {
                // The inner exception holds the real cause. The outer message is the same for
                // every failure.
                throw new BusinessException("Грешка при нанасяне на промени по обстоятелствата на медиатора", ex);
            }
        }

        /// <summary>
        /// Records a removal the same way ExecuteForm records a change, step for step; the only
        /// difference is that the new active revision gets status Removed. It still copies the
        /// form's person, addresses, contacts and lists into that revision, and it returns the same
        /// success text. ValidateForm rejects a mediator with any Removed revision, so a mediator
        /// that has passed through here fails validation on later modify forms.
        /// </summary>
        internal override string ExecuteRemoveForm(Guid formGuid)
        {
            try
            {
                OperationResult<ModifyMediatorForm> model = GetForm(formGuid);
                if (model.Type != ResultType.Success)
                {
                    throw model.exception;
                }

                ModifyMediatorForm form = model.ResultData;

                var mediator = db.tbl_Mediator.Where(x => x.GUID == form.ModifiedMediatorGuid).FirstOrDefault();
                var revision = db.tbl_MediatorRevision.Where(x => x.MediatorGUID == form.ModifiedMediatorGuid).Where(x => x.IsActive).FirstOrDefault();
                if (mediator == null)
                {
                    throw new BusinessException("В регистъра не е намерен този Медиатор");
                }

                // The closing and insert steps repeat ExecuteForm exactly. The two methods share
                // no helper, so an edit to one is not picked up by the other.
                revision.EffectiveTo = DateTime.UtcNow;
                revision.IsActive = false;

                //insert revision
                var newRevision = new tbl_MediatorRevision
                {
                    GUID = Guid.NewGuid(),
                    MediatorGUID = form.ModifiedMediatorGuid.Value,
                    StatusGUID = BussinessNomenclatures.eMediatorStatus.Removed,
                    EffectiveFrom = DateTime.UtcNow,
                    IsActive = true,
                    TrainingOrganizationGUID = form.TrainingOrganizationGUID,
                    BasedOnFormGUID = form.GUID,

                    tbl_Person = new tbl_Person()
                    {
                        GUID = Guid.NewGuid(),
                        FirstName = form.PersonInfo.FirstName,
                        MiddleName = form.PersonInfo.MiddleName,
                        LastName = form.PersonInfo.LastName,
                        EGN = form.PersonInfo.EGN
                    },
                    PermanentAddress = new tbl_Address
                    {
                        GUID = Guid.NewGuid(),
                        CountryGUID = form.PermanentAddress.CountryGUID,
                        MunicipalityGUID = form.PermanentAddress.MunicipalityGUID,
                        DistrictGUID = form.PermanentAddress.DistrictGUID,
                        SettlementGUID = form.PermanentAddress.SettlementGUID,
                        Address = form.PermanentAddress.Address
                    },
                    CurrentAddress = new tbl_Address
                    {
                        GUID = Guid.NewGuid(),
                        CountryGUID = form.CurrentAddress.CountryGUID,
                        MunicipalityGUID = form.CurrentAddress.MunicipalityGUID,
                        DistrictGUID = form.CurrentAddress.DistrictGUID,
                        SettlementGUID = form.CurrentAddress.SettlementGUID,
                        Address = form.CurrentAddress.Address
                    },
                    MailingAddress = new tbl_Address
                    {
                        GUID = Guid.NewGuid(),
                        CountryGUID = form.MailingAddress.CountryGUID,
                        MunicipalityGUID = form.MailingAddress.MunicipalityGUID,
                        DistrictGUID = form.MailingAddress.DistrictGUID,
                        SettlementGUID = form.MailingAddress.SettlementGUID,
                        Address = form.MailingAddress.Address
                    },
                    tbl_Contact = new tbl_Contact
                    {
                        GUID = Guid.NewGuid(),
                        Email = form.ContactInfo.Email,
                        Fax = form.ContactInfo.Fax,
                        LandlinePhone = form.ContactInfo.LandlinePhone,
                        MobilePhone = form.ContactInfo.MobilePhone
                    }
                };

                foreach (var citizenship in form.Citizenships)
                {
                    newRevision.tbl_MediatorCitizenship.Add(new tbl_MediatorCitizenship
                    {
                        GUID = Guid.NewGuid(),
                        CitizenshipGUID = citizenship,
                    });
                }

                foreach (var foreignLanguage in form.ForeignLanguages)
                {
                    newRevision.tbl_MediatorForeignLanguage.Add(new tbl_MediatorForeignLanguage
                    {
                        GUID = Guid.NewGuid(),
                        ForeignLanuageGUID = foreignLanguage,
                    });
                }

                foreach (string member in form.OrganizationMemberships)
                {
                    newRevision.tbl_MediatorOrganizationMembership.Add(new tbl_MediatorOrganizationMembership
                    {
                        GUID = Guid.NewGuid(),
                        Name = member
                    });
                }

                foreach (var profession in form.Professions)
                {
                    newRevision.tbl_MediatorProfession.Add(new tbl_MediatorProfession
                    {
                        GUID = Guid.NewGuid(),
                        ProfessionGUID = profession,
                    });
                }

                foreach (string qualification in form.AdditionalQualifications)
                {
                    newRevision.tbl_MediatorQualification.Add(new tbl_MediatorQualification
                    {
                        GUID = Guid.NewGuid(),
                        Qualification = qualification
                    });
                }

                foreach (var specialization in form.Specializations)
                {
                    newRevision.tbl_MediatorSpecialization.Add(new tbl_MediatorSpecialization
                    {
                        GUID = Guid.NewGuid(),
                        SpecializationGUID = specialization,
                    });
                }

                foreach (var education in form.Educations)
                {
                    newRevision.tbl_MediatorEducation.Add(new tbl_MediatorEducation
                    {
                        GUID = Guid.NewGuid(),
                        EducationDegreeGUID = education.EducationDegreeGUID,
                        EducationFieldGUID = education.EducationFieldGUID,
                        ProfessionalDirectionGUID = education.ProfessionalDirectionGUID
                    });
                }
                
                // Saved in one call, as in ExecuteForm, so the removal revision and the closed old
                // one are stored together.
                db.tbl_MediatorRevision.Add(newRevision);

                db.SaveChanges();
                return "Обстоятелствата на Медиатор с рег.номер: <b>" + mediator.RegistrationNumber + "</b> бяха успешно отбелязани в регистъра";
            }
            catch (Exception ex)
            {
                throw new BusinessException("Грешка при нанасяне на промени по обстоятелствата на медиатора", ex);
            }
        }

        /// <summary>
        /// Checks the form's content and collects every problem as a message instead of stopping at
        /// the first one. It returns Error with the whole list, or a plain Success. Users whose
        /// allowed actions include CreateRepModifyMediatorForm may file for any mediator and any
        /// EGN, while other users are tied to their own EGN.
        /// </summary>
        internal override OperationResult<ModifyMediatorForm> ValidateForm(Guid formGuid)
        {
            var errBuf = new List<string>();

            // The checks below dereference PersonInfo, ContactInfo and the three addresses, which
            // are the parts CheckFormIntegrity requires to be present.
            ModifyMediatorForm form = GetForm(formGuid).ResultData;

            // Revisions are included in the same query because the checks below read the active
            // revision's person and scan the whole revision history.
            tbl_Mediator mediator = db.tbl_Mediator.Include(x=>x.tbl_MediatorRevision).Where(x => x.GUID == form.ModifiedMediatorGuid).FirstOrDefault();

            // IsEmployee is true only when the signed-in user's allowed actions contain
            // CreateRepModifyMediatorForm. When true, it switches off both EGN ownership checks.
            bool IsEmployee = _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId).Contains(eAllowedAction.CreateRepModifyMediatorForm);

            // The signed-in user's EGN is the reference value for both ownership checks.
            var userEgn = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData.EGN;

            // A non-employee must enter their own EGN on the form.
            if (!IsEmployee && form.PersonInfo.EGN != userEgn)
            {
                errBuf.Add("Въведеното ЕГН в заявлението не отговаря на Вашето");
            }

            // A non-employee may only modify a mediator whose active revision holds their own EGN.
            if (!IsEmployee && mediator != null)
            {
                if (mediator.tbl_MediatorRevision.First(x => x.IsActive).tbl_Person.EGN != userEgn)
                {
                    errBuf.Add("Нямате права за промяна на избраният Медиатор. Не съвпадате по ЕГН");
                }
            }
            // A missing mediator adds a message, but the remaining checks still run, so the user
            // sees every problem at once.
            if (mediator is null)
            {
                errBuf.Add("Изберете Медиатор за промяна");
            }
            // Any Removed status anywhere in the history blocks the form, not only a Removed
            // status on the active revision. A mediator that was once removed therefore stays
            // unmodifiable here.
            if (mediator != null && mediator.tbl_MediatorRevision.Any(x => x.StatusGUID == BussinessNomenclatures.eMediatorStatus.Removed))
            {
                errBuf.Add("Медиатора е заличен и статуса не подлежи на промяна");
            }
            // All three name parts are required, and whitespace-only text counts as missing.
            if (string.IsNullOrWhiteSpace(form.PersonInfo.FirstName) || string.IsNullOrWhiteSpace(form.PersonInfo.MiddleName) || string.IsNullOrWhiteSpace(form.PersonInfo.LastName))
            {
                errBuf.Add("Въведете три имена на заявителя");
            }
            // The EGN field accepts either an EGN or an LNCH. The message appears only when the
            // value fails both checks.
            if (!_userManagementService.IsValidEGN(form.PersonInfo.EGN) && !_userManagementService.IsValidLNCH(form.PersonInfo.EGN))
            {
                errBuf.Add("Невалидно ЕГН/ЛНЧ");
            }
            // At least one citizenship is needed. Count is read directly, so Citizenships must not
            // be null.
            if (form.Citizenships.Count == 0)
            {
                errBuf.Add("Въведете гражданство");
            }
            // One phone number is enough: the message appears only when both the landline and the
            // mobile number are blank.
            if (string.IsNullOrWhiteSpace(form.ContactInfo.LandlinePhone) && string.IsNullOrWhiteSpace(form.ContactInfo.MobilePhone))
            {
                errBuf.Add("Въведете стационарен или мобилен телефон");
            }
            // The two email checks exclude each other: a blank address gets the first message, and
            // a non-blank one that IsValidEmail rejects gets the second, never both.
            if (string.IsNullOrWhiteSpace(form.ContactInfo.Email))
            {
                errBuf.Add("Въведете електронна поща");
            }
            if (!string.IsNullOrWhiteSpace(form.ContactInfo.Email) && !_mailingService.IsValidEmail(form.ContactInfo.Email))
            {
                errBuf.Add("Въведете валидна електронна поща");
            }
            // Country and the free-text address are always required. Only when the country is
            // Constants.BULGARIA_GUID must district, municipality and settlement also be set.
            // Example: a foreign country with no district passes, while BULGARIA_GUID with a null
            // settlement fails. The same rule is repeated for the permanent and mailing addresses.
            if (form.CurrentAddress.CountryGUID is null
                || (form.CurrentAddress.CountryGUID == Constants.BULGARIA_GUID && (form.CurrentAddress.DistrictGUID is null
                || form.CurrentAddress.MunicipalityGUID is null || form.CurrentAddress.SettlementGUID is null)) || string.IsNullOrWhiteSpace(form.CurrentAddress.Address))
            {
                errBuf.Add("Въведете всички полета за настоящ адрес");
            }
            if (form.PermanentAddress.CountryGUID is null
                || (form.PermanentAddress.CountryGUID == Constants.BULGARIA_GUID && (form.PermanentAddress.DistrictGUID is null
                || form.PermanentAddress.MunicipalityGUID is null || form.PermanentAddress.SettlementGUID is null)) || string.IsNullOrWhiteSpace(form.PermanentAddress.Address))
            {
                errBuf.Add("Въведете всички полета за постоянен адрес");
            }
            if (form.MailingAddress.CountryGUID is null
                || (form.MailingAddress.CountryGUID == Constants.BULGARIA_GUID && (form.MailingAddress.DistrictGUID is null
                || form.MailingAddress.MunicipalityGUID is null || form.MailingAddress.SettlementGUID is null)) || string.IsNullOrWhiteSpace(form.MailingAddress.Address))
            {
                errBuf.Add("Въведете всички полета за адрес на осъществяване на дейността");
            }
            // An empty list gets one message. Otherwise each of the three field checks adds its
            // message once, however many educations leave that field as Guid.Empty.
            if (form.Educations.Count == 0)
            {
                errBuf.Add("Въведете образование");
            }
            else
            {
                if (form.Educations.Any(x => x.EducationDegreeGUID == Guid.Empty))
                {
                    errBuf.Add("Въведете образователно квалификационна степен");
                }
                if (form.Educations.Any(x => x.EducationFieldGUID == Guid.Empty))
                {
                    errBuf.Add("Въведете област на висше образование");
                }
                if (form.Educations.Any(x => x.ProfessionalDirectionGUID == Guid.Empty))
                {
                    errBuf.Add("Въведете професионално направление");
                }
            }
            // Only null is checked here. GenerateDocument later reads the organisation row and its
            // active revision for this GUID without null checks.
            if (form.TrainingOrganizationGUID == null)
            {
                errBuf.Add("Въведете обучителна организация");
            }
            // The required types come from the inherited GetRequiredFormAttachmentTypes. Only
            // entries marked Mandatory are checked, matched by attachment type GUID, and each
            // missing type adds its own message naming the type.
            var reqAttachments = GetRequiredFormAttachmentTypes().ResultData;

            foreach (var reqAtt in reqAttachments)
            {
                if (reqAtt.Mandatory && !form.Documents.Any(x => x.AttachedDocumentTypeGUID == reqAtt.AttachedDocumentTypeGUID))
                {
                    errBuf.Add("Прикачете <b>" + reqAtt.AttachmentTypeName + "</b> към завлението");
                }
            }
            // Every attached document must have a type, even when the form already covers all the
            // mandatory ones.
            if (form.Documents.Any(x => x.AttachedDocumentTypeGUID == null))
            {
                errBuf.Add("Изберете тип на документа за всички прикачени документи");
            }

            // The caller receives the full message list under one general heading.
            if (errBuf.Any())
            {
                return OperationResult<ModifyMediatorForm>.Error("Невалидни данни!", errBuf);
            }
            return OperationResult<ModifyMediatorForm>.Success();
        }

        /// <summary>
        /// Returns the mediator's active revision mapped back into a ModifyMediatorForm through
        /// _mapper. A missing revision throws inside the try, so both that case and any database
        /// error come back as an Exception result instead of propagating.
        /// </summary>
        public OperationResult<ModifyMediatorForm> GetMediatorsCurrentData(Guid mediatorGuid)
        {
            try
            {
                var revision = db.tbl_MediatorRevision.Where(x => x.MediatorGUID == mediatorGuid && x.IsActive == true).FirstOrDefault();
                if (revision == null)
                {
                    throw new Exception("Несъществуващ медиатор");
                }

                return OperationResult<ModifyMediatorForm>.Success(_mapper.Map<ModifyMediatorForm>(revision));
            }
            catch (Exception ex)
            {
                return OperationResult<ModifyMediatorForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Follows the active revision's BasedOnFormGUID to the log of the form that revision came
        /// from. It takes the first entry of action type MinisterApproval that has a message. A
        /// revision with no source form returns an Error result. A form with no such log entry
        /// still returns Success, carrying whatever the mapper produces from a null source.
        /// </summary>
        public OperationResult<ApplicationFormLog> GetMediatorAdditionalInfo(Guid mediatorGuid)
        {
            try
            {
                var revision = db.tbl_MediatorRevision.Where(x => x.MediatorGUID == mediatorGuid && x.IsActive == true).FirstOrDefault();
                if (revision == null)
                {
                    throw new Exception("Несъществуващ медиатор");
                }

                if (revision.BasedOnFormGUID != null)
                {
                    var logForm = db.log_ApplicationFormLog.Where(x => x.ApplicationFormGUID == revision.BasedOnFormGUID && x.Message != null && x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval).FirstOrDefault();
                    return OperationResult<ApplicationFormLog>.Success(_mapper.Map<ApplicationFormLog>(logForm));
                }

                return OperationResult<ApplicationFormLog>.Error("Грешка при зареждане на заповедта на Министър");
            }
            catch (Exception ex)
            {
                return OperationResult<ApplicationFormLog>.Exception(ex);
            }
        }

        /// <summary>
        /// Lists mediators whose active revision is not Removed. Ordinary users get those whose
        /// person EGN equals theirs, while the Administrator and EmployeeRegister roles get all of
        /// them. The role test compares RoleId with the role constant's text, ignoring case.
        /// Results are mapped to MediatorSelectVM and sorted by FirstName in memory after the
        /// query.
        /// </summary>
        public OperationResult<List<MediatorSelectVM>> GetMediatorsForSelection()
        {
            try
            {
                var user = db.AspNetUsers.FirstOrDefault(x => x.Id == CustomAppContext.Current.UserId);
                UserInfo userInfo = _mapper.Map<UserInfo>(user);

                // The user's own list is queried before the role check, so privileged users run
                // both queries and this result is discarded.
                var activeMediator = db.tbl_MediatorRevision.Include(x => x.tbl_Mediator).Include(x => x.tbl_Person).Where(x => x.tbl_Person.EGN == userInfo.EGN && x.IsActive == true && x.StatusGUID != BussinessNomenclatures.eMediatorStatus.Removed).ToList();

                if(userInfo.RoleId.ToLower() == BussinessNomenclatures.eUserRoles.Administrator.ToString().ToLower() ||
                   userInfo.RoleId.ToLower() == BussinessNomenclatures.eUserRoles.EmployeeRegister.ToString().ToLower())
                {
                    // Privileged roles see every active, non-removed revision, whatever its EGN.
                    var allActiveMediators = db.tbl_MediatorRevision.Include(x => x.tbl_Mediator).Include(x => x.tbl_Person).Where(x =>x.IsActive == true && x.StatusGUID != BussinessNomenclatures.eMediatorStatus.Removed).ToList();

                    return OperationResult<List<MediatorSelectVM>>.Success(allActiveMediators.Select(x => _mapper.Map<MediatorSelectVM>(x)).OrderBy(x => x.FirstName).ToList());
                }

                return OperationResult<List<MediatorSelectVM>>.Success(activeMediator.Select(x => _mapper.Map<MediatorSelectVM>(x)).OrderBy(x => x.FirstName).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<MediatorSelectVM>>.Exception(ex);
            }
        }

        /// <summary>
        /// Builds the print model for a stored form. Address GUIDs become names through the
        /// Get...Name helpers, which fall back to a dash, and list GUIDs become names through
        /// direct lookups. Those direct lookups read .Name on FirstOrDefault, so a GUID with no
        /// nomenclature row throws NullReferenceException, which the catch returns as an Exception
        /// result.
        /// </summary>
        public OperationResult<MediatorPrintVM> PrintForm(Guid id)
        {
            try
            {
                var form = GetForm(id).ResultData;
                FullAddressVM permanentAddress = new FullAddressVM()
                {
                    CountryName = GetCountryName(form.PermanentAddress.CountryGUID),
                    DistrictName = GetDistrictName(form.PermanentAddress.DistrictGUID),
                    MunicipalityName = GetMunicipalityName(form.PermanentAddress.MunicipalityGUID),
                    SettlementName = GetSettlementName(form.PermanentAddress.SettlementGUID),
                    Address = form.PermanentAddress.Address
                };

                FullAddressVM currentAddress = new FullAddressVM()
                {
                    CountryName = GetCountryName(form.CurrentAddress.CountryGUID),
                    DistrictName = GetDistrictName(form.CurrentAddress.DistrictGUID),
                    MunicipalityName = GetMunicipalityName(form.CurrentAddress.MunicipalityGUID),
                    SettlementName = GetSettlementName(form.CurrentAddress.SettlementGUID),
                    Address = form.CurrentAddress.Address
                };

                FullAddressVM mailingAddress = new FullAddressVM()
                {
                    CountryName = GetCountryName(form.MailingAddress.CountryGUID),
                    DistrictName = GetDistrictName(form.MailingAddress.DistrictGUID),
                    MunicipalityName = GetMunicipalityName(form.MailingAddress.MunicipalityGUID),
                    SettlementName = GetSettlementName(form.MailingAddress.SettlementGUID),
                    Address = form.MailingAddress.Address
                };

                // Takes whichever revision of the training organisation the query returns first.
                // If there is none, the model shows the fallback text.
                var trainingOrgRev = db.tbl_TrainingOrganizationRevision.FirstOrDefault(x => x.TrainingOrganizationGUID == form.TrainingOrganizationGUID);

                List<MediatorEducationVM> educations = new List<MediatorEducationVM>();
                foreach (var education in form.Educations)
                {
                    MediatorEducationVM edu = new MediatorEducationVM()
                    {
                        EducationDegree = db.nom_EducationDegree.Where(x => x.GUID == education.EducationDegreeGUID).FirstOrDefault().Name,
                        EducationField = db.nom_EducationField.Where(x => x.GUID == education.EducationFieldGUID).FirstOrDefault().Name,
                        ProfessionalDirection = db.nom_ProfessionalDirection.Where(x => x.GUID == education.ProfessionalDirectionGUID).FirstOrDefault().Name
                    };

                    educations.Add(edu);
                }

                var citizenships = new List<string>();
                foreach (var guid in form.Citizenships)
                {
                    citizenships.Add(db.nom_Citizenship.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }

                var professions = new List<string>();
                foreach (var guid in form.Professions)
                {
                    professions.Add(db.nom_Profession.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }

                var foreignLanguages = new List<string>();
                foreach (var guid in form.ForeignLanguages)
                {
                    foreignLanguages.Add(db.nom_ForeignLanguage.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }
                var specializations = new List<string>();
                foreach (var guid in form.Specializations)
                {
                    specializations.Add(db.nom_Specialization.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }
                // The form type name comes from the nomenclature row for the ModifyMediatorForm
                // type, independent of the form itself.
                string formType = db.nom_ApplicationFormType.Where(x => x.GUID == BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm).FirstOrDefault().Name;

                var docs = new List<string>();
                // Attachments are shown by their stored file name, looked up for each document
                // GUID in tbl_AttachedDocument.
                foreach (var doc in form.Documents)
                {
                    var att = db.tbl_AttachedDocument.Where(x => x.GUID == doc.GUID).FirstOrDefault();
                    var name = att.FileName;
                    docs.Add(name);
                }
                // Only a revision that execution created from this form carries the form's GUID in
                // BasedOnFormGUID, and that revision must still be active. Before execution, or
                // once a later revision has replaced it, regForm is null and no differences are
                // printed.
                var regForm = db.tbl_MediatorRevision.Where(x => x.BasedOnFormGUID == form.GUID
                      && x.IsActive == true).FirstOrDefault();

                var differenceDict = new Dictionary<string, string>();

                if (regForm != null)
                {
                    // Mapping the revision into a ModifyMediatorForm gives both sides of the
                    // comparison the same shape. The submitted form is the first argument and the
                    // register state is the second.
                    ModifyMediatorForm formReg = _mapper.Map<ModifyMediatorForm>(regForm);
                    differenceDict = CheckForDifferences(form, formReg);
                }

                // A missing status, incoming number or internal number prints as the word for none
                // instead of a blank.
                MediatorPrintVM mediatorPrintVM = new MediatorPrintVM()
                {
                    PersonInfo = form.PersonInfo,
                    PermanentAddress = permanentAddress,
                    CurrentAddress = currentAddress,
                    MailingAddress = mailingAddress,
                    ContactInfo = form.ContactInfo,
                    TrainingOrganization = trainingOrgRev != null ? trainingOrgRev.Name : "Няма информация",
                    Educations = educations,
                    Citizenships = citizenships,
                    Professions = professions,
                    ForeignLanguages = foreignLanguages,
                    Specializations = specializations,
                    OrganizationMemberships = form.OrganizationMemberships,
                    AdditionalQualifications = form.AdditionalQualifications,
                    FormType = formType,
                    FormStatusName = !string.IsNullOrEmpty(form.FormStatusName) ? form.FormStatusName : "няма",
                    IncomingNumber = !string.IsNullOrEmpty(form.IncomingNumber) ? form.IncomingNumber : "няма",
                    InternalNumber = !string.IsNullOrEmpty(form.InternalNumber) ? form.InternalNumber : "няма",
                    Documents = docs,
                    LastFormDifferences = differenceDict
                };

                return OperationResult<MediatorPrintVM>.Success(mediatorPrintVM);
            }
            catch (Exception ex)
            {
                return OperationResult<MediatorPrintVM>.Exception(ex);
            }
        }

        /// <summary>
        /// Lists what differs between form and correctingForm as label-to-text pairs. Single fields
        /// are added only when they differ, written as the form's value, an arrow, then
        /// correctingForm's value. For each list, values found only in form are reported as removed
        /// and values found only in correctingForm as added. Those list keys are always added, with
        /// an empty string when nothing changed. Example: citizenships A, B against B, C give
        /// removed A and added C.
        /// </summary>
        private Dictionary<string, string> CheckForDifferences(ModifyMediatorForm form, ModifyMediatorForm correctingForm)
        {
            Dictionary<string, string> stringBuilder = new Dictionary<string, string>();

            // The three name parts are compared separately but reported as one entry holding both
            // full names.
            if (form.PersonInfo.FirstName != correctingForm.PersonInfo.FirstName
                || form.PersonInfo.MiddleName != correctingForm.PersonInfo.MiddleName
                || form.PersonInfo.LastName != correctingForm.PersonInfo.LastName)
            {
                stringBuilder.Add("Име", form.PersonInfo.FirstName + " " + form.PersonInfo.MiddleName + " " + form.PersonInfo.LastName + " -> " + correctingForm.PersonInfo.FirstName + " " + correctingForm.PersonInfo.MiddleName + " " + correctingForm.PersonInfo.LastName);
            }

            if (form.PersonInfo.EGN != correctingForm.PersonInfo.EGN)
            {
                stringBuilder.Add("ЕГН", form.PersonInfo.EGN + " -> " + correctingForm.PersonInfo.EGN);
            }

            // Address parts are compared by GUID and shown by name, and a GUID with no matching
            // row prints as a dash.
            if (form.PermanentAddress.CountryGUID != correctingForm.PermanentAddress.CountryGUID)
            {
                stringBuilder.Add("Постоянен адрес (Държава)", GetCountryName(form.PermanentAddress.CountryGUID) + " -> " + GetCountryName(correctingForm.PermanentAddress.CountryGUID));
            }
            if (form.PermanentAddress.DistrictGUID != correctingForm.PermanentAddress.DistrictGUID)
            {
                stringBuilder.Add("Постоянен адрес (Област)", GetDistrictName(form.PermanentAddress.DistrictGUID) + " -> " + GetDistrictName(correctingForm.PermanentAddress.DistrictGUID));
            }

            if (form.PermanentAddress.MunicipalityGUID != correctingForm.PermanentAddress.MunicipalityGUID)
            {
                stringBuilder.Add("Постоянен адрес (Община)", GetMunicipalityName(form.PermanentAddress.MunicipalityGUID) + " -> " + GetMunicipalityName(correctingForm.PermanentAddress.MunicipalityGUID));
            }

            if (form.PermanentAddress.SettlementGUID != correctingForm.PermanentAddress.SettlementGUID)
            {
                stringBuilder.Add("Постоянен адрес (Населено място)", GetSettlementName(form.PermanentAddress.SettlementGUID) + " -> " + GetSettlementName(correctingForm.PermanentAddress.SettlementGUID));
            }

            if (form.PermanentAddress.Address != correctingForm.PermanentAddress.Address)
            {
                stringBuilder.Add("Постоянен адрес (Адрес)", form.PermanentAddress.Address + " -> " + correctingForm.PermanentAddress.Address);
            }

            if (form.CurrentAddress.CountryGUID != correctingForm.CurrentAddress.CountryGUID)
            {
                stringBuilder.Add("Настоящ адрес (Държава)", GetCountryName(form.CurrentAddress.CountryGUID) + " -> " + GetCountryName(correctingForm.CurrentAddress.CountryGUID));
            }
            if (form.CurrentAddress.DistrictGUID != correctingForm.CurrentAddress.DistrictGUID)
            {
                stringBuilder.Add("Настоящ адрес (Област)", GetDistrictName(form.CurrentAddress.DistrictGUID) + " -> " + GetDistrictName(correctingForm.CurrentAddress.DistrictGUID));
            }

            if (form.CurrentAddress.MunicipalityGUID != correctingForm.CurrentAddress.MunicipalityGUID)
            {
                stringBuilder.Add("Настоящ адрес (Община)", GetMunicipalityName(form.CurrentAddress.MunicipalityGUID) + " -> " + GetMunicipalityName(correctingForm.CurrentAddress.MunicipalityGUID));
            }

            if (form.CurrentAddress.SettlementGUID != correctingForm.CurrentAddress.SettlementGUID)
            {
                stringBuilder.Add("Настоящ адрес (Населено място)", GetSettlementName(form.CurrentAddress.SettlementGUID) + " -> " + GetSettlementName(correctingForm.CurrentAddress.SettlementGUID));
            }

            if (form.CurrentAddress.Address != correctingForm.CurrentAddress.Address)
            {
                stringBuilder.Add("Настоящ адрес (Адрес)", form.CurrentAddress.Address + " -> " + correctingForm.CurrentAddress.Address);
            }

            if (form.MailingAddress.CountryGUID != correctingForm.MailingAddress.CountryGUID)
            {
                stringBuilder.Add("Адрес на осъществяване на дейността (Държава)", GetCountryName(form.MailingAddress.CountryGUID) + " -> " + GetCountryName(correctingForm.MailingAddress.CountryGUID));
            }
            if (form.MailingAddress.DistrictGUID != correctingForm.MailingAddress.DistrictGUID)
            {
                stringBuilder.Add("Адрес на осъществяване на дейността (Област)", GetDistrictName(form.MailingAddress.DistrictGUID) + " -> " + GetDistrictName(correctingForm.MailingAddress.DistrictGUID));
            }

            if (form.MailingAddress.MunicipalityGUID != correctingForm.MailingAddress.MunicipalityGUID)
            {
                stringBuilder.Add("Адрес на осъществяване на дейността (Община)", GetMunicipalityName(form.MailingAddress.MunicipalityGUID) + " -> " + GetMunicipalityName(correctingForm.MailingAddress.MunicipalityGUID));
            }

            if (form.MailingAddress.SettlementGUID != correctingForm.MailingAddress.SettlementGUID)
            {
                stringBuilder.Add("Адрес на осъществяване на дейността (Населено място)", GetSettlementName(form.MailingAddress.SettlementGUID) + " -> " + GetSettlementName(correctingForm.MailingAddress.SettlementGUID));
            }

            if (form.MailingAddress.Address != correctingForm.MailingAddress.Address)
            {
                stringBuilder.Add("Адрес на осъществяване на дейността (Адрес)", form.MailingAddress.Address + " -> " + correctingForm.MailingAddress.Address);
            }

            // Contact fields are compared as plain strings, so any difference in spacing or case
            // is reported.
            if (form.ContactInfo.MobilePhone != correctingForm.ContactInfo.MobilePhone)
            {
                stringBuilder.Add("Мобилен телефон", form.ContactInfo.MobilePhone + " -> " + correctingForm.ContactInfo.MobilePhone);
            }

            if (form.ContactInfo.LandlinePhone != correctingForm.ContactInfo.LandlinePhone)
            {
               stringBuilder.Add("Стационарен телефон", form.ContactInfo.LandlinePhone + " -> " + correctingForm.ContactInfo.LandlinePhone);
            }

            if (form.ContactInfo.Fax != correctingForm.ContactInfo.Fax)
            {
                stringBuilder.Add("Факс", form.ContactInfo.Fax + " -> " + correctingForm.ContactInfo.Fax);
            }

            if (form.ContactInfo.Email != correctingForm.ContactInfo.Email)
            {
                stringBuilder.Add("Електронна поща", form.ContactInfo.Email + " -> " + correctingForm.ContactInfo.Email);
            }

            // Organisation names come from the first revision found for each GUID. The
            // null-conditional reads print nothing for an organisation that has no revision.
            if (form.TrainingOrganizationGUID != correctingForm.TrainingOrganizationGUID)
            {
                var trainingOrganization1 = db.tbl_TrainingOrganizationRevision.FirstOrDefault(x => x.TrainingOrganizationGUID == form.TrainingOrganizationGUID);
                var trainingOrganization2 = db.tbl_TrainingOrganizationRevision.FirstOrDefault(x => x.TrainingOrganizationGUID == correctingForm.TrainingOrganizationGUID);
                stringBuilder.Add("Обучителна организация", $"{trainingOrganization1?.Name} -> {trainingOrganization2?.Name}");
            }

            // An education counts as matched only when degree, field and professional direction
            // all agree. Changing one of the three reports the old education as removed and the
            // new one as added.
            foreach (var education in form.Educations)
            {
               if (correctingForm.Educations.Where(x => x.EducationDegreeGUID == education.EducationDegreeGUID && x.EducationFieldGUID == education.EducationFieldGUID && x.ProfessionalDirectionGUID == education.ProfessionalDirectionGUID).Count() == 0)
                {
                    var degree = db.nom_EducationDegree.Where(x => x.GUID == education.EducationDegreeGUID).FirstOrDefault().Name;
                    var field = db.nom_EducationField.Where(x => x.GUID == education.EducationFieldGUID).FirstOrDefault().Name;
                    var proffesionalDirection = db.nom_ProfessionalDirection.Where(x => x.GUID == education.ProfessionalDirectionGUID).FirstOrDefault().Name;
                    stringBuilder.Add("Премахнато образование", $"{degree}/{field}/{proffesionalDirection}");
                }
            }

            foreach (var education in correctingForm.Educations)
            {
                if (form.Educations.Where(x => x.EducationDegreeGUID == education.EducationDegreeGUID && x.EducationFieldGUID == education.EducationFieldGUID && x.ProfessionalDirectionGUID == education.ProfessionalDirectionGUID).Count() == 0)
                {
                    var degree = db.nom_EducationDegree.Where(x => x.GUID == education.EducationDegreeGUID).FirstOrDefault().Name;
                    var field = db.nom_EducationField.Where(x => x.GUID == education.EducationFieldGUID).FirstOrDefault().Name;
                    var proffesionalDirection = db.nom_ProfessionalDirection.Where(x => x.GUID == education.ProfessionalDirectionGUID).FirstOrDefault().Name;
                    stringBuilder.Add("Добавено образование", $"{degree}/{field}/{proffesionalDirection}");
                }
            }

            // Names are appended with a trailing comma and space, which the Length >= 2 test
            // strips. Example: two removed names X and Y build X, Y with a trailing comma and
            // space, which is trimmed to X, Y. When nothing is removed the value stays an empty
            // string and is stored as is.
            var citizenshipRemoved = "";
            foreach (var guid in form.Citizenships)
            {
                if (!correctingForm.Citizenships.Contains(guid))
                {
                    citizenshipRemoved += db.nom_Citizenship.Where(x => x.GUID == guid).FirstOrDefault().Name + ", ";
                }
            }
            stringBuilder.Add("Премахнато гражданство(ва)", citizenshipRemoved.Length >= 2 ? citizenshipRemoved.Substring(0, citizenshipRemoved.Length - 2) : "");

            var citizenshipAdded = "";
            foreach (var guid in correctingForm.Citizenships)
            {
                if (!form.Citizenships.Contains(guid))
                {
                    citizenshipAdded += db.nom_Citizenship.Where(x => x.GUID == guid).FirstOrDefault().Name + ", ";
                }
            }
            stringBuilder.Add("Добавено гражданство(ва)", citizenshipAdded.Length >= 2 ? citizenshipAdded.Substring(0, citizenshipAdded.Length - 2) : "");

            var professionRemoved = "";
            foreach (var guid in form.Professions)
            {
                if (!correctingForm.Professions.Contains(guid))
                {
                    professionRemoved += db.nom_Profession.Where(x => x.GUID == guid).FirstOrDefault().Name + ", ";
                }
            }
            stringBuilder.Add("Премахната професия(и)", professionRemoved.Length >= 2 ? professionRemoved.Substring(0, professionRemoved.Length - 2) : "");

            var professionAdded = "";
            foreach (var guid in correctingForm.Professions)
            {
                if (!form.Professions.Contains(guid))
                {
                    professionAdded += db.nom_Profession.Where(x => x.GUID == guid).FirstOrDefault().Name + ", ";
                }
            }
            stringBuilder.Add("Добавена професия(и)", professionAdded.Length >= 2 ? professionAdded.Substring(0, professionAdded.Length - 2) : "");

            var langRemoved = "";
            foreach (var guid in form.ForeignLanguages)
            {
                if (!correctingForm.ForeignLanguages.Contains(guid))
                {
                    langRemoved += db.nom_ForeignLanguage.Where(x => x.GUID == guid).FirstOrDefault().Name + ", ";
                }
            }
            stringBuilder.Add("Премахнат език(ци)", langRemoved.Length >= 2 ? langRemoved.Substring(0, langRemoved.Length - 2) : "");

            var langAdded = "";
            foreach (var guid in correctingForm.ForeignLanguages)
            {
                if (!form.ForeignLanguages.Contains(guid))
                {
                    langAdded += db.nom_ForeignLanguage.Where(x => x.GUID == guid).FirstOrDefault().Name + ", ";
                }
            }
            stringBuilder.Add("Добавен език(ци)", langAdded.Length >= 2 ? langAdded.Substring(0, langAdded.Length - 2) : "");

            var specRemoved = "";
            foreach (var guid in form.Specializations)
            {
                if (!correctingForm.Specializations.Contains(guid))
                {
                    specRemoved += db.nom_Specialization.Where(x => x.GUID == guid).FirstOrDefault().Name + ", ";
                }
            }
            stringBuilder.Add("Премахната специализация(и)", specRemoved.Length >= 2 ? specRemoved.Substring(0, specRemoved.Length - 2) : "");

            var specAdded = "";
            foreach (var guid in correctingForm.Specializations)
            {
                if (!form.Specializations.Contains(guid))
                {
                    specAdded += db.nom_Specialization.Where(x => x.GUID == guid).FirstOrDefault().Name + ", ";
                }
            }
            stringBuilder.Add("Добавена специализация(и)", specAdded.Length >= 2 ? specAdded.Substring(0, specAdded.Length - 2) : "");

            // Memberships and qualifications are free text, matched by exact, case-sensitive
            // string comparison, so a name whose case was changed shows as both removed and added.
            var memRemoved = "";
            foreach (var item in form.OrganizationMemberships)
            {
                if (!correctingForm.OrganizationMemberships.Contains(item))
                {
                    memRemoved += item + ", ";
                }
            }
            stringBuilder.Add("Премахнато членство в организация(и)", memRemoved.Length >= 2 ? memRemoved.Substring(0, memRemoved.Length - 2) : "");

            var memAdded = "";
            foreach (var item in correctingForm.OrganizationMemberships)
            {
                if (!form.OrganizationMemberships.Contains(item))
                {
                    memAdded += item + ", ";
                }
            }
            stringBuilder.Add("Добавено членство в организация(и)", memAdded.Length >= 2 ? memAdded.Substring(0, memAdded.Length - 2) : "");

            var qualificationRemoved = "";
            foreach (var item in form.AdditionalQualifications)
            {
                if (!correctingForm.AdditionalQualifications.Contains(item))
                {
                    qualificationRemoved += item + ", ";
                }
            }
            stringBuilder.Add("Премахната квалификация(и)", qualificationRemoved.Length >= 2 ? qualificationRemoved.Substring(0, qualificationRemoved.Length - 2) : "");

            var qualificationAdded = "";
            foreach (var item in correctingForm.AdditionalQualifications)
            {
                if (!form.AdditionalQualifications.Contains(item))
                {
                    qualificationAdded += item + ", ";
                }
            }
            stringBuilder.Add("Добавена квалификация(и)", qualificationAdded.Length >= 2 ? qualificationAdded.Substring(0, qualificationAdded.Length - 2) : "");

            return stringBuilder;
        }

        #region Document generation
        /// <summary>
        /// Fills a Word template, stored as an attached document, with the form's data and returns
        /// the result as a file. The template bytes are copied into a MemoryStream and opened for
        /// editing. Each placeholder constant in the body XML is then replaced by its value,
        /// escaped with SecurityElement.Escape so that characters such as ampersands cannot break
        /// the XML. The file name and MIME type are the template's own.
        /// </summary>
        public FileVM GenerateDocument(Guid docGuid, Guid formGuid)
        {
            try
            {
                // Both records must exist. The application form row serves only this check, since
                // the data itself comes from GetForm.
                var attachedTemplate = db.tbl_AttachedDocument.Where(x => x.GUID == docGuid).FirstOrDefault();
                var form = db.tbl_ApplicationForm.Where(x=>x.GUID == formGuid).FirstOrDefault();


                if (attachedTemplate == null || form == null)
                {
                    throw new BusinessException("Невалиден идентификатор на документ или форма!");
                }

                ModifyMediatorForm formData = GetForm(formGuid).ResultData;

                // The template content is read through the attached document's content navigation
                // property. Editing happens on an in-memory copy, and nothing here writes the
                // changed bytes back to the database.
                var doc = attachedTemplate.tbl_AttachedDocumentContent.Blob;


                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(doc, 0, doc.Length);

                    using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(ms, true))
                    {
                        // EMPLOYEE_NAME is filled with the signed-in user's first and last name,
                        // not with anything from the form.
                        var performer = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;
                        var performerName = performer.FirstName + " " + performer.LastName;
                        // Each Replace rewrites the whole body XML, so a placeholder matches only
                        // if its text lies unbroken in the XML; if Word splits it across runs, it
                        // stays unreplaced. SecurityElement.Escape returns null for null input,
                        // and Replace treats a null replacement as empty, so a missing value
                        // simply removes its placeholder.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.EMPLOYEE_NAME, SecurityElement.Escape(performerName));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INCOMING_NUMBER, SecurityElement.Escape(formData.IncomingNumber));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INTERNAL_NUMBER, SecurityElement.Escape(formData.InternalNumber));

                        // The full name joins the three parts with single spaces, so a blank
                        // middle name leaves two spaces in a row.
                        var personName = formData.PersonInfo.FirstName + " " + formData.PersonInfo.MiddleName + " " + formData.PersonInfo.LastName;
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_NAME, SecurityElement.Escape(personName));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_FIRST_NAME, SecurityElement.Escape(formData.PersonInfo.FirstName));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MIDDLE_NAME, SecurityElement.Escape(formData.PersonInfo.MiddleName));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_LAST_NAME, SecurityElement.Escape(formData.PersonInfo.LastName));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EGN, SecurityElement.Escape(formData.PersonInfo.EGN));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EMAIL, SecurityElement.Escape(formData.ContactInfo.Email));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PHONE, SecurityElement.Escape(formData.ContactInfo.LandlinePhone));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MOBILE_PHONE, SecurityElement.Escape(formData.ContactInfo.MobilePhone));

                        // Citizenship names are read with FirstOrDefault().Name, so an unknown
                        // GUID throws here and the catch rethrows it.
                        List<string> citizenshipNames = new List<string>();

                        foreach (var cit in formData.Citizenships)
                        {
                            citizenshipNames.Add(db.nom_Citizenship.Where(x => x.GUID == cit).FirstOrDefault().Name);
                        }

                        var personCitizenships = String.Join(", ", citizenshipNames);

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CITIZENSHIP, SecurityElement.Escape(personCitizenships));


                        //Permanent address
                        var pAddresss = GetCountryName(formData.PermanentAddress.CountryGUID) + ", " + GetDistrictName(formData.PermanentAddress.DistrictGUID) + ", " + GetMunicipalityName(formData.PermanentAddress.MunicipalityGUID) + ", " + GetSettlementName(formData.PermanentAddress.SettlementGUID) + ", " + formData.PermanentAddress.Address;
                        // The composite addresses join country, district, municipality, settlement
                        // and street with commas, and any missing part appears as a dash from the
                        // helpers.
                        var cAddresss = GetCountryName(formData.CurrentAddress.CountryGUID) + ", " + GetDistrictName(formData.CurrentAddress.DistrictGUID) + ", " + GetMunicipalityName(formData.CurrentAddress.MunicipalityGUID) + ", " + GetSettlementName(formData.CurrentAddress.SettlementGUID) + ", " + formData.CurrentAddress.Address;
                        var mAddresss = GetCountryName(formData.MailingAddress.CountryGUID) + ", " + GetDistrictName(formData.MailingAddress.DistrictGUID) + ", " + GetMunicipalityName(formData.MailingAddress.MunicipalityGUID) + ", " + GetSettlementName(formData.MailingAddress.SettlementGUID) + ", " + formData.MailingAddress.Address;

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS, SecurityElement.Escape(pAddresss));

                        // The composite placeholder is replaced before its part placeholders.
                        // Replacement is plain text, so a placeholder whose text begins with
                        // another placeholder's text would be hit by whichever is replaced first.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_COUNTRY, SecurityElement.Escape(GetCountryName(formData.PermanentAddress.CountryGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_DISTINCT, SecurityElement.Escape(GetDistrictName(formData.PermanentAddress.DistrictGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_MUNICIPALITY, SecurityElement.Escape(GetMunicipalityName(formData.PermanentAddress.MunicipalityGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_SETTLEMENT, SecurityElement.Escape(GetSettlementName(formData.PermanentAddress.SettlementGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_ADDRESS, SecurityElement.Escape(formData.PermanentAddress.Address));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS, SecurityElement.Escape(cAddresss));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_COUNTRY, SecurityElement.Escape(GetCountryName(formData.CurrentAddress.CountryGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_DISTINCT, SecurityElement.Escape(GetDistrictName(formData.CurrentAddress.DistrictGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_MUNICIPALITY, SecurityElement.Escape(GetMunicipalityName(formData.CurrentAddress.MunicipalityGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_SETTLEMENT, SecurityElement.Escape(GetSettlementName(formData.CurrentAddress.SettlementGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_ADDRESS, SecurityElement.Escape(formData.CurrentAddress.Address));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS, SecurityElement.Escape(mAddresss));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_COUNTRY, SecurityElement.Escape(GetCountryName(formData.MailingAddress.CountryGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_DISTINCT, SecurityElement.Escape(GetDistrictName(formData.MailingAddress.DistrictGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_MUNICIPALITY, SecurityElement.Escape(GetMunicipalityName(formData.MailingAddress.MunicipalityGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_SETTLEMENT, SecurityElement.Escape(GetSettlementName(formData.MailingAddress.SettlementGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_ADDRESS, SecurityElement.Escape(formData.MailingAddress.Address));

                        // educationSb numbers each education. Example: two entries give 1. D1, F1,
                        // P1 followed by 2. D2, F2, P2 and a final space, which TrimEnd drops
                        // before insertion.
                        StringBuilder educationSb = new StringBuilder();

                        var educationsList = new List<String>();
                        var educationsListF = new List<String>();
                        var educationListP = new List<String>();

                        int i = 1;
                        foreach (var edu in formData.Educations)
                        {
                            // The names are escaped here, when they are collected. So the joined
                            // results at 1080–1088 and 1091 are not escaped again. Escaping twice
                            // would print the entities, such as &amp;, as literal text.
                            educationsList.Add(SecurityElement.Escape(db.nom_EducationDegree.Where(x => x.GUID == edu.EducationDegreeGUID).FirstOrDefault().Name));
                            educationsListF.Add(SecurityElement.Escape(db.nom_EducationField.Where(x => x.GUID == edu.EducationFieldGUID).FirstOrDefault().Name));
                            educationListP.Add(SecurityElement.Escape(db.nom_ProfessionalDirection.Where(x => x.GUID == edu.ProfessionalDirectionGUID).FirstOrDefault().Name));
                            educationSb.Append(i).Append(". ").Append(SecurityElement.Escape(db.nom_EducationDegree.Where(x => x.GUID == edu.EducationDegreeGUID).FirstOrDefault().Name)).Append(", ")
                                .Append(SecurityElement.Escape(db.nom_EducationField.Where(x => x.GUID == edu.EducationFieldGUID).FirstOrDefault().Name)).Append(", ")
                                .Append(SecurityElement.Escape(db.nom_ProfessionalDirection.Where(x => x.GUID == edu.ProfessionalDirectionGUID).FirstOrDefault().Name)).Append(" ");

                            i++;
                        }
                        var eduDegreeName = "";
                        var eduFieldName ="";
                        var eduProfDirectionName ="";
                        // docGuid and the Application_Mediator template are compared as lower-case
                        // text. For that template the three lists are joined with a Word
                        // line-break element, so each education sits on its own line. Other
                        // templates get comma-separated text.
                        if (docGuid.ToString().ToLower() == BussinessNomenclatures.eDocumentTemplates.Application_Mediator.ToString().ToLower())
                        {
                            eduDegreeName = String.Join("<w:br />", educationsList);
                            eduFieldName = String.Join("<w:br />", educationsListF);
                            eduProfDirectionName = String.Join("<w:br />", educationListP);
                        }
                        else
                        {
                            eduDegreeName = String.Join(", ", educationsList);
                            eduFieldName = String.Join(", ", educationsListF);
                            eduProfDirectionName = String.Join(", ", educationListP);
                        }

                        // TrimEnd removes the space that the loop leaves after the last education.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS, educationSb.ToString().TrimEnd());

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS_DEGREE, eduDegreeName);

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS_FIELD, eduFieldName);

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS_PROFESSIONAL_DIRECTION, eduProfDirectionName);

                        var professionNames = new List<string>();
                        foreach (var profession in formData.Professions)
                        {
                            // GetProfessionName returns a dash for an unknown GUID, so this list
                            // never throws on a missing row, unlike the citizenship and education
                            // lookups.
                            professionNames.Add(GetProfessionName(profession));
                        }
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PROFESSIONS, SecurityElement.Escape(String.Join(", ", professionNames)));

                        var specializationNames = new List<string>();
                        foreach (var profession in formData.Specializations)
                        {
                            specializationNames.Add(GetSpecializationName(profession));
                        }
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_SPECIALIZATIONS, SecurityElement.Escape(String.Join(", ", specializationNames)));

                        var foreignLanguageName = new List<string>();
                        foreach (var lang in formData.ForeignLanguages)
                        {
                            foreignLanguageName.Add(GetForeignLanguageName(lang));
                        }
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_FOREIGNLANGUAGES, SecurityElement.Escape(String.Join(", ", foreignLanguageName)));

                        //Training organization

                        var nomData = db.tbl_TrainingOrganization.Where(x => x.GUID == formData.TrainingOrganizationGUID).FirstOrDefault();
                        // The organisation name, and the address below, come from its IsActive
                        // revision, which is fetched twice. COURT_REGISTRATION takes the
                        // organisation's own RegistrationNumber. A form whose organisation or
                        // active revision is missing throws NullReferenceException here.
                        var trainingOrganization = nomData.tbl_TrainingOrganizationRevision.Where(x => x.IsActive).FirstOrDefault().Name;
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION, SecurityElement.Escape(trainingOrganization));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.COURT_REGISTRATION, SecurityElement.Escape(nomData.RegistrationNumber));

                        var trainingOrganizationRevision = nomData.tbl_TrainingOrganizationRevision.Where(x => x.IsActive).FirstOrDefault();

                        // Uses the same comma-joined address shape as the applicant's addresses,
                        // built from the organisation's RegistrationAddress.
                        var trainingOrgAddress = GetCountryName(trainingOrganizationRevision.RegistrationAddress.CountryGUID) + ", " + GetDistrictName(trainingOrganizationRevision.RegistrationAddress.DistrictGUID) + ", " + GetMunicipalityName(trainingOrganizationRevision.RegistrationAddress.MunicipalityGUID) + ", " + GetSettlementName(trainingOrganizationRevision.RegistrationAddress.SettlementGUID) + ", " + trainingOrganizationRevision.RegistrationAddress.Address;

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION_ADDRESS, SecurityElement.Escape(trainingOrgAddress));

                        // Free-text memberships and qualifications are each joined with commas and
                        // escaped as one string.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_ORG_MEMBERSHIPS, SecurityElement.Escape(String.Join(", ", formData.OrganizationMemberships)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_ADDIT_QUALIFICATIONS, SecurityElement.Escape(String.Join(", ", formData.AdditionalQualifications)));

                        // DOCUMENTS lists the attachment type names from the form, whereas
                        // PrintForm lists file names.
                        var documents = new List<string>();
                        foreach (var document in formData.Documents) {
                            documents.Add(document.AttachmentTypeName);
                        }
                        var documents1 = String.Join(", ", documents);
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.DOCUMENTS, SecurityElement.Escape(documents1));
                    }
                    // Returned after the inner using ends, because disposing the
                    // WordprocessingDocument writes the edited package into the stream. ToArray
                    // then copies the whole buffer, whatever the stream position.
                    return new FileVM()
                    {
                        FileName = attachedTemplate.FileName,
                        MimeType = attachedTemplate.ContentMimeType,
                        Content = ms.ToArray()
                    };
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Resolves a country GUID to its name and gives a dash when no row matches. The district,
        /// municipality, settlement, language, specialization and profession helpers below follow
        /// the same pattern against their own tables.
        /// </summary>
        private string GetCountryName(Guid? id)
        {
            var result = db.nom_Country.Where(x => x.GUID == id).FirstOrDefault();
            if (result != null)
                return result.Name;
            return "-";
        }

        private string GetDistrictName(Guid? id)
        {
            var result = db.nom_District.Where(x => x.GUID == id).FirstOrDefault();
            if (result != null)
                return result.Name;
            return "-";
        }

        private string GetMunicipalityName(Guid? id)
        {
            var result = db.nom_Municipality.Where(x => x.GUID == id).FirstOrDefault();
            if (result != null)
                return result.Name;
            return "-";
        }

        private string GetSettlementName(Guid? id)
        {
            var result = db.nom_Settlement.Where(x => x.GUID == id).FirstOrDefault();
            if (result != null)
                return result.Name;
            return "-";
        }

        /// <summary>
        /// Only GenerateDocument uses this. The print and comparison paths query
        /// nom_ForeignLanguage directly and so do not get the dash fallback.
        /// </summary>
        private string GetForeignLanguageName(Guid? id)
        {
            var result = db.nom_ForeignLanguage.Where(x => x.GUID == id).FirstOrDefault();
            if (result != null)
                return result.Name;
            return "-";
        }

        /// <summary>
        /// Only GenerateDocument uses this. PrintForm and CheckForDifferences read
        /// nom_Specialization directly.
        /// </summary>
        private string GetSpecializationName(Guid? id)
        {
            var result = db.nom_Specialization.Where(x => x.GUID == id).FirstOrDefault();
            if (result != null)
                return result.Name;
            return "-";
        }

        /// <summary>
        /// Used by GenerateDocument for professions. PrintForm and CheckForDifferences look
        /// professions up directly and do not get the dash fallback.
        /// </summary>
        private string GetProfessionName(Guid? id)
        {
            var result = db.nom_Profession.Where(x => x.GUID == id).FirstOrDefault();
            if (result != null)
                return result.Name;
            return "-";
        }
        #endregion
    }
}
