/*
 * Shared base for the site's controllers: it reads the raw request body as text or as a Json.NET
 * object, checks form access, and routes every Json(...) call through a Json.NET-based result.
 * Overriding the four-argument Json means every Json overload of the base Controller ends up in
 * CustomJsonResult. Serialization with Json.NET replaces the framework's JavaScriptSerializer for
 * all derived controllers.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;

namespace MediationPortal.Web.Controllers {

    public class BaseController : Controller {

        protected virtual string ReadBodyAsString() {
            var body = Request.InputStream;
            // Rewinds to the start because model binding may already have read the stream; without
            // this ReadToEnd could return only the unread rest.
            body.Seek(0, SeekOrigin.Begin);
            return new StreamReader(body).ReadToEnd();
        }

        protected virtual T ReadBodyAsObject<T>() {
            var jsonString = ReadBodyAsString();
            return JsonConvert.DeserializeObject<T>(jsonString);
        }

        public Guid NewGuid() {
            return Guid.NewGuid();
        }

        /// <summary>
        /// Staff holding any of the given actions get access without the form being loaded.
        /// Everyone else needs the form to load successfully with ApplicantUserId equal to the
        /// current user. With no staff actions passed, Any is false, so only the owner check
        /// applies.
        /// </summary>
        protected bool CanAccessForm<T>(IFormBaseService<T> formService, IUserManagementService userManagementService, Guid id, params eAllowedAction[] staffActions) where T : FormBase {
            var allowedActions = userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId);
            if (staffActions.Any(allowedActions.Contains)) {
                return true;
            }

            var formResult = formService.GetForm(id);
            return formResult.Type == ResultType.Success
                && formResult.ResultData.ApplicantUserId == CustomAppContext.Current.UserId;
        }

        protected override JsonResult Json(object data, string contentType, Encoding contentEncoding, JsonRequestBehavior behavior) {
            return new CustomJsonResult {
                Data = data,
                ContentType = contentType,
                ContentEncoding = contentEncoding,
                JsonRequestBehavior = behavior
            };
        }
        /// <summary>
        /// Calls that give no request behavior default to DenyGet, matching the framework default.
        /// </summary>
        protected override JsonResult Json(object data, string contentType, Encoding contentEncoding) {
            return Json(data, contentType, contentEncoding, JsonRequestBehavior.DenyGet);
        }

        private class CustomJsonResult : JsonResult {
            /// <summary>
            /// Not assigned in this class, so it stays null and JsonSerializer.Create uses default
            /// settings.
            /// </summary>
            public JsonSerializerSettings Settings { get; private set; }

            public override void ExecuteResult(ControllerContext context) {
                if (context == null) {
                    throw new ArgumentNullException("context");
                }

                // Same rule as the framework JsonResult: a DenyGet result answering a GET request
                // throws instead of writing data.
                if (this.JsonRequestBehavior == JsonRequestBehavior.DenyGet
                    && String.Equals(context.HttpContext.Request.HttpMethod, "GET", StringComparison.OrdinalIgnoreCase)) {
                    throw new InvalidOperationException("JSON GET is not allowed");
                }

                var response = context.HttpContext.Response;

                response.ContentType = String.IsNullOrEmpty(ContentType) ? "application/json" : ContentType;

                if (ContentEncoding != null) {
                    response.ContentEncoding = ContentEncoding;
                }
                // With null data the content type and encoding are still set, but the body stays
                // empty.
                if (Data == null) {
                    return;
                }

                var serializer = JsonSerializer.Create(Settings);
                using (var sw = new StringWriter()) {
                    serializer.Serialize(sw, Data);
                    response.Write(sw.ToString());
                }
            }
        }
    }
}
