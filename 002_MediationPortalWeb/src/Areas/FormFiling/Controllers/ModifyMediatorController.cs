/*
 * Runs the mediator-modification form workflow in an ASP.NET MVC area. Page actions return the
 * shared ModificationForm view, and JSON actions load and save forms and move them through their
 * stages by passing an action type to PerformActionOnForm on the form service. Applicant sign-in
 * arrives as a posted, signed XML response. LoginWithSignitureResponse checks it, matches it to a
 * stored user by EGN or by e-mail, or creates a new account, then signs in through the OWIN
 * sign-in manager. AllowedAction attributes gate most actions, some actions add an owner-or-staff
 * check on the form itself, and save-then-act actions stop at the first failed step and return
 * that step's result.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Services;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.App_Start;
using MediationPortal.Web.Controllers;
using MediationPortal.Web.Helpers;
using MediationPortal.Web.Helpers.ActionFilters;
using MediationPortal.Web.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Xml;

namespace MediationPortal.Web.Areas.FormFiling.Controllers
{
    /// <summary>
    /// Holds two independent sets of dependencies: the Identity managers and the form-related
    /// services. Each non-default constructor fills only one set, so the other set's fields stay
    /// null for that instance.
    /// </summary>
    public class ModifyMediatorController : BaseController
    {
        /// <summary>
        /// Backing fields for the manager properties. They stay null unless the manager constructor
        /// set them, and the property getters then fall back to the request's OWIN context.
        /// </summary>
        private ApplicationSignInManager _signInManager;
        private ApplicationUserManager _userManager;
        private ApplicationRoleManager _roleManager;

        /// <summary>
        /// Services used by the form actions and by the sign-in check. Only the five-argument
        /// constructor assigns them, so an instance built another way has them all null.
        /// </summary>
        private readonly IModifyMediatorFormService _mediatorFormService;
        private readonly IAttachedDocumentService _attachedDocumentService;
        private readonly IUserManagementService _userManagementService;
        private readonly IContentManagementService _contentManagementService;
        private readonly IAuthenticationService _authenticationService;
        public ModifyMediatorController()
        {
        }

        /// <summary>
        /// Stores explicitly supplied managers through the private setters, so the properties below
        /// return these instead of resolving them from the OWIN context.
        /// </summary>
        public ModifyMediatorController(ApplicationUserManager userManager, ApplicationSignInManager signInManager,
            ApplicationRoleManager roleManager)
        {
            UserManager = userManager;
            SignInManager = signInManager;
            RoleManager = roleManager;
        }

        public ModifyMediatorController(
            IModifyMediatorFormService mediatorFormService,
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

        public ApplicationRoleManager RoleManager
        {
            get
            {
                // Resolves lazily from the current HttpContext's OWIN context when no manager was
                // injected; this requires an active request, so it cannot be used outside one.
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
                // Same fallback as RoleManager: the injected instance wins, otherwise the
                // per-request sign-in manager is taken from OWIN.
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
                // Falls back to the OWIN GetUserManager extension, so sign-in and user lookups
                // share the per-request user manager unless one was injected.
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
            // Renders the shared client-side form page; the same view also serves Edit and
            // Preview, which load their data later through the JSON actions.
            return View("ModificationForm");
        }

        [HttpPost]
        public ActionResult Create(string SAMLResponse, string RelayState)
        {

            // No return URL is passed, so the result is only the boolean from the sign-in attempt.
            if (LoginWithSignitureResponse(SAMLResponse, RelayState, null))
            {
                // After a successful sign-in the browser is sent back to the GET Create action
                // with update=1 in the query string, so the reload carries the new auth cookie.
                return RedirectToAction("Create", new { update = "1" });
            }
            else
            {
                return View("~/Views/Home/Error.cshtml");
            }
        }
        /// <summary>
        /// Returns true only when the response's signature validates and a user is signed in. A
        /// missing signature, a user that cannot be created, and any exception thrown during
        /// parsing, lookup or sign-in all yield false.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public bool LoginWithSignitureResponse(string SAMLResponse, string RelayState, string returnUrl)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                // Clearing the resolver stops LoadXml from fetching external resources referenced
                // by the posted document.
                xDoc.XmlResolver = null;
                // The response arrives Base64-encoded and is decoded to XML text before it is
                // parsed.
                string decodedResponse = _authenticationService.Base64Decode(SAMLResponse);
                xDoc.LoadXml(decodedResponse);

                // check for signature
                if (_authenticationService.ValidateXml(xDoc, _authenticationService.GetPublicCertificate(), "ds:Signature"))
                {
                    // The first item of the deserialized response is re-serialized and then
                    // deserialized again as an Assertion, which gives typed access to its subject
                    // and attributes.
                    var resp = new XMLHelper().DeserializeXML<ResponseType>(decodedResponse);
                    var assertionItem = resp.Items.FirstOrDefault();
                    Assertion assert = new XMLHelper().DeserializeXML<Assertion>(new XMLHelper().SerializeToXMLNamespase(assertionItem, null));
                    // Relies on attribute order: the first attribute is taken as the full name and
                    // the second as the e-mail. An assertion with fewer than two attributes throws
                    // here and ends in the catch, returning false.
                    string text = assert.AttributeStatement[0].AttributeValue.ToString();

                    string email = assert.AttributeStatement[1].AttributeValue.ToString();
                    // The subject's NameID value becomes the EGN, which is the primary key for
                    // matching users and also serves as the user name.
                    string egn = assert.Subject.NameID.Value.ToString();

                    // Splits the full name on single spaces. "A B C" gives first A, middle B, last
                    // C. "A C" gives first A, empty middle, last C. "A" gives A as both first and
                    // last name. "A B C D" gives last C, and D is dropped.
                    string[] words = text.Split(' ');
                    string fName = words[0];
                    string mName = words.Length > 2 ? words[1] : string.Empty;
                    string lName = words.Length > 2 ? words[2] : words[words.Length - 1];
                    string getRole = resp.Status.StatusMessage + " ---> " + assert.AttributeStatement.FirstOrDefault().AttributeValue.ToString();

                    // Looks for an exact EGN match first; this takes priority over the e-mail
                    // match below.
                    ApplicationUser user = UserManager.Users.Where(x => x.EGN == egn).FirstOrDefault();

                    // The e-mail fallback matches only accounts without an EGN, that is, users who
                    // registered without this kind of sign-in. It is queried up front even when
                    // the EGN lookup succeeds.
                    ApplicationUser email_user = UserManager.Users.Where(x => x.Email == email && (x.EGN == null || x.EGN == "")).FirstOrDefault();

                    if (user != null)
                    {
                        // Signs in with a stub user that carries the stored Id and the EGN as user
                        // name, so the cookie identity uses the EGN rather than the stored
                        // record's user name.
                        SignInManager.SignIn(new ApplicationUser() { Id = user.Id, UserName = egn }, isPersistent: false, rememberBrowser: false);
                        return true;
                    }
                    else
                    if (email_user != null)
                    {
                        // The e-mail-matched account is signed in the same way with the EGN as
                        // user name. The stored record's EGN is left empty, so this path is taken
                        // again on the next sign-in.
                        SignInManager.SignIn(new ApplicationUser() { Id = email_user.Id, UserName = egn }, isPersistent: false, rememberBrowser: false);
                        return true;
                    }
                    else
                    {
                        //new user registration     
                        user = new ApplicationUser()
                        {
                            UserName = egn,
                            Email = email,
                            FirstName = fName,
                            MiddleName = mName,
                            LastName = lName,
                            EGN = egn,
                            IsSignatureLogin = true
                        };

                        // The account gets a random GUID as its password, so it can be entered
                        // only through this signed-response path. If creation fails, execution
                        // falls through to return false.
                        if (UserManager.Create(user, Guid.NewGuid().ToString()).Succeeded)
                        {
                            // Strips every role the new account already holds before adding the
                            // single fixed role, so the account ends up with exactly that one
                            // role.
                            UserManagerExtensions.RemoveFromRoles(UserManager, user.Id, UserManager.GetRoles(user.Id).ToArray());

                            UserManagerExtensions.AddToRole(UserManager, user.Id, "Потребител");

                            // Signs in with the freshly created user object, whose Id was set by
                            // Create.
                            SignInManager.SignIn(user, isPersistent: false, rememberBrowser: false);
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
        /// Opens the editable form only for the applicant who owns it while it is still a draft;
        /// every other found form is redirected to the read-only Preview.
        /// </summary>
        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView })]
        public ActionResult Edit(Guid id)
        {
            var formResult = _mediatorFormService.GetForm(id);

            if (formResult.Type == ResultType.Success)
            {
                // Both conditions are checked only on a successful lookup. A failed GetForm falls
                // through to the form view, and the client-side load then reports the error.
                if (formResult.ResultData.ApplicantUserId != CustomAppContext.Current.UserId
                    || formResult.ResultData.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Draft)
                {
                    return RedirectToAction("Preview", new { id = id });
                }
            }
            return View("ModificationForm");
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView, eAllowedAction.ModifyMediatorFormPrint })]
        public ActionResult Preview(Guid id)
        {
            return View("ModificationForm");
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView, eAllowedAction.ModifyMediatorFormPrint })]
        public JsonResult GetFormData(Guid id)
        {
            // Loads the form before the access check, so the ownership test reads ApplicantUserId
            // from the loaded data.
            var result = _mediatorFormService.GetForm(id);

            // Staff access means holding either the employee-view or the print action. The
            // allowed-action list is fetched separately for each test.
            var employeeHasAccess = _userManagementService
                .GetUserAllowedActions(CustomAppContext.Current.UserId)
                .Contains(eAllowedAction.ModifyMediatorsEmployeeView)
                || _userManagementService
                .GetUserAllowedActions(CustomAppContext.Current.UserId)
                .Contains(eAllowedAction.ModifyMediatorFormPrint);

            // Users other than the applicant who hold neither action receive an error result
            // instead of the form, even though the attribute admits jurist and minister roles.
            if (result.ResultData.ApplicantUserId != CustomAppContext.Current.UserId && !employeeHasAccess)
            {
                return Json(OperationResult<RegisterMediatorForm>.Error(
                    "Нямате права да достъпвате това завление", null), JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView })]
        public JsonResult GetFormRevision(Guid id)
        {
            // Returns the stored revision for the form, which is the copy written by
            // SaveFormRevision in the with-modifications actions.
            var result = _mediatorFormService.GetFormRevision(id);

            // Unlike GetFormData, only the employee-view action grants staff access to a revision.
            var employeeHasAccess = _userManagementService
                .GetUserAllowedActions(CustomAppContext.Current.UserId)
                .Contains(eAllowedAction.ModifyMediatorsEmployeeView);

            if (result.ResultData.ApplicantUserId != CustomAppContext.Current.UserId && !employeeHasAccess)
            {
                return Json(OperationResult<RegisterMediatorForm>.Error(
                    "Нямате права да достъпвате това завление", null), JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView })]
        public JsonResult GetMediatorData(Guid id)
        {
            // Returns the mediator's current registered data for the given id with no extra
            // ownership check beyond the attribute.
            var result = _mediatorFormService.GetMediatorsCurrentData(id);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView })]
        public JsonResult GetMediatorAdditionalInfo(Guid mediatorGuid)
        {
            var result = _mediatorFormService.GetMediatorAdditionalInfo(mediatorGuid);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView })]
        public JsonResult GetMediatorsForSelection()
        {
            var result = _mediatorFormService.GetMediatorsForSelection();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Carries no AllowedAction attribute, so any request that reaches the controller gets the
        /// list of required attachment types.
        /// </summary>
        public JsonResult GetRequiredAttachmentTypes()
        {
            var result = _mediatorFormService.GetRequiredFormAttachmentTypes();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView })]
        public JsonResult SaveForm(ModifyMediatorForm form)
        {
            // Saves without moving the form to another status; the status changes come from the
            // PerformActionOnForm calls in the actions below.
            var result = _mediatorFormService.SaveForm(form);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView })]
        public async Task<JsonResult> RegisterForm(ModifyMediatorForm form)
        {
            // Decided from the incoming form before SaveForm runs: a blank InternalNumber marks a
            // form being registered for the first time.
            var newForm = string.IsNullOrWhiteSpace(form.InternalNumber);
            var saveResult = _mediatorFormService.SaveForm(form);
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            // The cast requires form.GUID to hold a value once SaveForm has succeeded; a null GUID
            // throws here.
            var result = await _mediatorFormService.PerformActionOnForm(
                (Guid)form.GUID, BussinessNomenclatures.eApplicationFormActionType.Register);

            // When the result does not contain the fixed text about a missing registry case, a
            // first-time registration gets the save message prepended with an HTML line break, so
            // the user sees both. The missing-case message is returned alone.
            if (!result.Message.Contains("Не е намерена преписка в деловодната система с номер"))
            {
                if (newForm)
                {
                    result.Message = saveResult.Message + "<br>" + result.Message;
                }
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.RemoveMediatorsMinisterView, eAllowedAction.ModifyMediatorsRemoveView })]
        public async Task<JsonResult> RemoveMediator(ModifyMediatorForm form, string actionMessage)
        {
            // A reason is required before anything is saved. Without one the caller gets a
            // serialized BusinessException rather than an OperationResult.
            if (string.IsNullOrEmpty(actionMessage))
            {
                return Json(new BusinessException("Моля въведете причина за заличаване на медиатор."), JsonRequestBehavior.AllowGet);
            }

            var newForm = string.IsNullOrWhiteSpace(form.InternalNumber);
            var saveResult = _mediatorFormService.SaveForm(form);
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            // Follows the same save-then-act order as RegisterForm, but passes the Remove action
            // type and forwards the reason as the action message.
            var result = await _mediatorFormService.PerformActionOnForm(
                (Guid)form.GUID, BussinessNomenclatures.eApplicationFormActionType.Remove, actionMessage);

            // Same message merging as in RegisterForm: only first-time forms whose result lacks
            // the missing-case text get the save message in front.
            if (!result.Message.Contains("Не е намерена преписка в деловодната система с номер"))
            {
                if (newForm)
                {
                    result.Message = saveResult.Message + "<br>" + result.Message;
                }
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ModifyMediatorsJuristView })]
        public async Task<JsonResult> EmployeeApproveForm(Guid formGuid, string actionMessage)
        {
            // A plain status transition: the form is not re-saved, so any unsaved client edits are
            // ignored.
            var result = await _mediatorFormService.PerformActionOnForm(
                formGuid, BussinessNomenclatures.eApplicationFormActionType.EmployeeApproval, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ModifyMediatorsJuristView })]
        public async Task<JsonResult> EmployeeApproveRemoveMediatorForm(Guid formGuid)
        {
            var result = await _mediatorFormService.PerformActionOnForm(
                formGuid, BussinessNomenclatures.eApplicationFormActionType.EmployeeApprovalRemove);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ModifyMediatorsJuristView })]
        public async Task<JsonResult> RequestCorrectingForm(Guid formGuid, string actionMessage)
        {
            var result = await _mediatorFormService.PerformActionOnForm(
                formGuid, BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingForm, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ModifyMediatorsJuristView })]
        public async Task<JsonResult> EmployeeApproveFormWithModifications(ModifyMediatorForm form, string actionMessage)
        {
            // Order matters here. The stored revision is written before SaveFormChanges applies
            // the jurist's edits, and a failure at either step returns that result without running
            // the approval action.
            var saveResult = _mediatorFormService.SaveFormRevision(form.GUID.Value);
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            var saveFormChangesResult = _mediatorFormService.SaveFormChanges(form);
            if (saveFormChangesResult.Type != ResultType.Success)
            {
                return Json(saveFormChangesResult, JsonRequestBehavior.AllowGet);
            }

            var result = await _mediatorFormService.PerformActionOnForm(
                form.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.EmployeeApprovalWithModification, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ModifyMediatorsJuristView })]
        public async Task<JsonResult> RequestCorrectingFormWithModifications(ModifyMediatorForm form, string actionMessage)
        {
            // Same three-step order as the approval variant, ending in the correction request with
            // modification instead of an approval.
            var saveResult = _mediatorFormService.SaveFormRevision(form.GUID.Value);
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            var saveFormChangesResult = _mediatorFormService.SaveFormChanges(form);
            if (saveFormChangesResult.Type != ResultType.Success)
            {
                return Json(saveFormChangesResult, JsonRequestBehavior.AllowGet);
            }

            var result = await _mediatorFormService.PerformActionOnForm(
                form.GUID.Value,
                BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingFormWithModification, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView })]
        public async Task<JsonResult> CreateCorrectingForm(Guid formGuid)
        {
            // Starts a correcting form from the given form; the resulting form details come back
            // in the service result.
            var result = await _mediatorFormService.PerformActionOnForm(
                formGuid, BussinessNomenclatures.eApplicationFormActionType.CreateCorrectingForm);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ModifyMediatorsMinisterView })]
        public async Task<JsonResult> MinisterApproveForm(Guid formGuid, string actionMessage)
        {
            // Minister-level approval and the removal and rejection actions below are thin
            // wrappers that forward the reason text to PerformActionOnForm.
            var result = await _mediatorFormService.PerformActionOnForm(
                   formGuid, BussinessNomenclatures.eApplicationFormActionType.MinisterApproval, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ModifyMediatorsMinisterView })]
        public async Task<JsonResult> MinisterApproveRemovalForm(Guid formGuid, string actionMessage)
        {
            var result = await _mediatorFormService.PerformActionOnForm(
                   formGuid, BussinessNomenclatures.eApplicationFormActionType.MinisterApprovalRemove, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ModifyMediatorsMinisterView })]
        public async Task<JsonResult> MinisterRejectForm(Guid formGuid, string actionMessage)
        {
            var result = await _mediatorFormService.PerformActionOnForm(
              formGuid, BussinessNomenclatures.eApplicationFormActionType.MinisterRejection, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ModifyMediatorsExecutorView })]
        public async Task<JsonResult> ExecuteForm(Guid formGuid)
        {
            // Execution is limited to holders of the executor action; ExecuteRemoveForm below does
            // the same for removal forms.
            var result = await _mediatorFormService.PerformActionOnForm(
                formGuid, BussinessNomenclatures.eApplicationFormActionType.Execution);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ModifyMediatorsExecutorView })]
        public async Task<JsonResult> ExecuteRemoveForm(Guid formGuid)
        {
            var result = await _mediatorFormService.PerformActionOnForm(
                formGuid, BussinessNomenclatures.eApplicationFormActionType.ExecuteRemoving);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView })]
        public JsonResult GetApplicationFormLog(Guid id)
        {
            // Returns the form's action history for the given id, with no ownership check beyond
            // the attribute.
            var result = _mediatorFormService.GetApplicationFormLog(id);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView })]
        public ActionResult PrintForm(Guid id)
        {
            // Lets in the applicant or a user holding one of the three staff actions. Anyone else
            // gets 403 before the printable data is built.
            if (!CanAccessForm(_mediatorFormService, _userManagementService, id, eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }

            var result = _mediatorFormService.PrintForm(id);

            // Renders the action's default view with the print model; ResultData is used whatever
            // the result type is.
            return View(result.ResultData);
        }

        [HttpGet]
        [AllowedAction(new eAllowedAction[] { eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView })]
        public FileResult GenerateDocument(Guid docGuid, Guid formGuid)
        {
            // Builds the requested document for the form and streams it back with the MIME type
            // and file name the service supplies.
            var docResult = _mediatorFormService.GenerateDocument(docGuid, formGuid);

            return File(docResult.Content, docResult.MimeType, docResult.FileName);
        }

        /// <summary>
        /// Carries no AllowedAction attribute and returns the published content entry for this
        /// public service.
        /// </summary>
        public JsonResult GetApplicationInformation()
        {
            var result = _contentManagementService.GetPublicServiceContent(
                BussinessNomenclatures.eContentManagementService.ModifyMediator);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(new eAllowedAction[] { eAllowedAction.ApplicantModifyMediatorForm, eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView })]
        public async Task<JsonResult> CancelProcedure(Guid formGuid, string actionMessage)
        {
            // Applies the same owner-or-staff check as PrintForm, but answers with a JSON error
            // result instead of an HTTP status.
            if (!CanAccessForm(_mediatorFormService, _userManagementService, formGuid, eAllowedAction.ModifyMediatorsEmployeeView, eAllowedAction.ModifyMediatorsJuristView, eAllowedAction.ModifyMediatorsMinisterView))
            {
                return Json(OperationResult<RegisterMediatorForm>.Error(
                    "Нямате права да достъпвате това завление", null), JsonRequestBehavior.AllowGet);
            }

            // The cancellation goes through its own service method rather than
            // PerformActionOnForm, and the reason text is passed along with it.
            var result = await _mediatorFormService.CancelProcedure(formGuid, actionMessage);

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
