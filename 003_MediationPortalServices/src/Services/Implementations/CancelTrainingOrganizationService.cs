/*
 * Handles the application form that ends a training organization's registration. It checks the
 * form's shape, validates it against the register and the required attachment types, and on
 * execution closes the organization's active revision and adds a new active revision with
 * suspended status built from the form's data. It also supplies data around the form: active
 * organizations to choose from, one organization's current data, the minister-approval log entry
 * behind its revision, a print model, and a Word document filled from a stored template. Most
 * methods load the form through GetForm and read the register through the shared context in db.
 * Four nomenclature lookups at the end turn address GUIDs into names and give "-" when nothing
 * matches.
 */
using AutoMapper;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.PaymentServices.Intefraces;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using MediationPortal.Services.Models.PrintModels;
using MediationPortal.Services.Models.TrainingOrganizationModels;

namespace MediationPortal.Services.Services.Implementations
{
    /// <summary>
    /// Overrides the base class's form hooks (integrity check, validation, execution, removal) for
    /// CancelOrganizationForm, and adds lookup, print and document-generation methods used around
    /// that form.
    /// </summary>
    public class CancelTrainingOrganizationService : FormBaseService<CancelOrganizationForm>, ICancelTrainingOrganizationService
    {
        /// <summary>
        /// The same context instance is handed to the base constructor, so queries here and in the
        /// base class share one change tracker; ExecuteForm's SaveChanges commits through it.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;
        private readonly IAttachedDocumentService _attachedDocumentService;
        private readonly IUserManagementService _userManagementService;
        private readonly IInternalSystemService _internalSystemService;

        /// <summary>
        /// Leaves every field null, so any method that touches db or the services throws
        /// NullReferenceException on an instance built this way.
        /// </summary>
        public CancelTrainingOrganizationService() { }

        /// <summary>
        /// mailingService and paymentService are only passed on to the base class; the other
        /// dependencies are also kept in local fields.
        /// </summary>
        public CancelTrainingOrganizationService(MediationPortalEntitiesLoggable db, IMapper mapper, IAttachedDocumentService attachedDocumentService, IUserManagementService userManagementService, IMailingService mailingService, IPaymentService paymentService, IInternalSystemService internalSystemService)
            : base(db, mapper, attachedDocumentService, mailingService, paymentService, internalSystemService, userManagementService)
        {
            this.db = db;
            _mapper = mapper;
            _attachedDocumentService = attachedDocumentService;
            _userManagementService = userManagementService;
            _internalSystemService = internalSystemService;
        }


        /// <summary>
        /// Structural checks only: it throws a BusinessException at the first failed rule and
        /// otherwise returns true. Register contents and attachment types are checked later, in
        /// ValidateForm. Documents must not be null, because both attachment checks enumerate it.
        /// </summary>
        internal override bool CheckFormIntegrity(CancelOrganizationForm form)
        {
            if (form.GUID == null || form.GUID == Guid.Empty)
            {
                throw new BusinessException("Empty GUID");
            }

            if (form.FormStatusGUID == null || form.FormStatusGUID == Guid.Empty)
            {
                throw new BusinessException("Empty form status GUID");
            }

            if (form.RegistrationAddress == null)
            {
                throw new BusinessException("CurrentAddress not defined");
            }

            if (form.MailingAddress == null)
            {
                throw new BusinessException("CurrentAddress not defined");
            }

            // The first test catches documents with no GUID value; the second also rejects
            // Guid.Empty, so every attachment must carry a real identifier.
            if (form.Documents.Any(x => !x.GUID.HasValue) || form.Documents.Any(x => x.GUID == null || x.GUID == Guid.Empty))
            {
                throw new BusinessException("Attachment GUID not defined");
            }

            // Counting distinct GUIDs finds repeats: for attachments A, B, A there are 2 distinct
            // values against 3 documents, so it throws. An empty list passes, since 0 is not less
            // than 0.
            if (form.Documents.Select(x => x.GUID).Distinct().Count() < form.Documents.Count())
            {
                throw new BusinessException("Attachment GUID value(s) is found more than once");
            }
            return true;
        }

