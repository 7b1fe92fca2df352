/*
 * Registers the MediationCaseEvent area with one route whose action defaults to Index and whose id
 * is optional, so MediationCaseEvent/Event resolves to EventController.Index.
 */
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.MediationCaseEvent
{
    public class MediationCaseEventAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "MediationCaseEvent";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "MediationCaseEvent_default",
                "MediationCaseEvent/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
