/*
 * Handles the form that changes the registered details of an existing training organization:
 * structural checks, user-facing validation, applying the change to the register, a print model
 * and filling Word templates. The overrides CheckFormIntegrity, ValidateForm and ExecuteForm hold
 * the form-specific checks and the register update, and the last two reload the form by GUID
 * through GetForm. Applying a form closes the organization's active revision and adds a new active
 * one whose BasedOnFormGUID points at the form. PrintForm and GetOrganizationAdditionalInfo follow
 * that link back from revision to form. All queries go through one shared database context, and
 * the place-name helpers return "-" when a nomenclature id has no row.
 */
using AutoMapper;
using DocumentFormat.OpenXml.Packaging;
using MediationPortal.RegisterData;
using System;
using System.Linq;
using MediationPortal.Services.Helpers;
using System.Collections.Generic;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using System.Data.Entity;
using System.IO;
using MediationPortal.Services.PaymentServices.Intefraces;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Services.Models.PrintModels;
using System.Data.Entity.Core.Objects;
using System.Security;

namespace MediationPortal.Services.Services.Implementations
{

    /// <summary>
    /// Form service for ModifyOrganizationForm; its queries and writes for revisions, addresses,
    /// contacts and representatives all go through the db context it receives.
    /// </summary>
    public class ModifyTrainingOrganizationFormService : FormBaseService<ModifyOrganizationForm>, IModifyTrainingOrganizationFormService
    {
        /// <summary>
        /// Kept here as well as passed to the base class so this class can query register and
        /// nomenclature tables directly.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;
        private readonly IAttachedDocumentService _attachedDocumentService;
        /// <summary>
        /// Used here for EIK validation and for the current user's name in generated documents.
        /// </summary>
        private readonly IUserManagementService _userManagementService;
        /// <summary>
        /// Used here only to check email format during validation.
        /// </summary>
        private readonly IMailingService _mailingService;

        private readonly IInternalSystemService _internalSystemService;

        /// <summary>
        /// Leaves every field unset; only the second constructor gives an instance that can reach
        /// the database.
        /// </summary>
        public ModifyTrainingOrganizationFormService() { }
        /// <summary>
        /// The payment service goes only to the base class; this class keeps no field for it.
        /// </summary>
        public ModifyTrainingOrganizationFormService(MediationPortalEntitiesLoggable db, IMapper mapper, IAttachedDocumentService attachedDocumentService, IUserManagementService userManagementService, IMailingService mailingService, IPaymentService paymentService, IInternalSystemService internalSystemService)
            : base(db, mapper, attachedDocumentService, mailingService, paymentService, internalSystemService, userManagementService)
        {
            this.db = db;
            _mapper = mapper;
            _attachedDocumentService = attachedDocumentService;
            _userManagementService = userManagementService;
            _mailingService = mailingService;
            _internalSystemService = internalSystemService;
        }

        /// <summary>
        /// Throws a BusinessException at the first structural problem instead of collecting
        /// messages, so it guards data shape rather than user input. Attachments need a GUID that
        /// is neither null nor empty and unique within the form.
        /// </summary>
        internal override bool CheckFormIntegrity(ModifyOrganizationForm form)
        {
            if (form.GUID == Guid.Empty) { throw new BusinessException("Empty GUID"); }
            if (form.FormStatusGUID == Guid.Empty) { throw new BusinessException("Empty form status GUID"); }
            if (form.RegistrationAddress == null) { throw new BusinessException("CurrentAddress not defined"); }
            if (form.MailingAddress == null) { throw new BusinessException("CurrentAddress not defined"); }
            if (form.Documents.Any(x => x.GUID == null) || form.Documents.Any(x => x.GUID == Guid.Empty)) { throw new BusinessException("Attachment GUID not defined"); }
            // Duplicates are found by comparing distinct and total counts: GUIDs [a, b, a] give 2
            // distinct against 3 documents, so this throws.
            if (form.Documents.Select(x => x.GUID).Distinct().Count() != form.Documents.Count()) { throw new BusinessException("Attachment GUID value(s) is found more than once"); }

            return true;
        }

