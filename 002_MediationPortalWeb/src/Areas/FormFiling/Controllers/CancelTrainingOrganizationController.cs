/*
 * Serves the pages and JSON endpoints for an application form that cancels a training
 * organization, from filing and registration through employee and minister decisions to execution
 * and cancellation. Form operations go to ICancelTrainingOrganizationService, and each JSON action
 * wraps the service's result in a JsonResult that GET requests may read. The posted Create action
 * signs the caller in from a signed SAML response: it checks the XML signature, reads the name,
 * email and EGN from the assertion, and then signs in an existing user or creates a new one. The
 * identity managers come either from a constructor or from the current request's OWIN context.
 * Access is declared per action with AllowedAction attributes, and GetFormData, PrintForm and
 * CancelProcedure add checks for the individual form.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.App_Start;
using MediationPortal.Web.Helpers;
using MediationPortal.Web.Helpers.ActionFilters;
using MediationPortal.Web.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using static MediationPortal.Services.Helpers.BussinessNomenclatures;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.AspNet.Identity.EntityFramework;
using MediationPortal.Services.REGIXServices.Interfaces;
using MediationPortal.Web.Controllers;

namespace MediationPortal.Web.Areas.FormFiling.Controllers
{
    public class CancelTrainingOrganizationController : BaseController
    {
        #region Fields

        /// <summary>
        /// These manager fields stay null unless the three-parameter constructor sets them. While
        /// null, the matching properties resolve the managers from the request's OWIN context.
        /// </summary>
        private ApplicationSignInManager _signInManager;
        private ApplicationUserManager _userManager;
        private ApplicationRoleManager _roleManager;
        /// <summary>
        /// The service fields are assigned only by the five-parameter constructor. Under the other
        /// two constructors they stay null, so every action that reaches a service needs an
        /// instance built through that constructor.
        /// </summary>
        private readonly ICancelTrainingOrganizationService _cancelTrainingOrganizationService;
        private readonly IUserManagementService _userManagementService;
        private readonly IContentManagementService _contentManagementService;
        private readonly IREGIXService _rEGIXService;
        private readonly IAuthenticationService _authenticationService;
        #endregion

        #region Constructors

        /// <summary>
        /// Sets nothing. The managers are then resolved from OWIN on each access, and the service
        /// fields remain null.
        /// </summary>
        public CancelTrainingOrganizationController() { }

        /// <summary>
        /// The chained this() call adds nothing. This overload fills only the identity managers and
        /// leaves the services unset.
        /// </summary>
        public CancelTrainingOrganizationController(ApplicationUserManager userManager,
            ApplicationSignInManager signInManager,
           ApplicationRoleManager roleManager) : this()
        {
            UserManager = userManager;
            SignInManager = signInManager;
            this.RoleManager = roleManager;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="userManagementService">IUserManagementService</param>
        /// <param name="cancelTrainingOrganizationService">ICancelTrainingOrganizationService</param>
        public CancelTrainingOrganizationController(
            IUserManagementService userManagementService,
            ICancelTrainingOrganizationService cancelTrainingOrganizationService,
            IContentManagementService contentManagementService,
            IREGIXService rEGIXService,
            IAuthenticationService authenticationService)
        {
            _cancelTrainingOrganizationService = cancelTrainingOrganizationService;
            _userManagementService = userManagementService;
            _contentManagementService = contentManagementService;
            _rEGIXService = rEGIXService;
            _authenticationService = authenticationService;
        }
        #endregion

        #region Public
        public ApplicationRoleManager RoleManager
        {
            get
            {
                // If a manager was set explicitly, that instance is used. Otherwise each read
                // fetches the per-request instance from the OWIN context of the current
                // HttpContext again, without caching it in the field.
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
                // Works like RoleManager: the injected instance if one was set, otherwise the
                // per-request one from OWIN.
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
                // Uses the GetUserManager extension to resolve the per-request manager when none
                // was injected.
                return _userManager ?? HttpContext.GetOwinContext().GetUserManager<ApplicationUserManager>();
            }
            private set
            {
                _userManager = value;
            }
        }

        /// <summary>
        /// Renders the shared CancellationForm view, which Create, Edit and Preview all use.
        /// </summary>
        [HttpGet]
        public ActionResult Create()
        {
            return View("CancellationForm");
        }

        /// <summary>
        /// Receives the posted SAML response and relay state. On a successful sign-in it redirects
        /// to the GET Create action with a Login=1 route value; any failure shows the shared error
        /// view.
        /// </summary>
        [HttpPost]
        public ActionResult Create(string SAMLResponse, string RelayState)
        {
            var loginSuccessIittial = LoginWithSignitureResponse(SAMLResponse, RelayState);
            if (loginSuccessIittial)
            {
                return RedirectToAction("Create",new { Login = "1" });
            }
            else
            {
                return View("~/Views/Home/Error.cshtml");

            }

        }


        /// <summary>
        /// Returns true only after a user has been signed in. Every exception along the way, such
        /// as bad Base64, malformed XML, a missing assertion or missing attributes, is caught and
        /// turned into false. The returnUrl parameter is not read.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public bool LoginWithSignitureResponse(string SAMLResponse, string RelayState, string returnUrl = null)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With a null resolver, LoadXml does not fetch external entities or DTD references
                // named in the incoming XML.
                doc.XmlResolver = null;
                var decode = _authenticationService.Base64Decode(SAMLResponse);


                doc.LoadXml(decode);

                // The signature element named "ds:Signature" is checked against the certificate
                // that the authentication service supplies. Nothing from the assertion is read or
                // trusted unless this check passes.
                var isSuccessCertificateCheck = _authenticationService.ValidateXml(doc, _authenticationService.GetPublicCertificate(), "ds:Signature");


                if (isSuccessCertificateCheck)
                {
                    var result = new XMLHelper().DeserializeXML<ResponseType>(decode);

                    // Takes the first entry of the response's Items as the assertion. It then
                    // serializes that entry back to XML and deserializes it as Assertion, which
                    // gives typed access to its attribute statements and subject.
                    var resultAssertionToSO = ((object[])result.Items).FirstOrDefault();
                    var responseAssertionToSODeserialized = new XMLHelper().DeserializeXML<Assertion>(new XMLHelper().SerializeToXMLNamespase(resultAssertionToSO, null));
                    // Depends on attribute order: position 0 holds the full name and position 1
                    // the email. The subject's NameID holds the EGN, which becomes the lookup key
                    // and the user name.
                    var fullName = responseAssertionToSODeserialized.AttributeStatement[0].AttributeValue.ToString();
                    var email = responseAssertionToSODeserialized.AttributeStatement[1].AttributeValue.ToString();
                    var egn = responseAssertionToSODeserialized.Subject.NameID.Value.ToString();

                    // The name is split on single spaces. "Ann Marie Smith" gives first Ann,
                    // middle Marie, last Smith. "Ann Smith" gives first Ann, no middle name, last
                    // Smith. A single word "Ann" becomes both first and last name. With four
                    // words, the fourth is dropped.
                    var fullNameArray = fullName.Split(' ');

                    var firstName = fullNameArray[0];
                    var middleName = fullNameArray.Length > 2 ? fullNameArray[1] : string.Empty;
                    var lastName = fullNameArray.Length > 2 ? fullNameArray[2] : fullNameArray[fullNameArray.Length - 1];

                    // An EGN match takes priority. An email match is used only for accounts that
                    // have no EGN, so an account with the same email but a different EGN is never
                    // signed into.
                    var currUser = UserManager.Users.Where(x => x.EGN == egn).FirstOrDefault();

                    var checkEmailAdress = UserManager.Users.Where(x => x.Email == email && (x.EGN == null || x.EGN == "")).FirstOrDefault();

                    if (currUser != null)
                    {
                        // Signs in with a new ApplicationUser that carries only the stored Id and
                        // the EGN as user name, not the loaded entity.
                        SignInManager.SignIn(new ApplicationUser() { Id = currUser.Id, UserName = egn }, isPersistent: false, rememberBrowser: false);
                        return true;
                    }
                    else if (checkEmailAdress != null)
                    {
                        // The email-matched account is signed in under its own Id, with the EGN as
                        // the user name. The stored account's EGN is not written here.
                        SignInManager.SignIn(new ApplicationUser() { Id = checkEmailAdress.Id, UserName = egn }, isPersistent: false, rememberBrowser: false);
                        return true;
                    }
                    else
                    {
                        // No account matched, so a new one is built from the assertion data and
                        // flagged as a signature login.
                        var newUser = new ApplicationUser()
                        {
                            UserName = egn,
                            Email = email,
                            FirstName = firstName,
                            MiddleName = middleName,
                            LastName = lastName,
                            EGN = egn,
                            IsSignatureLogin = true
                        };
                         
                        // The password is a random GUID that is not kept anywhere, so later logins
                        // to this account go through the signature flow. If creation fails, the
                        // method falls through to return false.
                        var result2 =  UserManager.Create(newUser, Guid.NewGuid().ToString());
                        if (result2.Succeeded)
                        {
                            // Removes any roles assigned during creation, so the new user ends up
                            // with only the "Потребител" role before being signed in.
                            UserManager.RemoveFromRoles(newUser.Id, UserManager.GetRoles(newUser.Id).ToArray());
                            UserManager.AddToRole(newUser.Id, "Потребител");
                            SignInManager.SignIn(newUser, isPersistent: false, rememberBrowser: false);
                            return true;
                        }

                    }


                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }

        }


        /// <summary>
        /// Renders the shared form view. The id parameter is not read on the server in this action.
        /// </summary>
        [AllowedAction(eAllowedAction.Create, eAllowedAction.CancelTrainingOrganizationEdit, eAllowedAction.CancelTrainingOrganizationProcess, eAllowedAction.CancelTrainingOrganizationProcessing, eAllowedAction.AuditForCancelTrainingOrganization)]
        public ActionResult Preview(Guid id)
        {
            return View("CancellationForm");
        }

        /// <summary>
        /// Метод за запълване на страницата
        /// </summary>
        [AllowedAction(eAllowedAction.Create, eAllowedAction.CancelTrainingOrganizationEdit)]
        public ActionResult Edit(Guid id)
        {
            var formResult = _cancelTrainingOrganizationService.GetForm(id);
            // Redirects to Preview unless the current user is the applicant and the form is still
            // in Draft status. If GetForm does not succeed, the edit view is rendered anyway.
            if (formResult.Type == ResultType.Success && !(formResult.ResultData.ApplicantUserId == CustomAppContext.Current.UserId && formResult.ResultData.FormStatusGUID == BussinessNomenclatures.eApplicationFormStatus.Draft))
            {
                return RedirectToAction("Preview", new { id = id });
            }
            return View("CancellationForm");
        }

        /// <summary>
        /// Метод за запълване на формата
        /// </summary>
        [AllowedAction(eAllowedAction.Create, eAllowedAction.CancelTrainingOrganizationEdit, eAllowedAction.CancelTrainingOrganizationProcess, eAllowedAction.CancelTrainingOrganizationProcessing, eAllowedAction.AuditForCancelTrainingOrganization)]
        public JsonResult GetFormData(Guid id)
        {
            var formResult = _cancelTrainingOrganizationService.GetForm(id);
            var userRoles = _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId);
            // A user counts as executive when they hold the edit or the audit action for this form
            // type.
            var isExecutive = userRoles.Contains(eAllowedAction.CancelTrainingOrganizationEdit) || userRoles.Contains(eAllowedAction.AuditForCancelTrainingOrganization);
            // Access goes to the form's applicant or to an executive user. Anyone else gets an
            // error OperationResult instead of the form data.
            var hasAccessToGetForm = formResult.ResultData.ApplicantUserId == CustomAppContext.Current.UserId || isExecutive;
            if (!hasAccessToGetForm)
            {
                return Json(OperationResult<CancelOrganizationForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }

            return Json(formResult, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Метод за взимане на допълнителна информация за организация
        /// </summary>
        [AllowedAction(eAllowedAction.ActionForChangePeStatusProcess, eAllowedAction.ActionForChangePeStatusProcessView, eAllowedAction.EntryNoticeCreate, eAllowedAction.EntryNoticeProcess, eAllowedAction.AuditForCancelTrainingOrganization)]
        public JsonResult GetOrganizationAdditionalInfo(Guid organizationGuid)
        {
            // Returns the service's additional-information result for the organization unchanged.
            var getOrgResult = _cancelTrainingOrganizationService.GetOrganizationAdditionalInfo(organizationGuid);
            return Json(getOrgResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// метод за взимане на списък с организации
        /// </summary>
        [AllowedAction(eAllowedAction.Create, eAllowedAction.CancelTrainingOrganizationEdit, eAllowedAction.CancelTrainingOrganizationProcess, eAllowedAction.CancelTrainingOrganizationProcessing, eAllowedAction.AuditForCancelTrainingOrganization)]
        public JsonResult GetOrganizationsForSelection()
        {
            // Returns the service's list of organizations as-is, for use in the selection control.
            var organizationsResult = _cancelTrainingOrganizationService.GetOrganizationsForSelection();

            return Json(organizationsResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// метод за взимане актуалните данни на избрана организация
        /// </summary>
        [AllowedAction(eAllowedAction.Create, eAllowedAction.CancelTrainingOrganizationEdit, eAllowedAction.CancelTrainingOrganizationProcess, eAllowedAction.CancelTrainingOrganizationProcessing, eAllowedAction.AuditForCancelTrainingOrganization)]
        public JsonResult GetOrganizationData(Guid id)
        {
            // Forwards the organization id and returns the current data the service reports for
            // it.
            var getOrganizationResult = _cancelTrainingOrganizationService.GetOrganizationCurrentData(id);
            return Json(getOrganizationResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Метод за взимане на деловодния дневник на заявлението
        /// </summary>
        [AllowedAction(eAllowedAction.Create, eAllowedAction.CancelTrainingOrganizationEdit, eAllowedAction.CancelTrainingOrganizationProcess, eAllowedAction.CancelTrainingOrganizationProcessing, eAllowedAction.AuditForCancelTrainingOrganization)]
        public JsonResult GetApplicationFormLog(Guid id)
        {
            // Returns the form's filing log exactly as the service builds it.
            var applicationLogResult = _cancelTrainingOrganizationService.GetApplicationFormLog(id);

            return Json(applicationLogResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Unlike the actions around it, this one carries no AllowedAction attribute. It returns
        /// the attachment types that the service marks as required.
        /// </summary>
        public JsonResult GetRequiredAttachmentTypes()
        {
            var applicationLogResult = _cancelTrainingOrganizationService.GetRequiredFormAttachmentTypes();
            return Json(applicationLogResult, JsonRequestBehavior.AllowGet);
        }
        
        [AllowedAction(eAllowedAction.Create, eAllowedAction.CancelTrainingOrganizationEdit)]
        public JsonResult SaveForm(CancelOrganizationForm form)
        {
            // Saves the form without registering it, and returns the service's result whether it
            // succeeded or failed.
            var saveResult = _cancelTrainingOrganizationService.SaveForm(form);
            return Json(saveResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.Create, eAllowedAction.CancelTrainingOrganizationEdit)]
        public async Task<JsonResult> RegisterForm(CancelOrganizationForm form)
        {
            // Records whether this is a first save before SaveForm runs. An empty or whitespace
            // InternalNumber counts as new.
            var newForm = string.IsNullOrWhiteSpace(form.InternalNumber);
            var saveResult = _cancelTrainingOrganizationService.SaveForm(form);
            // A failed save returns at once, and the form is not registered.
            if (saveResult.Type != ResultType.Success)
            {
                return Json(saveResult, JsonRequestBehavior.AllowGet);
            }

            // Registration uses form.GUID after the save. It awaits the service's Register action
            // for that form.
            var registerResult = await _cancelTrainingOrganizationService.PerformActionOnForm(form.GUID.Value, BussinessNomenclatures.eApplicationFormActionType.Register);
            // Unless the registration message contains the not-found text, a new form's message is
            // prefixed with the save message. For example, save "Saved" and register "Registered"
            // give "Saved<br>Registered".
            if (!registerResult.Message.Contains("Не е намерена преписка в деловодната система с номер"))
            {
                if (newForm)
                {
                    registerResult.Message = saveResult.Message + "<br>" + registerResult.Message;
                }
            }

            return Json(registerResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Одобрение на завление от служител
        /// </summary>
        [AllowedAction(eAllowedAction.CancelTrainingOrganizationProcess)]

        public async Task<JsonResult> EmployeeApproveForm(Guid formGuid, string actionMessage)
        {
            // Each workflow action below maps to exactly one eApplicationFormActionType, and the
            // optional message is passed through. Here the action is employee approval.
            var steResult = await _cancelTrainingOrganizationService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.EmployeeApproval, actionMessage);
            return Json(steResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CancelTrainingOrganizationProcess)]
        public async Task<JsonResult> RequestCorrectingForm(Guid formGuid, string actionMessage)
        {
            // Sends the form back to the applicant with the employee's message, as a correction
            // request.
            var steResult = await _cancelTrainingOrganizationService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.RequestCorrectingForm, actionMessage);
            return Json(steResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.Create, eAllowedAction.CancelTrainingOrganizationEdit)]
        public async Task<JsonResult> CreateCorrectingForm(Guid formGuid)
        {
            // Starts a correcting form from the existing one. This is allowed to the same actions
            // that can create or edit.
            var steResult = await _cancelTrainingOrganizationService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.CreateCorrectingForm);
            return Json(steResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CancelTrainingOrganizationProcessing)]

        public async Task<JsonResult> MinisterApproveForm(Guid formGuid, string actionMessage)
        {
            // The minister's approval is limited to holders of the processing action.
            var steResult = await _cancelTrainingOrganizationService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.MinisterApproval, actionMessage);
            return Json(steResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CancelTrainingOrganizationProcessing)]
        public async Task<JsonResult> MinisterRejectForm(Guid formGuid, string actionMessage)
        {
            // The minister's rejection is passed together with its reason message.
            var steResult = await _cancelTrainingOrganizationService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.MinisterRejection, actionMessage);
            return Json(steResult, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CancelTrainingOrganizationExecution)]
        public async Task<JsonResult> ExecuteForm(Guid formGuid)
        {
            // Executes the approved form. Only the execution action may call it.
            var steResult = await _cancelTrainingOrganizationService.PerformActionOnForm(formGuid, BussinessNomenclatures.eApplicationFormActionType.Execution);
            return Json(steResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Генериране на документ за печат
        /// </summary>
        [AllowedAction(eAllowedAction.Create, eAllowedAction.CancelTrainingOrganizationEdit, eAllowedAction.CancelTrainingOrganizationProcess, eAllowedAction.CancelTrainingOrganizationProcessing)]
        public ActionResult PrintForm(Guid id)
        {
            // Beyond the attribute, CanAccessForm is consulted for this particular form, with the
            // process and processing actions passed to it. A false result gives HTTP 403 instead
            // of the print view.
            if (!CanAccessForm(_cancelTrainingOrganizationService, _userManagementService, id, eAllowedAction.CancelTrainingOrganizationProcess, eAllowedAction.CancelTrainingOrganizationProcessing))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }

            var result = _cancelTrainingOrganizationService.PrintForm(id);
            // The print view's model is the ResultData of the service result.
            return View(result.ResultData);
        }

        /// <summary>
        /// Сваляне на документ 
        /// </summary>
        /// <param name="docGuid">Номер на документа</param>
        [HttpGet]
        [AllowedAction(eAllowedAction.CancelTrainingOrganizationEdit, eAllowedAction.CancelTrainingOrganizationProcess, eAllowedAction.CancelTrainingOrganizationProcessing)]
        public FileResult GenerateDocument(Guid docGuid, Guid formGuid)
        {
            // Builds the file from the document and form GUIDs, and returns the service's content,
            // MIME type and file name as a download.
            var result = _cancelTrainingOrganizationService.GenerateDocument(docGuid, formGuid);
            return File(result.Content, result.MimeType, result.FileName);
        }

        public JsonResult GetApplicationInformation()
        {
            // Loads the public-service description content for this procedure.
            var result = _contentManagementService.GetPublicServiceContent(BussinessNomenclatures.eContentManagementService.CancelTrainingOrganization);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetStateOfPlayRequest(string Eik)
        {
            // Forwards the EIK to the REGIX service's state-of-play request and returns its result
            // as JSON.
            var result = _rEGIXService.SendStateOfPlayRequest(Eik);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetActualState(string Eik)
        {
            // Forwards the EIK to the REGIX service's actual-state request and returns its result
            // as JSON.
            var result = _rEGIXService.SendActualStateRequest(Eik);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.Create, eAllowedAction.CancelTrainingOrganizationEdit, eAllowedAction.CancelTrainingOrganizationProcess, eAllowedAction.CancelTrainingOrganizationProcessing)]
        public async Task<JsonResult> CancelProcedure(Guid formGuid, string actionMessage)
        {
            // The same per-form check as PrintForm applies here, but a refusal is returned as a
            // JSON error result rather than an HTTP status.
            if (!CanAccessForm(_cancelTrainingOrganizationService, _userManagementService, formGuid, eAllowedAction.CancelTrainingOrganizationProcess, eAllowedAction.CancelTrainingOrganizationProcessing))
            {
                return Json(OperationResult<CancelOrganizationForm>.Error("Нямате права да достъпвате това завление"), JsonRequestBehavior.AllowGet);
            }

            // The cancellation and the caller's message go to the service's CancelProcedure. Its
            // result is returned unchanged.
            var steResult = await _cancelTrainingOrganizationService.CancelProcedure(formGuid, actionMessage);
            return Json(steResult, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
