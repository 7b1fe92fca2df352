/*
 * Handles an application to enter a mediator in the register. The work covers structural and
 * business validation of the submitted form, creating the mediator record with its revision and
 * child rows, tracking payment, printing, filling Word templates, and delivering the certificate.
 * The form itself is stored as serialized XML in tbl_ApplicationForm.FormXML. Several methods read
 * it through the inherited GetForm, change the resulting object, write it back with
 * SerializeFormContent and add a log_ApplicationFormLog entry before one SaveChanges. Payment
 * state is inferred from tbl_PaymentLog rows, found by substring searches on their stored
 * ResponseData text. Nomenclature GUIDs held in the form become display names through per-item
 * queries, and private helpers return "-" when no row matches.
 */
using AutoMapper;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.MediatorModels;
using MediationPortal.Services.Models.PaymentModels;
using MediationPortal.Services.Models.PrintModels;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using MediationPortal.Services.PaymentServices.Intefraces;
using MediationPortal.Services.Services.Implementations;
using MediationPortal.Services.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Text = DocumentFormat.OpenXml.Wordprocessing.Text;

namespace MediationPortal.Services.Services.Implementations
{
    //performs mediator registration
    public class RegisterMediatorFormService : FormBaseService<RegisterMediatorForm>, IRegisterMediatorFormService
    {

        /// <summary>
        /// Entity Framework context used for every query and save in this class; the same instance
        /// is also handed to the base constructor.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;
        private readonly IAttachedDocumentService _attachedDocumentService;
        private readonly IUserManagementService _userManagementService;
        /// <summary>
        /// Used only in GetApplicationForPaymentInstructionsForm, to load the three content pages
        /// whose %% tokens are filled there.
        /// </summary>
        private readonly IContentManagementService _contentManagementService;
        private readonly IMailingService _mailingService;
        /// <summary>
        /// Payment gateway client: SavePayment reports a confirmed payment through it, and the
        /// payment instructions method reads card and order data from it.
        /// </summary>
        private readonly IPaymentService _paymentService;
        private readonly IInternalSystemService _internalSystemService;
        /// <summary>
        /// Used only by sendCertificate, to check whether the applicant has an eDelivery
        /// registration and to send the certificate message.
        /// </summary>
        private readonly IEDeliveryService _eDeliveryService;

        /// <summary>
        /// Leaves db and every service field of this class null, so any member that queries the
        /// database or calls a service fails on an instance built this way.
        /// </summary>
        public RegisterMediatorFormService() : base()
        {
        }
        /// <summary>
        /// Takes the context and services used by this class and by the base; the base receives all
        /// of them except the content management and eDelivery services, which only this class
        /// uses.
        /// </summary>
        public RegisterMediatorFormService(MediationPortalEntitiesLoggable database,
                                           IMapper mapper,
                                           IAttachedDocumentService attachedDocumentService,
                                           IUserManagementService userManagementService,
                                           IContentManagementService contentManagementService,
                                           IPaymentService paymentService,
                                           IMailingService mailingService,
                                           IInternalSystemService internalSystemService,
                                           IEDeliveryService eDeliveryService
            ) : base(database, mapper, attachedDocumentService, mailingService, paymentService, internalSystemService, userManagementService)
        {
            db = database;
            _mapper = mapper;
            _attachedDocumentService = attachedDocumentService;
            _userManagementService = userManagementService;
            _contentManagementService = contentManagementService;
            _mailingService = mailingService;
            _paymentService = paymentService;
            _internalSystemService = internalSystemService;
            _eDeliveryService = eDeliveryService;
        }

        //throws BusinessException if any error with the form structure
        internal override bool CheckFormIntegrity(RegisterMediatorForm form)
        {
            // Checks only the shape of the form, not its values, and stops at the first problem by
            // throwing, so the caller sees one message at a time. The GUID and the person, address
            // and contact sections must exist, every attachment needs a non-empty GUID, and no
            // GUID may repeat. The method returns true only when no check throws.
            List<string> errors = new List<string>();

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
            // A document fails here whether its nullable GUID has no value or holds Guid.Empty.
            if (form.Documents.Any(x => !x.GUID.HasValue) || form.Documents.Any(x => x.GUID == Guid.Empty))
            {
                throw new BusinessException("Attachment GUID not defined");
            }
            // Comparing the count of distinct GUIDs with the count of all documents detects any
            // repeat. Example: GUIDs A, B, A give 2 distinct against 3 documents, so the duplicate
            // exception is thrown. Null GUIDs cannot reach this point because the previous check
            // throws on them.
            if (form.Documents.Select(x => x.GUID).Distinct().Count() < form.Documents.Count())
            {
                throw new BusinessException("Attachment GUID value(s) is found more than once");
            }

            return true;
        }

        //returns an error result if form validation errors exist
        internal override OperationResult<RegisterMediatorForm> ValidateForm(Guid formGuid)
        {
            // Collects every rule violation instead of stopping at the first, then returns one
            // Error result carrying all messages, or Success when the list is empty. It reads
            // PersonInfo, ContactInfo and the three addresses without null checks, so it relies on
            // the structure that CheckFormIntegrity enforces. One message contains HTML bold tags
            // around an attachment type name.
            List<string> errors = new List<string>();
            // The form is loaded again by GUID, so validation sees the stored state rather than an
            // object passed in by the caller.
            RegisterMediatorForm form = GetForm(formGuid).ResultData;

            //validate form
            if (string.IsNullOrWhiteSpace(form.PersonInfo.FirstName) || string.IsNullOrWhiteSpace(form.PersonInfo.MiddleName) || string.IsNullOrWhiteSpace(form.PersonInfo.LastName))
            {
                errors.Add("Въведете три имена на заявителя");
            }

            // The value in EGN passes if either IsValidEGN or IsValidLNCH accepts it; the message
            // is added only when both reject it.
            if (!_userManagementService.IsValidEGN(form.PersonInfo.EGN) && !_userManagementService.IsValidLNCH(form.PersonInfo.EGN))
            {
                errors.Add("Невалидно ЕГН/ЛНЧ");
            }

            //check if user is allowed to create personal form, only admins can create form for a-nother person
            bool isAllowed = _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId).Contains(eAllowedAction.CreateRepMediatorRegistrationForm);
            string userEGN = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData.EGN;
            // Without the CreateRepMediatorRegistrationForm action, the current user may file only
            // for themselves: the form's EGN must equal the EGN in their own profile. With that
            // action, any EGN is accepted.
            if (!isAllowed && form.PersonInfo.EGN != userEGN)
            {
                errors.Add("Въведеното ЕГН/ЛНЧ в заявлението не отговаря на Вашето");
            }

            // Rejects a person who already has an active mediator revision, matched by EGN through
            // tbl_Person; ExecuteForm repeats this check when the form is executed.
            if (db.tbl_MediatorRevision.Where(x => x.IsActive).Any(x => x.tbl_Person.EGN == form.PersonInfo.EGN))
            {
                errors.Add("В регистъра вече съществува Медиатор с това ЕГН/ЛНЧ. Ако желаете промяната му, моля използвайте заявление за промяна на обстоятелствата.");
            }

            // At least one citizenship is required, while foreign languages, professions and
            // specializations are not checked and may stay empty.
            if (form.Citizenships.Count == 0)
            {
                errors.Add("Въведете гражданство");
            }

            // One phone number is enough: the message appears only when both the landline and the
            // mobile number are blank.
            if (string.IsNullOrWhiteSpace(form.ContactInfo.LandlinePhone) && string.IsNullOrWhiteSpace(form.ContactInfo.MobilePhone))
            {
                errors.Add("Въведете стационарен или мобилен телефон");
            }

            if (string.IsNullOrWhiteSpace(form.ContactInfo.Email))
            {
                errors.Add("Въведете електронна поща");
            }

            // The format is checked only for a non-blank email, so a blank one yields just the
            // previous message, not both.
            if (!string.IsNullOrWhiteSpace(form.ContactInfo.Email) && !_mailingService.IsValidEmail(form.ContactInfo.Email))
            {
                errors.Add("Въведете валидна електронна поща");
            }

            // Address rule shared by all three addresses: CountryGUID is required. When
            // CountryGUID equals Constants.BULGARIA_GUID, district, municipality and settlement
            // are required too, and the free-text Address is always required. Example: a different
            // country with only Address filled passes, while BULGARIA_GUID with no SettlementGUID
            // fails.
            if (form.CurrentAddress.CountryGUID == null || (Constants.BULGARIA_GUID == form.CurrentAddress.CountryGUID
                && (form.CurrentAddress.DistrictGUID == null || form.CurrentAddress.MunicipalityGUID == null || form.CurrentAddress.SettlementGUID == null))
                || String.IsNullOrWhiteSpace(form.CurrentAddress.Address))
            {
                errors.Add("Въведете всички полета за настоящ адрес");
            }