        /// <summary>
        /// Applies an approved modification: loads the form, closes the organization's active
        /// revision and adds a new active revision built from the form, all in one SaveChanges
        /// call. Every exception, including the one for an unknown organization, is rethrown as one
        /// BusinessException with a general message and the original as inner exception.
        /// </summary>
        internal override string ExecuteForm(Guid formGuid)
        {
            try
            {

                OperationResult<ModifyOrganizationForm> result = GetForm(formGuid);
                // A failed load is turned into an exception so the catch below wraps it like any
                // other failure.
                if (result.Type != ResultType.Success) { throw result.exception; }
                var form = result.ResultData;

                // The organization row itself is only needed for its registration number in the
                // success message; the details that change live on revisions.
                tbl_TrainingOrganization org = db.tbl_TrainingOrganization.Where(x => x.GUID == form.ModifiedOrganizationGuid).FirstOrDefault();
                // Looks up the revision flagged active, which is the one this change replaces.
                tbl_TrainingOrganizationRevision revision = db.tbl_TrainingOrganizationRevision.Where(x => x.TrainingOrganizationGUID == form.ModifiedOrganizationGuid).Where(x => x.IsActive == true).FirstOrDefault();

                if (org == null)
                {
                    throw new BusinessException("В регистъра не е намерена тази Организация.");
                }

                //Set current revision to inactive
                revision.EffectiveTo = DateTime.UtcNow;
                revision.IsActive = false;

                // The new revision is created as Approved and records the form it came from in
                // BasedOnFormGUID, the link PrintForm and GetOrganizationAdditionalInfo use later.
                tbl_TrainingOrganizationRevision newRevision = new tbl_TrainingOrganizationRevision();
                newRevision.GUID = Guid.NewGuid();
                newRevision.Name = form.OrganizationName;
                newRevision.TrainingOrganizationGUID = form.ModifiedOrganizationGuid.Value;
                newRevision.StatusGUID = BussinessNomenclatures.eTrainingOrganizationStatus.Approved;
                newRevision.EffectiveFrom = DateTime.UtcNow;
                newRevision.IsActive = true;
                newRevision.BasedOnFormGUID = form.GUID;


                // New address rows with fresh GUIDs are created rather than editing existing ones,
                // so the closed revision keeps its own addresses unchanged.
                newRevision.RegistrationAddress = new tbl_Address
                {
                    GUID = Guid.NewGuid(),
                    CountryGUID = form.RegistrationAddress.CountryGUID,
                    MunicipalityGUID = form.RegistrationAddress.MunicipalityGUID,
                    DistrictGUID = form.RegistrationAddress.DistrictGUID,
                    SettlementGUID = form.RegistrationAddress.SettlementGUID,
                    Address = form.RegistrationAddress.Address,
                };

                newRevision.MailingAddress = new tbl_Address
                {
                    GUID = Guid.NewGuid(),
                    CountryGUID = form.MailingAddress.CountryGUID,
                    MunicipalityGUID = form.MailingAddress.MunicipalityGUID,
                    DistrictGUID = form.MailingAddress.DistrictGUID,
                    SettlementGUID = form.MailingAddress.SettlementGUID,
                    Address = form.MailingAddress.Address,
                };

                // The contact is also a new row per revision, copied field by field from the form.
                newRevision.tbl_Contact = new tbl_Contact
                {
                    GUID = Guid.NewGuid(),
                    Email = form.OrganizationContact.Email,
                    Fax = form.OrganizationContact.Fax,
                    LandlinePhone = form.OrganizationContact.LandlinePhone,
                    MobilePhone = form.OrganizationContact.MobilePhone,
                };

                // Each representative gets a new person row as well; an empty list leaves the
                // revision with no representatives.
                foreach (Person person in form.OrganizationRepresentatives)
                {
                    newRevision.tbl_TrainingOrganizationRepresentative.Add(new tbl_TrainingOrganizationRepresentative
                    {
                        GUID = Guid.NewGuid(),
                        TrainingOrganizationRevisionGUID = form.GUID.Value,


                        tbl_Person = new tbl_Person
                        {
                            GUID = Guid.NewGuid(),
                            FirstName = person.FirstName,
                            MiddleName = person.MiddleName,
                            LastName = person.LastName,
                            EGN = person.EGN,
                        },
                    });
                }

                // Adding the new revision is enough to insert its addresses, contact and
                // representatives too, because they hang off it as navigation properties.
                db.tbl_TrainingOrganizationRevision.Add(newRevision);

                // One call saves both the deactivation of the old revision and the insert of the
                // new one.
                db.SaveChanges();

                // The message contains a <b> tag, so the caller is expected to render it as HTML.
                return "Обстоятелствата на организация с рег.номер: <b>" + org.RegistrationNumber + "</b> бяха успешно отбелязани в регистъра";
            }
            catch (Exception e)
            {
                throw new BusinessException("Грешка при нанасяне на промени по обстоятелствата на организация", e);
            }
        }
        /// <summary>
        /// This form type offers no removal path; every call throws.
        /// </summary>
        internal override string ExecuteRemoveForm(Guid formGuid)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Collects every problem into one list instead of stopping at the first, so the user sees
        /// all messages at once. Returns an Error result with the list, or Success when it is
        /// empty.
        /// </summary>
        internal override OperationResult<ModifyOrganizationForm> ValidateForm(Guid formGuid)
        {
            ModifyOrganizationForm form = GetForm(formGuid).ResultData;

            //Form validation
            List<string> errors = new List<string>();

            // The revisions are eager-loaded here, but only whether the organization exists is
            // used in this method.
            var tbl_TOrg = db.tbl_TrainingOrganization.Where(x => x.GUID == form.ModifiedOrganizationGuid).Include(x => x.tbl_TrainingOrganizationRevision).FirstOrDefault();

            //Validate Selected Organization
            if (tbl_TOrg == null) { errors.Add("Изберете Организация за промяна"); }

            //Validate Organization namne
            if (string.IsNullOrWhiteSpace(form.OrganizationName)) { errors.Add("Въведете име на организация"); }

            //Validate given EIK and it's integrity
            if (string.IsNullOrWhiteSpace(form.OrganizationEIK))
            {
                errors.Add("Въведете ЕИК");

            }
            else if (form.OrganizationEIK.Length != 9 || _userManagementService.ValidateEIK(form.OrganizationEIK) == false)
            {
                errors.Add("Въведете валиден ЕИК");
            }

            //Validate at least one contact is selected
            if (string.IsNullOrWhiteSpace(form.OrganizationContact.LandlinePhone) &&
                string.IsNullOrWhiteSpace(form.OrganizationContact.MobilePhone) &&
                string.IsNullOrWhiteSpace(form.OrganizationContact.Fax) &&
                string.IsNullOrWhiteSpace(form.OrganizationContact.Email)
                )
            {
                errors.Add("Въведете поне един метод за контакт(стац. или моб. телефон, факс, мейл)");
            }

            //Validate valid email
            if (!string.IsNullOrWhiteSpace(form.OrganizationContact.Email) && !_mailingService.IsValidEmail(form.OrganizationContact.Email))
            {
                errors.Add("Въведете валидна електронна поща");
            }


            //Validate given representative names
            if (form.OrganizationRepresentatives.Count() > 0)
            {
                if (form.OrganizationRepresentatives
                .Where(x => string.IsNullOrWhiteSpace(x.FirstName) || string.IsNullOrWhiteSpace(x.LastName)).Any())
                {
                    errors.Add("Въведете име и фамилия на представител");
                }
            }

            //Validate given registration Address
            if (form.RegistrationAddress.CountryGUID == null ||
                (
                form.RegistrationAddress.CountryGUID == Constants.BULGARIA_GUID &&
                    (
                    form.RegistrationAddress.DistrictGUID == null ||
                    form.RegistrationAddress.MunicipalityGUID == null ||
                    form.RegistrationAddress.SettlementGUID == null
                    )
                ) ||
                string.IsNullOrWhiteSpace(form.RegistrationAddress.Address)
               )
            {
                errors.Add("Въведете всички полета за адрес по регистрация");
            }

            //Validate given mailing Address
            if (form.MailingAddress.CountryGUID == null ||
                (
                form.MailingAddress.CountryGUID == Constants.BULGARIA_GUID &&
                    (
                    form.MailingAddress.DistrictGUID == null ||
                    form.MailingAddress.MunicipalityGUID == null ||
                    form.MailingAddress.SettlementGUID == null
                    )
                ) ||
                string.IsNullOrWhiteSpace(form.MailingAddress.Address)
               )
            {
                errors.Add("Въведете всички полета за адрес на осъществяване на дейността");
            }

            //Validate all required documents are attached
            foreach (var reqAtt in GetRequiredFormAttachmentTypes().ResultData)
            {
                if (reqAtt.Mandatory == true && !form.Documents.Any(x => x.AttachedDocumentTypeGUID == reqAtt.AttachedDocumentTypeGUID))
                {
                    errors.Add("Прикачете <b>" + reqAtt.AttachmentTypeName + "</b> към завлението");
                }
            }

            //Validate Attachment contains document type selected
            if (form.Documents.Any(x => x.AttachedDocumentTypeGUID == null))
            {
                errors.Add("Изберете тип на документа за всички прикачени документи");
            }



            //If errors return error result
            if (errors.Any())
            {
                return OperationResult<ModifyOrganizationForm>.Error("Невалидни данни!", errors);
            }

            return OperationResult<ModifyOrganizationForm>.Success();
        }

