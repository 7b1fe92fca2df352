/*
 * Handles applications to register an organization that trains mediators. It checks a form's
 * structure and fields, including duplicates against active register revisions. It turns an
 * approved form into a new organization with its first revision, builds print and
 * payment-instruction views, fills a Word template, and records payments. The form content lives
 * as XML in tbl_ApplicationForm.FormXML: it is read through GetForm and written back with
 * SerializeFormContent. Payment state comes from tbl_PaymentLog rows whose AISPaymentId equals the
 * form GUID, and each kind of row is recognised by a marker substring in ResponseData. Every query
 * and save goes through the one injected context, which is shared with the base form service.
 */
using AutoMapper;
using DocumentFormat.OpenXml.Packaging;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.PaymentModels;
using MediationPortal.Services.Models.PrintModels;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using MediationPortal.Services.PaymentServices.Intefraces;
using MediationPortal.Services.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading.Tasks;

namespace MediationPortal.Services.Services.Implementations
{
    public class RegisterTrainingOrganizationFormService : FormBaseService<RegisterOrganizationForm>, IRegisterTrainingOrganizationFormService
    {

        /// <summary>
        /// The same context instance handed to the base class, so entities added here and by base
        /// calls such as PerformActionOnForm are tracked together and committed by one SaveChanges.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;

        private readonly IMapper _mapper;

        private readonly IAttachedDocumentService _attachedDocumentService;

        private readonly IUserManagementService _userManagementService;

        private readonly IContentManagementService _contentManagementService;

        private readonly IMailingService _mailingService;

        private readonly IPaymentService _paymentService;

        private readonly IInternalSystemService _internalSystemService;

        /// <summary>
        /// Leaves every dependency unset, so any member that touches the context or a service
        /// cannot run on an instance built this way.
        /// </summary>
        public RegisterTrainingOrganizationFormService()
        {
        }

        /// <summary>
        /// Each dependency is passed to the base constructor and also kept in a private field, so
        /// this class and FormBaseService use the same instances.
        /// </summary>
        public RegisterTrainingOrganizationFormService(
            MediationPortalEntitiesLoggable database,
            IMapper mapper,
            IAttachedDocumentService attachedDocumentService,
            IUserManagementService userManagementService,
            IMailingService mailingService,
            IPaymentService paymentService,
            IContentManagementService contentManagementService,
            IInternalSystemService internalSystemService) :
            base(database, mapper, attachedDocumentService, mailingService, paymentService, internalSystemService, userManagementService)
        {
            db = database;
            _mapper = mapper;
            _attachedDocumentService = attachedDocumentService;
            _userManagementService = userManagementService;
            _contentManagementService = contentManagementService;
            _mailingService = mailingService;
            _paymentService = paymentService;
            _internalSystemService = internalSystemService;
        }

        /// <summary>
        /// Structural checks for the stored form. The first failure throws a BusinessException
        /// instead of collecting messages, and true is returned only when every check passes.
        /// </summary>
        internal override bool CheckFormIntegrity(RegisterOrganizationForm form)
        {
            if (form.GUID == Guid.Empty)
            {
                throw new BusinessException("Empty GUID");
            }

            if (form.FormStatusGUID == Guid.Empty)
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

            // Every attachment needs a non-empty GUID, because the print and document code below
            // looks attachments up in tbl_AttachedDocument by that GUID.
            if (form.Documents.Any(x => x.GUID == null) || form.Documents.Any(x => x.GUID == Guid.Empty))
            {
                throw new BusinessException("Attachment GUID not defined");
            }

            // Rejects repeated attachment GUIDs by comparing the distinct count with the total.
            // For example, attachments A, B, A give 2 distinct values against 3 items, so the form
            // is rejected.
            if (form.Documents.Select(x => x.GUID).Distinct().Count() < form.Documents.Count())
            {
                throw new BusinessException("Attachment GUID value(s) is found more than once");
            }

            return true;
        }

