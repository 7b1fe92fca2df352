/*
 * Handles web requests for the mediator cancellation application form. It serves the single form
 * view, signs users in from a signed SAML response, returns form and mediator data as JSON, and
 * moves a form through its workflow steps. Most actions carry AllowedAction attributes listing the
 * permissions they accept. They pass their work to ICancelMediatorFormService and wrap its result
 * in JSON that GET requests may also fetch. The Identity managers come from a constructor or,
 * failing that, from the request's OWIN context, and the signed-response login needs them together
 * with the authentication service.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.PrintModels;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.App_Start;
using MediationPortal.Web.Controllers;
using MediationPortal.Web.Helpers.ActionFilters;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using MediationPortal.Web.Models;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using System.Xml.Serialization;

namespace MediationPortal.Web.Areas.FormFiling.Controllers
{
    public class CancelMediatorController : BaseController
    {
        /// <summary>
        /// Backing fields for the three Identity managers; they stay null unless the manager-taking
        /// constructor sets them, and then the properties below fall back to the OWIN context.
        /// </summary>
        private ApplicationSignInManager _signInManager;
        private ApplicationUserManager _userManager;
        private ApplicationRoleManager _roleManager;

        /// <summary>
        /// Service dependencies, set only by the five-service constructor; the other constructors
        /// leave them null, so actions that use them rely on that constructor having been used.
        /// </summary>
        private readonly ICancelMediatorFormService _mediatorFormService;
        private readonly IAttachedDocumentService _attachedDocumentService;
        private readonly IUserManagementService _userManagementService;
        private readonly IContentManagementService _contentManagementService;
        private readonly IAuthenticationService _authenticationService;

        public CancelMediatorController()
        {
        }
        public CancelMediatorController(ApplicationUserManager userManager, ApplicationSignInManager signInManager, ApplicationRoleManager roleManager)
        {
            UserManager = userManager;
            SignInManager = signInManager;
            RoleManager = roleManager;
        }

        public CancelMediatorController(
            ICancelMediatorFormService mediatorFormService,
            IAttachedDocumentService attachedDocumentService,
            IUserManagementService userManagementService,
            IContentManagementService contentManagementService,
            IAuthenticationService authenticationService)
        {
            _mediatorFormService = mediatorFormService;
            _attachedDocumentService = attachedDocumentService;
            _userManagementService = userManagementService;
            _contentManagementService = contentManagementService;
            _authenticationService = authenticationService;
        }

        /// <summary>
        /// Returns the injected role manager if one was set, otherwise resolves it from the current
        /// request's OWIN context on every read; the private setter is used only by the
        /// constructor.
        /// </summary>
        public ApplicationRoleManager RoleManager
        {
            get
            {
                return _roleManager ?? HttpContext.GetOwinContext().Get<ApplicationRoleManager>();
            }
            private set
            {
                _roleManager = value;
            }
        }
        /// <summary>
        /// Same fallback as RoleManager: an injected sign-in manager wins, otherwise it is fetched
        /// from the OWIN context.
        /// </summary>
        public ApplicationSignInManager SignInManager
        {
            get
            {
                return _signInManager ?? HttpContext.GetOwinContext().Get<ApplicationSignInManager>();
            }
            private set { _signInManager = value; }
        }
        /// <summary>
        /// Same fallback pattern, using the GetUserManager extension to resolve the user manager
        /// from the OWIN context.
        /// </summary>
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

        /// <summary>
        /// Shows the empty cancellation form; Edit and Preview render the same view and differ only
        /// in the checks done before it.
        /// </summary>
        [HttpGet]
        public ActionResult Create()
        {
            return View("CancellationForm");
        }

        /// <summary>
        /// Receives the posted SAML response and RelayState, tries the signed-response login, and
        /// on success redirects to the GET Create action with NotSigned=1 in the query. Any failure
        /// shows the shared Home error view.
        /// </summary>
        [HttpPost]
        public ActionResult Create(string SAMLResponse, string RelayState)
        {
            if (LoginWithSignitureResponse(SAMLResponse, RelayState, null))
            {
                return RedirectToAction("Create", new { NotSigned = "1" });
            }
            return View("~/Views/Home/Error.cshtml");
        }

        /// <summary>
        /// Returns true only when the SAML response's signature validates against the service's
        /// public certificate and a user is then signed in. Any exception on the way, such as bad
        /// Base64, malformed XML or missing assertion attributes, is caught and gives false.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public bool LoginWithSignitureResponse(string SAMLResponse, string RelayState, string returnUrl)
        {
            try
            {
                // The decoded XML is loaded into an XmlDocument for signature checking and is also
                // deserialized separately below, so both work on the same decoded text.
                XmlDocument loginSignatureResponse = new XmlDocument();
                var loginSignatureResp = _authenticationService.Base64Decode(SAMLResponse);
                loginSignatureResponse.LoadXml(loginSignatureResp);

                // The signature element is checked before anything in the response is read or
                // trusted for sign-in.
                if (_authenticationService.ValidateXml(loginSignatureResponse, _authenticationService.GetPublicCertificate(), "ds:Signature"))
                {
                    // Takes the first item of the response and round-trips it through XML
                    // serialization to get it as an Assertion.
                    var responseSignature = new XMLHelper().DeserializeXML<ResponseType>(loginSignatureResp);
                    var responseObject = responseSignature.Items.FirstOrDefault();

                    var assertion = new XMLHelper().DeserializeXML<Assertion>(new XMLHelper().SerializeToXMLNamespase(responseObject, null));

                    // Attribute order matters: index 0 must hold the full name and index 1 the
                    // email, and the subject NameID is used as the EGN and as the user name.
                    var names = assertion.AttributeStatement[0].AttributeValue.ToString();
                    var email = assertion.AttributeStatement[1].AttributeValue.ToString();
                    var egn = assertion.Subject.NameID.Value.ToString();
                    // Splitting on single spaces: "A B C" gives first A, middle B, last C; "A B"
                    // gives first A, middle empty, last B; "A" gives A as both first and last;
                    // with four or more parts, anything after the third is not used.
                    var array = names.Split(' ');
                    var firstName = array[0];
                    var middleName = array.Length > 2 ? array[1] : string.Empty;
                    var lastName = array.Length > 2 ? array[2] : array[array.Length - 1];
                    var responseStatus = responseSignature.Status.StatusMessage + " ---> " + assertion.AttributeStatement.FirstOrDefault().AttributeValue.ToString();

                    // Two lookups run before any branch: a user already holding this EGN, and a
                    // user with the same email whose EGN is null or empty. The EGN match takes
                    // priority.
                    ApplicationUser newUser = UserManager.Users.Where(x => x.EGN == egn).FirstOrDefault();
                    ApplicationUser checkEmailExist = UserManager.Users.Where(x => x.Email == email && (x.EGN == null || x.EGN == "")).FirstOrDefault();
                    if (newUser != null)
                    {
                        // Signs in with a new ApplicationUser object that carries only the found
                        // Id and the EGN as UserName, not the stored user record.
                        SignInManager.SignIn(new ApplicationUser() { Id = newUser.Id, UserName = egn }, false, false);
                        return true;
                    }
                    else if (checkEmailExist != null)
                    {
                        // An email-only match is signed in the same way, under the existing
                        // account's Id; the stored record is not changed here.
                        SignInManager.SignIn(new ApplicationUser() { Id = checkEmailExist.Id, UserName = egn }, false, false);
                        return true;
                    }
                    else
                    {
                        // With no match, a new account is built from the assertion data and
                        // flagged as a signature login.
                        var user = new ApplicationUser()
                        {
                            UserName = egn,
                            Email = email,
                            FirstName = firstName,
                            MiddleName = middleName,
                            LastName = lastName,
                            EGN = egn,
                            IsSignatureLogin = true
                        };
                        newUser = user;

                        // The password is a fresh random GUID string, so the account is created
                        // without a password chosen by the user.
                        var result = UserManager.Create(newUser, Guid.NewGuid().ToString());
                        if (result.Succeeded)
                        {
                            // Clears whatever roles the new user already has and then adds the
                            // single fixed role, so a new signature-login user ends up with
                            // exactly that role. If creation fails, control falls through to
                            // return false.
                            UserManager.RemoveFromRoles(newUser.Id, UserManager.GetRoles(newUser.Id).ToArray());
                            UserManager.AddToRole(newUser.Id, "Потребител");
                            SignInManager.SignIn(newUser, false, false);
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        /// <summary>
        /// Sends the user to the read-only Preview when the form loads and either belongs to
        /// another applicant or is no longer a Draft. If loading fails, the editable view is still
        /// returned.
        /// </summary>
        [AllowedAction(eAllowedAction.EditCancelMediatorForm, eAllowedAction.EditCancelMediatorFormSpecial)]
        public ActionResult Edit(Guid id)
        {
            var formResult = _mediatorFormService.GetForm(id);
            if (formResult.Type == ResultType.Success &&
                (formResult.ResultData.ApplicantUserId != CustomAppContext.Current.UserId ||
                (formResult.ResultData.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Draft)))
            {
                return RedirectToAction("Preview", new { id });
            }

            return View("CancellationForm");
        }

        /// <summary>
        /// Only renders the shared form view; the page loads the actual data through GetFormData.
        /// </summary>
        [AllowedAction(
          eAllowedAction.EditCancelMediatorForm,
          eAllowedAction.PreviewCancelMediatorFormSpecial,
          eAllowedAction.PreviewCancelMediatorFormEmployee,
          eAllowedAction.PreviewCancelMediatorFormMinister,
          eAllowedAction.EditCancelMediatorFormSpecial)]
        public ActionResult Preview(Guid id)
        {
            return View("CancellationForm");
        }

        [AllowedAction(
          eAllowedAction.EditCancelMediatorForm,
          eAllowedAction.PreviewCancelMediatorFormSpecial,
          eAllowedAction.PreviewCancelMediatorFormEmployee,
          eAllowedAction.PreviewCancelMediatorFormMinister,
          eAllowedAction.EditCancelMediatorFormSpecial)]
        public JsonResult GetFormData(Guid id)
        {
            var result = _mediatorFormService.GetForm(id);
            // Extra permission is granted when the current user's allowed actions include either
            // the special edit action or the special preview action; the allowed actions are
            // fetched once for each check.
            var additionalPermission = _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId)
                .Contains(eAllowedAction.EditCancelMediatorFormSpecial) ||
                _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId)
                .Contains(eAllowedAction.PreviewCancelMediatorFormSpecial);
            // A user who is neither the applicant nor holds one of the special permissions gets an
            // error result instead of the form data.
            if (result.ResultData.ApplicantUserId != CustomAppContext.Current.UserId && !additionalPermission)
            {
                return Json(OperationResult<RegisterMediatorForm>.Error("Нямате права да достъпвате това завление", null), JsonRequestBehavior.AllowGet);
            }
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the service's current data for the mediator tied to the given id, under the same
        /// permission set as the other mediator lookups.
        /// </summary>
        [AllowedAction(
        eAllowedAction.EditCancelMediatorForm,
        eAllowedAction.EditCancelMediatorFormSpecial,
        eAllowedAction.PreviewCancelMediatorFormEmployee,
        eAllowedAction.PreviewCancelMediatorFormMinister)]
        public JsonResult GetMediatorData(Guid id)
        {
            var result = _mediatorFormService.GetMediatorsCurrentData(id);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(
   eAllowedAction.EditCancelMediatorForm,
   eAllowedAction.EditCancelMediatorFormSpecial,
   eAllowedAction.PreviewCancelMediatorFormEmployee,
   eAllowedAction.PreviewCancelMediatorFormMinister)]
        public JsonResult GetMediatorAdditionalInfo(Guid mediatorGuid)
        {
            var result = _mediatorFormService.GetMediatorAdditionalInfo(mediatorGuid);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(
   eAllowedAction.EditCancelMediatorForm,
   eAllowedAction.EditCancelMediatorFormSpecial,
   eAllowedAction.PreviewCancelMediatorFormEmployee,
   eAllowedAction.PreviewCancelMediatorFormMinister)]
        public JsonResult GetMediatorsForSelection()
        {
            var result = _mediatorFormService.GetMediatorsForSelection();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Carries no AllowedAction attribute, unlike the form-specific actions around it; it
        /// returns the attachment types the service reports as required for the form.
        /// </summary>
        public JsonResult GetRequiredAttachmentTypes()
        {
            var result = _mediatorFormService.GetRequiredFormAttachmentTypes();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Saves the form and returns the service's result, whether it succeeded or not, without
        /// starting any workflow step.
        /// </summary>
        [AllowedAction(eAllowedAction.EditCancelMediatorForm, eAllowedAction.EditCancelMediatorFormSpecial)]
        public JsonResult SaveForm(CancelMediatorForm form)
        {
            var result = _mediatorFormService.SaveForm(form);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.EditCancelMediatorForm, eAllowedAction.EditCancelMediatorFormSpecial)]
        public async Task<JsonResult> RegisterForm(CancelMediatorForm form)
        {
            // Checked before saving, so it reflects whether the submitted form had no internal
            // number.
            bool newForm = String.IsNullOrWhiteSpace(form.InternalNumber);
            var saveResult = _mediatorFormService.SaveForm(form);
            // A failed save stops the method here and its result is returned, so the Register
            // action never runs on unsaved data.
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            // form.GUID must have a value at this point; reading .Value on a null GUID throws.
            var result = await _mediatorFormService.PerformActionOnForm(form.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.Register);
            // For a form with no internal number, the save message is put in front of the register
            // message, separated by an HTML line break, unless the register message contains the
            // fixed not-found text.
            if (!result.Message.Contains("Не е намерена преписка в деловодната система с номер"))
            {
                if (newForm)
                {
                    result.Message = saveResult.Message + "<br>" + result.Message;
                }
            }
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The next five actions each call PerformActionOnForm with one workflow action type.
        /// Employee approval and correction requests need the employee preview permission, while
        /// minister approval and rejection need the minister preview permission.
        /// </summary>
        [AllowedAction(eAllowedAction.PreviewCancelMediatorFormEmployee)]
        public async Task<JsonResult> EmployeeApproveForm(Guid formGuid, string actionMessage)
        {
            var result = await _mediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.EmployeeApproval, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.PreviewCancelMediatorFormEmployee)]
        public async Task<JsonResult> RequestCorrectingForm(Guid formGuid, string actionMessage)
        {
            var result = await _mediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingForm, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lets the form's editors start the correcting step; no action message is passed.
        /// </summary>
        [AllowedAction(eAllowedAction.EditCancelMediatorForm, eAllowedAction.EditCancelMediatorFormSpecial)]
        public async Task<JsonResult> CreateCorrectingForm(Guid formGuid)
        {
            var result = await _mediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.CreateCorrectingForm);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.PreviewCancelMediatorFormMinister)]
        public async Task<JsonResult> MinisterApproveForm(Guid formGuid, string actionMessage)
        {
            var result = await _mediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.MinisterApproval, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.PreviewCancelMediatorFormMinister)]
        public async Task<JsonResult> MinisterRejectForm(Guid formGuid, string actionMessage)
        {
            var result = await _mediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.MinisterRejection, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Execution has its own permission, separate from the edit and preview permissions used
        /// elsewhere.
        /// </summary>
        [AllowedAction(eAllowedAction.ExecuteCancelMediatorForm)]
        public async Task<JsonResult> ExecuteForm(Guid formGuid)
        {
            var result = await _mediatorFormService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.Execution);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(
        eAllowedAction.EditCancelMediatorForm,
        eAllowedAction.EditCancelMediatorFormSpecial,
        eAllowedAction.PreviewCancelMediatorFormEmployee,
        eAllowedAction.PreviewCancelMediatorFormMinister)]
        public JsonResult GetApplicationFormLog(Guid id)
        {
            var result = _mediatorFormService.GetApplicationFormLog(id);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Has two layers of checks: the attribute gates entry, then CanAccessForm is given the
        /// form id and the special, employee and minister actions, and a false result gives HTTP
        /// 403.
        /// </summary>
        [AllowedAction(
        eAllowedAction.EditCancelMediatorForm,
        eAllowedAction.EditCancelMediatorFormSpecial,
        eAllowedAction.PreviewCancelMediatorFormEmployee,
        eAllowedAction.PreviewCancelMediatorFormMinister)]
        public ActionResult PrintForm(Guid id)
        {
            if (!CanAccessForm(_mediatorFormService, _userManagementService, id, eAllowedAction.EditCancelMediatorFormSpecial, eAllowedAction.PreviewCancelMediatorFormEmployee, eAllowedAction.PreviewCancelMediatorFormMinister))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }

            // Renders the view with the print model from the service's ResultData.
            var res = _mediatorFormService.PrintForm(id);
            return View(res.ResultData);
        }

        /// <summary>
        /// Streams the document the service builds for the given document and form pair, using the
        /// content, MIME type and file name it returns.
        /// </summary>
        [HttpGet]
        [AllowedAction(
        eAllowedAction.EditCancelMediatorFormSpecial,
        eAllowedAction.PreviewCancelMediatorFormEmployee,
        eAllowedAction.PreviewCancelMediatorFormMinister)]
        public FileResult GenerateDocument(Guid docGuid, Guid formGuid)
        {
            var content = _mediatorFormService.GenerateDocument(docGuid, formGuid);
            return File(content.Content, content.MimeType, content.FileName);
        }

        /// <summary>
        /// Returns the public-service content for cancelling a mediator; no permission attribute
        /// applies.
        /// </summary>
        public JsonResult GetApplicationInformation()
        {
            var result = _contentManagementService.GetPublicServiceContent(
                BussinessNomenclatures.eContentManagementService.CancelMediator);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(
        eAllowedAction.EditCancelMediatorForm,
        eAllowedAction.EditCancelMediatorFormSpecial,
        eAllowedAction.PreviewCancelMediatorFormEmployee,
        eAllowedAction.PreviewCancelMediatorFormMinister)]
        public async Task<JsonResult> CancelProcedure(Guid formGuid, string actionMessage)
        {
            // Uses the same CanAccessForm check as PrintForm, but reports refusal as a JSON error
            // result instead of a 403 status.
            if (!CanAccessForm(_mediatorFormService, _userManagementService, formGuid, eAllowedAction.EditCancelMediatorFormSpecial, eAllowedAction.PreviewCancelMediatorFormEmployee, eAllowedAction.PreviewCancelMediatorFormMinister))
            {
                return Json(OperationResult<CancelMediatorForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }

            // Passes the action message on to the service, which carries out the cancellation.
            var result = await _mediatorFormService.CancelProcedure(formGuid, actionMessage);

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