        /// <summary>
        /// Method for getting all organizations for modification
        /// </summary>
        /// <returns></returns>
        public OperationResult<List<OrganizationSelectVM>> GetOrganizationsForSelection()
        {
            try
            {
                // ToList runs the query before mapping, so AutoMapper works on objects in memory
                // rather than inside the database query.
                var organizationForSelection = db.tbl_TrainingOrganizationRevision.Include(x => x.tbl_TrainingOrganization).Where(x => x.IsActive == true)
                    .ToList().Select((x) =>
                    {
                        return _mapper.Map<OrganizationSelectVM>(x);
                    }).OrderBy(x => x.Name).ToList();
                return OperationResult<List<OrganizationSelectVM>>.Success(organizationForSelection);
            }
            catch (Exception e)
            {
                return OperationResult<List<OrganizationSelectVM>>.Exception(e);
            }
        }

        /// <summary>
        /// Method for getting organization info
        /// </summary>
        /// <param name="organizationGuid"></param>
        /// <returns></returns>
        public OperationResult<ModifyOrganizationForm> GetOrganizationCurrentData(Guid organizationGuid)
        {
            try
            {
                var org = db.tbl_TrainingOrganizationRevision.Include(x => x.tbl_TrainingOrganizationRepresentative).Where(x => x.TrainingOrganizationGUID == organizationGuid && x.IsActive == true).FirstOrDefault();
                if (org == null) { throw new BusinessException("Несъществуваща организация"); }
                return OperationResult<ModifyOrganizationForm>.Success(_mapper.Map<ModifyOrganizationForm>(org));
            }
            catch (Exception e)
            {
                return OperationResult<ModifyOrganizationForm>.Exception(e);
            }
        }