        /// <summary>
        /// Closes the organization's active revision and adds a new active one with suspended
        /// status, built from the data on the form. Both changes go through one SaveChanges call,
        /// and any failure is wrapped in a single BusinessException.
        /// </summary>
        internal override string ExecuteForm(Guid formGuid)
        {
            try
            {
                var operationResult = GetForm(formGuid);
                // A failed load rethrows the exception carried by the result. The catch below then
                // wraps it like any other error.
                if (operationResult.Type != ResultType.Success)
                    throw operationResult.exception;

                CancelOrganizationForm form = operationResult.ResultData;

                // The organization row is used only for the existence check and for the
                // registration number in the returned message.
                var organization = db.tbl_TrainingOrganization.Where(x => x.GUID == form.CanceledOrganizationGuid).FirstOrDefault();

                // The active revision is found by organization GUID and IsActive. It is the row
                // that gets closed below.
                var currentRev = db.tbl_TrainingOrganizationRevision
                    .Where(x => x.TrainingOrganizationGUID == form.CanceledOrganizationGuid)
                    .Where(x =>x.IsActive == true).FirstOrDefault();

                if (organization is null)
                    throw new BusinessException("В регистъра не е намерена тази Организация.");

                // Closing the old revision and opening the new one each read UtcNow separately, so
                // EffectiveTo and EffectiveFrom can differ by a few ticks.
                currentRev.EffectiveTo = DateTime.UtcNow;
                currentRev.IsActive = false;

                //Създаване на Revision
                var newRev = new tbl_TrainingOrganizationRevision();
                newRev.GUID = Guid.NewGuid();
                newRev.Name = form.OrganizationName;
                newRev.TrainingOrganizationGUID = form.CanceledOrganizationGuid.Value;
                // The suspended status marks the organization as cancelled in the register; the
                // organization row itself is left unchanged.
                newRev.StatusGUID = BussinessNomenclatures.eTrainingOrganizationStatus.SuspendedActivity;
                newRev.EffectiveFrom = DateTime.UtcNow;
                newRev.IsActive = true;
                // The form GUID is recorded on the revision. GetOrganizationAdditionalInfo later
                // follows this link to find the minister-approval log entry for the form.
                newRev.BasedOnFormGUID = form.GUID;
                
                // Addresses and the contact are copied into new rows with fresh GUIDs, so the new
                // revision never shares these rows with the revision it replaces.
                // OrganizationContact, like both addresses, must be non-null here.
                newRev.RegistrationAddress = new tbl_Address
                {
                    GUID = Guid.NewGuid(),
                    CountryGUID = form.RegistrationAddress.CountryGUID,
                    MunicipalityGUID = form.RegistrationAddress.MunicipalityGUID,
                    DistrictGUID = form.RegistrationAddress.DistrictGUID,
                    SettlementGUID = form.RegistrationAddress.SettlementGUID,
                    Address = form.RegistrationAddress.Address
                };
                newRev.MailingAddress = new tbl_Address
                {
                    GUID = Guid.NewGuid(),
                    CountryGUID = form.MailingAddress.CountryGUID,
                    MunicipalityGUID = form.MailingAddress.MunicipalityGUID,
                    DistrictGUID = form.MailingAddress.DistrictGUID,
                    SettlementGUID = form.MailingAddress.SettlementGUID,
                    Address = form.MailingAddress.Address
                };
                newRev.tbl_Contact = new tbl_Contact
                {
                    GUID = Guid.NewGuid(),
                    Email = form.OrganizationContact.Email,
                    Fax = form.OrganizationContact.Fax,
                    LandlinePhone = form.OrganizationContact.LandlinePhone,
                    MobilePhone = form.OrganizationContact.MobilePhone
                };

                // Each representative on the form becomes a new representative row with its own
                // new person row. An empty list gives a revision with no representatives.
                foreach (var rep in form.OrganizationRepresentatives)
                {
                    newRev.tbl_TrainingOrganizationRepresentative.Add(new tbl_TrainingOrganizationRepresentative
                    {
                        GUID = Guid.NewGuid(),
                        TrainingOrganizationRevisionGUID = form.GUID.Value,
                        tbl_Person = new tbl_Person
                        {
                            GUID = Guid.NewGuid(),
                            FirstName = rep.FirstName,
                            MiddleName = rep.MiddleName,
                            LastName = rep.LastName,
                            EGN = rep.EGN
                        }
                    });
                }

                // Adding the revision also adds the address, contact, representative and person
                // rows attached to it. SaveChanges then writes them together with the change to
                // the old revision.
                db.tbl_TrainingOrganizationRevision.Add(newRev);

                db.SaveChanges();

                // The success message holds HTML bold markup around the registration number, so
                // callers render it as HTML.
                return "Организация с рег.номер: <b>" + organization.RegistrationNumber + "</b> беше успешно заличена от регистъра";
            }
            catch (Exception ex)
            {
                // Every exception, including the BusinessException raised above, is replaced by
                // one generic BusinessException that keeps the original as its inner exception.
                throw new BusinessException("Грешка при прекратяване на дейността на организация", ex);
            }
        }
        /// <summary>
        /// This form type has no removal path; calling it always throws.
        /// </summary>
        internal override string ExecuteRemoveForm(Guid formGuid)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gathers every problem into a list instead of stopping at the first one. It returns an
        /// Error result with all messages, or Success when the list stays empty.
        /// </summary>
        internal override OperationResult<CancelOrganizationForm> ValidateForm(Guid formGuid)
        {
            CancelOrganizationForm form = GetForm(formGuid).ResultData;

            List<string> errorMessages = new List<string>();

            //Проверка на изборът на Организацията е извършен
            if (db.tbl_TrainingOrganization.Where(x => x.GUID == form.CanceledOrganizationGuid).Include(x => x.tbl_TrainingOrganizationRevision).FirstOrDefault() == null)
            {
                errorMessages.Add("Изберете Организация за промяна");
            }

            // Only attachment types marked Mandatory are enforced. For required types X
            // (mandatory) and Y (optional) and a form holding only a Y document, exactly one
            // message names X.
            foreach (var reqAtt in GetRequiredFormAttachmentTypes().ResultData)
            {
                if (reqAtt.Mandatory)
                {
                    // A document whose type is null never satisfies a mandatory type; such
                    // documents are also reported by the check below.
                    if (!form.Documents.Any(x => (x.AttachedDocumentTypeGUID == null ? false : x.AttachedDocumentTypeGUID == reqAtt.AttachedDocumentTypeGUID)))
                    {
                        errorMessages.Add("Прикачете <b>" + reqAtt.AttachmentTypeName + "</b> към завлението");
                    }
                }
            }

            if (form.Documents.Any(x => x.AttachedDocumentTypeGUID == null))
            {
                errorMessages.Add("Изберете тип на документа за всички прикачени документи");
            }

            if (errorMessages.Any())
                return OperationResult<CancelOrganizationForm>.Error("Невалидни данни!", errorMessages);

            else
                return OperationResult<CancelOrganizationForm>.Success();
        }

