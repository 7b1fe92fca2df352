/*
 * Serves the mediation case pages and the JSON endpoints behind them. Most actions pass request
 * values straight to the case, content, register or authentication service and return the
 * resulting OperationResult as JSON that GET requests may also read. Signed SAML responses posted
 * back to Create, RespondingPartyAuthentication and RepresentativePartyConfirmation go through
 * LoginWithSignitureResponse, which checks the signature, finds or creates a local account and
 * signs it in. Actions that hand a link to the service first build an absolute URL to one of this
 * controller's page actions. The user, sign-in and role managers come from constructor arguments
 * when given, otherwise from the current request's OWIN context.
 */
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.MediationCaseModels;
using MediationPortal.Services.Models.REGIXModels;
using MediationPortal.Services.REGIXServices.Interfaces;
using RepresentativePerson = MediationPortal.Services.Models.MediationCaseModels.RepresentativePerson;
using MediationPortal.Web.Controllers;
using MediationPortal.Web.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using System;
using System.Web;
using System.Web.Mvc;
using System.Collections.Generic;
using MediationPortal.Web.App_Start;
using System.Xml;
using System.Linq;
using MediationPortal.Services.Models.ContentManagement;

namespace MediationPortal.Web.Areas.Mediation.Controllers
{
    /// <summary>
    /// Applies to every action, so each one requires a signed-in user unless it carries
    /// [AllowAnonymous].
    /// </summary>
    [Authorize]
    public class CaseController : BaseController
    {
        #region Constructors, Properties

        /// <summary>
        /// Leaves every field unset, so the manager properties resolve from the OWIN context on
        /// each read and the readonly service fields stay null.
        /// </summary>
        public CaseController()
        {
        }

        /// <summary>
        /// Sets only the three managers; the service fields can be assigned only by the other
        /// constructor, and neither constructor calls the other.
        /// </summary>
        public CaseController(ApplicationUserManager userManager, ApplicationSignInManager signInManager, ApplicationRoleManager roleManager)
        {
            UserManager = userManager;
            SignInManager = signInManager;
            RoleManager = roleManager;
        }

        /// <summary>
        /// Sets only the four services, leaving the manager fields null so their properties fall
        /// back to the OWIN context.
        /// </summary>
        public CaseController(IMediationCaseService mediationCaseService, IContentManagementService contentManagementService, IREGIXService rEGIXService, IAuthenticationService authenticationService)
        {
            _mediationCaseService = mediationCaseService;
            _contentManagementService = contentManagementService;
            _rEGIXService = rEGIXService;
            _authenticationService = authenticationService;
        }
        public ApplicationRoleManager RoleManager
        {
            get
            {
                // Returns the injected manager when one was set; otherwise it looks the manager up
                // in the current request's OWIN context without storing it, so each read repeats
                // the lookup.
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
                // Same fallback as RoleManager: the injected instance if set, otherwise a fresh
                // OWIN context lookup on every read.
                return _signInManager ?? HttpContext.GetOwinContext().Get<ApplicationSignInManager>();
            }
            private set
            {
                _signInManager = value;
            }
        }

        public ApplicationUserManager UserManager
        {
            // Uses GetUserManager rather than Get, but follows the same rule: the injected
            // instance first, then the OWIN context of the current request.
            get { return _userManager ?? HttpContext.GetOwinContext().GetUserManager<ApplicationUserManager>(); }
            private set { _userManager = value; }
        }

        #endregion Constructors, Properties

        #region Public Methods

        /// <summary>
        /// Anonymous so a visitor who is not signed in can open the case page; the same CaseView is
        /// also returned by Edit and Preview.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public ActionResult Create()
        {
            return View("CaseView");
        }

        /// <summary>
        /// Receives the posted SAML response. On a successful login it redirects to the GET Create
        /// with Path set to "1"; the GET action declares no such parameter, so the value travels in
        /// the URL. A failed login renders the shared error view.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public ActionResult Create(string SAMLResponse, string RelayState)
        {
            if (LoginWithSignitureResponse(SAMLResponse, RelayState, null))
            {
                return RedirectToAction("Create", new { Path = "1" });
            }
            else
            {
                return View("~/Views/Home/Error.cshtml");
            }
        }