        /// <summary>
        /// Method for getting info for minister's approval
        /// </summary>
        /// <param name="organizationGuid"></param>
        /// <returns></returns>
        public OperationResult<ApplicationFormLog> GetOrganizationAdditionalInfo(Guid organizationGuid)
        {
            try
            {
                var org = db.tbl_TrainingOrganizationRevision.Where(x => x.TrainingOrganizationGUID == organizationGuid && x.IsActive == true).FirstOrDefault();
                if (org == null) { throw new Exception("Несъществуваща организация"); }


                if (org.BasedOnFormGUID != null)
                {
                    var formGUID = org.BasedOnFormGUID;
                    // Only log entries with a non-null message and the MinisterApproval action
                    // type qualify; the first match is taken.
                    var log = db.log_ApplicationFormLog.Where(x => x.ApplicationFormGUID == formGUID && x.Message != null && x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval).FirstOrDefault();
                    return OperationResult<ApplicationFormLog>.Success(_mapper.Map<ApplicationFormLog>(log));
                }
                else
                {
                    return OperationResult<ApplicationFormLog>.Error("Грешка при зареждане на заповедта на Министър");
                }
            }
            catch (Exception e)
            {
                return OperationResult<ApplicationFormLog>.Exception(e);
            }
        }

        /// <summary>
        /// Method to get modify org print view model
        /// </summary>
        /// <param name="id">ApplicationFormGUID</param>
        /// <returns></returns>
        public OperationResult<TrainingOrganizationPrintVM> PrintForm(Guid id)
        {
            try
            {
                //Get current application form
                var form = GetForm(id).ResultData;

                // Each place-name helper queries the database on its own, so an address costs four
                // lookups and falls back to "-" for each id with no match.
                var registrationAddress = new FullAddressVM
                {
                    CountryName = GetCountryName(form.RegistrationAddress.CountryGUID),
                    DistrictName = GetDistrictName(form.RegistrationAddress.DistrictGUID),
                    MunicipalityName = GetMunicipalityName(form.RegistrationAddress.MunicipalityGUID),
                    SettlementName = GetSettlementName(form.RegistrationAddress.SettlementGUID),
                    Address = form.RegistrationAddress.Address,
                };

                var mailingAddress = new FullAddressVM
                {
                    CountryName = GetCountryName(form.MailingAddress.CountryGUID),
                    DistrictName = GetDistrictName(form.MailingAddress.DistrictGUID),
                    MunicipalityName = GetMunicipalityName(form.MailingAddress.MunicipalityGUID),
                    SettlementName = GetSettlementName(form.MailingAddress.SettlementGUID),
                    Address = form.MailingAddress.Address,
                };

                // Looks up the display name of the form type from its nomenclature row.
                var formType = db.nom_ApplicationFormType.Where(x => x.GUID == BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm).FirstOrDefault().Name;

                List<string> documentNames = new List<string>();
                // File names are loaded one document at a time from the attached-document table,
                // matched by GUID.
                foreach (var doc in form.Documents)
                {
                    string s = db.tbl_AttachedDocument.Where(x => x.GUID == doc.GUID).FirstOrDefault().FileName;
                    documentNames.Add(s);
                }

                // Matches the active revision whose BasedOnFormGUID is this form, the link
                // ExecuteForm sets when it applies the form.
                var correctingOrg = db.tbl_TrainingOrganizationRevision.Where(x => x.BasedOnFormGUID == form.GUID).Where(x => x.IsActive == true).FirstOrDefault();

                // Stays empty when no such revision exists, so the printout then has no
                // differences section content.
                var lastModifyDiff = new Dictionary<string, string>();
                if (correctingOrg != null)
                {
                    // Maps the revision back to the form type so CheckForDifferences can compare
                    // the two like for like.
                    var correctingForm = _mapper.Map<ModifyOrganizationForm>(correctingOrg);
                    lastModifyDiff = CheckForDifferences(form, correctingForm);
                }

                var result = new TrainingOrganizationPrintVM
                {
                    Name = form.OrganizationName,
                    EIK = !String.IsNullOrEmpty(form.OrganizationEIK) ? form.OrganizationEIK : "няма",
                    StatusName = !String.IsNullOrEmpty(form.FormStatusName) ? form.FormStatusName : "няма",
                    RegistrationNumber = form.CourtRegistration,
                    OrganizationRepresentatives = form.OrganizationRepresentatives,
                    RegistrationAddress = registrationAddress,
                    MailingAddress = mailingAddress,
                    Contact = form.OrganizationContact,
                    FormType = formType,
                    IncomingNumber = !String.IsNullOrEmpty(form.IncomingNumber) ? form.IncomingNumber : "няма",
                    InternalNumber = !String.IsNullOrEmpty(form.InternalNumber) ? form.InternalNumber : "няма",
                    Documents = documentNames,
                    LastFormDifferences = lastModifyDiff
                };

                return OperationResult<TrainingOrganizationPrintVM>.Success(result);
            }
            catch (Exception e)
            {
                return OperationResult<TrainingOrganizationPrintVM>.Exception(e);
            }
        }

