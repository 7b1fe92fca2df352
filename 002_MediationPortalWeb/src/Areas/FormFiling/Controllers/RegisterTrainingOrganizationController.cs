/*
 * Runs the web side of the training-organization registration application: showing the form,
 * logging users in from a signed SAML response, and moving forms through their review steps. Most
 * actions are thin wrappers that pass their arguments to the form service and return its
 * OperationResult as JSON, with GET allowed. Access is limited in two layers: the AllowedAction
 * attribute on an action, and for some actions an extra check that the current user is the form's
 * applicant or holds a listed allowed action. The Identity managers come from the constructor when
 * given, and otherwise from the request's OWIN context each time they are read.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using System.Xml;
using System.Xml.Serialization;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.App_Start;
using MediationPortal.Web.Helpers;
using MediationPortal.Web.Helpers.ActionFilters;
using MediationPortal.Web.Models;
using MediationPortal.Services.REGIXServices.Interfaces;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using MediationPortal.Services.Models.REGIXModels;

namespace MediationPortal.Web.Areas.FormFiling.Controllers
{
    /// <summary>
    /// MVC controller for the training-organization registration form; the services it uses are set
    /// only by the constructor that takes them.
    /// </summary>
    public class RegisterTrainingOrganizationController : MediationPortal.Web.Controllers.BaseController
    {
        /// <summary>
        /// Backing fields for the manager properties below; while null, each getter falls back to
        /// the OWIN context.
        /// </summary>
        private ApplicationSignInManager _signInManager;
        private ApplicationUserManager _userManager;
        private ApplicationRoleManager _roleManager;
        /// <summary>
        /// Form service that every save, load, print, payment and workflow action goes through.
        /// </summary>
        private readonly IRegisterTrainingOrganizationFormService _registertrainingOrganizationFormService;
        private readonly IUserManagementService _userManagementService;
        private readonly IContentManagementService _contentManagementService;
        private readonly IREGIXService _rEGIXService;
        private readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// Parameterless constructor: no services or managers are set, so the manager properties
        /// resolve from the OWIN context.
        /// </summary>
        public RegisterTrainingOrganizationController()
        {
        }

        /// <summary>
        /// Sets only the three managers; the service fields stay unassigned with this constructor.
        /// </summary>
        public RegisterTrainingOrganizationController(ApplicationUserManager userManager, ApplicationSignInManager signInManager, ApplicationRoleManager roleManager)
        {
            UserManager = userManager;
            SignInManager = signInManager;
            RoleManager = roleManager;
        }

        /// <summary>
        /// Sets the services; the manager fields stay null, so UserManager, SignInManager and
        /// RoleManager are read from the OWIN context of the current request.
        /// </summary>
        public RegisterTrainingOrganizationController(IRegisterTrainingOrganizationFormService registertrainingOrganizationFormService,
            IUserManagementService userManagementService, IContentManagementService contentManagementService,
            IREGIXService rEGIXService,
             IAuthenticationService authenticationService)
        {
            _registertrainingOrganizationFormService = registertrainingOrganizationFormService;
            _userManagementService = userManagementService;
            _contentManagementService = contentManagementService;
            _rEGIXService = rEGIXService;
            _authenticationService = authenticationService;
        }

        public ApplicationRoleManager RoleManager
        {
            get
            {
                // The getter does not store what it reads from the OWIN context, so each read asks
                // the context again.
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
                // Uses the GetUserManager extension to read the user manager registered for the
                // OWIN context.
                return _userManager ?? HttpContext.GetOwinContext().GetUserManager<ApplicationUserManager>();
            }
            private set
            {
                _userManager = value;
            }
        }

        #region View

        /// <summary>
        /// GET: Show form registration form registration page
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Create()
        {
            return View("RegistrationForm");
        }

        /// <summary>
        /// Receives the posted SAML response and relay state; returnUrl is passed as null because
        /// the login method does not read it.
        /// </summary>
        [HttpPost]
        public ActionResult Create(string SAMLResponse, string RelayState)
        {
            // On success the redirect goes back to the GET Create action, adding param=1 as a
            // query value, because Create() takes no parameters; any failure shows the shared
            // error view.
            if (this.LoginWithSignitureResponse(SAMLResponse, RelayState, null))
            {
                return RedirectToAction("Create", new { param = "1" });
            }
            return View("~/Views/Home/Error.cshtml");
        }

        #endregion

        /// <summary>
        /// Verifies a Base64 SAML response, finds or creates the local user by EGN or e-mail, and
        /// signs them in; returns true only on a completed sign-in, and any exception inside
        /// becomes false.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public bool LoginWithSignitureResponse(string SAMLResponse, string RelayState, string returnUrl)
        {
            try
            {
                XmlDocument xmlDocument = new System.Xml.XmlDocument();
                // With no resolver, LoadXml does not fetch external entities or DTDs named in the
                // document.
                xmlDocument.XmlResolver = null;

                // The posted value is Base64 text; the decoded string is used both for signature
                // checking and for deserializing below.
                string samPDoc = _authenticationService.Base64Decode(SAMLResponse);
                xmlDocument.LoadXml(samPDoc);

                // The response is read only when the element named ds:Signature verifies against
                // the public certificate from the authentication service; otherwise control falls
                // to return false.
                if (_authenticationService.ValidateXml(xmlDocument, _authenticationService.GetPublicCertificate(), "ds:Signature"))
                {
                    var responseObj = new XMLHelper().DeserializeXML<ResponseType>(samPDoc);
                    // Takes the first item of the response as the assertion; if there is none, the
                    // later property reads throw and the catch returns false.
                    var assertion = responseObj.Items.FirstOrDefault();

                    // Round-trips the item through XML so it can be deserialized as the Assertion
                    // type, which exposes AttributeStatement and Subject.
                    var xmlString = new XMLHelper().SerializeToXMLNamespase(assertion);
                    var assertionObj = new XMLHelper().DeserializeXML<Assertion>(xmlString);
                    // Reads the full name from the first attribute statement and the e-mail from
                    // the second, so these depend on attribute order; fewer than two statements
                    // throws and ends in false.
                    var userFullName = assertionObj.AttributeStatement[0].AttributeValue.ToString();
                    var email = assertionObj.AttributeStatement[1].AttributeValue.ToString();
                    // The subject's NameID value is the EGN, which serves as the match key and as
                    // the user name.
                    var egn = assertionObj.Subject.NameID.Value.ToString();

                    // Splits on single spaces; double spaces produce empty words that shift the
                    // positions used below.
                    string[] words = userFullName.Split(' ');
                    string firstName = words[0];
                    // Middle name only when there are at least three words: "A B C" gives A, B, C;
                    // "A C" gives A, empty, C.
                    string middleName = words.Length > 2 ? words[1] : string.Empty;
                    // With more than three words only the third is used as last name, so "A B C D"
                    // gives last name C; a single word "A" makes A both first and last name.
                    string lastName = words.Length > 2 ? words[2] : words[words.Length - 1];

                    var messageStatus = responseObj.Status.StatusMessage + " ---> " + assertionObj.AttributeStatement.FirstOrDefault().AttributeValue.ToString();
                    // First match: an existing user whose EGN equals the one in the assertion.
                    var user = UserManager.Users.Where(x => x.EGN == egn).FirstOrDefault();
                    // Second match, used only when no EGN match exists: a user with the same
                    // e-mail and no EGN stored.
                    var userAllreadyExist = UserManager.Users.Where(x => x.Email == email && (x.EGN == null || x.EGN == "")).FirstOrDefault();
                    if (user != null)
                    {
                        // Signs in with a new ApplicationUser that carries only the matched Id and
                        // the EGN as user name, not the loaded entity.
                        SignInManager.SignIn(new ApplicationUser() { Id = user.Id, UserName = egn }, isPersistent: false, rememberBrowser: false);
                        return true;
                    }
                    else if (userAllreadyExist != null)
                    {

                        // The matched account keeps its stored EGN empty here; only the sign-in
                        // identity gets the EGN as user name.
                        SignInManager.SignIn(new ApplicationUser() { Id = userAllreadyExist.Id, UserName = egn}, isPersistent: false, rememberBrowser: false);
                        return true;
                    }
                    else
                    {
                        // New accounts use the EGN as both user name and EGN and are flagged as
                        // signature logins.
                        user = new ApplicationUser() { UserName = egn, Email = email, FirstName = firstName, MiddleName = middleName, LastName = lastName, EGN=egn, IsSignatureLogin= true };
                        // The password is a random GUID string that is neither stored nor returned
                        // here.
                        var result = UserManager.Create(user, Guid.NewGuid().ToString());

                        if (result.Succeeded)
                        {
                            // Clears whatever roles the new account holds before adding the single
                            // fixed role named in the string, so it ends with exactly that role.
                            UserManager.RemoveFromRoles(user.Id, UserManager.GetRoles(user.Id).ToArray());
                            UserManager.AddToRole(user.Id, "Потребител");
                            SignInManager.SignIn(user, isPersistent: false, rememberBrowser: false);
                            return true;
                        }
                    }
                }
                // Reached when the signature fails or creating the user did not succeed.
                return false;
            }
            catch (Exception)
            {

                return false;
            }
        }

        #region Ajax Actions

        /// <summary>
        /// Opens the form for editing only when it belongs to the current user and is still a
        /// draft.
        /// </summary>
        [AllowedAction(eAllowedAction.Applicant, eAllowedAction.Employee)]
        public ActionResult Edit(Guid id)
        {
            var pForm = _registertrainingOrganizationFormService.GetForm(id);
            if (pForm.Type == ResultType.Success)
            {
                // If loading fails, this check is skipped and the edit view is shown anyway.
                if (pForm.ResultData.ApplicantUserId != CustomAppContext.Current.UserId
                    ||
                    pForm.ResultData.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Draft)
                {
                    // A form owned by someone else, or one past Draft status, is sent to the
                    // read-only preview instead.
                    return RedirectToAction("Preview", new { id = id });
                }
            }

            // Edit and Preview render the same view; the mode depends only on which action was
            // reached.
            return View("RegistrationForm");
        }

        [AllowedAction(eAllowedAction.Applicant, eAllowedAction.Employee,
            eAllowedAction.SeniorEmployee, eAllowedAction.Minister, eAllowedAction.MAdministration)]
        public ActionResult Preview(Guid id)
        {
            // The id is not used here.
            return View("RegistrationForm");
        }

        [AllowedAction(eAllowedAction.Applicant, eAllowedAction.Employee)]
        public JsonResult SaveForm(RegisterOrganizationForm form)
        {
            // Saves the submitted form as-is and returns the service result without starting any
            // workflow step.
            var result = _registertrainingOrganizationFormService.SaveForm(form);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Saves the form and then starts either registration or the pending-payment step,
        /// depending on whether the stored form is marked as paid.
        /// </summary>
        [AllowedAction(eAllowedAction.Applicant, eAllowedAction.Employee)]
        public async Task<JsonResult> PreregisterForm(RegisterOrganizationForm form)
        {
            // Checked before saving, so it reflects whether the submitted form had an internal
            // number yet.
            var newForm = string.IsNullOrWhiteSpace(form.InternalNumber);
            var saveResult = _registertrainingOrganizationFormService.SaveForm(form);

            // A failed save stops here and its result is returned without any workflow action.
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }
            // Re-reads the saved form to get IsPaid from stored data rather than from the
            // submitted model.
            if (_registertrainingOrganizationFormService.GetForm(form.GUID.Value).ResultData.IsPaid)
            {
                // Paid forms go straight to the Register action.
                var result = await _registertrainingOrganizationFormService.PerformActionOnForm(form.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.Register);

                // Unless the result message contains the fixed phrase checked here, a new form's
                // save message is put in front of the action message with a line break.
                if (!result.Message.Contains("Не е намерена преписка в деловодната система с номер"))
                {
                    if (newForm)
                    {
                        result.Message = saveResult.Message + "<br>" + result.Message;
                    }
                }
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            else
            {
                // Unpaid forms move to the PendingPayment action; the message handling matches the
                // paid branch.
                var result = await _registertrainingOrganizationFormService.PerformActionOnForm(form.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.PendingPayment);

                if (!result.Message.Contains("Не е намерена преписка в деловодната система с номер"))
                {
                    if (newForm)
                    {
                        result.Message = saveResult.Message + "<br>" + result.Message;
                    }
                }
                return Json(result, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Returns the stored form, but only to its applicant or to users whose allowed actions
        /// include Mediator or MAdministration.
        /// </summary>
        [AllowedAction(eAllowedAction.Applicant, eAllowedAction.Employee,
            eAllowedAction.SeniorEmployee, eAllowedAction.Minister, eAllowedAction.MAdministration)]
        public JsonResult GetFormData(Guid id)
        {
            var result = _registertrainingOrganizationFormService.GetForm(id);
            var userActions = _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId);
            // Despite its name, the flag is true for Mediator or MAdministration only.
            var isMediatorAndSeniorEmployee = userActions.Contains(eAllowedAction.Mediator) || userActions.Contains(eAllowedAction.MAdministration);

            // The error is returned as JSON rather than as an HTTP status code.
            if (result.ResultData.ApplicantUserId != CustomAppContext.Current.UserId && !isMediatorAndSeniorEmployee)
            {
                return Json(OperationResult<RegisterMediatorForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the stored revision of a form, limited to its applicant or users holding the
        /// Mediator action.
        /// </summary>
        [AllowedAction(eAllowedAction.Applicant, eAllowedAction.Employee,
            eAllowedAction.SeniorEmployee, eAllowedAction.Minister)]
        public JsonResult GetFormRevision(Guid id)
        {
            var result = _registertrainingOrganizationFormService.GetFormRevision(id);
            var userActions = _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId);
            var isMediator = userActions.Contains(eAllowedAction.Mediator);

            if (result.ResultData.ApplicantUserId != CustomAppContext.Current.UserId && !isMediator)
            {
                return Json(OperationResult<RegisterOrganizationForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists the attachment types the form requires; this action has no AllowedAction
        /// attribute.
        /// </summary>
        public JsonResult GetRequiredAttachmentTypes()
        {
            var result = _registertrainingOrganizationFormService.GetRequiredFormAttachmentTypes();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Each of the single-step workflow actions below passes the form GUID, a fixed action type
        /// and, where given, the reviewer's message to PerformActionOnForm.
        /// </summary>
        [AllowedAction(eAllowedAction.SeniorEmployee)]
        public async Task<JsonResult> EmployeeApproveForm(Guid formGuid, string actionMessage)
        {
            var result = await _registertrainingOrganizationFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.EmployeeApproval, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.SeniorEmployee)]
        public async Task<JsonResult> RequestCorrectingForm(Guid formGuid, string actionMessage)
        {
            var result = await _registertrainingOrganizationFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingForm, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Keeps a revision, then saves the reviewer's edits, then records approval with
        /// modification; each step returns early on failure so later steps do not run.
        /// </summary>
        [AllowedAction(eAllowedAction.SeniorEmployee)]
        public async Task<JsonResult> EmployeeApproveFormWithModifications(RegisterOrganizationForm form, string actionMessage)
        {
            // The revision is saved from the GUID alone, before SaveFormChanges writes the
            // submitted values, so it records the form as stored before this review.
            var saveRevisionResult = _registertrainingOrganizationFormService.SaveFormRevision(form.GUID.Value);
            if (saveRevisionResult.Type != ResultType.Success)
            {
                return Json(saveRevisionResult, JsonRequestBehavior.AllowGet);
            }

            // Saves the reviewer's edits to the form after the revision has been kept.
            var saveResult = _registertrainingOrganizationFormService.SaveFormChanges(form);
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            // Only runs after both saves succeeded.
            var result = await _registertrainingOrganizationFormService.PerformActionOnForm(form.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.EmployeeApprovalWithModification, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same three-step order as approval with modifications, but ends in a correction request
        /// carrying the reviewer's message.
        /// </summary>
        [AllowedAction(eAllowedAction.SeniorEmployee)]
        public async Task<JsonResult> RequestCorrectingFormWithModifications(RegisterOrganizationForm form, string actionMessage)
        {
            var saveRevisionResult = _registertrainingOrganizationFormService.SaveFormRevision(form.GUID.Value);
            if (saveRevisionResult.Type != ResultType.Success)
            {
                return Json(saveRevisionResult, JsonRequestBehavior.AllowGet);
            }

            var saveResult = _registertrainingOrganizationFormService.SaveFormChanges(form);
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            var result = await _registertrainingOrganizationFormService.PerformActionOnForm(form.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingFormWithModification, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Starts a correcting form from an existing one through the CreateCorrectingForm action
        /// type.
        /// </summary>
        [AllowedAction(eAllowedAction.Applicant, eAllowedAction.Employee)]
        public async Task<JsonResult> CreateCorrectingForm(Guid formGuid)
        {
            var result = await _registertrainingOrganizationFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.CreateCorrectingForm);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Minister approval and rejection differ only in the action type sent to the service.
        /// </summary>
        [AllowedAction(eAllowedAction.Minister)]
        public async Task<JsonResult> MinisterApproveForm(Guid formGuid, string actionMessage)
        {
            var result = await _registertrainingOrganizationFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.MinisterApproval, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.Minister)]
        public async Task<JsonResult> MinisterRejectForm(Guid formGuid, string actionMessage)
        {
            var result = await _registertrainingOrganizationFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.MinisterRejection, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The final execution step, limited to the Administration action and sent without a
        /// message.
        /// </summary>
        [AllowedAction(eAllowedAction.Administration)]
        public async Task<JsonResult> ExecuteForm(Guid formGuid)
        {
            var result = await _registertrainingOrganizationFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.Execution);
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Renders the printable form view after the base class access check.
        /// </summary>
        [AllowedAction(eAllowedAction.Applicant, eAllowedAction.Employee,
            eAllowedAction.SeniorEmployee, eAllowedAction.Minister)]
        public ActionResult PrintForm(Guid id)
        {
            // Passes the three staff actions to the base class CanAccessForm; a false result
            // returns HTTP 403 instead of JSON.
            if (!CanAccessForm(_registertrainingOrganizationFormService, _userManagementService, id, eAllowedAction.Employee, eAllowedAction.SeniorEmployee, eAllowedAction.Minister))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }

            var result = _registertrainingOrganizationFormService.PrintForm(id);

            // The view model is the ResultData of the print result.
            return View(result.ResultData);
        }

        /// <summary>
        /// Returns the action log of a form; no check on ownership is made beyond the attribute.
        /// </summary>
        [AllowedAction(eAllowedAction.Applicant, eAllowedAction.Employee, eAllowedAction.SeniorEmployee,
         eAllowedAction.Minister, eAllowedAction.MAdministration)]
        public JsonResult GetApplicationFormLog(Guid id)
        {
            var result = _registertrainingOrganizationFormService.GetApplicationFormLog(id);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Generates a document for the given form and sends it back as a file download.
        /// </summary>
        [HttpGet]
        [AllowedAction(eAllowedAction.Employee, eAllowedAction.SeniorEmployee, eAllowedAction.Minister)]
        public FileResult GenerateDocument(Guid docGuid, Guid formGuid)
        {
            var file = _registertrainingOrganizationFormService.GenerateDocument(docGuid, formGuid);
            // The content, MIME type and file name all come from the service result.
            return File(file.Content, file.MimeType, file.FileName);
        }

        /// <summary>
        /// Returns the public service text for training-organization registration; this action has
        /// no AllowedAction attribute.
        /// </summary>
        public JsonResult GetApplicationInformation()
        {
            var result = _contentManagementService.GetPublicServiceContent(BussinessNomenclatures.eContentManagementService.RegisterTrainingOrganization);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Records payment data for a form, limited to staff actions.
        /// </summary>
        [AllowedAction(eAllowedAction.Employee, eAllowedAction.SeniorEmployee, eAllowedAction.Minister)]
        public async Task<JsonResult> SavePayment(RegisterOrganizationForm form)
        {
            var result = await _registertrainingOrganizationFormService.SavePayment(form);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the site base URL and passes it to the service that prepares the payment
        /// instructions form.
        /// </summary>
        [AllowedAction(eAllowedAction.PortalAdmin, eAllowedAction.Mediator,
            eAllowedAction.Accountant, eAllowedAction.Secretary)]
        public JsonResult GetApplicationForPaymentInstructionsForm(Guid id)
        {
            string protocol = Request.Url.Scheme;
            string delimiter = Uri.SchemeDelimiter;
            string host = Request.Url.Host;
            string port = (Request.Url.Port == 80 || (Request.Url.Port == 443)) ? "" : ":" + Request.Url.Port;


            // Scheme, "://" delimiter, host and optional port with no trailing slash.
            string baseUrl = protocol + delimiter + host + port;

            // The form is fetched before the access check because the applicant id is read from
            // its result.
            var result = _registertrainingOrganizationFormService.GetApplicationForPaymentInstructionsForm(id, baseUrl);

            var userActions = _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId);
            var isPortalAdmin = userActions.Contains(eAllowedAction.PortalAdmin);
            // Only the applicant or a user holding PortalAdmin gets the result.
            if (result.ResultData.ApplicantUserId != CustomAppContext.Current.UserId && !isPortalAdmin)
            {
                return Json(OperationResult<RegisterOrganizationForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Passes the EIK to the REGIX service's state-of-play request and returns its answer as
        /// JSON.
        /// </summary>
        public JsonResult GetStateOfPlayRequest(string Eik)
        {
            var result = _rEGIXService.SendStateOfPlayRequest(Eik);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same as above, but through the REGIX actual-state request.
        /// </summary>
        public JsonResult GetActualState(string Eik)
        {
            var result = _rEGIXService.SendActualStateRequest(Eik);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns payment information for the application GUID; this action has no AllowedAction
        /// attribute.
        /// </summary>
        public JsonResult GetPaymentInformation(Guid applicationGuid)
        {
            var result = _registertrainingOrganizationFormService.GetPaymentInformation(applicationGuid);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Cancels the procedure of a form with the given message after the base class access
        /// check.
        /// </summary>
        [AllowedAction(eAllowedAction.Applicant, eAllowedAction.Employee,
            eAllowedAction.SeniorEmployee, eAllowedAction.Minister)]
        public async Task<JsonResult> CancelProcedure(Guid formGuid, string actionMessage)
        {
            // Unlike PrintForm, a failed check returns a JSON error instead of HTTP 403.
            if (!CanAccessForm(_registertrainingOrganizationFormService, _userManagementService, formGuid, eAllowedAction.Employee, eAllowedAction.SeniorEmployee, eAllowedAction.Minister))
            {
                return Json(OperationResult<RegisterOrganizationForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }

            var result = await _registertrainingOrganizationFormService.CancelProcedure(formGuid, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