        /// <summary>
        /// Writes an approved form into the register. It builds a new revision marked Approved and
        /// active, with fresh address, contact and representative rows copied from the form. It
        /// then links a new organization row and commits everything with one SaveChanges. Any
        /// failure, including a failed GetForm, is rethrown as a BusinessException with a generic
        /// message and the original kept as the inner exception.
        /// </summary>
        internal override string ExecuteForm(Guid formGuid)
        {
            try
            {
                var registerOrganization = GetForm(formGuid);
                // GetForm reports failure through its result rather than by throwing, so the
                // stored exception is rethrown here to reach the catch below.
                if (registerOrganization.Type != ResultType.Success)
                {
                    throw registerOrganization.exception;
                }

                var formContent = registerOrganization.ResultData;

                // The two addresses and the contact are created as new rows with new GUIDs rather
                // than reused from the form, so later edits to the form do not change register
                // data.
                var training = new tbl_TrainingOrganizationRevision
                {
                    GUID = Guid.NewGuid(),
                    Name = formContent.OrganizationName,
                    StatusGUID = BussinessNomenclatures.eTrainingOrganizationStatus.Approved,
                    EffectiveFrom = DateTime.UtcNow,
                    IsActive = true,
                    BasedOnFormGUID = formContent.GUID,
                    RegistrationAddress = new tbl_Address()
                    {
                        GUID = Guid.NewGuid(),
                        CountryGUID = formContent.RegistrationAddress.CountryGUID,
                        MunicipalityGUID = formContent.RegistrationAddress.MunicipalityGUID,
                        DistrictGUID = formContent.RegistrationAddress.DistrictGUID,
                        SettlementGUID = formContent.RegistrationAddress.SettlementGUID,
                        Address = formContent.RegistrationAddress.Address,
                    },
                    MailingAddress = new tbl_Address()
                    {
                        GUID = Guid.NewGuid(),
                        CountryGUID = formContent.MailingAddress.CountryGUID,
                        MunicipalityGUID = formContent.MailingAddress.MunicipalityGUID,
                        DistrictGUID = formContent.MailingAddress.DistrictGUID,
                        SettlementGUID = formContent.MailingAddress.SettlementGUID,
                        Address = formContent.MailingAddress.Address,
                    },
                    tbl_Contact = new tbl_Contact()
                    {
                        GUID = Guid.NewGuid(),
                        Email = formContent.OrganizationContact.Email,
                        Fax = formContent.OrganizationContact.Fax,
                        LandlinePhone = formContent.OrganizationContact.LandlinePhone,
                        MobilePhone = formContent.OrganizationContact.MobilePhone,
                    },
                };

                //ADD reps if there are any
                foreach (var rep in formContent.OrganizationRepresentatives)
                {
                    // Each representative becomes a new person row, and no duplicate check by EGN
                    // is made here.
                    training.tbl_TrainingOrganizationRepresentative.Add(new tbl_TrainingOrganizationRepresentative
                    {
                        GUID = Guid.NewGuid(),
                        TrainingOrganizationRevisionGUID = formContent.GUID.Value,
                        tbl_Person = new tbl_Person
                        {
                            GUID = Guid.NewGuid(),
                            FirstName = rep.FirstName,
                            MiddleName = rep.MiddleName,
                            LastName = rep.LastName,
                            EGN = rep.EGN,
                        },
                    });
                };

                // The registration number is the Message of the first log entry with the
                // minister-approval action for this form. With no such entry regNum is null, so
                // the organization gets no registration number and the returned text shows an
                // empty bold value.
                var approveLog = db.log_ApplicationFormLog.FirstOrDefault(x => x.ApplicationFormGUID == formGuid && x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval);
                var regNum = approveLog?.Message;

                var newOrg = new tbl_TrainingOrganization()
                {
                    GUID = Guid.NewGuid(),
                    DateCreated = DateTime.UtcNow,
                    EIK = formContent.OrganizationEIK,
                    RegistrationNumber = regNum,
                };

                training.tbl_TrainingOrganization = newOrg;

                // Adding only the revision is enough: Entity Framework also inserts the linked
                // organization, addresses, contact and representatives reachable through its
                // navigation properties.
                db.tbl_TrainingOrganizationRevision.Add(training);

                db.SaveChanges();

                // The returned HTML fragment is the success message shown to the user and embeds
                // the registration number in bold.
                return $"Организация с рег.номер: <b>{newOrg.RegistrationNumber}</b> беше успешно вписана в регистъра";
            }
            catch (Exception ex)
            {
                throw new BusinessException("Грешка при вписването на организация в регистъра", ex);
            }
        }
        /// <summary>
        /// Removing a registered organization through this form type is rejected with
        /// NotSupportedException.
        /// </summary>
        internal override string ExecuteRemoveForm(Guid formGuid)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Field-level validation that collects every problem into one list instead of stopping at
        /// the first. It returns Error with all messages, or Success with no data when the list is
        /// empty.
        /// </summary>
        internal override OperationResult<RegisterOrganizationForm> ValidateForm(Guid formGuid)
        {
            var form = this.GetForm(formGuid).ResultData;
            List<string> errors = new List<string>();

            if (string.IsNullOrWhiteSpace(form.OrganizationName))
            {
                errors.Add("Въведете име на организация");
            }

            //validate EIK
            if (string.IsNullOrWhiteSpace(form.OrganizationEIK))
            {
                errors.Add("Въведете ЕИК");
            }
            else if (form.OrganizationEIK.Length != 9 || !this._userManagementService.ValidateEIK(form.OrganizationEIK))
            {
                errors.Add("Въведете валиден ЕИК");
            }

            // At least one of landline, mobile, fax or email is required. Whitespace-only values
            // count as missing.
            if (string.IsNullOrWhiteSpace(form.OrganizationContact.LandlinePhone)
                && string.IsNullOrWhiteSpace(form.OrganizationContact.MobilePhone)
                && string.IsNullOrWhiteSpace(form.OrganizationContact.Fax)
                && string.IsNullOrWhiteSpace(form.OrganizationContact.Email))
            {
                errors.Add("Въведете поне един метод за контакт(стац. или моб. телефон, факс, мейл)");
            }

            // The email format is checked only when an email is given, so a form that gives only a
            // phone passes this rule.
            if (!string.IsNullOrWhiteSpace(form.OrganizationContact.Email) && !this._mailingService.IsValidEmail(form.OrganizationContact.Email))
            {
                errors.Add("Въведете валидна електронна поща");
            }

            // The name must not match any active revision exactly. Only active revisions count, so
            // names in superseded revisions do not block a new application.
            if (db.tbl_TrainingOrganizationRevision.Where(x => x.IsActive).Any(x => x.Name == form.OrganizationName))
            {
                errors.Add("В регистъра съществува организация с това име. Ако желаете промяната му, моля използвайте заявление за промяна на обстоятелствата.");
            }

            // The EIK duplicate check is skipped when the EIK is empty; the missing EIK is already
            // reported above.
            if (!string.IsNullOrEmpty(form.OrganizationEIK))
            {
                if (db.tbl_TrainingOrganizationRevision.Where(x => x.IsActive).Any(x => x.tbl_TrainingOrganization.EIK == form.OrganizationEIK))
                {
                    errors.Add("В регистъра съществува организация с това ЕИК.");
                }
            }

            // The court registration is compared with the registration number of organizations
            // behind active revisions, and only when one was entered.
            if (!string.IsNullOrEmpty(form.CourtRegistration))
            {
                if (db.tbl_TrainingOrganizationRevision.Where(x => x.IsActive).Any(x => x.tbl_TrainingOrganization.RegistrationNumber == form.CourtRegistration))
                {
                    errors.Add("В регистъра съществува организация с тази съдебна регистрация.");
                }
            }

            if (form.OrganizationRepresentatives.Count() > 0)
            {
                // Each listed representative needs a non-blank first and last name. The middle
                // name is optional.
                if (form.OrganizationRepresentatives.Where(x => string.IsNullOrWhiteSpace(x.FirstName) || string.IsNullOrWhiteSpace(x.LastName)).Any())
                {
                    errors.Add("Въведете име и фамилия на представител");
                }
            }

            // The country is always required. For Bulgaria the district, municipality and
            // settlement are also required, and the street text is required everywhere. For
            // example, a foreign country with only street text passes, while Bulgaria without a
            // settlement fails.
            if (form.RegistrationAddress.CountryGUID == null || (form.RegistrationAddress.CountryGUID == Constants.BULGARIA_GUID && (form.RegistrationAddress.DistrictGUID == null || form.RegistrationAddress.MunicipalityGUID == null || form.RegistrationAddress.SettlementGUID == null)) || string.IsNullOrWhiteSpace(form.RegistrationAddress.Address))
            {
                errors.Add("Въведете всички полета за адрес по регистрация");
            }

            if (form.MailingAddress.CountryGUID == null || (form.MailingAddress.CountryGUID == Constants.BULGARIA_GUID && (form.MailingAddress.DistrictGUID == null || form.MailingAddress.MunicipalityGUID == null || form.MailingAddress.SettlementGUID == null)) || string.IsNullOrWhiteSpace(form.MailingAddress.Address))
            {
                errors.Add("Въведете всички полета за адрес на осъществяване на дейността");
            }

            // Each mandatory attachment type from the required-types list must appear at least
            // once among the form's documents, matched by AttachedDocumentTypeGUID.
            foreach (var reqAtt in this.GetRequiredFormAttachmentTypes().ResultData)
            {
                if (reqAtt.Mandatory && !form.Documents.Any(x => x.AttachedDocumentTypeGUID == reqAtt.AttachedDocumentTypeGUID))
                {
                    errors.Add($"Прикачете <b>{reqAtt.AttachmentTypeName}</b> към завлението");
                }
            }

            //check document type
            if (form.Documents.Any(x => x.AttachedDocumentTypeGUID == null))
            {
                errors.Add("Изберете тип на документа за всички прикачени документи");
            }

            if (errors.Any())
            {
                return OperationResult<RegisterOrganizationForm>.Error("Невалидни данни!", errors);
            }
            else
            {
                return OperationResult<RegisterOrganizationForm>.Success((string)null);
            }
        }

