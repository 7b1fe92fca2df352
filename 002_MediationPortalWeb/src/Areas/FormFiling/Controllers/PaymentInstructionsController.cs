/*
 * Returns fixed payment-instruction views for mediator and training organization registrations in
 * form filing.
 */
using MediationPortal.Web.Controllers;
using System;
using System.Web;
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.FormFiling.Controllers
{
    public class PaymentInstructionsController : BaseController
    {
        public ActionResult RegisterMediator(Guid id)
        {
            // Explicit view name, so MVC looks up Mediator rather than RegisterMediator.
            return View("Mediator");
        }

        public ActionResult RegisterTrainingOrganization(Guid id)
        {
            return View("Organization");
        }
    }
}
