/*
 * Serves the MediationCaseEvent pages for an event (confirmation, video call and audio call views)
 * and the JSON endpoints those pages call. Each JSON action hands its arguments to the event or
 * mediators service and returns the result as JSON with GET allowed. Submitting an event first
 * builds an absolute link to the Preview action, then passes that link to the event service along
 * with the posted form model. Confirming or rejecting participation takes the event id and a cred
 * Guid.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.MediationCaseEventModels;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.Controllers;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.MediationCaseEvent.Controllers
{
    public class EventController : BaseController
    {
        private readonly IEventService _eventService;
        private readonly IMailingService _mailingService;
        private readonly IMediatorsService _mediatorsService;

        /// <summary>
        /// This constructor leaves all three services null, so the data actions need the injecting
        /// constructor.
        /// </summary>
        public EventController() { }

        public EventController(
            IEventService eventService,
            IMailingService mailingService,
            IMediatorsService mediatorsService)
        {
            _eventService = eventService;
            _mailingService = mailingService;
            _mediatorsService = mediatorsService;
        }


        // GET: MediationCaseEvent/Event
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Nullable Guids let this page open when either id is missing, and it renders the
        /// EventConfirmation view rather than a view named Preview.
        /// </summary>
        public ActionResult Preview(Guid? caseGuid, Guid? eventGuid,string cred)
        {
            return View("EventConfirmation");
        }

        /// <summary>
        /// Non-nullable Guids make MVC reject a request that lacks a parsable caseGuid or eventGuid
        /// before the action runs, and AudioCall below binds the same way.
        /// </summary>
        public ActionResult VideoCall(Guid caseGuid, Guid eventGuid,string cred)
        {
            return View();
        }

        public ActionResult AudioCall(Guid caseGuid, Guid eventGuid, string cred)
        {
            return View();
        }

        async public Task<JsonResult> SubmitEvent(CaseEventFormModel model)
        {
            // Passing the request scheme makes Url.Action return an absolute URL. For example, an
            // https request yields a URL that starts with https and ends in
            // /MediationCaseEvent/Event/Preview.
            var url = Url.Action("Preview", "Event", new { area = "MediationCaseEvent" }, Request.Url.Scheme);
            var res = await _eventService.SaveCaseEvent(model, url);
            return Json(res,JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCaseMediators(Guid caseGuid)
        {
            var res = _mediatorsService.GetCaseMediators(caseGuid);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCaseEvents(Guid caseGuid)
        {
            var res = _eventService.GetCaseEvents(caseGuid);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCaseParticipants(Guid caseGuid)
        {
            var res = _eventService.GetCaseParticipants(caseGuid);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Here cred binds as a non-nullable Guid, while the page actions take it as a string, so a
        /// missing or non-Guid cred fails binding for this endpoint.
        /// </summary>
        public JsonResult GetEventData(Guid caseGuid, Guid eventGuid, Guid cred)
        {
            var res = _eventService.GetEventData(caseGuid, eventGuid, cred);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult UploadEventFile(Guid eventGuid, Guid fileGuid)
        {
            var res = _eventService.UploadEventFile(eventGuid, fileGuid);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        async public Task<JsonResult> ConfirmEventParticipating(Guid eventGuid, Guid cred)
        {
            var res = await _eventService.ConfirmEventParticipating(eventGuid, cred);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult RejectEventParticipating(Guid eventGuid, Guid cred)
        {
            var res =  _eventService.RejectEventParticipating(eventGuid, cred);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult EndEvent(Guid eventGuid)
        {
            var res = _eventService.EndEvent(eventGuid);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult SaveEventNotes(Guid eventGuid, string notes)
        {
            // notes arrives as a plain string from the request and goes to the event service
            // unchanged.
            var res = _eventService.SaveEventNotes(eventGuid, notes);
            return Json(res, JsonRequestBehavior.AllowGet);
        }
    }
}