        /// <summary>
        /// Returns a label-to-text map with an entry for each field that differs, written as "form
        /// value -&gt; revision value". Name, EIK and court registration are compared as plain
        /// strings, addresses per part with place names resolved, contacts per channel.
        /// </summary>
        private Dictionary<string, string> CheckForDifferences(ModifyOrganizationForm form, ModifyOrganizationForm correctingForm)
        {
            var diff = new Dictionary<string, string>();
            if (form.OrganizationName != correctingForm.OrganizationName)
            {
                diff.Add("Име на огранизация", form.OrganizationName + " -> " + correctingForm.OrganizationName);
            }

            if (form.OrganizationEIK != correctingForm.OrganizationEIK)
            {
                diff.Add("ЕИК на огранизация", form.OrganizationEIK + " -> " + correctingForm.OrganizationEIK);
            }

            if (form.CourtRegistration != correctingForm.CourtRegistration)
            {
                diff.Add("Съдебна регистрация", form.CourtRegistration + " -> " + correctingForm.CourtRegistration);
            }

            int removedCount = 0;
            int addedCount = 0;
            // A representative counts as removed when no person in the revision matches all four
            // of first, middle and last name and EGN; a change to any one of them shows up as one
            // removed and one added entry.
            foreach (var person in form.OrganizationRepresentatives)
            {
                if (correctingForm.OrganizationRepresentatives.Where(x => (x.FirstName == person.FirstName && x.MiddleName == person.MiddleName && x.LastName == person.LastName && x.EGN == person.EGN)).Count() == 0)
                {
                    removedCount++;
                    // Dictionary.Add throws on a repeated key, so from the second entry onward a
                    // counter is added to the label: three removed representatives get the plain
                    // label, then the label with " 2", then with " 3".
                    diff.Add("Премахнат представител" + (removedCount > 1 ? " " + removedCount : ""), person.FirstName + " " + person.MiddleName + " " + person.LastName + " " + person.EGN);
                }
            }

            // The reverse pass: people in the revision who match no one in the form are listed as
            // added, with their own counter.
            foreach (var person in correctingForm.OrganizationRepresentatives)
            {
                if (form.OrganizationRepresentatives.Where(x => (x.FirstName == person.FirstName && x.MiddleName == person.MiddleName && x.LastName == person.LastName && x.EGN == person.EGN)).Count() == 0)
                {
                    addedCount++;
                    diff.Add("Добавен представител" + (addedCount > 1 ? " " + addedCount : ""), person.FirstName + " " + person.MiddleName + " " + person.LastName + " " + person.EGN);
                }
            }

            // Address parts are compared by GUID, but the entry shows resolved names on both
            // sides, or "-" where a GUID has no match.
            if (form.RegistrationAddress.CountryGUID != correctingForm.RegistrationAddress.CountryGUID)
            {
                diff.Add("Адрес на управление (Държава)", GetCountryName(form.RegistrationAddress.CountryGUID) + " -> " + GetCountryName(correctingForm.RegistrationAddress.CountryGUID));
            }
            if (form.RegistrationAddress.DistrictGUID != correctingForm.RegistrationAddress.DistrictGUID)
            {
                diff.Add("Адрес на управление (Област)", GetDistrictName(form.RegistrationAddress.DistrictGUID) + " -> " + GetDistrictName(correctingForm.RegistrationAddress.DistrictGUID));
            }
            if (form.RegistrationAddress.MunicipalityGUID != correctingForm.RegistrationAddress.MunicipalityGUID)
            {
                diff.Add("Адрес на управление (Община)", GetMunicipalityName(form.RegistrationAddress.MunicipalityGUID) + " -> " + GetMunicipalityName(correctingForm.RegistrationAddress.MunicipalityGUID));
            }
            if (form.RegistrationAddress.SettlementGUID != correctingForm.RegistrationAddress.SettlementGUID)
            {
                diff.Add("Адрес на управление (Населено място)", GetSettlementName(form.RegistrationAddress.SettlementGUID) + " -> " + GetSettlementName(correctingForm.RegistrationAddress.SettlementGUID));
            }
            if (form.RegistrationAddress.Address != correctingForm.RegistrationAddress.Address)
            {
                diff.Add("Адрес на управление", form.RegistrationAddress.Address + " -> " + correctingForm.RegistrationAddress.Address);
            }

            if (form.MailingAddress.CountryGUID != correctingForm.MailingAddress.CountryGUID)
            {
                diff.Add("Адрес на осъществяване на дейността (Държава)", GetCountryName(form.MailingAddress.CountryGUID) + " -> " + GetCountryName(correctingForm.MailingAddress.CountryGUID));
            }
            if (form.MailingAddress.DistrictGUID != correctingForm.MailingAddress.DistrictGUID)
            {
                diff.Add("Адрес на осъществяване на дейността (Област)", GetDistrictName(form.MailingAddress.DistrictGUID) + " -> " + GetDistrictName(correctingForm.MailingAddress.DistrictGUID));
            }
            if (form.MailingAddress.MunicipalityGUID != correctingForm.MailingAddress.MunicipalityGUID)
            {
                diff.Add("Адрес на осъществяване на дейността (Община)", GetMunicipalityName(form.MailingAddress.MunicipalityGUID) + " -> " + GetMunicipalityName(correctingForm.MailingAddress.MunicipalityGUID));
            }
            if (form.MailingAddress.SettlementGUID != correctingForm.MailingAddress.SettlementGUID)
            {
                diff.Add("Адрес на осъществяване на дейността (Населено място)", GetSettlementName(form.MailingAddress.SettlementGUID) + " -> " + GetSettlementName(correctingForm.MailingAddress.SettlementGUID));
            }
            if (form.MailingAddress.Address != correctingForm.MailingAddress.Address)
            {
                diff.Add("Адрес на осъществяване на дейността", form.MailingAddress.Address + " -> " + correctingForm.MailingAddress.Address);
            }

            // Contact channels are compared as plain strings, so null and empty count as different
            // values.
            if (form.OrganizationContact.MobilePhone != correctingForm.OrganizationContact.MobilePhone)
            {
                diff.Add("Мобилен телефон", form.OrganizationContact.MobilePhone + " -> " + correctingForm.OrganizationContact.MobilePhone);
            }
            if (form.OrganizationContact.LandlinePhone != correctingForm.OrganizationContact.LandlinePhone)
            {
                diff.Add("Стационарен телефон", form.OrganizationContact.LandlinePhone + " -> " + correctingForm.OrganizationContact.LandlinePhone);
            }
            if (form.OrganizationContact.Fax != correctingForm.OrganizationContact.Fax)
            {
                diff.Add("Факс", form.OrganizationContact.Fax + " -> " + correctingForm.OrganizationContact.Fax);
            }
            if (form.OrganizationContact.Email != correctingForm.OrganizationContact.Email)
            {
                diff.Add("Електронна поща", form.OrganizationContact.Email + " -> " + correctingForm.OrganizationContact.Email);
            }
            return diff;
        }

