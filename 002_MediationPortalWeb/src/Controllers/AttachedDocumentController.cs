/*
 * Provides JSON endpoints for uploading, describing and listing attached documents, and an
 * endpoint that streams a stored document back by its Guid. Each action hands its work to the
 * injected attached-document service and returns the OperationResult it produces. All actions need
 * a signed-in user except the download.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace MediationPortal.Web.Controllers
{
    [Authorize]
    public class AttachedDocumentController : BaseController
    {
        private readonly IAttachedDocumentService _attachedDocumentService;

        public AttachedDocumentController() { }

        /// <summary>
        /// Actions depend on the service passed here; with the parameterless constructor the field
        /// stays null.
        /// </summary>
        public AttachedDocumentController(IAttachedDocumentService attachedDocumentService)
        {
            _attachedDocumentService = attachedDocumentService;
        }

        public JsonResult UploadFile(HttpPostedFileBase file)
        {
            try
            {
                byte[] data;

                // The using block disposes the request's upload stream once its bytes are copied.
                using (Stream inputStream = file.InputStream)
                {
                    // A stream that is already a MemoryStream is read directly; any other stream
                    // is copied first. ToArray returns the whole buffer whatever the stream
                    // position, so the position left by CopyTo does not matter.
                    MemoryStream memoryStream = inputStream as MemoryStream;
                    if (memoryStream == null)
                    {
                        memoryStream = new MemoryStream();
                        inputStream.CopyTo(memoryStream);
                    }
                    data = memoryStream.ToArray();
                }

                OperationResult<Guid> result =
                    _attachedDocumentService.SaveDocument(file.FileName, file.ContentType, data);

                return Json(result, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // No request behavior is given, so BaseController's override yields DenyGet, and
                // the error reply is refused on a GET request.
                return Json(OperationResult<Guid>.Exception(ex));
            }
        }

        public JsonResult GetAttachedDocumentDetails(Guid attDocumentGUID)
        {
            OperationResult<Services.Models.AttachedDocumentInfo> result =
                _attachedDocumentService.GetAttachedDocumentDetails(attDocumentGUID);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetAttachedDocumentsDetails(List<string> attDocuments)
        {
            // A request with no list values binds to null; an empty list is passed so the service
            // always receives a list.
            if (attDocuments == null)
            {
                attDocuments = new List<string>();
            }

            OperationResult<List<Services.Models.AttachedDocumentInfo>> result = _attachedDocumentService.GetAttachedDocumentsDetails(attDocuments);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// AllowAnonymous exempts this action from the class-level Authorize, so it answers
        /// requests without sign-in.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public FileResult DownloadFile(Guid id)
        {
            var file = _attachedDocumentService.GetFileContent(id);
            return File(file.Content, file.MimeType, file.FileName);
        }

        public JsonResult GetAttachedDocumentTypes()
        {
            OperationResult<List<Services.Models.AttachedDocumentType>> result = _attachedDocumentService.GetAttachedDocumentTypes();
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