            if (form.PermanentAddress.CountryGUID == null || (Constants.BULGARIA_GUID == form.PermanentAddress.CountryGUID
                && (form.PermanentAddress.DistrictGUID == null || form.PermanentAddress.MunicipalityGUID == null || form.PermanentAddress.SettlementGUID == null))
                || String.IsNullOrWhiteSpace(form.PermanentAddress.Address))
            {
                errors.Add("Въведете всички полета за постоянен адрес");
            }

            if (form.MailingAddress.CountryGUID == null || (Constants.BULGARIA_GUID == form.MailingAddress.CountryGUID
                && (form.MailingAddress.DistrictGUID == null || form.MailingAddress.MunicipalityGUID == null || form.MailingAddress.SettlementGUID == null))
                || String.IsNullOrWhiteSpace(form.MailingAddress.Address))
            {
                errors.Add("Въведете всички полета за адрес за кореспонденция");
            }

            // Each of the three education checks below adds its message at most once, however many
            // education entries lack that value.
            if (form.Educations.Count == 0)
            {
                errors.Add("Въведете образование");
            }
            else
            {
                if (form.Educations.Any(x => x.EducationDegreeGUID == Guid.Empty))
                {
                    errors.Add("Въведете образователно квалификационна степен");
                }
                if (form.Educations.Any(x => x.EducationFieldGUID == Guid.Empty))
                {
                    errors.Add("Въведете област на висше образование");
                }
                if (form.Educations.Any(x => x.ProfessionalDirectionGUID == Guid.Empty))
                {
                    errors.Add("Въведете професионално направление");
                }
            }

            if (form.TrainingOrganizationGUID == null)
            {
                errors.Add("Въведете обучителна организация");
            }

            // Every mandatory type from GetRequiredFormAttachmentTypes needs at least one document
            // of that type, and each missing type adds its own message naming the type. Types that
            // are not mandatory are not enforced.
            foreach (AttachedDocumentType reqAtt in GetRequiredFormAttachmentTypes().ResultData)
            {
                if (reqAtt.Mandatory && !form.Documents.Any(x => x.AttachedDocumentTypeGUID == reqAtt.AttachedDocumentTypeGUID))
                {
                    errors.Add($"Прикачете <b>{reqAtt.AttachmentTypeName}</b> към завлението");
                }
            }

            // Documents with no chosen type are flagged once, separately from the mandatory check
            // above, which only looks for matching types.
            if (form.Documents.Any(x => x.AttachedDocumentTypeGUID == null))
            {
                errors.Add("Изберете тип на документа за всички прикачени документи");
            }

            if (errors.Any())
            {
                // The general message goes into the result's message, and the detailed list
                // travels with it.
                return OperationResult<RegisterMediatorForm>.Error("Невалидни данни!", errors);
            }

            return OperationResult<RegisterMediatorForm>.Success();
        }

        /// <summary>
        /// Turns an approved form into register data. It reads the form again, refuses a duplicate
        /// active mediator, builds a new tbl_Mediator with one active revision plus person,
        /// address, contact and list rows, and saves them together. It returns an HTML message with
        /// the new registration number. Every exception, including the duplicate check's own
        /// BusinessException, is rethrown as a BusinessException with a general message and the
        /// original as its inner exception.
        /// </summary>
        internal override string ExecuteForm(Guid formGuid)
        {
            try
            {
                //get form
                OperationResult<RegisterMediatorForm> result = GetForm(formGuid);
                // A failed load is rethrown as the exception the result carries, and the catch
                // below wraps it.
                if (result.Type != ResultType.Success)
                {
                    throw result.exception;
                }
                RegisterMediatorForm form = result.ResultData;


                // Checked again here because another registration for the same EGN may have been
                // saved after ValidateForm ran.
                if (db.tbl_MediatorRevision.Where(x => x.IsActive).Any(x => x.tbl_Person.EGN == form.PersonInfo.EGN))
                {
                    throw new BusinessException("В регистъра вече съществува Медиатор с това ЕГН. Ако желаете промяната му, моля използвайте заявление за промяна на обстоятелствата.");
                }

                //generate mediator revision
                tbl_MediatorRevision tbl_MediatorRevision = new tbl_MediatorRevision();
                // The revision starts in the Listed status, active and effective from the current
                // UTC time. BasedOnFormGUID links it to the application it came from.
                tbl_MediatorRevision.GUID = Guid.NewGuid();
                tbl_MediatorRevision.StatusGUID = BussinessNomenclatures.eMediatorStatus.Listed;
                tbl_MediatorRevision.EffectiveFrom = DateTime.UtcNow;
                tbl_MediatorRevision.IsActive = true;
                tbl_MediatorRevision.TrainingOrganizationGUID = form.TrainingOrganizationGUID;
                tbl_MediatorRevision.BasedOnFormGUID = form.GUID;
                //person info
                tbl_MediatorRevision.tbl_Person = new tbl_Person()
                {
                    GUID = Guid.NewGuid(),
                    FirstName = form.PersonInfo.FirstName,
                    MiddleName = form.PersonInfo.MiddleName,
                    LastName = form.PersonInfo.LastName,
                    EGN = form.PersonInfo.EGN,
                };

                //mediator addresses
                tbl_MediatorRevision.PermanentAddress = new tbl_Address()
                {
                    GUID = Guid.NewGuid(),
                    CountryGUID = form.PermanentAddress.CountryGUID,
                    MunicipalityGUID = form.PermanentAddress.MunicipalityGUID,
                    DistrictGUID = form.PermanentAddress.DistrictGUID,
                    SettlementGUID = form.PermanentAddress.SettlementGUID,
                    Address = form.PermanentAddress.Address
                };
                // Each address becomes its own tbl_Address row with a fresh GUID, even when the
                // form holds identical values for two addresses.
                tbl_MediatorRevision.CurrentAddress = new tbl_Address()
                {
                    GUID = Guid.NewGuid(),
                    CountryGUID = form.CurrentAddress.CountryGUID,
                    MunicipalityGUID = form.CurrentAddress.MunicipalityGUID,
                    DistrictGUID = form.CurrentAddress.DistrictGUID,
                    SettlementGUID = form.CurrentAddress.SettlementGUID,
                    Address = form.CurrentAddress.Address
                };
                tbl_MediatorRevision.MailingAddress = new tbl_Address()
                {
                    GUID = Guid.NewGuid(),
                    CountryGUID = form.MailingAddress.CountryGUID,
                    MunicipalityGUID = form.MailingAddress.MunicipalityGUID,
                    DistrictGUID = form.MailingAddress.DistrictGUID,
                    SettlementGUID = form.MailingAddress.SettlementGUID,
                    Address = form.MailingAddress.Address
                };

                //mediator contact
                tbl_MediatorRevision.tbl_Contact = new tbl_Contact()
                {
                    GUID = Guid.NewGuid(),
                    Email = form.ContactInfo.Email,
                    Fax = form.ContactInfo.Fax,
                    LandlinePhone = form.ContactInfo.LandlinePhone,
                    MobilePhone = form.ContactInfo.MobilePhone
                };

                //citzenship
                foreach (Guid citizenshipGuid in form.Citizenships)
                {
                    // Every list item becomes a child row with a new GUID. Duplicates in the
                    // form's lists are copied as they are, and an empty list adds no rows.
                    tbl_MediatorRevision.tbl_MediatorCitizenship.Add(new tbl_MediatorCitizenship()
                    {
                        GUID = Guid.NewGuid(),
                        CitizenshipGUID = citizenshipGuid
                    });
                }

                //mediator foreign languages
                foreach (Guid foreignLanguageGuid in form.ForeignLanguages)
                {
                    tbl_MediatorRevision.tbl_MediatorForeignLanguage.Add(new tbl_MediatorForeignLanguage()
                    {
                        GUID = Guid.NewGuid(),
                        ForeignLanuageGUID = foreignLanguageGuid
                    });
                }

                //mediator org memberships
                foreach (string orgMembership in form.OrganizationMemberships)
                {
                    // Memberships and additional qualifications are free text, stored as names
                    // rather than as nomenclature GUIDs.
                    tbl_MediatorRevision.tbl_MediatorOrganizationMembership.Add(new tbl_MediatorOrganizationMembership()
                    {
                        GUID = Guid.NewGuid(),
                        Name = orgMembership
                    });
                }

                //mediator professions
                foreach (Guid mediatorProfessionGuid in form.Professions)
                {
                    tbl_MediatorRevision.tbl_MediatorProfession.Add(new tbl_MediatorProfession()
                    {
                        GUID = Guid.NewGuid(),
                        ProfessionGUID = mediatorProfessionGuid
                    });
                }

                //mediator additional qualifications
                foreach (string additionalQualification in form.AdditionalQualifications)
                {
                    tbl_MediatorRevision.tbl_MediatorQualification.Add(new tbl_MediatorQualification()
                    {
                        GUID = Guid.NewGuid(),
                        Qualification = additionalQualification
                    });
                }

                //mediator specializations
                foreach (Guid specialization in form.Specializations)
                {
                    tbl_MediatorRevision.tbl_MediatorSpecialization.Add(new tbl_MediatorSpecialization()
                    {
                        GUID = Guid.NewGuid(),
                        SpecializationGUID = specialization
                    });
                }

                //mediator educations
                foreach (MediatorEducation education in form.Educations)
                {
                    // Education rows copy the three GUIDs that ValidateForm required to be
                    // non-empty.
                    tbl_MediatorRevision.tbl_MediatorEducation.Add(new tbl_MediatorEducation()
                    {
                        GUID = Guid.NewGuid(),
                        EducationDegreeGUID = education.EducationDegreeGUID,
                        EducationFieldGUID = education.EducationFieldGUID,
                        ProfessionalDirectionGUID = education.ProfessionalDirectionGUID
                    });
                }


                // The mediator is the parent entity; adding it to db.tbl_Mediator makes Entity
                // Framework insert the revision and every child row built above along with it.
                tbl_Mediator mediator = new tbl_Mediator();
                // The number depends on mediators already saved with today's date prefix, so it is
                // computed right before the insert.
                mediator.RegistrationNumber = GenerateNewMediatorsRegistrationNumber();
                mediator.GUID = Guid.NewGuid();
                mediator.DateCreated = DateTime.UtcNow;
                mediator.tbl_MediatorRevision.Add(tbl_MediatorRevision);

                //store on register
                db.tbl_Mediator.Add(mediator);
                // One SaveChanges persists the mediator, its revision and all child rows together.
                db.SaveChanges();

                // The registration number is wrapped in <b> tags inside the returned message.
                return $"Медиатор с рег.номер: <b>{mediator.RegistrationNumber}</b> беше успешно вписан в регистъра";
            }
            catch (Exception ex)
            {
                // The original exception stays available as the inner exception, while the caller
                // sees only the general message.
                throw new BusinessException("Грешка при вписването на медиатора в регистъра", ex);
            }
        }
        /// <summary>
        /// Removing a registration through this form type is not supported; every call throws
        /// NotSupportedException.
        /// </summary>
        internal override string ExecuteRemoveForm(Guid formGuid)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Generates a new 11 character reg number from the current date and an ascending three-digit index
        /// </summary>
        /// <returns></returns>
        private string GenerateNewMediatorsRegistrationNumber()
        {
            // Builds the number from the local date in yyyyMMdd form plus a suffix one higher than
            // the largest suffix already used today, padded to three digits. Example: if today's
            // numbers end in 001 and 007, the suffixes parse to 1 and 7, the maximum is 7, and the
            // result ends in 008. With no number for today, the suffix is 001. PadLeft never
            // truncates, so a suffix above 999 gives a twelve-character number.
            string today = DateTime.Now.ToString("yyyyMMdd");
            // StartsWith becomes a prefix match in the database query, so only numbers carrying
            // today's date are loaded.
            var mediators = db.tbl_Mediator.Where(x =>x.RegistrationNumber.StartsWith(today)).ToList();
            if(mediators.Count() == 0)
            {
                return today + "001";
            }
            else
            {
                // Replace strips the date prefix and int.Parse reads what remains, so every stored
                // number with today's prefix must end in digits only, or Parse throws.
                int maxId = mediators.Max(x => int.Parse(x.RegistrationNumber.Replace(today, "")));
                return today + (maxId + 1).ToString().PadLeft(3, '0');
            }
        }

