/*
 * Serves the web endpoints for a form that asks to change a training organization's data. It
 * covers the views, JSON reads, saving and registration, and a review workflow of approval,
 * correction requests, minister decisions, execution and cancellation. Nearly every action hands
 * off to the injected form service and returns its result as JSON allowed over GET, and most
 * workflow steps are one PerformActionOnForm call with a different action type. Access is filtered
 * by AllowedAction attributes and, for several reads, by comparing the form's applicant with the
 * current user. A signature login path checks a SAML response and then signs in an existing user
 * or creates a new one.
 */
using MediationPortal.Services.Helpers;
using static MediationPortal.Services.Helpers.BussinessNomenclatures;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.PrintModels;
using MediationPortal.Services.REGIXServices.Interfaces;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.App_Start;
using MediationPortal.Web.Helpers.ActionFilters;
using MediationPortal.Web.Models;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Xml;
using Microsoft.AspNet.Identity.Owin;
using System.Linq;
using MediationPortal.Web.Controllers;
using Microsoft.AspNet.Identity;
using System.Security.Claims;
using System.Web;
using MediationPortal.Services.Helpers;
using System.IO;
using MediationPortal.Services.Services;
using AppContext = MediationPortal.Services.Helpers.CustomAppContext;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace MediationPortal.Web.Areas.FormFiling.Controllers
{
    public class ModifyTrainingOrganizationController : BaseController
    {
        #region Fields

        /// <summary>
        /// Set only by the identity-manager constructor; while null, the matching property resolves
        /// the manager from the request's OWIN context instead.
        /// </summary>
        private ApplicationSignInManager _signInManager;
        private ApplicationUserManager _userManager;
        private ApplicationRoleManager _roleManager;

        /// <summary>
        /// Set only by the service constructor; the other two constructors leave these null, so
        /// every action that calls a service needs an instance built through that constructor.
        /// </summary>
        private readonly IModifyTrainingOrganizationFormService _modifyTrainingOrganizationFormService;
        private readonly IUserManagementService _userManagementService;
        private readonly IContentManagementService _contentManagementService;
        private readonly IREGIXService _rEGIXService;
        private readonly IAuthenticationService _authenticationService;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every field null, so managers come from the OWIN context and services stay unset.
        /// </summary>
        public ModifyTrainingOrganizationController()
        {
        }

        public ModifyTrainingOrganizationController(ApplicationUserManager userManager,
            ApplicationSignInManager signInManager, ApplicationRoleManager roleManager)
        {
            UserManager = userManager;
            SignInManager = signInManager;
            RoleManager = roleManager;
        }

        public ModifyTrainingOrganizationController(IModifyTrainingOrganizationFormService modifyTrainingOrganizationFormService,
            IUserManagementService userManagementService,
            IContentManagementService contentManagementService,
            IREGIXService rEGIXService,
            IAuthenticationService authenticationService)
        {
            this._modifyTrainingOrganizationFormService = modifyTrainingOrganizationFormService;
            this._userManagementService = userManagementService;
            this._contentManagementService = contentManagementService;
            this._rEGIXService = rEGIXService;
            this._authenticationService = authenticationService;
        }

        #endregion

        #region Properties

        public ApplicationRoleManager RoleManager
        {
            get
            {
                // A manager injected through the constructor takes precedence; otherwise each get
                // fetches it again from the current request's OWIN context, which needs a live
                // HttpContext.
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

        #endregion

        #region Form Actions

        [HttpGet]
        public ActionResult Create()
        {
            // Create, Preview and Edit all render this same view name; only the access checks
            // before it differ.
            return View("ModificationForm");
        }

        [HttpPost]
        public ActionResult Create(string SAMLResponse, string RelayState)
        {
            // On a successful signature login, redirects to the GET Create with
            // organizationTypeValue=1 as a route value, which becomes a query string because the
            // GET action takes no parameters; any failure shows the shared error view.
            if (LoginWithSignitureResponse(SAMLResponse, RelayState, null))
            {
                return RedirectToAction("Create", new { organizationTypeValue = "1" });
            }

            return View("~/Views/Home/Error.cshtml");
        }

        [AllowAnonymous]
        [HttpPost]
        public bool LoginWithSignitureResponse( string SAMLResponse, string RelayState, string returnUrl)
        {
            try
            {
                var samlResponseXml = new XmlDocument();
                // With no resolver, LoadXml does not fetch external resources that the decoded
                // document refers to.
                samlResponseXml.XmlResolver = null;
                string Base64Result;

                // The decoded string is used twice, once loaded for the signature check and once
                // deserialized into typed objects, so both read the same text.
                Base64Result = _authenticationService.Base64Decode(SAMLResponse);

                samlResponseXml.LoadXml(Base64Result);

                // Only a document whose ds:Signature validates against the configured public
                // certificate goes further; any other document falls through and returns false.
                if (_authenticationService.ValidateXml(samlResponseXml, _authenticationService.GetPublicCertificate(), "ds:Signature"))
                {
                    var xmlHelper = new XMLHelper();
                    var SAMLResponseObj = xmlHelper.DeserializeXML<ResponseType>(Base64Result);
                    // The first item of the response is taken as the assertion and sent back
                    // through serialization to get a typed Assertion object; an empty Items list
                    // leaves it null and the next step throws into the catch.
                    var assertionItem = SAMLResponseObj.Items.FirstOrDefault();
                    var assertion = xmlHelper.DeserializeXML<Assertion>(xmlHelper.SerializeToXMLNamespase(assertionItem));

                    // Reads by position: the first attribute statement gives the full name, the
                    // second gives the email, and the subject NameID gives the egn; fewer than two
                    // attributes throws and ends in false.
                    var CurrentNames = assertion.AttributeStatement[0].AttributeValue.ToString();
                    var email = assertion.AttributeStatement[1].AttributeValue.ToString();
                    var egn = assertion.Subject.NameID.Value.ToString();

                    // Name split examples: "A B C" gives first A, middle B and last C; "A C" gives
                    // first A, an empty middle and last C; "A" gives A as both first and last; "A
                    // B C D" gives last C, and D is dropped.
                    string[] names = CurrentNames.Split(' ');

                    var first = names[0];
                    var middle = names.Length > 2 ? names[1] : string.Empty;
                    var last = names.Length > 2 ? names[2] : names[names.Length - 1];

                    string Message = SAMLResponseObj.Status.StatusMessage + " ---> " + assertion.AttributeStatement.FirstOrDefault().AttributeValue.ToString();

                    // A user matched by egn wins; the email lookup only looks at users whose EGN
                    // is null or empty, so it finds accounts that have no egn yet.
                    var user = UserManager.Users.Where(x => x.EGN == egn).FirstOrDefault();
                    var userWithEmail = UserManager.Users.Where(x => x.Email == email && (x.EGN == null || x.EGN == "")).FirstOrDefault();

                    if (user != null)
                    {
                        // Signs in with a new ApplicationUser that carries only the stored Id and
                        // the egn as UserName, not the stored entity.
                        SignInManager.SignIn(new ApplicationUser { Id = user.Id, UserName = egn }, isPersistent: false, rememberBrowser: false);
                        return true;
                    }
                    else if (userWithEmail != null)
                    {
                        // The matched email account is signed in under its own Id, with the egn as
                        // UserName.
                        SignInManager.SignIn(new ApplicationUser { Id = userWithEmail.Id, UserName = egn }, isPersistent: false, rememberBrowser: false);
                        return true;
                    }
                    else
                    {
                        // A user found by neither lookup is created with the egn as both UserName
                        // and EGN and marked as a signature login.
                        user = new ApplicationUser
                        {
                            UserName = egn,
                            Email = email,
                            FirstName = first,
                            MiddleName = middle,
                            LastName = last,
                            EGN = egn,
                            IsSignatureLogin = true
                        };

                        // The password is a random GUID; if creation does not succeed, execution
                        // falls through to return false.
                        var result = UserManager.Create(user, Guid.NewGuid().ToString());
                        if (result.Succeeded)
                        {
                            //remove from all roles and set 'потребител'
                            UserManager.RemoveFromRoles(user.Id, UserManager.GetRoles(user.Id).ToArray());
                            UserManager.AddToRole(user.Id, "Потребител");

                            // Here the full newly created user object is signed in, unlike the two
                            // branches above.
                            SignInManager.SignIn(user, isPersistent: false, rememberBrowser: false);
                            return true;
                        }
                    }
                }

                // Reached when the signature check fails or user creation does not succeed.
                return false;
            }
            catch (Exception)
            {
                // Any exception, such as bad base64, malformed XML, missing attributes or an index
                // out of range, comes back as false, and the POST Create then shows the error
                // view.
                return false;
            }
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert,
          eAllowedAction.FormDeputyMinister, eAllowedAction.AdministrationModeratorRead)]
        public ActionResult Preview(Guid id)
        {
            return View("ModificationForm");
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert,
           eAllowedAction.FormDeputyMinister, eAllowedAction.AdministrationModeratorRead)]
        public JsonResult GetOrganizationsForSelection()
        {
            var result = _modifyTrainingOrganizationFormService.GetOrganizationsForSelection();

            // AllowGet lets the client fetch this JSON with a plain GET; the same pattern is used
            // by every JSON action below.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetRequiredAttachmentTypes()
        {
            var result = _modifyTrainingOrganizationFormService.GetRequiredFormAttachmentTypes();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert,
          eAllowedAction.FormDeputyMinister, eAllowedAction.AdministrationModeratorRead)]
        public JsonResult GetApplicationFormLog(Guid id)
        {
            var result = _modifyTrainingOrganizationFormService.GetApplicationFormLog(id);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert,
         eAllowedAction.FormDeputyMinister, eAllowedAction.AdministrationModeratorRead)]
        public JsonResult GetOrganizationData(Guid id)
        {
            var result = _modifyTrainingOrganizationFormService.GetOrganizationCurrentData(id);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert,
         eAllowedAction.FormDeputyMinister, eAllowedAction.AdministrationModeratorRead)]
        public JsonResult GetOrganizationAdditionalInfo(Guid organizationGuid)
        {
            var result = _modifyTrainingOrganizationFormService.GetOrganizationAdditionalInfo(organizationGuid);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing)]
        public JsonResult SaveForm(ModifyOrganizationForm form)
        {
            var result = _modifyTrainingOrganizationFormService.SaveForm(form);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing)]
        public async Task<JsonResult> RegisterForm(ModifyOrganizationForm form)
        {
            // Read before saving so it reflects the form as posted: a blank internal number marks
            // the form as new.
            bool newForm = string.IsNullOrWhiteSpace(form.InternalNumber);

            // Registration always saves first; a save that is not Success returns its own result
            // and registration is not attempted.
            var saveResult = _modifyTrainingOrganizationFormService.SaveForm(form);

            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            // form.GUID must have a value here, because .Value throws on null.
            var result = await _modifyTrainingOrganizationFormService.PerformActionOnForm(form.GUID.Value, eApplicationFormActionType.Register);

            // For a new form, the save message is put in front of the registration message, joined
            // by <br>, unless the registration message contains that fixed phrase, in which case
            // only the registration message is returned.
            if (!result.Message.Contains("Не е намерена преписка в деловодната система с номер"))
            {
                if (newForm)
                {
                    result.Message = saveResult.Message + "<br>" + result.Message;
                }
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert,
          eAllowedAction.FormDeputyMinister, eAllowedAction.AdministrationModeratorRead)]
        public JsonResult GetFormData(Guid id)
        {
            var result = _modifyTrainingOrganizationFormService.GetForm(id);

            // Reviewers holding FormExpertProceccing or AdministrationModeratorRead count as
            // admins and may read forms belonging to other applicants.
            var AllowedActions = _userManagementService.GetUserAllowedActions(AppContext.Current.UserId);
            bool IsAdmin = AllowedActions.Contains(eAllowedAction.FormExpertProceccing) ||
               AllowedActions.Contains(eAllowedAction.AdministrationModeratorRead);

            // A caller who is neither the applicant nor an admin gets an error OperationResult in
            // place of the form data.
            if (result.ResultData.ApplicantUserId != AppContext.Current.UserId && !IsAdmin)
            {
                return Json(OperationResult<ModifyOrganizationForm>.Error("Нямате права да достъпвате това завление", null), JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert,
          eAllowedAction.FormDeputyMinister)]
        public JsonResult GetFormRevision(Guid id)
        {
            var result = _modifyTrainingOrganizationFormService.GetFormRevision(id);

            // Unlike GetFormData, revisions are opened to non-owners only through
            // FormFillingAdministration.
            if (result.ResultData.ApplicantUserId != AppContext.Current.UserId && !_userManagementService.GetUserAllowedActions(AppContext.Current.UserId).Contains(eAllowedAction.FormFillingAdministration))
            {
                return Json(OperationResult<ModifyOrganizationForm>.Error("Нямате права да достъпвате това завление", null), JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormDomainExpert)]
        public async Task<JsonResult> EmployeeApproveForm(Guid formGuid, string actionMessage)
        {
            // Domain-expert approval: the service receives the Guid, the action type and the
            // reviewer's message, and its result is returned unchanged.
            var approveResult = await _modifyTrainingOrganizationFormService.PerformActionOnForm(formGuid, eApplicationFormActionType.EmployeeApproval, actionMessage);

            return Json(approveResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormDomainExpert)]
        public async Task<JsonResult> RequestCorrectingForm(Guid formGuid, string actionMessage)
        {
            // Same call shape as approval, but the action type asks the applicant for corrections.
            var approveResult = await _modifyTrainingOrganizationFormService.PerformActionOnForm(formGuid, eApplicationFormActionType.RequestCorrectingForm, actionMessage);

            return Json(approveResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormDomainExpert)]
        public async Task<JsonResult> EmployeeApproveFormWithModifications(ModifyOrganizationForm form, string actionMessage)
        {
            // The order matters: a revision of the stored form is saved before the posted changes
            // overwrite it, then the approval action runs. The first step that is not Success
            // returns that step's result, so a failed SaveFormChanges leaves the revision saved
            // but the approval not performed.
            var revisionResult = _modifyTrainingOrganizationFormService.SaveFormRevision(form.GUID.Value);
            if (revisionResult.Type != ResultType.Success)
            {
                return Json(revisionResult, JsonRequestBehavior.AllowGet);
            }

            var saveResult = _modifyTrainingOrganizationFormService.SaveFormChanges(form);
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            var approveResult = await _modifyTrainingOrganizationFormService.PerformActionOnForm(form.GUID.Value, eApplicationFormActionType.EmployeeApprovalWithModification, actionMessage);

            return Json(approveResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormDomainExpert)]
        public async Task<JsonResult> RequestCorrectingFormWithModifications(ModifyOrganizationForm form, string actionMessage)
        {
            // The same three-step sequence as approval with modifications, ending in a correction
            // request that carries the reviewer's changes.
            var revisionResult = _modifyTrainingOrganizationFormService.SaveFormRevision(form.GUID.Value);
            if (revisionResult.Type != ResultType.Success)
            {
                return Json(revisionResult, JsonRequestBehavior.AllowGet);
            }

            var saveResult = _modifyTrainingOrganizationFormService.SaveFormChanges(form);
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            var approveResult = await _modifyTrainingOrganizationFormService.PerformActionOnForm(form.GUID.Value, eApplicationFormActionType.RequestCorrectingFormWithModification, actionMessage);

            return Json(approveResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing)]
        public async Task<JsonResult> CreateCorrectingForm(Guid formGuid)
        {
            // Starts a correcting form for the given form through the workflow action; the service
            // decides whether that is allowed.
            var result = await _modifyTrainingOrganizationFormService.PerformActionOnForm(formGuid, eApplicationFormActionType.CreateCorrectingForm);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing)]
        public ActionResult Edit(Guid id)
        {
            var modelResult = _modifyTrainingOrganizationFormService.GetForm(id);

            // Only a form loaded successfully, belonging to the current user and still in Draft,
            // stays in edit mode; any other loaded form is sent to Preview. A failed load still
            // renders the view.
            if (modelResult.Type == ResultType.Success)
            {
                if (modelResult.ResultData.ApplicantUserId != AppContext.Current.UserId ||
                    modelResult.ResultData.FormStatusGUID != eApplicationFormStatus.Draft)
                {
                    return RedirectToAction("Preview", new { id = id });
                }
            }

            return View("ModificationForm");
        }

        [AllowedAction(eAllowedAction.FormDeputyMinister)]
        public async Task<JsonResult> MinisterApproveForm(Guid formGuid, string actionMessage)
        {
            // Minister approval and rejection below differ only in the action type passed to the
            // service.
            var approveResult = await _modifyTrainingOrganizationFormService.PerformActionOnForm(formGuid, eApplicationFormActionType.MinisterApproval, actionMessage);

            return Json(approveResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormDeputyMinister)]
        public async Task<JsonResult> MinisterRejectForm(Guid formGuid, string actionMessage)
        {
            var approveResult = await _modifyTrainingOrganizationFormService.PerformActionOnForm(formGuid, eApplicationFormActionType.MinisterRejection, actionMessage);

            return Json(approveResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormExecution)]
        public async Task<JsonResult> ExecuteForm(Guid formGuid)
        {
            // Execution takes no message; only callers with FormExecution reach it.
            var approveResult = await _modifyTrainingOrganizationFormService.PerformActionOnForm(formGuid, eApplicationFormActionType.Execution);

            return Json(approveResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert,
          eAllowedAction.FormDeputyMinister)]
        public ActionResult PrintForm(Guid id)
        {
            // The base-controller check receives the form id and the three review actions; a false
            // result gives HTTP 403 instead of the print view.
            if (!CanAccessForm(_modifyTrainingOrganizationFormService, _userManagementService, id, eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert, eAllowedAction.FormDeputyMinister))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }

            var model = _modifyTrainingOrganizationFormService.PrintForm(id);

            // The view is rendered with the service's ResultData, whatever the result type.
            return View(model.ResultData);
        }

        [AllowedAction(eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert,
        eAllowedAction.FormDeputyMinister)]
        [HttpGet]
        public FileResult GenerateDocument(Guid docGuid, Guid formGuid)
        {
            // The service builds the file for the given document and form; its content, MIME type
            // and name go directly into the download response.
            FileVM fileModel = _modifyTrainingOrganizationFormService.GenerateDocument(docGuid, formGuid);

            return File(fileModel.Content, fileModel.MimeType, fileModel.FileName);
        }

        public JsonResult GetApplicationInformation()
        {
            // Returns the public-service content stored under the ModifyTrainingOrganization key.
            var result = _contentManagementService.GetPublicServiceContent(eContentManagementService.ModifyTrainingOrganization);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetStateOfPlayRequest(string Eik)
        {
            // Eik is passed to the REGIX service exactly as received; GetActualState below does
            // the same with the actual-state request.
            var result = _rEGIXService.SendStateOfPlayRequest(Eik);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetActualState(string Eik)
        {
            var result = _rEGIXService.SendActualStateRequest(Eik);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.FormFillingProceccing, eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert,
          eAllowedAction.FormDeputyMinister)]
        public async Task<JsonResult> CancelProcedure(Guid formGuid, string actionMessage)
        {
            // The same access check as PrintForm, but a denial comes back as a JSON error result
            // rather than a status code.
            if (!CanAccessForm(_modifyTrainingOrganizationFormService, _userManagementService, formGuid, eAllowedAction.FormExpertProceccing, eAllowedAction.FormDomainExpert, eAllowedAction.FormDeputyMinister))
            {
                return Json(OperationResult<ModifyOrganizationForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }

            // Cancellation goes through its own service method instead of PerformActionOnForm, and
            // the message is passed along with it.
            var result = await _modifyTrainingOrganizationFormService.CancelProcedure(formGuid, actionMessage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
