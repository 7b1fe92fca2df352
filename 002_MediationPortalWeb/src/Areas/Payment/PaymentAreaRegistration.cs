/*
 * Registers the Payment area route. For example, Payment/ePayment/Notify reaches
 * ePaymentController.Notify, and Payment/ePayment alone reaches its Index action.
 */
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.Payment
{
    public class PaymentAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Payment";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Payment_default",
                "Payment/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