        /// <summary>
        /// Builds the print view model from the stored form, turning each nomenclature GUID into
        /// its display name. Addresses use the helpers that return "-" for unknown GUIDs, but the
        /// list lookups read .Name from FirstOrDefault directly. An unknown GUID there throws, and
        /// the method then returns an Exception result.
        /// </summary>
        public OperationResult<MediatorPrintVM> PrintForm(Guid id)
        {
            try
            {
                RegisterMediatorForm form = GetForm(id).ResultData;

                //adresses
                FullAddressVM permanentAddress = new FullAddressVM
                {
                    CountryName = GetCountryName(form.PermanentAddress.CountryGUID),
                    DistrictName = GetDistrictName(form.PermanentAddress.DistrictGUID),
                    MunicipalityName = GetMunicipalityName(form.PermanentAddress.MunicipalityGUID),
                    SettlementName = GetSettlementName(form.PermanentAddress.SettlementGUID),
                    Address = form.PermanentAddress.Address
                };

                FullAddressVM currentAddress = new FullAddressVM
                {
                    CountryName = GetCountryName(form.CurrentAddress.CountryGUID),
                    DistrictName = GetDistrictName(form.CurrentAddress.DistrictGUID),
                    MunicipalityName = GetMunicipalityName(form.CurrentAddress.MunicipalityGUID),
                    SettlementName = GetSettlementName(form.CurrentAddress.SettlementGUID),
                    Address = form.CurrentAddress.Address
                };
                FullAddressVM mailingAddress = new FullAddressVM
                {
                    CountryName = GetCountryName(form.MailingAddress.CountryGUID),
                    DistrictName = GetDistrictName(form.MailingAddress.DistrictGUID),
                    MunicipalityName = GetMunicipalityName(form.MailingAddress.MunicipalityGUID),
                    SettlementName = GetSettlementName(form.MailingAddress.SettlementGUID),
                    Address = form.MailingAddress.Address
                };

                // Takes the first revision row of the chosen organization without filtering on
                // IsActive; when none exists, the name falls back to a fixed text.
                tbl_TrainingOrganizationRevision toe = db.tbl_TrainingOrganizationRevision.Where(x => x.TrainingOrganizationGUID == form.TrainingOrganizationGUID).FirstOrDefault();

                List<MediatorEducationVM> mediatorEducations = new List<MediatorEducationVM>();
                foreach (MediatorEducation education in form.Educations)
                {
                    MediatorEducationVM vmodel = new MediatorEducationVM()
                    {
                        EducationDegree = db.nom_EducationDegree.Where(x => x.GUID == education.EducationDegreeGUID).FirstOrDefault().Name,
                        EducationField = db.nom_EducationField.Where(x => x.GUID == education.EducationFieldGUID).FirstOrDefault().Name,
                        ProfessionalDirection = db.nom_ProfessionalDirection.Where(x => x.GUID == education.ProfessionalDirectionGUID).FirstOrDefault().Name
                    };
                    mediatorEducations.Add(vmodel);
                }

                List<string> citizenshipNames = new List<string>();
                foreach (Guid guid in form.Citizenships)
                {
                    citizenshipNames.Add(db.nom_Citizenship.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }

                List<string> professionNames = new List<string>();
                foreach (Guid guid in form.Professions)
                {
                    professionNames.Add(db.nom_Profession.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }

                List<string> foreignLanguageNames = new List<string>();
                foreach (Guid guid in form.ForeignLanguages)
                {
                    foreignLanguageNames.Add(db.nom_ForeignLanguage.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }

                List<string> specializationNames = new List<string>();
                foreach (Guid guid in form.Specializations)
                {
                    specializationNames.Add(db.nom_Specialization.Where(x => x.GUID == guid).FirstOrDefault().Name);
                }

                // The form type name is read from the nomenclature row for RegisterMediatorForm.
                string formType = db.nom_ApplicationFormType.Where(x => x.GUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm).FirstOrDefault().Name;

                List<string> documents = new List<string>();
                // Attachments are listed by the file name stored in tbl_AttachedDocument, looked
                // up by each document's GUID; a GUID with no row throws.
                foreach (AttachedDocument doc in form.Documents)
                {
                    string fileName = db.tbl_AttachedDocument.Where(x => x.GUID == doc.GUID).FirstOrDefault().FileName;
                    documents.Add(fileName);
                }

                // An empty status, incoming number or internal number is shown as a fixed text
                // rather than left blank. Person and contact data and the free-text lists pass
                // through unchanged.
                return OperationResult<MediatorPrintVM>.Success(new MediatorPrintVM()
                {
                    PersonInfo = form.PersonInfo,
                    PermanentAddress = permanentAddress,
                    CurrentAddress= currentAddress,
                    MailingAddress = mailingAddress,
                    ContactInfo = form.ContactInfo,
                    TrainingOrganization = (toe != null)? toe.Name : "Няма информация",
                    Educations = mediatorEducations,
                    Citizenships = citizenshipNames,
                    Professions = professionNames,
                    ForeignLanguages = foreignLanguageNames,
                    Specializations = specializationNames,
                    OrganizationMemberships = form.OrganizationMemberships,
                    AdditionalQualifications = form.AdditionalQualifications,
                    FormType = formType,
                    FormStatusName = (string.IsNullOrEmpty(form.FormStatusName)) ? "няма" : form.FormStatusName,
                    IncomingNumber = (string.IsNullOrEmpty(form.IncomingNumber)) ? "няма" : form.IncomingNumber,
                    InternalNumber = (string.IsNullOrEmpty(form.InternalNumber)) ? "няма" : form.InternalNumber,
                    Documents = documents
                });
            }
            catch (Exception ex)
            {
                return OperationResult<MediatorPrintVM>.Exception(ex);
            }
        }

        /// <summary>
        /// Records a payment marked by a user. When the stored form is unpaid, the request marks it
        /// paid and the application is in PendingPayment, the payment is first confirmed with the
        /// gateway through SetStatusPaid; only a "Success" answer sets the form paid and runs the
        /// Register action. Otherwise the gateway is skipped and only the description is saved.
        /// When confirmation cannot be made, nothing is saved and a Success result with null data
        /// and a problem message is returned.
        /// </summary>
        public async System.Threading.Tasks.Task<OperationResult<RegisterMediatorForm>> SavePayment(RegisterMediatorForm form)
        {
            try
            {
                bool sendToService = false;
                bool paymentConfirmed = false;
                string msg = "Плащането е отбелязано като успешно.";
                // form is only the incoming request; formContent is the stored copy, and its
                // IsPaid and status decide what happens.
                var formContent = GetForm(form.GUID.Value).ResultData;
                var application = db.tbl_ApplicationForm.Find(formContent.GUID);

                if (!formContent.IsPaid && form.IsPaid && application.FormStatusGUID == BussinessNomenclatures.eApplicationFormStatus.PendingPayment)
                {
                    //send update paymentService about paid order
                    tbl_PaymentLog log = db.tbl_PaymentLog.Where(x => x.AISPaymentId == form.GUID && x.ResponseData.Contains("{\"accessCode\":")).FirstOrDefault();
                    // The gateway payment id comes from the first log holding a JSON access code
                    // response; failing that, from a log holding an XML
                    // PaymentRequestAcceptedReceipt. Both searches match AISPaymentId to the form
                    // GUID and look for a substring in the stored response text.
                    string paymentId = "";
                    if (log != null && log.AcceptedPaymentRequestID != null)
                    {
                        paymentId = log.AcceptedPaymentRequestID;
                    }
                    else
                    {
                        log = db.tbl_PaymentLog.Where(x => x.AISPaymentId == form.GUID && x.ResponseData.Contains("<PaymentRequestAcceptedReceipt")).FirstOrDefault();
                        if (log != null && log.AcceptedPaymentRequestID != null)
                        {
                            paymentId = log.AcceptedPaymentRequestID;
                        }
                    }
                    // Without a payment id, nothing is sent and sendToService stays false, so the
                    // method ends with the problem message.
                    if (!string.IsNullOrEmpty(paymentId))
                    {
                        // The gateway reply is compared with the exact string "Success"; any other
                        // text leaves the payment unconfirmed.
                        string PaymentResult = _paymentService.SetStatusPaid(paymentId, 1, form.PaymentDescription);
                        if (PaymentResult == "Success")
                        {
                            sendToService = true;
                            paymentConfirmed = true;
                        }
                    }
                }
                else
                {
                    //only update descripton
                    sendToService = true;
                }

                if (sendToService)
                {
                    // Registration runs only on the first confirmed payment of a form still in
                    // PendingPayment. Any message it returns is appended to the reply after an
                    // HTML line break.
                    if (!formContent.IsPaid && form.IsPaid && formContent.FormStatusGUID == BussinessNomenclatures.eApplicationFormStatus.PendingPayment)
                    {
                        var result = await PerformActionOnForm(formContent.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.Register);
                        if (!string.IsNullOrEmpty(result.Message))
                        {
                            msg += "<br>" + result.Message;
                        }
                    }

                    if (paymentConfirmed)
                    {
                        // IsPaid is set only after gateway confirmation, so a description-only
                        // update never marks the form paid.
                        formContent.IsPaid = true;
                    }
                    formContent.PaymentDescription = form.PaymentDescription;                    
                    // FormXML is rebuilt from formContent as read at the start of this method,
                    // plus the payment fields set here.
                    application.FormXML = SerializeFormContent(formContent);
                    application.DateLastModified = DateTime.UtcNow;
                    //log
                    log_ApplicationFormLog frmLog = new log_ApplicationFormLog()
                    {
                        ApplicationFormGUID = application.GUID,
                        Timestamp = DateTime.UtcNow,
                        GUID = Guid.NewGuid(),
                        ActionTypeGUID = BussinessNomenclatures.eApplicationFormActionType.Save,
                        Message = "Успешно платено заявление",
                        UserGUID = CustomAppContext.Current.UserId
                    };
                    // The log entry and the form changes are saved together. The form is then read
                    // again, so the caller gets the stored state with the same log message in both
                    // branches.
                    db.log_ApplicationFormLog.Add(frmLog);
                    db.SaveChanges();
                    formContent = GetForm(form.GUID.Value).ResultData;
                    return OperationResult<RegisterMediatorForm>.Success(formContent, msg);
                }
                else
                {
                    // This path returns Success rather than Error, so the caller can tell it apart
                    // only by the null data and the message.
                    return OperationResult<RegisterMediatorForm>.Success(null, "Възникна проблем при отбелязване на плащане");
                }
            }
            catch (Exception ex)
            {
                return OperationResult<RegisterMediatorForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Reconciles a form with payment notifications already stored in tbl_PaymentLog, without a
        /// signed-in user. A form counts as paid if any JSON RequestId log has status Success or
        /// RequestIsPaid, or else any JSON changeTime log has status PAID or AUTHORIZED; all
        /// comparisons ignore case. A form already marked paid returns true at once with nothing
        /// saved. Any exception makes the method return false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SavePaymentByService(Guid applicationGuid, string paymentDescription)
        {
            try
            {
                var formContent = GetForm(applicationGuid).ResultData;
                var application = db.tbl_ApplicationForm.Find(formContent.GUID);
                var logs = db.tbl_PaymentLog.Where(x => x.AISPaymentId == formContent.GUID.Value && x.ResponseData.Contains("{\"RequestId\"")).ToList();
                int isPaid = 0;
     
                foreach (tbl_PaymentLog item in logs)
                {
                    // Each matching row is parsed as a PaymentResponseVPost; a row that fails to
                    // parse or has no Status throws, and the whole call returns false.
                    var paymentResponse = JsonConvert.DeserializeObject<PaymentResponseVPost>(item.ResponseData);
                    if (paymentResponse.Status.ToLower() == "Success".ToLower() || paymentResponse.Status.ToLower() == "RequestIsPaid".ToLower())
                    {
                        isPaid = 1;
                        break;
                    }
                }

                if (isPaid == 0)
                {
                    // The second kind of log is consulted only when no RequestId log showed a
                    // payment.
                    var logs2 = db.tbl_PaymentLog.Where(x => x.AISPaymentId == formContent.GUID.Value && x.ResponseData.Contains("{\"changeTime\"")).ToList();
                    foreach (tbl_PaymentLog item in logs2)
                    {
                        var paymentResponse = JsonConvert.DeserializeObject<PaymentResponseNotify>(item.ResponseData);
                        if (paymentResponse.Status.ToLower() == "PAID".ToLower() || paymentResponse.Status.ToLower() == "AUTHORIZED".ToLower())
                        {
                            isPaid = 1;
                            break;
                        }
                    }
                }

                // An already paid form returns here, so the description passed in is not stored in
                // that case.
                if (formContent.IsPaid)
                {
                    return true;
                }
                else if (!formContent.IsPaid && isPaid == 1)
                {
                    formContent.IsPaid = true;
                    // The status moves straight to Registered; unlike SavePayment, this path makes
                    // no PerformActionOnForm call.
                    application.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.Registered;

                    // send confirmation mail
                    IMailingService mailingService = _mailingService;
                    string emailSubject = "Успешно заплатено заявление за вписване на медиатор №:"+ application.InternalNumber;
                    string emailHeader = "Успешно плащане :: Централизиран електронен портал за медиация";
                    var recipients = new List<string>();
                    // The recipient is the e-mail of the applicant's AspNetUsers account, not the
                    // contact e-mail held in the form.
                    recipients.Add(db.AspNetUsers.Where(x => x.Id == application.ApplicantUserId).FirstOrDefault().Email);
                    // The mail is sent before SaveChanges, so if sending throws, the catch returns
                    // false and none of the changes above are saved.
                    await mailingService.SendEmail(emailSubject, emailHeader, recipients, false, false);
                }

                formContent.PaymentDescription = paymentDescription;
                application.FormXML = SerializeFormContent(formContent);
                application.DateLastModified = DateTime.UtcNow;
                //log
                log_ApplicationFormLog frmLog = new log_ApplicationFormLog()
                {
                    ApplicationFormGUID = application.GUID,
                    Timestamp = DateTime.UtcNow,
                    GUID = Guid.NewGuid(),
                    ActionTypeGUID = BussinessNomenclatures.eApplicationFormActionType.Save,
                    Message = paymentDescription,
                    UserGUID = application.ApplicantUserId
                };
                // The log is attributed to the applicant user and carries the payment description
                // as its message.
                db.log_ApplicationFormLog.Add(frmLog);
                db.SaveChanges();

                // Returns the paid flag after the update, so false means the form was not paid and
                // no qualifying payment log was found.
                return formContent.IsPaid;

            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Stores the certificate GUID in the form XML so that ValidateCredentials can later
        /// compare an access token against it. An empty GUID is rejected with an Error result, and
        /// no log entry is written.
        /// </summary>
        public OperationResult<RegisterMediatorForm> AttachCertificateToForm(Guid formGuid, Guid certificateGuid)
        {
            try
            {
                if (certificateGuid == Guid.Empty)
                {
                    return OperationResult<RegisterMediatorForm>.Error("Прикачете удостоверение на Медиатор");
                }
                var form = GetForm(formGuid).ResultData;

                form.CertificateGUID = certificateGuid;

                tbl_ApplicationForm application = db.tbl_ApplicationForm.Find(form.GUID);
                application.FormXML = SerializeFormContent(form);
                db.SaveChanges();

                return OperationResult<RegisterMediatorForm>.Success();
            }
            catch (Exception ex)
            {
                return OperationResult<RegisterMediatorForm>.Exception(ex);
            }

        }
        /// <summary>
        /// Grants access when certificateAccessToken equals the CertificateGUID stored by
        /// AttachCertificateToForm. Empty arguments and a wrong token throw BusinessException
        /// inside the try, so they come back as an Exception result. The first successful check
        /// marks the form downloaded with the UTC time and saves a HandedCertificate log; later
        /// checks succeed without changing anything.
        /// </summary>
        public OperationResult<RegisterMediatorForm> ValidateCredentials(Guid formGUID, Guid certificateAccessToken)
        {
            try
            {
                if (formGUID == Guid.Empty || certificateAccessToken == Guid.Empty)
                {
                    throw new BusinessException("Невалидни идентификатори");
                }
                var form = GetForm(formGUID).ResultData;
                // When no certificate was attached, CertificateGUID cannot equal the non-empty
                // token, so access is refused.
                if (form.CertificateGUID != certificateAccessToken)
                {
                    throw new BusinessException("Грешен токен");
                }

                if (!form.IsDownloaded)
                {
                    // update downloaded
                    form.DownloadedAt = DateTime.UtcNow;
                    form.IsDownloaded = true;

                    tbl_ApplicationForm application = db.tbl_ApplicationForm.Find(form.GUID);
                    application.FormXML = SerializeFormContent(form);

                    //log
                    log_ApplicationFormLog frmLog = new log_ApplicationFormLog()
                    {
                        ApplicationFormGUID = formGUID,
                        Timestamp = DateTime.UtcNow,
                        GUID = Guid.NewGuid(),
                        ActionTypeGUID = BussinessNomenclatures.eApplicationFormActionType.HandedCertificate,
                        Message = "",
                        UserGUID = CustomAppContext.Current.UserId
                    };
                    db.log_ApplicationFormLog.Add(frmLog);
                    db.SaveChanges();
                }

                return OperationResult<RegisterMediatorForm>.Success();
            }
            catch (Exception ex)
            {
                return OperationResult<RegisterMediatorForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Fills a Word template, stored as an attached document, with the form's data and returns
        /// the filled copy under the template's file name and MIME type. Every placeholder constant
        /// from MediatorTemplateDocumentsConstants is replaced by string substitution on the body's
        /// InnerXml. Only the body is edited, so placeholders in headers or footers stay as they
        /// are.
        /// </summary>
        public FileVM GenerateDocument(Guid docGuid, Guid formGuid)
        {
            try
            {
                tbl_AttachedDocument attDoc = db.tbl_AttachedDocument.FirstOrDefault(x => x.GUID == docGuid);
                tbl_ApplicationForm application = db.tbl_ApplicationForm.FirstOrDefault(x => x.GUID == formGuid);
                // Both the template and the application must exist; the form data itself is then
                // read through GetForm.
                if (attDoc == null || application == null)
                {
                    throw new BusinessException("Невалиден идентификатор на документ или форма!");
                }

                var formData = GetForm(formGuid).ResultData;
                byte[] docContent = attDoc.tbl_AttachedDocumentContent.Blob;

                using (MemoryStream documentStream = new MemoryStream())
                {
                    // Writing the bytes into a resizable MemoryStream lets the edited package be
                    // saved back into it even if it grows, which a stream built directly over the
                    // byte array could not do.
                    documentStream.Write(docContent, 0, docContent.Length);
                    using (WordprocessingDocument document = WordprocessingDocument.Open(documentStream, true))
                    {
                        //employee information
                        var employeeData = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;
                        string employeeName = employeeData.FirstName + " " + employeeData.LastName;
                        // Each replacement reparses the whole body from text. Values go through
                        // SecurityElement.Escape, so characters such as & or < in user data stay
                        // text. A placeholder is found only where its characters appear unbroken
                        // in the XML, not split across runs.
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.EMPLOYEE_NAME, SecurityElement.Escape(employeeName));

                        //form numbers
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INCOMING_NUMBER, SecurityElement.Escape(formData.IncomingNumber));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INTERNAL_NUMBER, SecurityElement.Escape(formData.InternalNumber));

                        //mediator information                    
                        string mediatorName = formData.PersonInfo.FirstName + " " + formData.PersonInfo.MiddleName + " " + formData.PersonInfo.LastName;
                        // APPLICANT_NAME joins the three names with spaces; each part also has its
                        // own placeholder below.
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_NAME, SecurityElement.Escape(mediatorName));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_FIRST_NAME, SecurityElement.Escape(formData.PersonInfo.FirstName));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MIDDLE_NAME, SecurityElement.Escape(formData.PersonInfo.MiddleName));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_LAST_NAME, SecurityElement.Escape(formData.PersonInfo.LastName));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EGN, SecurityElement.Escape(formData.PersonInfo.EGN));

                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EMAIL, SecurityElement.Escape(formData.ContactInfo.Email));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PHONE, SecurityElement.Escape(formData.ContactInfo.LandlinePhone));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MOBILE_PHONE, SecurityElement.Escape(formData.ContactInfo.MobilePhone));

                        List<string> citGUIDS = new List<string>();
                        foreach (Guid cit in formData.Citizenships)
                        {
                            // Citizenship names are looked up one by one and joined with commas;
                            // an unknown GUID throws here because .Name is read from
                            // FirstOrDefault directly.
                            citGUIDS.Add((db.nom_Citizenship.Where(x => x.GUID == cit).FirstOrDefault()).Name);
                        }
                        string citStr = string.Join(", ", citGUIDS);
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CITIZENSHIP, SecurityElement.Escape(citStr));

                        //PERMANENT
                        string perAddr = GetCountryName(formData.PermanentAddress.CountryGUID)
                            + ", " + GetDistrictName(formData.PermanentAddress.DistrictGUID)
                            + ", " + GetMunicipalityName(formData.PermanentAddress.MunicipalityGUID)
                            + ", " + GetSettlementName(formData.PermanentAddress.SettlementGUID)
                            + ", " + formData.PermanentAddress.Address;

                        // Each full address joins country, district, municipality, settlement and
                        // free text with commas; any part with no nomenclature row appears as "-",
                        // for example "Country, -, -, -, street" when only the country and street
                        // are known.
                        string curAddr = GetCountryName(formData.CurrentAddress.CountryGUID)
                            + ", " + GetDistrictName(formData.CurrentAddress.DistrictGUID)
                            + ", " + GetMunicipalityName(formData.CurrentAddress.MunicipalityGUID)
                            + ", " + GetSettlementName(formData.CurrentAddress.SettlementGUID)
                            + ", " + formData.CurrentAddress.Address;

                        string mAddr = GetCountryName(formData.MailingAddress.CountryGUID)
                            + ", " + GetDistrictName(formData.MailingAddress.DistrictGUID)
                            + ", " + GetMunicipalityName(formData.MailingAddress.MunicipalityGUID)
                            + ", " + GetSettlementName(formData.MailingAddress.SettlementGUID)
                            + ", " + formData.MailingAddress.Address;


                        // Each full-address placeholder is replaced before the per-part
                        // placeholders whose constant names extend it; if one placeholder's text
                        // contains another's, this order decides which one matches.
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS, SecurityElement.Escape(perAddr));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_COUNTRY, SecurityElement.Escape(GetCountryName(formData.PermanentAddress.CountryGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_DISTINCT, SecurityElement.Escape(GetDistrictName(formData.PermanentAddress.DistrictGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_MUNICIPALITY, SecurityElement.Escape(GetMunicipalityName(formData.PermanentAddress.MunicipalityGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_SETTLEMENT, SecurityElement.Escape(GetSettlementName(formData.PermanentAddress.SettlementGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PERMANENT_ADDRESS_ADDRESS, SecurityElement.Escape(formData.PermanentAddress.Address));

                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS, SecurityElement.Escape(curAddr));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_COUNTRY, SecurityElement.Escape(GetCountryName(formData.CurrentAddress.CountryGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_DISTINCT, SecurityElement.Escape(GetDistrictName(formData.CurrentAddress.DistrictGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_MUNICIPALITY, SecurityElement.Escape(GetMunicipalityName(formData.CurrentAddress.MunicipalityGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_SETTLEMENT, SecurityElement.Escape(GetSettlementName(formData.CurrentAddress.SettlementGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_CURRENT_ADDRESS_ADDRESS, SecurityElement.Escape(formData.CurrentAddress.Address));

                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS, SecurityElement.Escape(mAddr));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_COUNTRY, SecurityElement.Escape(GetCountryName(formData.MailingAddress.CountryGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_DISTINCT, SecurityElement.Escape(GetDistrictName(formData.MailingAddress.DistrictGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_MUNICIPALITY, SecurityElement.Escape(GetMunicipalityName(formData.MailingAddress.MunicipalityGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_SETTLEMENT, SecurityElement.Escape(GetSettlementName(formData.MailingAddress.SettlementGUID)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_ADDRESS, SecurityElement.Escape(formData.MailingAddress.Address));

                        // Educations fill two kinds of placeholders: one numbered line per entry
                        // for APPLICANT_EDUCATIONS, and three separate lists of degrees, fields
                        // and directions. Example: two entries give "1. degree, field, direction
                        // 2. degree, field, direction", and TrimEnd drops the trailing space.
                        StringBuilder edBuilder = new StringBuilder();
                        List<string> edsArr = new List<string>();
                        List<string> edsArr2 = new List<string>();
                        List<string> edsArr3 = new List<string>();
                        int number = 1;

                        foreach (MediatorEducation edu in formData.Educations)
                        {
                            edsArr.Add(db.nom_EducationDegree.Where(x => x.GUID == edu.EducationDegreeGUID).FirstOrDefault().Name);
                            edsArr2.Add(db.nom_EducationField.Where(x => x.GUID == edu.EducationFieldGUID).FirstOrDefault().Name);
                            edsArr3.Add(db.nom_ProfessionalDirection.Where(x => x.GUID == edu.ProfessionalDirectionGUID).FirstOrDefault().Name);
                            edBuilder
                                .Append(number)
                                .Append(". ")
                                .Append(db.nom_EducationDegree.Where(x => x.GUID == edu.EducationDegreeGUID).FirstOrDefault().Name)
                                .Append(", ")
                                .Append(db.nom_EducationField.Where(x => x.GUID == edu.EducationFieldGUID).FirstOrDefault().Name)
                                .Append(", ")
                                .Append(db.nom_ProfessionalDirection.Where(x => x.GUID == edu.ProfessionalDirectionGUID).FirstOrDefault().Name)
                                .Append(" ");
                            number++;
                        }

                        string edsStringData = "";
                        string edsStringDAta2 = "";
                        string edsStringDAta3 = "";
                        // For the Application_Mediator template, the three lists are joined with
                        // <w:br />, a Word line break element inserted as raw XML, so each entry
                        // starts a new line; other templates get comma-separated text. The GUIDs
                        // are compared as lower-case strings.
                        if (docGuid.ToString().ToLower() == BussinessNomenclatures.eDocumentTemplates.Application_Mediator.ToString().ToLower())
                        {
                            edsStringData = String.Join("<w:br />", edsArr);
                            edsStringDAta2 = String.Join("<w:br />", edsArr2);
                            edsStringDAta3 = String.Join("<w:br />", edsArr3);
                        }
                        else
                        {
                            edsStringData = String.Join(", ", edsArr);
                            edsStringDAta2 = String.Join(", ", edsArr2);
                            edsStringDAta3 = String.Join(", ", edsArr3);
                        }

                        // The education values are inserted without SecurityElement.Escape, so the
                        // <w:br /> separators remain XML elements rather than becoming text.
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS, edBuilder.ToString().TrimEnd());
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS_DEGREE, edsStringData);
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS_FIELD, edsStringDAta2);
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EDUCATIONS_PROFESSIONAL_DIRECTION, edsStringDAta3);

                        List<string> professions = new List<string>();
                        foreach (Guid guid in formData.Professions)
                        {
                            // Professions, specializations and languages go through the helpers,
                            // so an unknown GUID becomes "-" instead of throwing.
                            professions.Add(GetProfessionName(guid));
                        }
                        string professionStr = String.Join(", ", professions);
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PROFESSIONS, SecurityElement.Escape(professionStr));

                        List<string> specializations = new List<string>();
                        foreach (Guid guid in formData.Specializations)
                        {
                            specializations.Add(GetSpecializationName(guid));
                        }
                        string specializationStr = String.Join(", ", specializations);
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_SPECIALIZATIONS, SecurityElement.Escape(specializationStr));

                        List<string> forgLanguagesText = new List<string>();
                        foreach (Guid guid in formData.ForeignLanguages)
                        {
                            forgLanguagesText.Add(GetForeignLanguageName(guid));
                        }
                        string langauggesStr = String.Join(", ", forgLanguagesText);
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_FOREIGNLANGUAGES, SecurityElement.Escape(langauggesStr));


                        //training organization data
                        tbl_TrainingOrganization tOrg = db.tbl_TrainingOrganization.FirstOrDefault(x => x.GUID == formData.TrainingOrganizationGUID);
                        // The organization name comes from its active revision. The minister order
                        // text is the message of the MinisterApproval log on the form that the
                        // organization's earliest revision was based on. These lookups read
                        // members of FirstOrDefault directly, so a missing organization, active
                        // revision or approval log throws.
                        string tOrgName = tOrg.tbl_TrainingOrganizationRevision.FirstOrDefault(x => x.IsActive).Name;
                        Guid? trainingOrganizationRegisterFormGuid = tOrg.tbl_TrainingOrganizationRevision.OrderBy(x => x.EffectiveFrom).FirstOrDefault().BasedOnFormGUID;
                        string tOrgOrderString = db.log_ApplicationFormLog.Where(x => x.ApplicationFormGUID == trainingOrganizationRegisterFormGuid && x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval).FirstOrDefault().Message;
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION, SecurityElement.Escape(tOrgName));
                        // COURT_REGISTRATION is filled with the organization's own
                        // RegistrationNumber.
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.COURT_REGISTRATION, SecurityElement.Escape(tOrg.RegistrationNumber));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION_MINISTER_ORDER, SecurityElement.Escape(tOrgOrderString));
                        var tOrgRev = tOrg.tbl_TrainingOrganizationRevision.FirstOrDefault(x => x.IsActive);
                        // The organization address is built from the active revision's
                        // RegistrationAddress, in the same comma-joined order as the applicant's
                        // addresses.
                        string tOrgAdress = GetCountryName(tOrgRev.RegistrationAddress.CountryGUID) + ", " +
                            GetDistrictName(tOrgRev.RegistrationAddress.DistrictGUID) + ", " +
                            GetMunicipalityName(tOrgRev.RegistrationAddress.MunicipalityGUID) + ", " +
                            GetSettlementName(tOrgRev.RegistrationAddress.SettlementGUID) + ", " +
                            tOrgRev.RegistrationAddress.Address;
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION_ADDRESS, SecurityElement.Escape(tOrgAdress));

                        //other data
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_ORG_MEMBERSHIPS, SecurityElement.Escape(String.Join(", ", formData.OrganizationMemberships)));
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_ADDIT_QUALIFICATIONS, SecurityElement.Escape(String.Join(", ", formData.AdditionalQualifications)));

                        //documents
                        List<string> docs = new List<string>();
                        // Attached documents are listed by their type name here, not by file name
                        // as in PrintForm.
                        foreach (AttachedDocument doc in formData.Documents)
                        {
                            docs.Add(doc.AttachmentTypeName);
                        }
                        string docsStr = String.Join(", ", docs);
                        document.MainDocumentPart.Document.Body.InnerXml = document.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.DOCUMENTS, SecurityElement.Escape(docsStr));

                    }
                    // The return comes after the inner using block, so the WordprocessingDocument
                    // has been disposed and its edits saved into documentStream before ToArray
                    // copies the bytes.
                    return new FileVM()
                    {
                        FileName = attDoc.FileName,
                        MimeType = attDoc.ContentMimeType,
                        Content = documentStream.ToArray()
                    };
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Each name helper returns the Name of the nomenclature row with the given GUID, or "-"
        /// when the GUID is null or matches no row.
        /// </summary>
        private string GetCountryName(Guid? id)
        {
            nom_Country country = db.nom_Country.Where(x => x.GUID == id).FirstOrDefault();
            if (country != null)
            {
                return country.Name;
            }
            else
            {
                return "-";
            }
        }
        private string GetDistrictName(Guid? id)
        {
            nom_District district = db.nom_District.Where(x => x.GUID == id).FirstOrDefault();
            if (district != null)
            {
                return district.Name;
            }
            else
            {
                return "-";
            }
        }
        private string GetMunicipalityName(Guid? id)
        {
            nom_Municipality mun = db.nom_Municipality.Where(x => x.GUID == id).FirstOrDefault();
            if (mun != null)
            {
                return mun.Name;
            }
            else
            {
                return "-";
            }
        }
        private string GetSettlementName(Guid? id)
        {
            nom_Settlement sett = db.nom_Settlement.Where(x => x.GUID == id).FirstOrDefault();

            if (sett != null)
            {
                return sett.Name;
            }
            else
            {
                return "-";
            }
        }
        private string GetForeignLanguageName(Guid? id)
        {
            nom_ForeignLanguage foreignLanguage = db.nom_ForeignLanguage.Where(x => x.GUID == id).FirstOrDefault();

            if (foreignLanguage != null)
            {
                return foreignLanguage.Name;
            }
            else
            {
                return "-";
            }
        }
        private string GetSpecializationName(Guid? id)
        {
            nom_Specialization specialization = db.nom_Specialization.Where(x => x.GUID == id).FirstOrDefault();

            if (specialization != null)
            {
                return specialization.Name;
            }
            else
            {
                return "-";
            }
        }
        private string GetProfessionName(Guid? id)
        {
            nom_Profession profession = db.nom_Profession.Where(x => x.GUID == id).FirstOrDefault();

            if (profession != null)
            {
                return profession.Name;
            }
            else
            {
                return "-";
            }
        }

        /// <summary>
        /// Assembles what the payment instructions page shows. That covers applicant and
        /// application data, payment and access codes from stored gateway logs, fixed provider bank
        /// details and fee, card and order data from the payment service, and three content pages
        /// with their tokens filled in. The form is read by deserializing FormXML directly with
        /// XMLHelper, not through GetForm.
        /// </summary>
        public OperationResult<MediatorPaymentInfoModel> GetApplicationForPaymentInstructionsForm(Guid id, string urlScheme)
        {
            try
            {
                if (FormExist(id) == false)
                {
                    return OperationResult<MediatorPaymentInfoModel>.Error(errorMessage: "Заявлението не съществува");
                }

                var application = db.tbl_ApplicationForm.Where(x => x.GUID == id).FirstOrDefault();

                var model = new XMLHelper().DeserializeXML<RegisterMediatorForm>(application.FormXML);
                var currentApplication = new MediatorPaymentInfoModel();
                currentApplication.FirstName = model.PersonInfo.FirstName;
                currentApplication.MiddleName = model.PersonInfo.MiddleName;
                currentApplication.LastName = model.PersonInfo.LastName;
                currentApplication.InternalNumber = application.InternalNumber;
                // The status name comes from the nomenclature row for the application's current
                // FormStatusGUID.
                currentApplication.StatusName = db.nom_ApplicationFormStatus.Find(application.FormStatusGUID).Name;
                currentApplication.DateCreated = application.DateCreated;
                currentApplication.ApplicantUserId = application.ApplicantUserId;
                currentApplication.IsPaid = model.IsPaid;
                currentApplication.PaymentDescription = model.PaymentDescription;

                currentApplication.Payment = new PaymentInfoModel();
                // As in SavePayment, a JSON access code response is preferred and supplies both
                // the access code and the payment code. Otherwise only the payment code is taken
                // from an XML receipt log, and the access code stays unset.
                var existingLogData = db.tbl_PaymentLog.Where(x => x.AISPaymentId == id && x.ResponseData.Contains("{\"accessCode\":")).FirstOrDefault();
                if (existingLogData != null)
                {
                    var existingLog = JsonConvert.DeserializeObject<PaymentResponseAccessCode>(existingLogData.ResponseData);
                    currentApplication.Payment.AccessCode = existingLog.accessCode;
                    currentApplication.Payment.PaymentCode = existingLogData.AcceptedPaymentRequestID;
                }
                else
                {
                    var existingLogData2 = db.tbl_PaymentLog.Where(x => x.AISPaymentId == application.GUID && x.ResponseData.Contains("<PaymentRequestAcceptedReceipt")).FirstOrDefault();
                    if (existingLogData2 != null)
                    {
                        if (existingLogData2.AcceptedPaymentRequestID != null)
                        {
                            currentApplication.Payment.PaymentCode = existingLogData2.AcceptedPaymentRequestID;
                        }
                    }
                }
                // The provider name, bank, IBAN, BIC and the fee of 20 are fixed values in code,
                // not read from the database.
                currentApplication.Payment.ServiceProviderName = "Примерно ведомство";
                currentApplication.Payment.ServiceProviderBank = "БЪЛГАРСКА НАРОДНА БАНКА";
                currentApplication.Payment.ServiceProviderIBAN = "IBAN_PLACEHOLDER";
                currentApplication.Payment.ServiceProviderBIC = "BNBGBGSD";
                currentApplication.Payment.PaymentAmount = 20m;
                // The deadline is fourteen days after the application was created; for example, an
                // application created at 09:30 expires at 09:30 fourteen days later.
                currentApplication.Payment.ExpirationDate = application.DateCreated.AddDays(14);
                // Gateway data is requested only when a payment code was found, and a null answer
                // leaves vpos or order unset.
                if (!string.IsNullOrEmpty(currentApplication.Payment.PaymentCode))
                {
                    var vposData = _paymentService.GetVposPaymentData(currentApplication.Payment.PaymentCode, urlScheme);
                    if (vposData != null)
                    {
                        currentApplication.Payment.vpos = vposData;
                    }
                    var xmlData = _paymentService.GetPaymentOrderData(currentApplication.Payment.PaymentCode);
                    if (xmlData != null)
                    {
                        currentApplication.Payment.order = xmlData;
                    }
                }



                // All three content pages use the same %%EXPIRATION_DATE%%, %%PAYMENT_AMOUNT%% and
                // %%INTERNAL_NUMBER%% tokens and receive identical values.
                var content = _contentManagementService.GetPublicService(BussinessNomenclatures.eContentManagementService.RegisterMedaitorPayment);
                var contentWithCode = _contentManagementService.GetPublicService(BussinessNomenclatures.eContentManagementService.PaymentWithCode);
                var contentBank = _contentManagementService.GetPublicService(BussinessNomenclatures.eContentManagementService.BankInformation);
                // The Cyrillic letters after the year and after the minutes are not format
                // specifiers, so they are copied into the text as they stand.
                string htmlData = currentApplication.Payment.ExpirationDate.ToString("dd.MM.yyyyг. HH:mmч.");
                content.HTMLContent = content.HTMLContent.Replace("%%EXPIRATION_DATE%%", htmlData);
                content.HTMLContent = content.HTMLContent.Replace("%%PAYMENT_AMOUNT%%", currentApplication.Payment.PaymentAmount.ToString());
                content.HTMLContent = content.HTMLContent.Replace("%%INTERNAL_NUMBER%%", currentApplication.InternalNumber.ToString());

                contentWithCode.HTMLContent = contentWithCode.HTMLContent.Replace("%%EXPIRATION_DATE%%", htmlData);
                contentWithCode.HTMLContent = contentWithCode.HTMLContent.Replace("%%PAYMENT_AMOUNT%%", currentApplication.Payment.PaymentAmount.ToString());
                contentWithCode.HTMLContent = contentWithCode.HTMLContent.Replace("%%INTERNAL_NUMBER%%", currentApplication.InternalNumber.ToString());

                contentBank.HTMLContent = contentBank.HTMLContent.Replace("%%EXPIRATION_DATE%%", htmlData);
                contentBank.HTMLContent = contentBank.HTMLContent.Replace("%%PAYMENT_AMOUNT%%", currentApplication.Payment.PaymentAmount.ToString());
                contentBank.HTMLContent = contentBank.HTMLContent.Replace("%%INTERNAL_NUMBER%%", currentApplication.InternalNumber.ToString());

                currentApplication.Content = new ContentPageMediatorPaymentInfo
                {
                    PaymentMediator = content,
                    PaymentWithCode = contentWithCode,
                    PaymentBankInformation = contentBank
                };

                return OperationResult<MediatorPaymentInfoModel>.Success(currentApplication);
            }
            catch (Exception ex)
            {
                return OperationResult<MediatorPaymentInfoModel>.Exception(ex);
            }
        }

        /// <summary>
        /// Maps a gateway payment id back to an application GUID through the first payment log with
        /// that accepted id. Guid.Empty means no log matched and has to be treated as not found.
        /// </summary>
        public Guid getApplicationByPaymentId(string paymentId)
        {

            var item = db.tbl_PaymentLog.Where(x => x.AcceptedPaymentRequestID == paymentId && x.AISPaymentId != null).FirstOrDefault();
            if (item != null && item.AISPaymentId != null)
            {
                return item.AISPaymentId.Value;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Builds the public payment status of an application from its JSON RequestId logs, newest
        /// first, so DateCreated comes from the most recent log with status Success or
        /// RequestIsPaid. Unlike SavePaymentByService, the status comparison here is case-sensitive
        /// and changeTime logs are not consulted. Result reflects the logs, while
        /// ApplicantInfo.IsPaid reflects the form's own flag, so the two can differ. Any exception
        /// gives a general Error result.
        /// </summary>
        public OperationResult<PaymentApplicationPublicInfo> GetPaymentInformation(Guid applicationGuid)
        {
            try
            {
                var formContent = GetForm(applicationGuid).ResultData;
                var application = db.tbl_ApplicationForm.Find(formContent.GUID);

                PaymentApplicationPublicInfo vModel = new PaymentApplicationPublicInfo();

                var logs = db.tbl_PaymentLog.Where(x => x.AISPaymentId == formContent.GUID.Value && x.ResponseData.Contains("{\"RequestId\"")).OrderByDescending(x => x.DateCreated).ToList();
                
                int isPaid = 0;
                foreach (tbl_PaymentLog item in logs)
                {
                    var paymentResponse = JsonConvert.DeserializeObject<PaymentResponseVPost>(item.ResponseData);
                    if (paymentResponse.Status == "Success" || paymentResponse.Status == "RequestIsPaid")
                    {
                        isPaid = 1;
                        vModel.DateCreated = item.DateCreated;
                        break;
                    }
                }
                if(isPaid == 1)
                {
                    vModel.Message = "Успешно е заплатена такса за вписване на медиатор в Единния регистър на медиаторите към Примерно ведомство.";
                }
                else
                {
                    vModel.Message = "Няма информация за постъпило плащане.";
                }

                
                vModel.Result = isPaid == 1;
                // ApplicantInfo is written into directly, so this relies on it being non-null on a
                // new PaymentApplicationPublicInfo.
                vModel.ApplicantInfo.ApplicantName = formContent.PersonInfo.FirstName + " " + formContent.PersonInfo.MiddleName + " " + formContent.PersonInfo.LastName;
                vModel.ApplicantInfo.ApplicationNumber = formContent.InternalNumber;
                vModel.ApplicantInfo.IsPaid = formContent.IsPaid;
                vModel.ApplicantInfo.PaymentDescription = formContent.PaymentDescription;

                return OperationResult<PaymentApplicationPublicInfo>.Success(vModel);
            }
            catch (Exception ex)
            {
                return OperationResult<PaymentApplicationPublicInfo>.Error(errorMessage: "Възникна грешка при извличане на данни за плащане");
            }
        }


        /// <summary>
        /// Delivers the certificate notice for a form. When the applicant's EGN has an eDelivery
        /// registration, it sends through eDelivery and stores the returned message id on the
        /// application. Otherwise it e-mails the form's contact address with the given URL. A
        /// SentCertificate log names the channel and is saved together with the message id after
        /// sending. Any exception, including a failed send, returns a general Error result, and
        /// nothing is saved.
        /// </summary>
        public async System.Threading.Tasks.Task<OperationResult<RegisterMediatorForm>> sendCertificate(Guid formGuid, string URL)
        {
            try
            {
                // FormExist and Find both guard existence; the second check catches a Find that
                // still returns null.
                if (!FormExist(formGuid))
                {
                    return OperationResult<RegisterMediatorForm>.Error(errorMessage: "Формата не съществува");
                }
                var dbEntry = db.tbl_ApplicationForm.Find(formGuid);
                if(dbEntry == null)
                {
                    return OperationResult<RegisterMediatorForm>.Error(errorMessage: "Несъществуващо заявление");
                }

                var xmlHelper = new XMLHelper();
                var formModel = xmlHelper.DeserializeXML<RegisterMediatorForm>(dbEntry.FormXML);

                // The registration lookup uses the EGN from the stored form XML.
                var isErmApp = _eDeliveryService.CheckPersonHasRegistration(formModel.PersonInfo.EGN);

                var log = new log_ApplicationFormLog()
                {
                    ApplicationFormGUID = formGuid,
                    Timestamp = DateTime.UtcNow,
                    GUID = Guid.NewGuid(),
                    ActionTypeGUID = BussinessNomenclatures.eApplicationFormActionType.SentCertificate,
                    Message = "",
                    UserGUID = CustomAppContext.Current.UserId
                };

                if (isErmApp)
                {
                    log.Message = "Връчено удостоверение чрез EDelivery - потребителят има регистрация в EDelivery";
                    // has registration - we send it trough eDelivery
                    var res = _eDeliveryService.SendMessage(formGuid);
                    dbEntry.EDeliveryMessageId = res;
                }
                else
                {
                    // send link by e-mail
                    System.Text.StringBuilder mailMessage = new System.Text.StringBuilder();
                    mailMessage.Append("Вашето удостоверение е качено в системата на Единния регистър на медиаторите.");
                    mailMessage.AppendLine();
                    mailMessage.Append("Може да Ви бъде връчено посредством линка, който може да намерите по-долу.");
                    mailMessage.AppendLine();
                    mailMessage.Append(URL);
                    mailMessage.AppendLine();
                    mailMessage.Append("Поздрави");
                    // The mail goes only to the contact e-mail held in the form, unlike the
                    // payment mail, which uses the account e-mail.
                    await _mailingService.SendEmail(mailMessage.ToString(), "Заявление за вписване в ЕРМ", new List<string> { formModel.ContactInfo.Email}, false, false);
                    log.Message = "Връчено удостоверение чрез E-Mail - потребителят няма регистрация в EDelivery";
                }
                
                db.log_ApplicationFormLog.Add(log);
                // The log entry and, on the eDelivery path, the stored message id are committed by
                // this one SaveChanges.
                db.SaveChanges();

                return OperationResult<RegisterMediatorForm>.Success("Удостоверението е изпратено успешно.");
            }
            catch (Exception ex)
            {
                return OperationResult<RegisterMediatorForm>.Error(errorMessage: "Възникна грешка при изпращане на сертификата");
            }
            
        }

    }
}
