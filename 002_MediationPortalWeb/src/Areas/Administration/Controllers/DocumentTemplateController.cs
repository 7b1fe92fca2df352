/*
 * Serves the document-template admin screen and its JSON calls: the page itself, the list of
 * stored templates, and an upload. The upload reads the posted file into a byte array and hands
 * it, with a caller-supplied Guid, to the template service. Every action here needs the CMS
 * administrator or program manager permission as well as the class-level sign-in.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.Helpers.ActionFilters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.Administration.Controllers
{
    [Authorize]
    public class DocumentTemplateController : Controller
    {
        private readonly IDocumentTemplateService _documentTemplateService;

        public DocumentTemplateController()
        {

        }

        public DocumentTemplateController(IDocumentTemplateService documentTemplateService)
        {
            _documentTemplateService = documentTemplateService;
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Program_manager)]
        public ActionResult Index()
        {
            return View();
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Program_manager)]
        public JsonResult GetTemplateDocuments()
        {
            var result = _documentTemplateService.GetTemplateDocuments();
            // AllowGet lets the list be fetched by a plain GET, since MVC otherwise refuses to
            // return JSON to GET requests.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Program_manager)]
        public JsonResult UploadFile(HttpPostedFileBase file, Guid fileGuid)
        {
            byte[] bytes;
            using (var stream = file.InputStream)
            {
                // An upload already buffered in a MemoryStream gives its bytes directly; any other
                // stream is first copied into a new MemoryStream from its current position.
                var memoryStream = stream as MemoryStream;
                if (memoryStream == null)
                {
                    memoryStream = new MemoryStream();
                    stream.CopyTo(memoryStream);
                }

                bytes = memoryStream.ToArray();
            }


            var result = _documentTemplateService.SaveDocument(bytes, fileGuid);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

    }
}