        /// <summary>
        /// Public and marked [HttpPost], so besides being called by the actions here it is
        /// reachable as an action itself; it returns true only after a user has been signed in.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public bool LoginWithSignitureResponse(string SAMLResponse, string RelayState, string returnUrl)
        {

            try
            {
                XmlDocument smlRequestDocument = new XmlDocument();
                // With no resolver, LoadXml does not fetch external entities or DTDs that the
                // posted document refers to.
                smlRequestDocument.XmlResolver = null;
                // The same decoded string is used both for the signature check and for the later
                // deserialization, so both steps see identical content.
                string samlResponseXMLString = _authenticationService.Base64Decode(SAMLResponse);
                smlRequestDocument.LoadXml(samlResponseXMLString);
                // Checks the element named ds:Signature against the certificate from the
                // authentication service. Only a valid signature lets the method go on; otherwise
                // it falls through to return false.
                bool signitureIsValid = _authenticationService.ValidateXml(smlRequestDocument, _authenticationService.GetPublicCertificate(), "ds:Signature");
                if (signitureIsValid)
                {
                    // Deserializes the whole response, takes its first item, serializes that item
                    // back to XML and deserializes it as Assertion. The round trip turns the
                    // loosely typed item into the Assertion type. An empty Items list gives a null
                    // assertion, and the exception that follows ends in the catch below.
                    ResponseType responseType = (new XMLHelper()).DeserializeXML<ResponseType>(samlResponseXMLString);
                    object assertion = responseType.Items.FirstOrDefault();
                    string assertionXMLString = (new XMLHelper()).SerializeToXMLNamespase(assertion, null);
                    Assertion assertionObject = (new XMLHelper()).DeserializeXML<Assertion>(assertionXMLString);

                    // Reads attributes by position: the first is the full name, the second the
                    // email. The subject NameID becomes the EGN and the user name. A missing
                    // attribute throws and the method returns false.
                    string fullName = assertionObject.AttributeStatement[0].AttributeValue.ToString();
                    string email = assertionObject.AttributeStatement[1].AttributeValue.ToString();
                    string egn = assertionObject.Subject.NameID.Value.ToString();
                    // Splits on single spaces. "A B C" gives first A, middle B, last C. "A C"
                    // gives first A, an empty middle and last C. A single word is used as both
                    // first and last name. With four or more parts, everything after the third is
                    // dropped.
                    string[] nameIndexes = fullName.Split(' ');
                    string firstName = nameIndexes[0];
                    string middleName = nameIndexes.Length > 2 ? nameIndexes[1] : string.Empty;
                    string lastName = nameIndexes.Length > 2 ? nameIndexes[2] : nameIndexes[nameIndexes.Length - 1];
                    string message = responseType.Status.StatusMessage + " ---> " + assertionObject.AttributeStatement.FirstOrDefault().AttributeValue.ToString();
                    // Both queries run before any branching. An account is matched by EGN first;
                    // the email match is a fallback that only considers accounts whose EGN is null
                    // or empty.
                    ApplicationUser user = UserManager.Users.Where(x => x.EGN == egn).FirstOrDefault();
                    ApplicationUser userWithEmail = UserManager.Users.Where(x => x.Email == email && (x.EGN == null || x.EGN == "")).FirstOrDefault();
                    if (user != null)
                    {
                        // Signs in a new ApplicationUser that carries only the stored Id and the
                        // EGN as UserName; the login is neither persistent nor remembered in the
                        // browser.
                        SignInManager.SignIn(new ApplicationUser { Id = user.Id, UserName = egn }, false, false);
                        return true;
                    }
                    else
                    {
                        if (userWithEmail != null)
                        {
                            // The matched email account is signed in under the EGN as its user
                            // name, but this method does not write the EGN onto that account, so
                            // later logins reach it through the same email fallback.
                            SignInManager.SignIn(new ApplicationUser { Id = userWithEmail.Id, UserName = egn }, false, false);
                            return true;
                        }
                        else
                        {
                            // Neither lookup found an account, so a new one is built with the EGN
                            // as both its user name and its EGN, and with the split name parts.
                            var newUser = new ApplicationUser
                            {
                                UserName = egn,
                                Email = email,
                                FirstName = firstName,
                                MiddleName = middleName,
                                LastName = lastName,
                                EGN = egn,
                                IsSignatureLogin = true
                            };
                            // The password is a random GUID string that this method neither
                            // returns nor stores.
                            var result = UserManager.Create(newUser, Guid.NewGuid().ToString());
                            if (result.Succeeded)
                            {
                                // First removes whatever roles the account already holds, then
                                // adds the single fixed role, so the new account ends up with
                                // exactly that role before sign-in. If Create did not succeed,
                                // none of this runs and the method returns false.
                                UserManager.RemoveFromRoles(newUser.Id, UserManager.GetRoles(newUser.Id).ToArray());
                                UserManager.AddToRole(newUser.Id, "Потребител");
                                SignInManager.SignIn(newUser, isPersistent: false, rememberBrowser: false);
                                return true;

                            }
                        }

                    }


                }

                // Reached when the signature is invalid or account creation failed.
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, such as a decoding, parsing or missing-attribute error, makes the
                // login report failure.
                return false;
            }

        }

