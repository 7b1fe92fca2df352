/*
 * Inspects each action result after the action runs and, when a JSON result carries an
 * OperationResult marked as an exception, logs that exception with route, IP and user details. The
 * result itself is left untouched, so the client still receives the JSON. If ExceptionLogger
 * throws, the same details are written to a text file instead.
 */
using System;
using System.Web;
using System.Web.Mvc;
using MediationPortal.Services.Helpers;

namespace MediationPortal.Web.Helpers.ActionFilters
{
    public class OperationResultExceptionFilter : ActionFilterAttribute
    {
        /// <summary>
        /// Logs the exception carried by an OperationResult&lt;T&gt; with Type Exception that a
        /// controller returns inside a JsonResult, even though the request itself completed.
        /// </summary>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // The check is on the direct base type, so it passes only for classes that derive
            // straight from JsonResult and not for JsonResult itself.
            if (filterContext.Result.GetType().BaseType == typeof(JsonResult))
            {
                var res = (JsonResult)filterContext.Result;
                // Matching on the reflected type name OperationResult`1 accepts the generic type
                // for any T without naming it.
                if (res.Data != null && res.Data.GetType().Name == "OperationResult`1")
                {
                    var dataType = res.Data;
                    // Type and exception are read by reflection because T is not known here, and
                    // exception is looked up by that exact lowercase name.
                    if ((ResultType)dataType.GetType().GetProperty("Type").GetValue(dataType, null) == ResultType.Exception)
                    {
                        var ex = (Exception)dataType.GetType().GetProperty("exception").GetValue(dataType, null);
                        try
                        {
                            var actionName = filterContext.Controller.ControllerContext.RouteData.Values["action"].ToString();
                            var controllerName = filterContext.Controller.ControllerContext.RouteData.Values["controller"].ToString();
                            // Each value falls back to N/A when its context is missing, so
                            // building the log entry does not depend on a live request or app
                            // context.
                            var ipAddress = HttpContext.Current != null ? HttpContext.Current.Request.UserHostAddress : "N/A";
                            var userId = CustomAppContext.Current != null ? CustomAppContext.Current.UserId : "N/A";
                            var additionalInfo = $"Controller:{controllerName}, Action:{actionName}";
                            var logger = new ExceptionLogger();
                            logger.LogException(ex, ipAddress, userId, additionalInfo);
                        }
                        catch
                        {
                            // Fallback when the logger fails: the entry is appended to
                            // ExceptionLog.txt in App_Data, one field per line, followed by
                            // blank lines.
                            System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/App_Data"));
                            // The second argument, true, opens the file for appending and creates
                            // it if it does not exist.
                            using (var writer = new System.IO.StreamWriter(HttpContext.Current.Server.MapPath("~/App_Data/ExceptionLog.txt"), true))
                            {
                                // Each argument carries its own trailing newline, so every label
                                // after the timestamp starts a new line. The user id is followed
                                // by three newlines plus the one WriteLine adds, which leaves
                                // three blank lines between entries.
                                writer.WriteLine(String.Format("{0}" +
                                                                 "Message: {1}" +
                                                                 "Type: {2}" +
                                                                 "StackTrace: {3}" +
                                                                 "IP address: {4}" +
                                                                 "UserID: {5}",
                                    DateTime.UtcNow.ToString() + Environment.NewLine,
                                    ex.GetFullExceptionMessage() + Environment.NewLine,
                                    ex.GetType().ToString() + Environment.NewLine,
                                    ex.StackTrace + Environment.NewLine,
                                    (HttpContext.Current != null ? HttpContext.Current.Request.UserHostAddress : "N/A") + Environment.NewLine,
                                    (CustomAppContext.Current != null ? CustomAppContext.Current.UserId : "N/A") + Environment.NewLine + Environment.NewLine + Environment.NewLine));
                            }
                        }
                    }
                }
            }
        }
    }
}
