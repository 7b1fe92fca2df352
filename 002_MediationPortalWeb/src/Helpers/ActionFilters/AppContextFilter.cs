/*
 * Builds CustomAppContext.Current from the request identity before each action. It stores whether
 * the user is signed in, the user id and the user name, with the last constructor argument fixed
 * to false.
 */
using System;
using System.Linq;
using MediationPortal.Services.Helpers;
using Microsoft.AspNet.Identity;
using System.Web.Mvc;

namespace MediationPortal.Web.Helpers.ActionFilters
{
    public class AppContextFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            try
            {
                var identity = filterContext.HttpContext.User.Identity;

                bool loggedIn = identity.IsAuthenticated;
                string userId = identity.GetUserId();
                string username = identity.Name;
                // The cast requires the identity to be a ClaimsIdentity, and role claims are
                // picked out by the standard role claim type URI.
                var userRoles = ((System.Security.Claims.ClaimsIdentity) filterContext.HttpContext.User.Identity).Claims
                    .Where(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role")
                    .Select(c => c.Value).ToList();
                CustomAppContext.Current =
                    new CustomAppContext(loggedIn, userId, username, false);
            }
            catch (Exception e)
            {
                // Any failure while reading the identity surfaces as a new Exception with an empty
                // message.
                throw new Exception("");
            }
        }

    }
}