        /// <summary>
        /// Loads the form with no access token. The editable CaseView is returned only when the
        /// current user is the applicant and the case is in Draft or ChoosingNewMediator status;
        /// every other user or status is redirected to Preview for the same id.
        /// </summary>
        public ActionResult Edit(Guid id)
        {

            OperationResult<MediationCaseForm> getFormResult = _mediationCaseService.GetForm(id, null);
            if (getFormResult.ResultData.ApplicantUserId == CustomAppContext.Current.UserId 
                && (getFormResult.ResultData.CaseStatusGUID == BussinessNomenclatures.eCaseStatus.Draft 
                || getFormResult.ResultData.CaseStatusGUID == BussinessNomenclatures.eCaseStatus.ChoosingNewMediator))
            {
                return View("CaseView");
            }
            else
            {
                return RedirectToAction("Preview", new { id = id });
            }

      
        }
        /// <summary>
        /// Returns the shared CaseView, the same view that Create and Edit use.
        /// </summary>
        public ActionResult Preview(Guid id, Guid? respondingPartyAccessToken)
        {

            return View("CaseView");

        }

        /// <summary>
        /// GET target of the link built in SendRespondingPartyAuthentication-style invitations by
        /// SendRespondingPartyInvitation, which puts the case id and the access token in the URL.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public ActionResult RespondingPartyAuthentication(Guid id, Guid respondingPartyAccessToken)
        {
            return View("RespondingPartyAuthentication");
        }


        /// <summary>
        /// Runs the signature login and returns the same view whether or not the login succeeded.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public ActionResult RespondingPartyAuthentication(string SAMLResponse, string RelayState, Guid id, Guid respondingPartyAccessToken)
        {
            LoginWithSignitureResponse(SAMLResponse, RelayState, null);
            return View("RespondingPartyAuthentication");


        }
        /// <summary>
        /// Page that the link built in SendInvitationToAdditionalMediator points to; that link
        /// carries only the area route value.
        /// </summary>
        public ActionResult GrantAccessToAdditionalMediator(Guid caseGuid, Guid newMediatorGuid)
        {
            return View("_GrantAccessToAdditionalMediator");


        }

        /// <summary>
        /// GET target of the links built by SignInRepresentativeApplicant and
        /// SignInRepresentativeRespondingParty, where cred is the representative's access token.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public ActionResult RepresentativePartyConfirmation(Guid caseGuid, Guid cred)
        {
            return View("RepresentativePartyConfirmation");
        }


        /// <summary>
        /// Unlike the responding-party POST, this one shows the confirmation view only after a
        /// successful login and otherwise shows the error view.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public ActionResult RepresentativePartyConfirmation(string SAMLResponse, string RelayState, Guid caseGuid, Guid cred)
        {
            if(LoginWithSignitureResponse(SAMLResponse, RelayState, null))
            {
                return View("RepresentativePartyConfirmation");
            }
            else
            {
                return View("~/Views/Home/Error.cshtml");
            }

        }