        /// <summary>
        /// Mehod to generate docs
        /// </summary>
        /// <param name="docGuid"></param>
        /// <param name="formGuid"></param>
        /// <returns></returns>
        public FileVM GenerateDocument(Guid docGuid, Guid formGuid)
        {
            try
            {
                var attachedDoc = db.tbl_AttachedDocument.FirstOrDefault(x => x.GUID == docGuid);
                var applicationForm = db.tbl_ApplicationForm.FirstOrDefault(x => x.GUID == formGuid);

                //If document or application form doesn't exist
                if (attachedDoc == null || applicationForm == null)
                {
                    throw new BusinessException("Невалиден идентификатор на документ или форма!");
                }

                ModifyOrganizationForm form = GetForm(formGuid).ResultData;

                // The stored bytes are copied into a new expandable MemoryStream because the
                // document is opened for editing and may grow when saved.
                byte[] byteArray = attachedDoc.tbl_AttachedDocumentContent.Blob;
                using (MemoryStream mem = new MemoryStream())
                {
                    mem.Write(byteArray, 0, byteArray.Length);
                    // Disposing this WordprocessingDocument writes the edits back into mem, so the
                    // result is read only after the inner using block has closed.
                    using (WordprocessingDocument doc = WordprocessingDocument.Open(mem, true))
                    {
                        //User info
                        var u_info = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;
                        var employeeName = u_info.FirstName + " " + u_info.LastName;

                        //General Info segment
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.EMPLOYEE_NAME, EscapeXmlText(employeeName));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INCOMING_NUMBER, EscapeXmlText(form.IncomingNumber));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INTERNAL_NUMBER, EscapeXmlText(form.InternalNumber));

                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.COURT_REGISTRATION, EscapeXmlText(form.CourtRegistration));

