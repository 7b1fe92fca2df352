/*
 * Serves the mediator registration application form over MVC. A signed login response either signs
 * in an existing user or creates one, and JSON actions then load, save, submit and move the form
 * through workflow steps by handing the work to the registration form service. Most workflow
 * actions differ only in the action type they pass to PerformActionOnForm and the AllowedAction
 * attribute on them; some also compare the form's applicant with the current user before returning
 * data. Anonymous actions let a certificate be downloaded with a form GUID plus an access token.
 * The user, sign-in and role managers come from a constructor or lazily from the OWIN context,
 * while the form services are set only by the six-argument constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using AutoMapper;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.App_Start;
using MediationPortal.Web.Controllers;
using MediationPortal.Web.Helpers;
using MediationPortal.Web.Helpers.ActionFilters;
using MediationPortal.Web.Models;
using System.Xml;
using System.Xml.Serialization;
using MediationPortal.Services.Models.PrintModels;
using MediationPortal.Services.Models.MediatorModels;


namespace MediationPortal.Web.Areas.FormFiling.Controllers
{
    public class RegisterMediatorController : BaseController
    {
        /// <summary>
        /// Backing fields for the manager properties below; while null, each property read resolves
        /// the manager from the current request's OWIN context instead.
        /// </summary>
        private ApplicationSignInManager _signInManager;
        private ApplicationUserManager _userManager;
        private ApplicationRoleManager _roleManager;
        /// <summary>
        /// Service dependencies, assigned only by the six-argument constructor; the other two
        /// constructors leave every one of them null.
        /// </summary>
        private readonly IRegisterMediatorFormService _registermediatorFormService;
        private readonly IAttachedDocumentService _attachedDocumentService;
        private readonly IUserManagementService _userManagementService;
        private readonly IContentManagementService _contentManagementService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IInternalSystemService _internalSystemService;
        /// <summary>
        /// Leaves all fields null: the manager properties still work through the OWIN fallback, but
        /// the service fields stay unset.
        /// </summary>
        public RegisterMediatorController()
        {
        }
        /// <summary>
        /// Sets only the three managers, so the form services stay null when this constructor is
        /// used.
        /// </summary>
        public RegisterMediatorController(ApplicationUserManager userManager, ApplicationSignInManager signInManager, ApplicationRoleManager roleManager)
        {
            UserManager = userManager;
            SignInManager = signInManager;
            RoleManager = roleManager;
        }
        public RegisterMediatorController(IRegisterMediatorFormService mediatorFormService, IAttachedDocumentService attachedDocumentService, IUserManagementService userManagementService
            , IContentManagementService contentManagementService, IAuthenticationService authenticationService, IInternalSystemService internalSystemService)
        {
            _registermediatorFormService = mediatorFormService;
            _attachedDocumentService = attachedDocumentService;
            _userManagementService = userManagementService;
            _contentManagementService = contentManagementService;
            _authenticationService = authenticationService;
            _internalSystemService = internalSystemService;
        }

        public ApplicationRoleManager RoleManager
        {
            get
            {
                // Returns the assigned manager if there is one, otherwise looks it up in the
                // request's OWIN context on every read without storing it in the field; this needs
                // a live HttpContext.
                return _roleManager ?? HttpContext.GetOwinContext().Get<ApplicationRoleManager>();
            }
            private set
            {
                _roleManager = value;
            }
        }

        public ApplicationSignInManager SignInManager
        {
            get
            {
                return _signInManager ?? HttpContext.GetOwinContext().Get<ApplicationSignInManager>();
            }
            private set
            {
                _signInManager = value;
            }
        }

        public ApplicationUserManager UserManager
        {
            get
            {
                return _userManager ?? HttpContext.GetOwinContext().GetUserManager<ApplicationUserManager>();
            }
            private set
            {
                _userManager = value;
            }
        }
        [HttpGet]
        public ActionResult Create()
        {
            // The same RegistrationForm view serves create, edit and preview.
            return View("RegistrationForm");
        }
        [HttpPost]
        public ActionResult Create(string SAMLResponse, string RelayState)
        {
            // The form is posted back with the signed response; a successful login redirects to
            // the GET Create so the browser leaves the POST, and the extra id route value is not
            // read by that action.
            var result = LoginWithSignitureResponse(SAMLResponse, RelayState);
            if (result == true)
            {
                return RedirectToAction("Create", new { id = "1" });
            }
            else
            {
                return View("~/Views/Home/Error.cshtml");
            }
        }
        [AllowAnonymous]
        [HttpPost]
        public bool LoginWithSignitureResponse(string SAMLResponse, string RelayState, string returnUrl = null)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // The response arrives Base64-encoded; it is decoded and parsed before anything is
                // read from it, so malformed input throws and is caught below.
                string decodedXml = _authenticationService.Base64Decode(SAMLResponse);

                doc.LoadXml(decodedXml);

                // Nothing from the response is used unless its ds:Signature element validates
                // against the configured public certificate.
                if (_authenticationService.ValidateXml(doc, _authenticationService.GetPublicCertificate(), "ds:Signature"))
                {
                    ResponseType samlResponse = new MediationPortal.Services.Helpers.XMLHelper().DeserializeXML<ResponseType>(decodedXml);
                    var assertionItem = samlResponse.Items.FirstOrDefault();

                    // The first item of the response is serialized back to XML and deserialized as
                    // an Assertion, which gives typed access to its subject and attributes.
                    var responseAssertion = new MediationPortal.Services.Helpers.XMLHelper().DeserializeXML<Assertion>(new MediationPortal.Services.Helpers.XMLHelper().SerializeToXMLNamespase(assertionItem, null));

                    // Fields are read by position: attribute 0 is taken as the full name,
                    // attribute 1 as the email, and the subject's NameID as the EGN. A response
                    // with fewer attributes throws and ends in false.
                    string userName = responseAssertion.AttributeStatement[0].AttributeValue.ToString();
                    string email = responseAssertion.AttributeStatement[1].AttributeValue.ToString();
                    string egn = responseAssertion.Subject.NameID.Value.ToString();


                    // Splits the full name on single spaces: "A B C" gives first A, middle B, last
                    // C; "A C" gives first A, empty middle, last C; a single word "A" becomes both
                    // first and last name; with four or more words, only the first three are used.
                    var names = userName.Split(' ');
                    var firstName = names[0];
                    var middleName = names.Length > 2 ? names[1] : string.Empty;
                    var lastName = names.Length > 2 ? names[2] : names[names.Length - 1];

                    var statusMessage = samlResponse.Status.StatusMessage + " ---> " + responseAssertion.AttributeStatement.FirstOrDefault().AttributeValue.ToString();

                    // Both lookups run before either is used. The email match only counts accounts
                    // whose EGN is null or empty, so an account already tied to another EGN is
                    // never picked up by email.
                    var userWithEGN = UserManager.Users.Where(x => x.EGN == egn).FirstOrDefault();
                    var userWithEmail = UserManager.Users.Where(x => x.Email == email && (x.EGN == null || x.EGN == "")).FirstOrDefault();

                    if (userWithEGN != null)
                    {
                        // Signs in with a fresh ApplicationUser that carries only the stored Id
                        // and the EGN as user name, not the stored entity itself.
                        SignInManager.SignIn(new ApplicationUser { Id = userWithEGN.Id, UserName = egn }, isPersistent: false, rememberBrowser: false);
                        return true;
                    }
                    else if (userWithEmail != null)
                    {

                        // An email-only account is signed in under its own Id with the EGN as the
                        // user name; the stored record itself is not updated here.
                        SignInManager.SignIn(new ApplicationUser { Id = userWithEmail.Id, UserName = egn }, isPersistent: false, rememberBrowser: false);
                        return true;
                    }
                    else
                    {

                        // New accounts use the EGN as both user name and EGN and are flagged
                        // IsSignatureLogin; the password is a random GUID string, so signing in
                        // goes through this path.
                        var user = new ApplicationUser { UserName = egn, Email = email, FirstName = firstName, MiddleName = middleName, LastName = lastName, EGN = egn, IsSignatureLogin = true };
                        var result = UserManager.Create(user, System.Guid.NewGuid().ToString());


                        if (result.Succeeded)
                        {
                            // Clears whatever roles the new account holds after creation, so it
                            // ends up with exactly the one fixed role added next.
                            UserManager.RemoveFromRoles(user.Id, UserManager.GetRoles(user.Id).ToArray());
                            UserManager.AddToRole(user.Id, "Потребител");
                            SignInManager.SignIn(user, isPersistent: false, rememberBrowser: false);
                            return true;
                        }

                    }
                }

                // Reached when the signature fails or UserManager.Create does not succeed.
                return false;
            }
            catch (Exception)
            {
                return false;
            }

        }
        [AllowedAction(eAllowedAction.Modify, eAllowedAction.EmployeeView)]
        public ActionResult Edit(Guid id)
        {
            var MediatorApplicationForm = _registermediatorFormService.GetForm(id);

            // The owner may edit only while the form is still Draft; anyone else, and the owner of
            // a submitted form, is sent to the read-only Preview.
            if (MediatorApplicationForm.ResultData.ApplicantUserId != CustomAppContext.Current.UserId || MediatorApplicationForm.ResultData.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Draft)
            {
                return RedirectToAction("Preview", new { id = id });
            }

            return View("RegistrationForm");
        }

        [AllowedAction(eAllowedAction.Modify, eAllowedAction.EmployeeView, eAllowedAction.EmployeeApprove, eAllowedAction.MinisterApprove, eAllowedAction.CommonModify)]
        public ActionResult Preview(Guid id)
        {
            return View("RegistrationForm");
        }
        [AllowedAction(eAllowedAction.Modify, eAllowedAction.EmployeeView, eAllowedAction.EmployeeApprove, eAllowedAction.MinisterApprove, eAllowedAction.CommonModify)]
        public JsonResult GetFormData(Guid id)
        {
            var applicationForm = _registermediatorFormService.GetForm(id);
            // Access is granted to the applicant, or to a user whose allowed actions include
            // EmployeeView or CommonModify; the allowed actions are fetched from the service once
            // for each check.
            var hasCommonView = _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId).Contains(eAllowedAction.EmployeeView) || _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId).Contains(eAllowedAction.CommonModify);
            // The form is loaded before this check, and a caller without access gets an error
            // result instead of its data.
            if (applicationForm.ResultData.ApplicantUserId != CustomAppContext.Current.UserId && !hasCommonView)
            {
                return Json(OperationResult<RegisterMediatorForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }
            return Json(applicationForm, JsonRequestBehavior.AllowGet);
        }
        [AllowedAction(eAllowedAction.Modify, eAllowedAction.EmployeeView, eAllowedAction.EmployeeApprove, eAllowedAction.MinisterApprove)]
        public JsonResult GetFormRevision(Guid id)
        {
            var applicationForm = _registermediatorFormService.GetFormRevision(id);
            // Unlike GetFormData, only EmployeeView grants access to someone other than the
            // applicant; CommonModify does not.
            var hasCommonView = _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId).Contains(eAllowedAction.EmployeeView);
            if (applicationForm.ResultData.ApplicantUserId != CustomAppContext.Current.UserId && !hasCommonView)
            {
                return Json(OperationResult<RegisterMediatorForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }
            return Json(applicationForm, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetRequiredAttachmentTypes()
        {
            var Result = _registermediatorFormService.GetRequiredFormAttachmentTypes();
            return Json(Result, JsonRequestBehavior.AllowGet);
        }
        [AllowedAction(eAllowedAction.Modify, eAllowedAction.EmployeeView)]
        public JsonResult SaveForm(RegisterMediatorForm form)
        {

            var formResult = _registermediatorFormService.SaveForm(form);
            return Json(formResult, JsonRequestBehavior.AllowGet);
        }
        [AllowedAction(eAllowedAction.Modify, eAllowedAction.EmployeeView)]
        public async Task<JsonResult> PreregisterForm(RegisterMediatorForm form)
        {
            // Computed before SaveForm runs, so it reflects whether the submitted form arrived
            // without an internal number.
            var newForm = string.IsNullOrWhiteSpace(form.InternalNumber);

            var saveResult = _registermediatorFormService.SaveForm(form);

            // A failed save ends the request, and no workflow action is attempted.
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            // The form is reloaded by GUID to read IsPaid: an unpaid form is moved to
            // PendingPayment, and only a paid one goes on to Register.
            if (!_registermediatorFormService.GetForm(form.GUID.Value).ResultData.IsPaid)
            {
                var resultForm = await _registermediatorFormService.PerformActionOnForm(form.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.PendingPayment);

                // For a new form the save message is put in front of the action message, separated
                // by a line break, unless the action message contains the fixed phrase checked
                // here, in which case it is returned alone.
                if (!resultForm.Message.Contains("Не е намерена преписка в деловодната система с номер"))
                {
                    if (newForm)
                    {
                        resultForm.Message = saveResult.Message + "<br>" + resultForm.Message;
                    }
                }
                return Json(resultForm, JsonRequestBehavior.AllowGet);
            }

            var result = await _registermediatorFormService.PerformActionOnForm(form.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.Register);

            // For a paid form the save message is always put in front when the form is new.
            if (newForm)
            {
                result.Message = saveResult.Message + "<br>" + result.Message;
            }

            return Json(result, JsonRequestBehavior.AllowGet);

        }

        [AllowedAction(eAllowedAction.EmployeeApprove)]
        public async Task<JsonResult> EmployeeApproveForm(Guid formGuid, string actionMessage)
        {
            var result = await _registermediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.EmployeeApproval, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        [AllowedAction(eAllowedAction.EmployeeApprove)]
        public async Task<JsonResult> RequestCorrectingForm(Guid formGuid, string actionMessage)
        {

            var result = await _registermediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingForm, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.EmployeeApprove)]
        public async Task<JsonResult> EmployeeApproveFormWithModifications(RegisterMediatorForm form, string actionMessage)
        {
            //Save form revision
            var resultRevision = _registermediatorFormService.SaveFormRevision(form.GUID.Value);

            if (resultRevision.Type != ResultType.Success)
            {
                return Json(resultRevision, JsonRequestBehavior.AllowGet);
            }

            //SaveChanges
            var saveResult = _registermediatorFormService.SaveFormChanges(form);

            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }
            //Make action
            var result = await _registermediatorFormService.PerformActionOnForm(form.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.EmployeeApprovalWithModification, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);

        }
        [AllowedAction(eAllowedAction.EmployeeApprove)]
        public async Task<JsonResult> RequestCorrectingFormWithModifications(RegisterMediatorForm form, string actionMessage)
        {

            //Save form revision
            var resultRevision = _registermediatorFormService.SaveFormRevision(form.GUID.Value);

            if (resultRevision.Type != ResultType.Success)
            {
                return Json(resultRevision, JsonRequestBehavior.AllowGet);
            }

            //SaveChanges
            var saveResult = _registermediatorFormService.SaveFormChanges(form);

            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            //Make action
            var result = await _registermediatorFormService.PerformActionOnForm(form.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingFormWithModification, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);

        }



        [AllowedAction(eAllowedAction.Modify, eAllowedAction.EmployeeView)]
        public async Task<JsonResult> CreateCorrectingForm(Guid formGuid)
        {
            // The only workflow action an applicant with Modify can start directly, besides
            // submitting through PreregisterForm.
            var result = await _registermediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.CreateCorrectingForm);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.MinisterApprove)]
        public async Task<JsonResult> MinisterApproveForm(Guid formGuid, string actionMessage, Guid certificateGuid)
        {


            var result = await _registermediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.MinisterApproval, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        [AllowedAction(eAllowedAction.MinisterApprove)]
        public async Task<JsonResult> MinisterRejectForm(Guid formGuid, string actionMessage)
        {

            var result = await _registermediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.MinisterRejection, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);

        }
        [AllowedAction(eAllowedAction.SystemAction)]
        public async Task<JsonResult> ExecuteForm(Guid formGuid)
        {

            // Restricted to SystemAction, so it is meant for system-level callers rather than form
            // users.
            var result = await _registermediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.Execution);

            return Json(result, JsonRequestBehavior.AllowGet);
        }



        [AllowedAction(eAllowedAction.Modify, eAllowedAction.EmployeeView, eAllowedAction.EmployeeApprove, eAllowedAction.MinisterApprove, eAllowedAction.CommonModify)]
        public JsonResult GetApplicationFormLog(Guid id)
        {
            var log = _registermediatorFormService.GetApplicationFormLog(id);

            return Json(log, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.Modify, eAllowedAction.EmployeeView, eAllowedAction.EmployeeApprove, eAllowedAction.MinisterApprove)]
        public ActionResult PrintForm(Guid id)
        {
            // Returns 403 Forbidden when CanAccessForm rejects the current user for this form; the
            // form is only printed after this check passes.
            if (!CanAccessForm(_registermediatorFormService, _userManagementService, id, eAllowedAction.EmployeeView, eAllowedAction.EmployeeApprove, eAllowedAction.MinisterApprove))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }


            var result = _registermediatorFormService.PrintForm(id);
            return View(result.ResultData);
        }
        [HttpGet]
        [AllowedAction(eAllowedAction.EmployeeView, eAllowedAction.EmployeeApprove, eAllowedAction.MinisterApprove)]
        public FileResult GenerateDocument(Guid docGuid, Guid formGuid)
        {
            var result = _registermediatorFormService.GenerateDocument(docGuid, formGuid);
            // Streams whatever content, MIME type and file name the service returns for the
            // document and form pair.
            return File(result.Content, result.MimeType, result.FileName);
        }



        #region PublicFormCertificate
        [AllowAnonymous]
        public ActionResult MediatorCertificate(Guid formGUID, Guid certificateAccessToken)
        {
            // An empty GUID in either parameter sends the caller to the site root. Otherwise the
            // page is shown without checking the pair; the check happens in
            // DownloadMediatorCertificate.
            if (formGUID == Guid.Empty || certificateAccessToken == Guid.Empty)
            {
                return Redirect("~/");
            }

            return View("DownloadMediatorCertificate");
        }

        [AllowAnonymous]
        [HttpGet]
        public FileResult DownloadMediatorCertificate(Guid formGUID, Guid certificateAccessToken)
        {
            // The file is served only when the form GUID and token pass ValidateCredentials. The
            // token is also the attached document's id, matching how SendCertificate builds the
            // link, and when validation fails no file is produced.
            if (_registermediatorFormService.ValidateCredentials(formGUID, certificateAccessToken).Type == ResultType.Success)
            {
                var fileResult = _attachedDocumentService.GetFileContent(certificateAccessToken);
                return File(fileResult.Content, fileResult.MimeType, fileResult.FileName);
            }

            return null;
        }
        #endregion

        public JsonResult GetApplicationInformation()
        {
            // Returns the public content entry kept for the RegisterMediator service.
            var document = _contentManagementService.GetPublicServiceContent(BussinessNomenclatures.eContentManagementService.RegisterMediator);
            return Json(document, JsonRequestBehavior.AllowGet);
        }
        [AllowedAction(eAllowedAction.EmployeeView, eAllowedAction.EmployeeApprove, eAllowedAction.MinisterApprove)]
        public async Task<JsonResult> SavePayment(RegisterMediatorForm form)
        {
            var result = await _registermediatorFormService.SavePayment(form);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.Modify, eAllowedAction.EmployeeView, eAllowedAction.EmployeeApprove, eAllowedAction.MinisterApprove)]
        public JsonResult GetApplicationForPaymentInstructionsForm(Guid id)
        {

            var link = Request.Url.Scheme + System.Uri.SchemeDelimiter + Request.Url.Host + (Request.Url.Port == 80 || Request.Url.Port == 443 ? "" : ":" + Request.Url.Port);


            var applicationForm = _registermediatorFormService.GetApplicationForPaymentInstructionsForm(id, link);
            // As in GetFormRevision, only the applicant or a user with EmployeeView may see the
            // result, though the service call has already run.
            var hasCommonView = _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId).Contains(eAllowedAction.EmployeeView);
            if (applicationForm.ResultData.ApplicantUserId != CustomAppContext.Current.UserId && !hasCommonView)
            {
                return Json(OperationResult<RegisterMediatorForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }
            return Json(applicationForm, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetPaymentInformation(Guid applicationGuid)
        {
            var paymentInformation = _registermediatorFormService.GetPaymentInformation(applicationGuid);

            return Json(paymentInformation, JsonRequestBehavior.AllowGet);
        }

        #region RegisterMediator
        public async Task<JsonResult> SendCertificate(Guid formGuid, Guid certificateGuid)
        {
            // Builds an absolute link to the anonymous MediatorCertificate page, because
            // Request.Url.Scheme is passed; the certificate GUID becomes the access token in that
            // link.
            var certificateLink = Url.Action("MediatorCertificate", "RegisterMediator", new { formGUID = formGuid, certificateAccessToken = certificateGuid }, Request.Url.Scheme);

            // The certificate is attached to the form before it is sent, so if sending fails the
            // attachment stays in place.
            var result = _registermediatorFormService.AttachCertificateToForm(formGuid, certificateGuid);

            if (result.Type != ResultType.Success)
            {
                return Json(result, JsonRequestBehavior.AllowGet);
            }

            result = await _registermediatorFormService.sendCertificate(formGuid, certificateLink);

            if (result.Type != ResultType.Success)
            {
                return Json(result, JsonRequestBehavior.AllowGet);
            }

            // On success the reloaded form is returned, carrying a fixed success message in place
            // of the service message.
            var resultForm = _registermediatorFormService.GetForm(formGuid);
            resultForm.Message = "Успешно изпратено удостоверение";
            return Json(resultForm, JsonRequestBehavior.AllowGet);
        }
        #endregion

        [AllowedAction(eAllowedAction.Modify, eAllowedAction.EmployeeView, eAllowedAction.EmployeeApprove, eAllowedAction.MinisterApprove)]
        public async Task<JsonResult> CancelProcedure(Guid formGuid, string actionMessage)
        {
            // Checked before cancelling; a rejected caller gets an error result and the procedure
            // is left unchanged.
            if (!CanAccessForm(_registermediatorFormService, _userManagementService, formGuid, eAllowedAction.EmployeeView, eAllowedAction.EmployeeApprove, eAllowedAction.MinisterApprove))
            {
                return Json(OperationResult<RegisterMediatorForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }


            var Result = await _registermediatorFormService.CancelProcedure(formGuid, actionMessage);
            return Json(Result, JsonRequestBehavior.AllowGet);
        }


        public async Task<JsonResult> RenewToken()
        {
            // Passes the token renewal result from the internal system service straight through as
            // JSON.
            var result = await _internalSystemService.RenewToken();
            return Json(result, JsonRequestBehavior.AllowGet);

        }
        public async Task<JsonResult> FillApplicationIntoInternalSystem(Guid applicationGuid)
        {
            // Hands the application to the internal system service by GUID and returns its result
            // unchanged.
            var Result = await _registermediatorFormService.FillApplicationIntoInternalSystem(applicationGuid);
            return Json(Result, JsonRequestBehavior.AllowGet);
        }
    }
}
