/*
 * Serves the Administration dashboard to signed-in CMS administrators by rendering the Dashboard
 * view rather than one named after the Index action.
 */
using System;
using System.Web.Mvc;
using MediationPortal.Services.Helpers;
using MediationPortal.Web.Controllers;
using MediationPortal.Web.Helpers.ActionFilters;

namespace MediationPortal.Web.Areas.Administration.Controllers
{
    [Authorize]
    public class IndexController : BaseController
    {
        [AllowedAction(eAllowedAction.CMS_Administrator)]
        public ActionResult Index()
        {
            return View("Dashboard");
        }
    }
}