                        //Organization info segment
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION, EscapeXmlText(form.OrganizationName));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EIK, EscapeXmlText(form.OrganizationEIK));

                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EMAIL, EscapeXmlText(form.OrganizationContact.Email));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PHONE, EscapeXmlText(form.OrganizationContact.LandlinePhone));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MOBILE_PHONE, EscapeXmlText(form.OrganizationContact.MobilePhone));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_FAX, EscapeXmlText(form.OrganizationContact.Fax));

                        List<string> representativeNames = new List<string>();
                        // Representatives are joined with ", " as "first middle last"; the EGN is
                        // left out of the document.
                        foreach (Person person in form.OrganizationRepresentatives)
                        {
                            representativeNames.Add(person.FirstName + " " + person.MiddleName + " " + person.LastName);
                        }
                        string organizationRepresentatives = String.Join(", ", representativeNames);
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION_REPRESENTATIVES, EscapeXmlText(organizationRepresentatives));

                        //Address details
                        var registrationAddress = GetCountryName(form.RegistrationAddress.CountryGUID) + ", "
                            + GetDistrictName(form.RegistrationAddress.DistrictGUID) + ", "
                            + GetMunicipalityName(form.RegistrationAddress.MunicipalityGUID) + ", "
                            + GetSettlementName(form.RegistrationAddress.SettlementGUID) + ", "
                            + form.RegistrationAddress.Address;
                        var mailingAddress = GetCountryName(form.MailingAddress.CountryGUID) + ", "
                            + GetDistrictName(form.MailingAddress.DistrictGUID) + ", "
                            + GetMunicipalityName(form.MailingAddress.MunicipalityGUID) + ", "
                            + GetSettlementName(form.MailingAddress.SettlementGUID) + ", "
                            + form.MailingAddress.Address;
                        // Both the combined address and its separate parts are offered as
                        // placeholders, so a template can use either form.
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS, EscapeXmlText(registrationAddress));

                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_COUNTRY, EscapeXmlText(GetCountryName(form.RegistrationAddress.CountryGUID)));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_DISTINCT, EscapeXmlText(GetDistrictName(form.RegistrationAddress.DistrictGUID)));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_MUNICIPALITY, EscapeXmlText(GetMunicipalityName(form.RegistrationAddress.MunicipalityGUID)));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_SETTLEMENT, EscapeXmlText(GetSettlementName(form.RegistrationAddress.SettlementGUID)));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_ADDRESS, EscapeXmlText(form.RegistrationAddress.Address));

                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS, EscapeXmlText(mailingAddress));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_COUNTRY, EscapeXmlText(GetCountryName(form.MailingAddress.CountryGUID)));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_DISTINCT, EscapeXmlText(GetDistrictName(form.MailingAddress.DistrictGUID)));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_MUNICIPALITY, EscapeXmlText(GetMunicipalityName(form.MailingAddress.MunicipalityGUID)));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_SETTLEMENT, EscapeXmlText(GetSettlementName(form.MailingAddress.SettlementGUID)));
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_ADDRESS, EscapeXmlText(form.MailingAddress.Address));

                        //Documents
                        List<string> documentNames = new List<string>();
                        // Lists the attachment type names, not file names as PrintForm does,
                        // joined with ", ".
                        foreach (AttachedDocument attachment in form.Documents)
                        {
                            documentNames.Add(attachment.AttachmentTypeName);
                        }
                        string documents = String.Join(", ", documentNames);
                        doc.MainDocumentPart.Document.Body.InnerXml = doc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.DOCUMENTS, EscapeXmlText(documents));
                    }
                    // The result keeps the template's file name and MIME type and takes its bytes
                    // from the stream after the edits are saved.
                    return new FileVM { FileName = attachedDoc.FileName, MimeType = attachedDoc.ContentMimeType, Content = mem.ToArray() };
                }
            }
            catch (Exception)
            {
                throw new BusinessException("Документа в системата е празен. Не е възможно да се генерира.");
            }
        }

        /// <summary>
        /// Escapes XML special characters (&lt;, &gt;, &amp;, quotes and apostrophes) so a value
        /// can be inserted into the body's XML text.
        /// </summary>
        private static string EscapeXmlText(string value)
        {
            return SecurityElement.Escape(value);
        }

        /// <summary>
        /// Resolves a country GUID to its name, or "-" when no country row matches; the other three
        /// helpers follow the same rule for their own tables.
        /// </summary>
        private string GetCountryName(Guid? id)
        {
            var item = db.nom_Country.FirstOrDefault(x => x.GUID == id);
            if (item != null)
            {
                return item.Name;
            }
            return "-";
        }

        /// <summary>
        /// Resolves a district GUID to its name, or "-" when no district row matches.
        /// </summary>
        private string GetDistrictName(Guid? id)
        {
            var item = db.nom_District.FirstOrDefault(x => x.GUID == id);
            if (item != null)
            {
                return item.Name;
            }
            return "-";
        }

        /// <summary>
        /// Resolves a municipality GUID to its name, or "-" when no municipality row matches.
        /// </summary>
        private string GetMunicipalityName(Guid? id)
        {
            var item = db.nom_Municipality.FirstOrDefault(x => x.GUID == id);
            if (item != null)
            {
                return item.Name;
            }
            return "-";
        }

        /// <summary>
        /// Resolves a settlement GUID to its name, or "-" when no settlement row matches.
        /// </summary>
        private string GetSettlementName(Guid? id)
        {
            var item = db.nom_Settlement.FirstOrDefault(x => x.GUID == id);
            if (item != null)
            {
                return item.Name;
            }
            return "-";
        }

    }
}