        /// <summary>
        /// Anonymous, so the caller identifies the case by its id plus the optional
        /// responding-party token, both passed unchanged to the service.
        /// </summary>
        [AllowAnonymous]
        public JsonResult GetRespondingPartyEmail(Guid id, Guid? respondingPartyAccessToken)
        {
            OperationResult<string> operationResult = _mediationCaseService.GetRespondingPartyEmail(id, respondingPartyAccessToken);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        [AllowAnonymous]
        public JsonResult GetRespondingPartyUserName(Guid id, Guid? respondingPartyAccessToken)
        {
            OperationResult<string> operationResult = _mediationCaseService.GetRespondingPartyUserName(id, respondingPartyAccessToken);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Anonymous counterpart of the lookup that Edit makes, with Edit passing a null token
        /// where this action forwards the caller's token.
        /// </summary>
        [AllowAnonymous]
        public JsonResult GetFormData(Guid id, Guid? respondingPartyAccessToken)
        {
            OperationResult<MediationCaseForm> operationResult = _mediationCaseService.GetForm(id, respondingPartyAccessToken);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Anonymous; the case, event and representative credential GUIDs are passed unchanged to
        /// the service.
        /// </summary>
        [AllowAnonymous]
        public JsonResult GetFormDataForConfirmation(Guid caseGuid, Guid eventGuid, Guid cred)
        {
            OperationResult<MediationCaseForm> operationResult = _mediationCaseService.GetFormDataFormConfirmation(caseGuid, eventGuid, cred);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
  
        /// <summary>
        /// Requires sign-in, unlike the other form-data lookups above.
        /// </summary>
        public JsonResult GetFormDataForMediatorConfirmation(Guid caseGuid, Guid newMediatorGuid)
        {
            OperationResult<MediationCaseForm> operationResult = _mediationCaseService.GetFormDataForMediatorConfirmation(caseGuid, newMediatorGuid);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        public JsonResult SaveForm(MediationCaseForm form)
        {
            OperationResult<MediationCaseForm> operationResult = _mediationCaseService.SaveForm(form);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCaseFormLog(Guid id)
        {
            OperationResult<List<CaseFormLog>> operationResult = _mediationCaseService.GetCaseFormLog(id);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// The service call is awaited and its result is wrapped as JSON in the same way as the
        /// synchronous actions.
        /// </summary>
        public async System.Threading.Tasks.Task<JsonResult> RegisterForm(MediationCaseForm form)
        {
            OperationResult<MediationCaseForm> operationResult = await _mediationCaseService.RegisterForm(form);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<JsonResult> AgreeToMediate(Guid formGuid)
        {
            OperationResult<MediationCaseForm> operationResult = await _mediationCaseService.AgreeToMediate(formGuid);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        public async System.Threading.Tasks.Task<JsonResult> RefuseToMediate(Guid formGuid, string message)
        {
            OperationResult<MediationCaseForm> operationResult = await _mediationCaseService.RefuseToMediate(formGuid, message);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<JsonResult> AdditionalMediatorRefuseToMediate(Guid caseGuid, string message)
        {
            OperationResult<string> operationResult = await _mediationCaseService.AdditionalMediatorRefuseToMediate(caseGuid, message);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<JsonResult> SendConfirmationEmailForActiveMediation(Guid caseGuid, Guid respondingPartyAccessToken)
        {
            // Passing the request scheme makes Url.Action return an absolute URL that includes the
            // host. It points to RegisterRespondingParty with the case id and the token as
            // strings, and the service receives it as the link to send.
            string link = Url.Action("RegisterRespondingParty", "Case", new { id = caseGuid.ToString(), respondingPartyAccessToken = respondingPartyAccessToken.ToString() }, Request.Url.Scheme);
            OperationResult<string> operationResult = await _mediationCaseService.SendConfirmationEmailForActiveMediation(caseGuid, respondingPartyAccessToken, link);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Awaits the registration and discards its result, then renders the confirmation view with
        /// an anonymous model that holds only the id.
        /// </summary>
        public async System.Threading.Tasks.Task<ActionResult> RegisterRespondingParty(Guid id, Guid respondingPartyAccessToken)
        {
            await _mediationCaseService.RegisterRespondingParty(id, respondingPartyAccessToken);
            return View("~/Views/Account/_ConfirmRespondingPartyEmail.cshtml", new {id = id });
        }
        public JsonResult SaveRespondingPartyChangedForm(MediationCaseForm form)
        {
            OperationResult<MediationCaseForm> operationResult = _mediationCaseService.SaveRespondingPartyChangedForm(form);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        public async System.Threading.Tasks.Task<JsonResult> SignAgreementForPocedureOpening(Guid caseGuid)
        {
            OperationResult<MediationCaseForm> operationResult = await _mediationCaseService.SignAgreementForPocedureOpening(caseGuid);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// One of the few state-changing actions that calls the service synchronously.
        /// </summary>
        public JsonResult MarkTaxesAgreed(Guid caseGuid, string taxesNotes)
        {
            OperationResult<MediationCaseForm> operationResult = _mediationCaseService.MarkTaxesAgreed(caseGuid, taxesNotes);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        public async System.Threading.Tasks.Task<JsonResult> SignPrivacyStatement(Guid caseGuid, Guid privacyStatementGUID)
        {
            OperationResult<MediationCaseForm> operationResult = await _mediationCaseService.SignPrivacyStatement(caseGuid, privacyStatementGUID);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }


        public async System.Threading.Tasks.Task<JsonResult> SendRespondingPartyInvitation(Guid caseGuid, Guid respondingPartyAccessToken)
        {
            // Builds an absolute link to the GET RespondingPartyAuthentication, which carries the
            // case id and the token that action expects.
            string link = Url.Action("RespondingPartyAuthentication", "Case", new { id = caseGuid.ToString(), respondingPartyAccessToken = respondingPartyAccessToken.ToString() }, Request.Url.Scheme);
            OperationResult<string> operationResult = await _mediationCaseService.SendRespondingPartyInvitation(caseGuid, respondingPartyAccessToken, link);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        public async System.Threading.Tasks.Task<JsonResult> RequestTermination(Guid caseGuid, string message)
        {
            OperationResult<MediationCaseForm> operationResult = await _mediationCaseService.RequestTermination(caseGuid, message);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<JsonResult> Termination(Guid caseGuid, string message)
        {
            OperationResult<MediationCaseForm> operationResult = await _mediationCaseService.Termination(caseGuid, message);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        public async System.Threading.Tasks.Task<JsonResult> SignInRepresentativeApplicant(MediationCaseForm form)
        {
            // The cred value is the applicant representative's AccessToken, matching the GET
            // RepresentativePartyConfirmation parameters. The third argument is true here and
            // false in the responding-party variant below.
            string link = Url.Action("RepresentativePartyConfirmation", "Case", new { area = "Mediation", caseGuid = form.GUID, cred = form.ApplicantRepresentativePerson.AccessToken }, Request.Url.Scheme);
            OperationResult<RepresentativePerson> operationResult = await _mediationCaseService.SignInRepresentativeParty(form, link, true);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        public async System.Threading.Tasks.Task<JsonResult> SignInRepresentativeRespondingParty(MediationCaseForm form)
        {
            // Same as the applicant variant, except that it takes the responding party
            // representative's token and passes false to the service.
            string link = Url.Action("RepresentativePartyConfirmation", "Case", new { area = "Mediation", caseGuid = form.GUID, cred = form.RespondingPartyRepresentativePerson.AccessToken }, Request.Url.Scheme);
            OperationResult<RepresentativePerson> operationResult = await _mediationCaseService.SignInRepresentativeParty(form, link, false);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Requires a signed-in user, while RejectRepresentativePerson below is open to anonymous
        /// callers.
        /// </summary>
        public async System.Threading.Tasks.Task<JsonResult> ConfirmRepresentativePerson(Guid caseGuid, Guid cred)
        {
            OperationResult<string> operationResult = await _mediationCaseService.ConfirmRepresentativePerson(caseGuid, cred);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        [AllowAnonymous]
        public async System.Threading.Tasks.Task<JsonResult> RejectRepresentativePerson(Guid caseGuid, Guid cred)
        {
            OperationResult<string> operationResult = await _mediationCaseService.RejectRepresentativePerson(caseGuid, cred);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }


        public async System.Threading.Tasks.Task<JsonResult> GrantAccessAdditionalMediator(Guid caseGuid, Guid newMediatorGuid)
        {
            OperationResult<string> operationResult = await _mediationCaseService.GrantAccessToAdditionalMediator(caseGuid, newMediatorGuid);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<JsonResult> SendInvitationToAdditionalMediator(Guid caseGuid, Guid newMediatorGuid)
        {
            // The link carries only the area, and the case and mediator GUIDs reach the service as
            // separate arguments.
            string link = Url.Action("GrantAccessToAdditionalMediator", "Case", new { area = "Mediation"}, Request.Url.Scheme);
            OperationResult<string> operationResult = await _mediationCaseService.SendInvitationToAdditionalMediator(caseGuid, newMediatorGuid, link);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<JsonResult> SendProcedureInitializationAgreementToSides(Guid caseGuid, string agreementContent)
        {
            // Links to Preview without an id; the case GUID and agreement text reach the service
            // separately.
            string link = Url.Action("Preview", "Case", new { area = "Mediation"}, Request.Url.Scheme);
            OperationResult<MediationCaseForm> operationResult = await _mediationCaseService.SendMediationAdreementToSides(caseGuid, agreementContent, link);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        public async System.Threading.Tasks.Task<JsonResult> SendAgreementForPocedureClosing(Guid caseGuid, string agreementContent)
        {
            // Same link shape as the opening agreement: Preview with only the area set.
            string link = Url.Action("Preview", "Case", new { area = "Mediation" }, Request.Url.Scheme);
            OperationResult<MediationCaseForm> operationResult = await _mediationCaseService.SendAgreementForPocedureClosing(caseGuid, agreementContent, link);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        public async System.Threading.Tasks.Task<JsonResult> SignAgreementForPocedureClosing(Guid caseGuid)
        {
            OperationResult<MediationCaseForm> operationResult = await _mediationCaseService.SignAgreementForPocedureClosing(caseGuid);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Anonymous; the case GUID and the responding-party token are forwarded unchanged.
        /// </summary>
        [AllowAnonymous]
        public async System.Threading.Tasks.Task<JsonResult> SendRefuseEmailForMediation(Guid caseGuid, Guid respondingPartyAccessToken)
        {
            OperationResult<MediationCaseForm> OperationResult = await _mediationCaseService.SendRefuseEmailForMediation(caseGuid, respondingPartyAccessToken);
            return Json(OperationResult, JsonRequestBehavior.AllowGet);
        }

        [AllowAnonymous]
        public JsonResult GetApplicationInformation()
        {
            // Fetches public content keyed by the Mediation content-management value.
            OperationResult<PublicService> operationResult = _contentManagementService.GetPublicServiceContent(BussinessNomenclatures.eContentManagementService.Mediation);            
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Repeats the class-level requirement. The Eik string is forwarded unchanged to the
        /// register service's state-of-play request.
        /// </summary>
        [Authorize]
        public JsonResult GetStateOfPlayRequest(string Eik)
        {
            OperationResult<StateOfPayInfoModel> operationResult = _rEGIXService.SendStateOfPlayRequest(Eik);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same pattern as GetStateOfPlayRequest, but it calls the actual-state request.
        /// </summary>
        [Authorize]
        public JsonResult GetActualState(string Eik)
        {
            OperationResult<ActualStateInfoModel> operationResult = _rEGIXService.SendActualStateRequest(Eik);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Uses a full view path because the view lives under the MyMediation folder and not under
        /// this controller's own view folder.
        /// </summary>
        public ActionResult MyMediation()
        {

            return View("~/Areas/Mediation/Views/MyMediation/Index.cshtml");

        }

        /// <summary>
        /// The type string is passed through unchanged as the service's selector for which
        /// mediations to list.
        /// </summary>
        public JsonResult GetMyMediations(string type)
        {
            OperationResult<List<MediationCaseFormVM>> operationResult = _mediationCaseService.GetMyMediations(type);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns the example opening-agreement content; unlike the representative declaration
        /// below, it requires sign-in.
        /// </summary>
        public JsonResult GetExampleInitializationAgreement()
        {
            OperationResult<ServicesViewModel> operationResult = _contentManagementService.GetServiceDetails(BussinessNomenclatures.eContentManagementService.ExampleMediationInitializationAgreement);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        [AllowAnonymous]
        public JsonResult GetRepresentativePrivacyDeclaration()
        {
            OperationResult<ServicesViewModel> operationResult = _contentManagementService.GetServiceDetails(BussinessNomenclatures.eContentManagementService.RepresentativePrivacyDeclaration);
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }
        [AllowAnonymous]
        public JsonResult GetDisputeSubjects()
        {
            OperationResult<List<KeyValuePair<Guid, string>>> operationResult = _mediationCaseService.GetDisputeSubjects();
            return Json(operationResult, JsonRequestBehavior.AllowGet);
        }

        #endregion Public Methods

        #region Private Fields

        /// <summary>
        /// Null unless set through the manager constructor, in which case SignInManager reads from
        /// the OWIN context instead.
        /// </summary>
        private ApplicationSignInManager _signInManager;

        private ApplicationUserManager _userManager;

        private ApplicationRoleManager _roleManager;

        /// <summary>
        /// Readonly and assigned only by the services constructor, so they stay null on instances
        /// built by the other two constructors.
        /// </summary>
        private readonly IMediationCaseService _mediationCaseService;

        private readonly IContentManagementService _contentManagementService;

        private readonly IREGIXService _rEGIXService;

        private readonly IAuthenticationService _authenticationService;
        #endregion Private Fields
    }
}