        /// <summary>
        /// Returns one entry for each active revision, mapped to the select model and sorted by the
        /// mapped Name. Failures come back as an Exception result rather than being thrown.
        /// </summary>
        public OperationResult<List<OrganizationSelectVM>> GetOrganizationsForSelection()
        {
            try
            {
                // ToList runs the query before Select, so the AutoMapper call runs in memory on
                // loaded entities rather than being translated to SQL. Include loads each
                // revision's parent organization in the same query.
                List<OrganizationSelectVM> organizationsRev = db.tbl_TrainingOrganizationRevision
                    .Include(x => x.tbl_TrainingOrganization)
                .Where(x => x.IsActive == true)
                .ToList()
                .Select(x =>
                {
                    return _mapper.Map<OrganizationSelectVM>(x);
                })                
                .OrderBy(x =>x.Name)
                .ToList();

                return OperationResult<List<OrganizationSelectVM>>.Success(organizationsRev);
            }
            catch (Exception ex)
            {
                return OperationResult<List<OrganizationSelectVM>>.Exception(ex);
            }
        }

        /// <summary>
        /// Maps the organization's active revision, with its representatives loaded, to a
        /// CancelOrganizationForm, so a new cancel form can start from the register's current data.
        /// </summary>
        public OperationResult<CancelOrganizationForm> GetOrganizationCurrentData(Guid organizationGuid)
        {
            try
            {
                 tbl_TrainingOrganizationRevision organization = db.tbl_TrainingOrganizationRevision
                    .Include(x => x.tbl_TrainingOrganizationRepresentative)
                    .Where(x => x.TrainingOrganizationGUID == organizationGuid && x.IsActive == true).FirstOrDefault();

                // The exception is caught at once below and returned as an Exception result, so
                // callers never see it thrown.
                if (organization is null)
                    throw new BusinessException("Несъществуваща организация");

                return OperationResult<CancelOrganizationForm>.Success(_mapper.Map<CancelOrganizationForm>(organization));
            }
            catch (Exception ex)
            {
                return OperationResult<CancelOrganizationForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Only revisions created from a form carry BasedOnFormGUID. For those, the first log entry
        /// for that form with the minister-approval action and a non-null message is mapped and
        /// returned.
        /// </summary>
        public OperationResult<ApplicationFormLog> GetOrganizationAdditionalInfo(Guid organizationGuid)
        {
            try
            {
                tbl_TrainingOrganizationRevision organization = db.tbl_TrainingOrganizationRevision.Where(x => x.TrainingOrganizationGUID == organizationGuid && x.IsActive == true).FirstOrDefault();
                if (organization is null)
                    throw new Exception("Несъществуваща организация");

                if (organization.BasedOnFormGUID != null)
                {
                    var ministerApproval = db.log_ApplicationFormLog.Where(x => x.ApplicationFormGUID == organization.BasedOnFormGUID && x.Message != null && x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval).FirstOrDefault();
                    return OperationResult<ApplicationFormLog>.Success(_mapper.Map<ApplicationFormLog>(ministerApproval));
                }

                // Reached when the active revision was not created from a form; this is returned
                // as an Error result, not an exception.
                return OperationResult<ApplicationFormLog>.Error("Грешка при зареждане на заповедта на Министър");
            }
            catch (Exception ex)
            {
                return OperationResult<ApplicationFormLog>.Exception(ex);
            }
        }

        /// <summary>
        /// Builds the print model from the stored form. Address GUIDs are turned into names, and
        /// empty EIK, status, incoming and internal numbers are replaced by one fixed placeholder
        /// word.
        /// </summary>
        public OperationResult<TrainingOrganizationPrintVM> PrintForm(Guid id)
        {
            try
            {
                var form = GetForm(id).ResultData;

                FullAddressVM regAddress = new FullAddressVM
                {
                    CountryName = GetCountryName(form.RegistrationAddress.CountryGUID),
                    DistrictName = GetDistrictName(form.RegistrationAddress.DistrictGUID),
                    MunicipalityName = GetMunicipalityName(form.RegistrationAddress.MunicipalityGUID),
                    SettlementName = GetSettlementName(form.RegistrationAddress.SettlementGUID),
                    Address = form.RegistrationAddress.Address
                };

                FullAddressVM mailingAddress = new FullAddressVM
                {
                    CountryName = GetCountryName(form.MailingAddress.CountryGUID),
                    DistrictName = GetDistrictName(form.MailingAddress.DistrictGUID),
                    MunicipalityName = GetMunicipalityName(form.MailingAddress.MunicipalityGUID),
                    SettlementName = GetSettlementName(form.MailingAddress.SettlementGUID),
                    Address = form.MailingAddress.Address
                };


                // The form-type name shown on the printout comes from the nomenclature row for the
                // remove-organization form type, not from the form itself.
                var formType = db.nom_ApplicationFormType.Where(x => x.GUID == BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm).FirstOrDefault().Name;

                List<string> documents = new List<string>();



                // Each attachment's file name is read with its own query, and the list keeps the
                // order of form.Documents.
                foreach (AttachedDocument doc in form.Documents)
                {
                    var fileName = db.tbl_AttachedDocument.Where(x => x.GUID == doc.GUID).FirstOrDefault().FileName;
                    documents.Add(fileName);               
                }

                return OperationResult<TrainingOrganizationPrintVM>.Success(new TrainingOrganizationPrintVM
                {
                    Name = form.OrganizationName,
                    EIK = !string.IsNullOrEmpty(form.OrganizationEIK) ? form.OrganizationEIK : "няма",
                    StatusName = !string.IsNullOrEmpty(form.FormStatusName) ? form.FormStatusName : "няма",
                    RegistrationNumber = form.CourtRegistration,
                    OrganizationRepresentatives = form.OrganizationRepresentatives,
                    RegistrationAddress = regAddress,
                    MailingAddress = mailingAddress,
                    Contact = form.OrganizationContact,
                    FormType = formType,
                    IncomingNumber = !string.IsNullOrEmpty(form.IncomingNumber) ? form.IncomingNumber : "няма",
                    InternalNumber  = !string.IsNullOrEmpty(form.InternalNumber) ? form.InternalNumber : "няма",
                    Documents = documents
                });
            }
            catch (Exception ex)
            {
                return OperationResult<TrainingOrganizationPrintVM>.Exception(ex);
            }
        }

        /// <summary>
        /// Uses the stored attachment as a Word template. It copies the attachment's bytes into
        /// memory, replaces the placeholder tokens in the document body with values from the form
        /// and the current user, and returns the changed bytes under the stored file name and MIME
        /// type.
        /// </summary>
        public FileVM GenerateDocument(Guid docGuid, Guid formGuid)
        {
            try
            {
                var doc = db.tbl_AttachedDocument.Where(x => x.GUID == docGuid).FirstOrDefault();
                var form = db.tbl_ApplicationForm.Where(x => x.GUID == formGuid).FirstOrDefault();

                // Both rows must exist. The form row is used only for this check; the values come
                // from GetForm below.
                if(doc is null || form is null)
                {
                    throw new BusinessException("Невалиден идентификатор на документ или форма!");
                }

                CancelOrganizationForm formInfo = GetForm(formGuid).ResultData;

                byte[] byteArray = doc.tbl_AttachedDocumentContent.Blob;

                using (MemoryStream mem = new MemoryStream())
                {
                    // The blob is copied into an expandable MemoryStream so the package can be
                    // opened for editing and can grow as text is replaced.
                    mem.Write(byteArray, 0, (int)byteArray.Length);
                    // Disposing the package at the end of this block writes the edits back into
                    // mem. That is why ToArray is called only after the block closes.
                    using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(mem, true))
                    {
                        // The employee name is the signed-in user's first and last name, joined by
                        // one space.
                        var userInfo = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;
                        var employeeName = userInfo.FirstName + " " + userInfo.LastName;

                        // Each replacement reads the whole body XML as a string, swaps the token
                        // and writes it back. A token is found only if it appears as one
                        // contiguous piece of text in the XML. Values are escaped so characters
                        // such as & or < cannot break the markup. A null value removes the token,
                        // because string.Replace treats a null replacement as empty.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.EMPLOYEE_NAME, EscapeXmlText(employeeName));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INCOMING_NUMBER, EscapeXmlText(formInfo.IncomingNumber));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INTERNAL_NUMBER, EscapeXmlText(formInfo.InternalNumber));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.COURT_REGISTRATION, EscapeXmlText(formInfo.CourtRegistration));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION, EscapeXmlText(formInfo.OrganizationName));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EIK, EscapeXmlText(formInfo.OrganizationEIK));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EMAIL, EscapeXmlText(formInfo.OrganizationContact.Email));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PHONE, EscapeXmlText(formInfo.OrganizationContact.LandlinePhone));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MOBILE_PHONE, EscapeXmlText(formInfo.OrganizationContact.MobilePhone));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_FAX, EscapeXmlText(formInfo.OrganizationContact.Fax));


                        // Names are joined as "First Middle Last" and then separated by ", ", so
                        // two representatives give "A B C, D E F". A missing middle name leaves a
                        // double space.
                        List<string> organizationRepresentatives = new List<string>();
                        foreach (Models.FormFilingClasses.Person person in formInfo.OrganizationRepresentatives)
                        {
                            organizationRepresentatives.Add(person.FirstName + " " + person.MiddleName + " " + person.LastName);
                        }
                        var organizationRepresentativesJoin = string.Join(", ", organizationRepresentatives);

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION_REPRESENTATIVES, EscapeXmlText(organizationRepresentativesJoin));

                        // Unknown nomenclature parts show as "-", so an address with only the
                        // country known becomes "Country, -, -, -, street".
                        string regAddress = GetCountryName(formInfo.RegistrationAddress.CountryGUID) + ", " +
                        GetDistrictName(formInfo.RegistrationAddress.DistrictGUID) + ", " +
                        GetMunicipalityName(formInfo.RegistrationAddress.MunicipalityGUID) + ", " +
                        GetSettlementName(formInfo.RegistrationAddress.SettlementGUID) + ", " +
                        formInfo.RegistrationAddress.Address;

                        string mailAddress = GetCountryName(formInfo.MailingAddress.CountryGUID) + ", " +
                            GetDistrictName(formInfo.MailingAddress.DistrictGUID) + ", " +
                            GetMunicipalityName(formInfo.MailingAddress.MunicipalityGUID) + ", " +
                            GetSettlementName(formInfo.MailingAddress.SettlementGUID) + ", " +
                            formInfo.MailingAddress.Address;

                        // The full-address token is replaced before its part tokens. Because these
                        // are plain text replacements, any overlap between token texts depends on
                        // this order.
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS, EscapeXmlText(regAddress));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_COUNTRY, EscapeXmlText(GetCountryName(formInfo.RegistrationAddress.CountryGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_DISTINCT, EscapeXmlText(GetDistrictName(formInfo.RegistrationAddress.DistrictGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_MUNICIPALITY, EscapeXmlText(GetMunicipalityName(formInfo.RegistrationAddress.MunicipalityGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_SETTLEMENT, EscapeXmlText(GetSettlementName(formInfo.RegistrationAddress.SettlementGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_ADDRESS, EscapeXmlText(formInfo.RegistrationAddress.Address));

                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS, EscapeXmlText(mailAddress));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_COUNTRY, EscapeXmlText(GetCountryName(formInfo.MailingAddress.CountryGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_DISTINCT, EscapeXmlText(GetDistrictName(formInfo.MailingAddress.DistrictGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_MUNICIPALITY, EscapeXmlText(GetMunicipalityName(formInfo.MailingAddress.MunicipalityGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_SETTLEMENT, EscapeXmlText(GetSettlementName(formInfo.MailingAddress.SettlementGUID)));
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_ADDRESS, EscapeXmlText(formInfo.MailingAddress.Address));

                        // The document list uses the attachment type names, not file names as in
                        // PrintForm.
                        List<string> docsNames = new List<string>();
                        foreach (AttachedDocument item in formInfo.Documents)
                        {
                            docsNames.Add(item.AttachmentTypeName);
                        }

                        var attDocNames = string.Join(", ", docsNames);
                        wordDoc.MainDocumentPart.Document.Body.InnerXml = wordDoc.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.DOCUMENTS, EscapeXmlText(attDocNames));
                    }

                    // The returned content is the edited package, while the name and MIME type are
                    // those of the stored template.
                    return new FileVM
                    {
                        FileName = doc.FileName,
                        MimeType = doc.ContentMimeType,
                        Content = mem.ToArray()
                    };
                }
            }
            catch (Exception)
            {
                // Any failure ends here with one fixed message and no inner exception. This covers
                // a missing row, an empty blob, an invalid package or a missing user.
                throw new BusinessException("Документа в системата е празен. Не е възможно да се генерира.");
            }
        }

        /// <summary>
        /// Values are escaped before they enter InnerXml, because the replacement text is parsed as
        /// XML when it is written back. A null value passes through unchanged.
        /// </summary>
        private static string EscapeXmlText(string value)
        {
            // SecurityElement.Escape turns <, >, &, " and ' into XML entities, for example "A & B"
            // becomes "A &amp; B".
            return value == null ? null : System.Security.SecurityElement.Escape(value);
        }

        /// <summary>
        /// Returns the country name for the GUID, or "-" when no row matches, for example when the
        /// form left the field empty. The three lookups below follow the same rule for their own
        /// nomenclatures.
        /// </summary>
        private string GetCountryName(Guid? id)
        {
            var country = db.nom_Country.Where(x => x.GUID == id).FirstOrDefault();
            if (country != null)
            {
                return country.Name;
            }
            else { return "-"; }
        }

        private string GetDistrictName(Guid? id)
        {
            var district = db.nom_District.Where(x => x.GUID == id).FirstOrDefault();
            if (district != null)
            {
                return district.Name;
            }
            else { return "-"; }
        }

        private string GetMunicipalityName(Guid? id)
        {
            var municipality = db.nom_Municipality.Where(x => x.GUID == id).FirstOrDefault();
            if (municipality != null)
            {
                return municipality.Name;
            }
            else { return "-"; }
        }

        private string GetSettlementName(Guid? id)
        {
            var settlement = db.nom_Settlement.Where(x => x.GUID == id).FirstOrDefault();
            if (settlement != null)
            {
                return settlement.Name;
            }
            else { return "-"; }
        }
    }
}