        /// <summary>
        /// Builds the print view model. It resolves each address GUID to a display name,
        /// substituting "-" when no nomenclature row matches, and looks up the stored file name of
        /// every attachment. Empty EIK, status, incoming and internal numbers are shown as "няма".
        /// Any exception is returned as an Exception result instead of propagating.
        /// </summary>
        public OperationResult<TrainingOrganizationPrintVM> PrintForm(Guid id)
        {
            try
            {
                var form = GetForm(id).ResultData;
                //generate RegistrationAddress
                FullAddressVM regAddress = new FullAddressVM()
                {
                    CountryName = this.GetCountryName(form.RegistrationAddress.CountryGUID),
                    DistrictName = this.GetDistrictName(form.RegistrationAddress.DistrictGUID),
                    MunicipalityName = this.GetMunicipalityName(form.RegistrationAddress.MunicipalityGUID),
                    SettlementName = this.GetSettlementName(form.RegistrationAddress.SettlementGUID),
                    Address = form.RegistrationAddress.Address,
                };

                //generate MailingAddress
                FullAddressVM mailAddress = new FullAddressVM()
                {
                    CountryName = this.GetCountryName(form.MailingAddress.CountryGUID),
                    DistrictName = this.GetDistrictName(form.MailingAddress.DistrictGUID),
                    MunicipalityName = this.GetMunicipalityName(form.MailingAddress.MunicipalityGUID),
                    SettlementName = this.GetSettlementName(form.MailingAddress.SettlementGUID),
                    Address = form.MailingAddress.Address,
                };


                //Generate TypeName
                var typeName = db.nom_ApplicationFormType
                    .Where(x => x.GUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                    .FirstOrDefault().Name;

                //Generate AttachedDocuments
                List<string> DocumentNames = new List<string>();
                // File names come from tbl_AttachedDocument by attachment GUID, in the order of
                // the form's document list.
                foreach (var doc in form.Documents)
                {
                    var docName = db.tbl_AttachedDocument.Where(x => x.GUID == doc.GUID).FirstOrDefault().FileName;
                    DocumentNames.Add(docName);
                }

                TrainingOrganizationPrintVM PrintModel = new TrainingOrganizationPrintVM
                {
                    Name = form.OrganizationName,
                    EIK = !string.IsNullOrEmpty(form.OrganizationEIK) ? form.OrganizationEIK : "няма",
                    StatusName = !string.IsNullOrEmpty(form.FormStatusName) ? form.FormStatusName : "няма",
                    RegistrationNumber = form.CourtRegistration,
                    OrganizationRepresentatives = form.OrganizationRepresentatives,
                    RegistrationAddress = regAddress,
                    MailingAddress = mailAddress,
                    Contact = form.OrganizationContact,
                    FormType = typeName,
                    IncomingNumber = !string.IsNullOrEmpty(form.IncomingNumber) ? form.IncomingNumber : "няма",
                    InternalNumber = !string.IsNullOrEmpty(form.InternalNumber) ? form.InternalNumber : "няма",
                    Documents = DocumentNames,
                };
                return OperationResult<TrainingOrganizationPrintVM>.Success(PrintModel);
            }
            catch (Exception ex)
            {
                return OperationResult<TrainingOrganizationPrintVM>.Exception(ex);
            }
        }

        /// <summary>
        /// Marks a form as paid from the user side. A claimed change from unpaid to paid while the
        /// stored application is pending payment is checked first: the payment code is taken from
        /// the logs and the payment service is asked to set it paid. Any other combination skips
        /// that check and only updates the description. On success the form XML, modification time
        /// and a Save log entry are written and the reloaded form is returned.
        /// </summary>
        public async Task<OperationResult<RegisterOrganizationForm>> SavePayment(RegisterOrganizationForm form)
        {
            try
            {
                bool hasPayment = false;
                string msg = "Плащането е отбелязано като успешно.";

                var formContent = this.GetForm(form.GUID.Value).ResultData;
                var application = this.db.tbl_ApplicationForm.Find(formContent.GUID);


                // Verification runs only for the unpaid-to-paid transition on an application whose
                // database status is PendingPayment.
                if (formContent.IsPaid == false && form.IsPaid == true && application.FormStatusGUID == BussinessNomenclatures.eApplicationFormStatus.PendingPayment)
                {
                    //validate if payment is really ok by calling a service
                    var paymentLogReguestCode = this.db.tbl_PaymentLog.FirstOrDefault(x => x.AISPaymentId == form.GUID && x.ResponseData.Contains("{\"accessCode\":"));

                    string paymentCode = "";
                    if(paymentLogReguestCode != null && paymentLogReguestCode.AcceptedPaymentRequestID != null)
                    {
                        paymentCode = paymentLogReguestCode.AcceptedPaymentRequestID;
                    }
                    else
                    {
                        var paymentLogImport = this.db.tbl_PaymentLog.FirstOrDefault(x => x.AISPaymentId == form.GUID && x.ResponseData.Contains("<PaymentRequestAcceptedReceipt"));
                        if (paymentLogImport != null && paymentLogImport.AcceptedPaymentRequestID != null)
                        {
                            paymentCode = paymentLogImport.AcceptedPaymentRequestID;
                        }
                    }

                    // With no payment code found, hasPayment stays false and the method reports a
                    // problem without saving anything.
                    if(!string.IsNullOrEmpty(paymentCode))
                    {
                        var isConfirmed = _paymentService.SetStatusPaid(paymentCode, 1, form.PaymentDescription);
                        // Only the exact string "Success" from SetStatusPaid counts as
                        // confirmation; any other reply is treated as unconfirmed.
                        if (isConfirmed == "Success")
                        {
                            hasPayment = true;
                        }
                    }
                }
                else
                {
                    // Already-paid forms, unpaid claims and forms that are not pending reach the
                    // save step without any payment service call.
                    hasPayment = true;
                }

                if(hasPayment == true)
                {
                    // Only a confirmed unpaid-to-paid transition triggers the Register action, and
                    // its message is appended to the success text after a line break.
                    if (formContent.IsPaid == false && form.IsPaid == true && formContent.FormStatusGUID == BussinessNomenclatures.eApplicationFormStatus.PendingPayment)
                    {
                        var res = await PerformActionOnForm((Guid)formContent.GUID, BussinessNomenclatures.eApplicationFormActionType.Register, null, null);
                        if (!string.IsNullOrEmpty(res.Message))
                        {
                            msg += $"<br>{res.Message}";
                        }
                    }

                    // The && binds tighter than ||, so this reads IsPaid || (form.IsPaid &&
                    // pending). An already-paid form stays paid; an unpaid one becomes paid only
                    // if the caller claims payment and the loaded status is PendingPayment.
                    formContent.IsPaid = formContent.IsPaid || form.IsPaid && formContent.FormStatusGUID == BussinessNomenclatures.eApplicationFormStatus.PendingPayment;
                    formContent.PaymentDescription = form.PaymentDescription;
                    // The whole form content, with the new paid flag and description, is
                    // serialized back into FormXML, replacing the stored XML.
                    application.FormXML = SerializeFormContent(formContent);
                    application.DateLastModified = DateTime.UtcNow;

                    var l = new log_ApplicationFormLog
                    {
                        ApplicationFormGUID = application.GUID,
                        Timestamp = DateTime.UtcNow,
                        GUID = Guid.NewGuid(),
                        ActionTypeGUID = BussinessNomenclatures.eApplicationFormActionType.Save,
                        Message = "Успешно платено заявление",
                        UserGUID = CustomAppContext.Current.UserId,
                    };

                    this.db.log_ApplicationFormLog.Add(l);
                    // The XML change and the log entry are committed together; the form is then
                    // read again so the caller sees the saved state.
                    this.db.SaveChanges();

                    formContent = this.GetForm((Guid)form.GUID).ResultData;
                    return OperationResult<RegisterOrganizationForm>.Success(formContent, msg);
                }
                else
                {
                    return OperationResult<RegisterOrganizationForm>.Success(null, "Възникна проблем при отбелязване на плащане");
                }
            }
            catch (Exception ex)
            {
                return OperationResult<RegisterOrganizationForm>.Exception(ex);
            }
        }

        /// <summary>
        /// Marks a form paid from payment records alone, without a user claim. It first looks for a
        /// successful virtual-POS response and then, only if none is found, for a paid or
        /// authorized notification. It returns the resulting paid flag. Any exception yields false,
        /// so false means either unpaid or failed.
        /// </summary>
        public async Task<bool> SavePaymentByService(Guid applicationGuid, string paymentDescription)
        {
            try
            {
                var formContent = this.GetForm(applicationGuid).ResultData;
                var application = this.db.tbl_ApplicationForm.Find(formContent.GUID);

                var paymentResponseCode = 0;
                // Rows are picked by the marker of a JSON object beginning with RequestId. Status
                // is compared case-insensitively, and "Success" or "RequestIsPaid" counts as paid.
                var allPayments = this.db.tbl_PaymentLog.Where(x => x.AISPaymentId == formContent.GUID.Value && x.ResponseData.Contains("{\"RequestId\"")).ToList();
                foreach (var payment in allPayments)
                {
                    var paymentResponse = JsonConvert.DeserializeObject<PaymentResponseVPost>(payment.ResponseData);
                    if (paymentResponse.Status.ToLower() == "Success".ToLower() || paymentResponse.Status.ToLower() == "RequestIsPaid".ToLower())
                    {
                        paymentResponseCode = 1;
                        break;
                    }
                }

                if (paymentResponseCode == 0)
                {
                    // The fallback reads notification rows marked by a changeTime JSON key, where
                    // "PAID" or "AUTHORIZED" in any letter case counts as paid.
                    var allPaymentNotifies = this.db.tbl_PaymentLog.Where(x => x.AISPaymentId == formContent.GUID.Value && x.ResponseData.Contains("{\"changeTime\"")).ToList();
                    foreach (var payment in allPaymentNotifies)
                    {
                        var paymentResponse = JsonConvert.DeserializeObject<PaymentResponseNotify>(payment.ResponseData);
                        if (paymentResponse.Status.ToLower() == "PAID".ToLower() || paymentResponse.Status.ToLower() == "AUTHORIZED".ToLower())
                        {
                            paymentResponseCode = 1;
                            break;
                        }
                    }
                }

                // An already-paid form returns true at once, so neither the new description nor a
                // log entry is saved in that case.
                if (formContent.IsPaid == true)
                {
                    return true;
                }

                // A newly found payment sets the status straight to Registered, without the
                // Register action used by SavePayment, and emails the applicant, whose address
                // comes from AspNetUsers by ApplicantUserId.
                if (formContent.IsPaid == false && paymentResponseCode == 1)
                {
                    formContent.IsPaid = true;
                    application.FormStatusGUID = BussinessNomenclatures.eApplicationFormStatus.Registered;

                    await _mailingService.SendEmail(("Успешно заплатено заявление за одобрение на организация №:" + application.InternalNumber),
                        "Успешно плащане :: Централизиран електронен портал за медиация",
                        new List<string> { this.db.AspNetUsers.Where(x => x.Id == application.ApplicantUserId).FirstOrDefault().Email },
                        false, false);

                }

                // When the form is not already paid, the description and a Save log entry are
                // stored whether or not a payment was found. The log is attributed to the
                // applicant because there is no interactive user in this path.
                formContent.PaymentDescription = paymentDescription;
                application.FormXML = SerializeFormContent(formContent);
                application.DateLastModified = DateTime.UtcNow;

                var l = new log_ApplicationFormLog
                {
                    ApplicationFormGUID = application.GUID,
                    Timestamp = DateTime.UtcNow,
                    GUID = Guid.NewGuid(),
                    ActionTypeGUID = BussinessNomenclatures.eApplicationFormActionType.Save,
                    Message = paymentDescription,
                    UserGUID = application.ApplicantUserId
                };

                this.db.log_ApplicationFormLog.Add(l);
                this.db.SaveChanges();


                return formContent.IsPaid;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Each of the four name helpers queries one nomenclature table by GUID and returns "-"
        /// when no row matches, which includes a null id. This keeps printed and generated
        /// addresses free of empty parts.
        /// </summary>
        private string GetCountryName(Guid? id)
        {
            var country = this.db.nom_Country.Where(x => x.GUID == id).FirstOrDefault();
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
            var distinct = this.db.nom_District.Where(x => x.GUID == id).FirstOrDefault();
            if (distinct != null)
            {
                return distinct.Name;
            }
            else
            {
                return "-";
            }
        }

        private string GetMunicipalityName(Guid? id)
        {
            var municipality = this.db.nom_Municipality.Where(x => x.GUID == id).FirstOrDefault();
            if (municipality != null)
            {
                return municipality.Name;
            }
            else
            {
                return "-";
            }
        }

        private string GetSettlementName(Guid? id)
        {
            var settlement = this.db.nom_Settlement.Where(x => x.GUID == id).FirstOrDefault();
            if (settlement != null)
            {
                return settlement.Name;
            }
            else
            {
                return "-";
            }
        }

        /// <summary>
        /// Builds the payment instructions page for an application. It returns Error if the form
        /// does not exist, reads the form XML directly, and takes the payment code from the
        /// access-code log or, failing that, from the receipt log. It then fills fixed provider
        /// details, the amount and the due date into three content-management pages. Exceptions are
        /// returned as an Exception result.
        /// </summary>
        public OperationResult<TrainingOrganizationPaymentInfoModel> GetApplicationForPaymentInstructionsForm(Guid id, string urlScheme)
        {
            try
            {
                var exist = this.FormExist(id);

                if (!exist)
                {
                    return OperationResult<TrainingOrganizationPaymentInfoModel>.Error("Заявлението не съществува", null);
                }

                var form = this.db.tbl_ApplicationForm.Where(x => x.GUID == id).FirstOrDefault();
                var formObj = new MediationPortal.Services.Helpers.XMLHelper().DeserializeXML<RegisterOrganizationForm>(form.FormXML);

                var formData = new TrainingOrganizationPaymentInfoModel();

                formData.Name = formObj.OrganizationName;
                formData.EIK = formObj.OrganizationEIK;
                formData.InternalNumber = form.InternalNumber;
                formData.StatusName = this.db.nom_ApplicationFormStatus.Find(form.FormStatusGUID).Name;
                formData.DateCreated = form.DateCreated;
                formData.ApplicantUserId = form.ApplicantUserId;
                formData.IsPaid = formObj.IsPaid;
                formData.PaymentDescription = formObj.PaymentDescription;

                formData.Payment = new MediationPortal.Services.Models.PaymentModels.PaymentInfoModel();


                var paymentLogReguestCode = this.db.tbl_PaymentLog.Where(x => x.AISPaymentId == id && x.ResponseData.Contains("{\"accessCode\":")).FirstOrDefault();
                if (paymentLogReguestCode != null)
                {
                    // The access code is read from the logged JSON response, while the payment
                    // code comes from the log row's AcceptedPaymentRequestID column.
                    var response = JsonConvert.DeserializeObject<PaymentResponseAccessCode>(paymentLogReguestCode.ResponseData);
                    formData.Payment.AccessCode = response.accessCode;
                    formData.Payment.PaymentCode = paymentLogReguestCode.AcceptedPaymentRequestID;
                }
                else
                {
                    var paymentLogImport = this.db.tbl_PaymentLog.Where(x => x.AISPaymentId == form.GUID && x.ResponseData.Contains("<PaymentRequestAcceptedReceipt")).FirstOrDefault();
                    if (paymentLogImport != null && paymentLogImport.AcceptedPaymentRequestID != null)
                    {
                        formData.Payment.PaymentCode = paymentLogImport.AcceptedPaymentRequestID;
                    }
                }

                formData.Payment.ServiceProviderName = "Примерно ведомство";
                formData.Payment.ServiceProviderBank = "БЪЛГАРСКА НАРОДНА БАНКА";
                formData.Payment.ServiceProviderIBAN = "BG09BNBG96613000173701";
                formData.Payment.ServiceProviderBIC = "BNBGBGSD";
                // The amount is fixed at 20 here and is the value substituted into every page
                // below.
                formData.Payment.PaymentAmount = 20m;

                // Payment is due 14 days after the application was created, at the same time of
                // day.
                formData.Payment.ExpirationDate = form.DateCreated.AddDays(14);

                // Virtual-POS and payment order data are requested only when a payment code
                // exists. A null answer from either call leaves the matching field unset.
                if (!string.IsNullOrEmpty(formData.Payment.PaymentCode))
                {
                    var order = _paymentService.GetVposPaymentData(formData.Payment.PaymentCode, urlScheme);

                    if (order != null)
                    {
                        formData.Payment.vpos = order;
                    }

                    var order2 = _paymentService.GetPaymentOrderData(formData.Payment.PaymentCode);

                    if (order2 != null)
                    {
                        formData.Payment.order = order2;
                    }
                }


                var paymentPageMediator = this._contentManagementService.GetPublicService(BussinessNomenclatures.eContentManagementService.RegisterOrganizationrPayment);
                var paymentPageAis = this._contentManagementService.GetPublicService(BussinessNomenclatures.eContentManagementService.PaymentWithCode);
                var paymentPageBank = this._contentManagementService.GetPublicService(BussinessNomenclatures.eContentManagementService.BankInformation);

                // The due date is formatted with literal Bulgarian suffixes, giving a value such
                // as day.month.year followed by "г." and then hours:minutes followed by "ч.".
                var expDate = formData.Payment.ExpirationDate.ToString("dd.MM.yyyyг. HH:mmч.");

                //pageContent mediator
                paymentPageMediator.HTMLContent = paymentPageMediator.HTMLContent.Replace("%%EXPIRATION_DATE%%", expDate);
                // Each of the three pages gets the same three placeholder substitutions: due date,
                // amount and internal number. An unknown placeholder stays in the text unchanged.
                paymentPageMediator.HTMLContent = paymentPageMediator.HTMLContent.Replace("%%PAYMENT_AMOUNT%%", formData.Payment.PaymentAmount.ToString());
                paymentPageMediator.HTMLContent = paymentPageMediator.HTMLContent.Replace("%%INTERNAL_NUMBER%%", formData.InternalNumber.ToString());

                //pageConten payment with code
                paymentPageAis.HTMLContent = paymentPageAis.HTMLContent.Replace("%%EXPIRATION_DATE%%", expDate);
                paymentPageAis.HTMLContent = paymentPageAis.HTMLContent.Replace("%%PAYMENT_AMOUNT%%", formData.Payment.PaymentAmount.ToString());
                paymentPageAis.HTMLContent = paymentPageAis.HTMLContent.Replace("%%INTERNAL_NUMBER%%", formData.InternalNumber.ToString());

                //pageContent bank information
                paymentPageBank.HTMLContent = paymentPageBank.HTMLContent.Replace("%%EXPIRATION_DATE%%", expDate);
                paymentPageBank.HTMLContent = paymentPageBank.HTMLContent.Replace("%%PAYMENT_AMOUNT%%", formData.Payment.PaymentAmount.ToString());
                paymentPageBank.HTMLContent = paymentPageBank.HTMLContent.Replace("%%INTERNAL_NUMBER%%", formData.InternalNumber.ToString());

                formData.Content = new ContentPageTrainingOrganizationPaymentInfo()
                {
                    PaymentMediator = paymentPageMediator,
                    PaymentWithCode = paymentPageAis,
                    PaymentBankInformation = paymentPageBank
                };

                return OperationResult<TrainingOrganizationPaymentInfoModel>.Success(formData);
            }
            catch (Exception ex)
            {
                return OperationResult<TrainingOrganizationPaymentInfoModel>.Exception(ex);
            }
        }

        /// <summary>
        /// Fills a Word template stored as an attachment with the form's data and the current
        /// user's name, and returns the result as a file. Placeholders are replaced as plain text
        /// in the body XML, one after another. Any failure, including an unknown document or form
        /// GUID, surfaces as the same BusinessException about an empty document.
        /// </summary>
        public MediationPortal.Services.Models.FileVM GenerateDocument(Guid docGuid, Guid formGuid)
        {
            try
            {
                var attDoc = db.tbl_AttachedDocument.FirstOrDefault(x => x.GUID == docGuid);
                var form = db.tbl_ApplicationForm.FirstOrDefault(x => x.GUID == formGuid);
                if (attDoc == null || form == null)
                {
                    throw new BusinessException("Невалиден идентификатор на документ или форма!");
                }

                var model = this.GetForm(formGuid).ResultData;

                // The template bytes are copied into a memory stream so the document can be opened
                // for editing without changing the stored blob.
                var blob = attDoc.tbl_AttachedDocumentContent.Blob;
                using (var ms = new MemoryStream())
                {
                    ms.Write(blob, 0, blob.Length);
                    using (var word = WordprocessingDocument.Open(ms, true))
                    {
                        var userInfo = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;
                        var employeeName = $"{userInfo.FirstName} {userInfo.LastName}";
                        // Values are escaped with SecurityElement.Escape because they are spliced
                        // into raw XML; characters such as & or < would otherwise break the
                        // document markup.
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.EMPLOYEE_NAME, SecurityElement.Escape(employeeName));

                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INCOMING_NUMBER, SecurityElement.Escape(model.IncomingNumber));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.INTERNAL_NUMBER, SecurityElement.Escape(model.InternalNumber));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.COURT_REGISTRATION, SecurityElement.Escape(model.CourtRegistration));



                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION, SecurityElement.Escape(model.OrganizationName));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EIK, SecurityElement.Escape(model.OrganizationEIK));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_EMAIL, SecurityElement.Escape(model.OrganizationContact.Email));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_PHONE, SecurityElement.Escape(model.OrganizationContact.LandlinePhone));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MOBILE_PHONE, SecurityElement.Escape(model.OrganizationContact.MobilePhone));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_FAX, SecurityElement.Escape(model.OrganizationContact.Fax));

                        List<string> representatives = new List<string>();
                        foreach (var rep in model.OrganizationRepresentatives)
                        {
                            // Names are joined as first, middle and last with single spaces, and
                            // the representatives are then separated by ", ".
                            representatives.Add(rep.FirstName + " " + rep.MiddleName + " " + rep.LastName);
                        }
                        string reps = string.Join(", ", representatives);
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.TRAINING_ORGANIZATION_REPRESENTATIVES, SecurityElement.Escape(reps));
                        // The full addresses join country, district, municipality, settlement and
                        // street with ", ", so a missing nomenclature part shows as "-" in its
                        // slot.
                        var regAddress = this.GetCountryName(model.RegistrationAddress.CountryGUID) + ", " + this.GetDistrictName(model.RegistrationAddress.DistrictGUID)
                                + ", " + this.GetMunicipalityName(model.RegistrationAddress.MunicipalityGUID) + ", " + this.GetSettlementName(model.RegistrationAddress.SettlementGUID)
                                + ", " + model.RegistrationAddress.Address;
                        var mailAddress = this.GetCountryName(model.MailingAddress.CountryGUID) + ", " + this.GetDistrictName(model.MailingAddress.DistrictGUID)
                               + ", " + this.GetMunicipalityName(model.MailingAddress.MunicipalityGUID) + ", " + this.GetSettlementName(model.MailingAddress.SettlementGUID)
                               + ", " + model.MailingAddress.Address;
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS, SecurityElement.Escape(regAddress));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_COUNTRY, SecurityElement.Escape(this.GetCountryName(model.RegistrationAddress.CountryGUID)));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_DISTINCT, SecurityElement.Escape(this.GetDistrictName(model.RegistrationAddress.DistrictGUID)));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_MUNICIPALITY, SecurityElement.Escape(this.GetMunicipalityName(model.RegistrationAddress.MunicipalityGUID)));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_SETTLEMENT, SecurityElement.Escape(this.GetSettlementName(model.RegistrationAddress.SettlementGUID)));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_REG_ADDRESS_ADDRESS, SecurityElement.Escape(model.RegistrationAddress.Address));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS, SecurityElement.Escape(mailAddress));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_COUNTRY, SecurityElement.Escape(this.GetCountryName(model.MailingAddress.CountryGUID)));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_DISTINCT, SecurityElement.Escape(this.GetDistrictName(model.MailingAddress.DistrictGUID)));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_MUNICIPALITY, SecurityElement.Escape(this.GetMunicipalityName(model.MailingAddress.MunicipalityGUID)));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_SETTLEMENT, SecurityElement.Escape(this.GetSettlementName(model.MailingAddress.SettlementGUID)));
                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.APPLICANT_MAILING_ADDRESS_ADDRESS, SecurityElement.Escape(model.MailingAddress.Address));

                        List<string> documents = new List<string>();
                        foreach (var doc in model.Documents)
                        {
                            // The documents placeholder receives the attachment type names, not
                            // file names.
                            documents.Add(doc.AttachmentTypeName);
                        }
                        string docs = string.Join(", ", documents);

                        word.MainDocumentPart.Document.Body.InnerXml = word.MainDocumentPart.Document.Body.InnerXml.Replace(MediatorTemplateDocumentsConstants.DOCUMENTS, SecurityElement.Escape(docs));

                        
                    }

                    // ToArray runs after the Word document has been disposed, which writes its
                    // edits into the stream; reading the stream earlier would return the unedited
                    // template.
                    return new FileVM
                    {
                        FileName = attDoc.FileName,
                        MimeType = attDoc.ContentMimeType,
                        Content = ms.ToArray()
                    };

                }


            }
            catch (Exception)
            {
                // The original exception is discarded here, so callers see only this message
                // whatever went wrong.
                throw new BusinessException("Документа в системата е празен. Не е възможно да се генерира.");
            }
        }

        /// <summary>
        /// Builds public payment information from virtual-POS response logs only; notification logs
        /// are not consulted. Result is true when a logged status is exactly "Success" or
        /// "RequestIsPaid", and DateCreated is taken from the first such row. IsPaid is copied from
        /// the form, so it can differ from Result.
        /// </summary>
        public OperationResult<PaymentApplicationPublicInfo> GetPaymentInformation(Guid applicationGuid)
        {
            try
            {
                var formContent = this.GetForm(applicationGuid).ResultData;
                var application = this.db.tbl_ApplicationForm.Find(formContent.GUID);
                var paymentInformation = new PaymentApplicationPublicInfo();

                var allPayments = this.db.tbl_PaymentLog.Where(x => x.AISPaymentId == formContent.GUID.Value && x.ResponseData.Contains("{\"RequestId\"")).ToList();
                var paymentResponseCode = 0;

                foreach (var payment in allPayments)
                {
                    var paymentResponse = JsonConvert.DeserializeObject<PaymentResponseVPost>(payment.ResponseData);
                    // The status must match exactly, letter case included.
                    if (paymentResponse.Status == "Success" || paymentResponse.Status == "RequestIsPaid")
                    {
                        paymentResponseCode = 1;
                        paymentInformation.DateCreated = payment.DateCreated;
                        break;
                    }
                }

                if (paymentResponseCode == 1)
                {
                    paymentInformation.Message = "Успешно е заплатена такса за одобрение на организация, обучаваща медиатори, в Единния регистър на медиаторите към Примерно ведомство.";
                }
                else
                {
                    paymentInformation.Message = "Няма информация за постъпило плащане.";
                }

                paymentInformation.Result = paymentResponseCode == 1;
                paymentInformation.ApplicantInfo.ApplicantName = formContent.OrganizationName;
                paymentInformation.ApplicantInfo.ApplicationNumber = application.InternalNumber;
                paymentInformation.ApplicantInfo.IsPaid = formContent.IsPaid;
                paymentInformation.ApplicantInfo.PaymentDescription = formContent.PaymentDescription;
                return OperationResult<PaymentApplicationPublicInfo>.Success(paymentInformation);
            }
            catch (Exception)
            {
                // Any failure, such as an unknown application, is returned as an Error result with
                // a generic message and no exception details.
                return OperationResult<PaymentApplicationPublicInfo>.Error("Възникна грешка при извличане на данни за плащане", null);
            }
        }

    }
}
