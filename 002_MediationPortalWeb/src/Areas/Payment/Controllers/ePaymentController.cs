/*
 * Handles payment callbacks and exposes payment-service operations as controller actions.
 * PaymentResult and Notify take the same clientId, hmac and data values and have the payment
 * service turn them into a PaymentResultData. When its result flag is set, they pass the
 * application guid and message to the save method of the form service that matches FormTypeGuid.
 * PaymentResult then redirects the browser to a success or failure page, while Notify answers with
 * a JSON flag. The other actions forward their arguments to the payment service and return its
 * output.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.PaymentModels;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using MediationPortal.Services.PaymentServices.Intefraces;
using MediationPortal.Services.Services.Interfaces;
using System.Data.Entity;
using System.Web.Mvc;
using System;
using System.Web;
using System.Threading.Tasks;

namespace MediationPortal.Web.Areas.Payment.Controllers
{
    public class ePaymentController : Controller
    {
        private readonly MediationPortalEntitiesLoggable db;
        private readonly IPaymentService _paymentService;
        private readonly IRegisterMediatorFormService _registerMediatorFormService;
        private readonly IRegisterTrainingOrganizationFormService _registerTrainingOrganizationFormService;

        public ePaymentController()
        {
        }

        /// <summary>
        /// Every action reads _paymentService, while the two form services are used only by
        /// PaymentResult and Notify to record a validated payment.
        /// </summary>
        public ePaymentController(MediationPortalEntitiesLoggable database, IPaymentService paymentService, IRegisterMediatorFormService registerMediatorFormService, IRegisterTrainingOrganizationFormService registerTrainingOrganizationFormService)
        {
            db = database;
            _paymentService = paymentService;
            _registerMediatorFormService = registerMediatorFormService;
            _registerTrainingOrganizationFormService = registerTrainingOrganizationFormService;
        }
        // GET: ePayment
        public ActionResult Index()
        {
            // Renders the same Successfull view as the Successfull action, without a model.
            return View("Successfull");
        }


        [HttpPost]
        public async Task<ActionResult> PaymentResult(string clientId, string hmac, string data)
        {
            // The result flag from ValidatePaymentResponse alone chooses between the success and
            // failure redirects below.
            PaymentResultData paymentResult = _paymentService.ValidatePaymentResponse(clientId, hmac, data);
            // Stays empty when FormTypeGuid matches neither form type, so the redirect then
            // carries an empty formType.
            string resultFormType = "";

            if (paymentResult.result)
            {
                // Mediator and training-organization payments are saved by different services. A
                // form type that matches neither branch saves nothing and still redirects to
                // Successfull.
                if (paymentResult.FormTypeGuid == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
                {
                    await _registerMediatorFormService.SavePaymentByService(paymentResult.applicationGuid, paymentResult.message);
                    resultFormType = "Mediator";
                }
                else if (paymentResult.FormTypeGuid == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                {
                    await _registerTrainingOrganizationFormService.SavePaymentByService(paymentResult.applicationGuid, paymentResult.message);
                    resultFormType = "TrainingOrganization";
                }

                // appGuid and formType are not segments of the Payment route, so they are added to
                // the redirect URL's query string, for example formType=Mediator.
                return RedirectToAction("Successfull", new { appGuid = paymentResult.applicationGuid, formType = resultFormType });
            }
            else
            {
                // The failure branch only labels the form type and saves nothing.
                if (paymentResult.FormTypeGuid == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
                {
                    resultFormType = "Mediator";
                }
                else if (paymentResult.FormTypeGuid == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                {
                    resultFormType = "TrainingOrganization";
                }
                return RedirectToAction("Unsuccessfull", new { appGuid = paymentResult.applicationGuid, formType = resultFormType });
            }
        }

        /// <summary>
        /// Uses GetPaymentAsNotification instead of ValidatePaymentResponse, and replies with JSON
        /// instead of a redirect.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Notify(string clientId, string hmac, string data)
        {
            // Stays false unless validation succeeds, the form type matches a branch and that
            // service's save returns true. A valid payment for an unmatched form type therefore
            // yields result false.
            bool result = false;
            PaymentResultData paymentResult = _paymentService.GetPaymentAsNotification(clientId, hmac, data);

            if (paymentResult.result)
            {
                if (paymentResult.FormTypeGuid == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
                {
                    result = await _registerMediatorFormService.SavePaymentByService(paymentResult.applicationGuid, paymentResult.message);
                }
                else if (paymentResult.FormTypeGuid == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                {
                    result = await _registerTrainingOrganizationFormService.SavePaymentByService(paymentResult.applicationGuid, paymentResult.message);
                }
            }

            return Json(new { result = result });
        }

        /// <summary>
        /// Neither Successfull nor Unsuccessfull takes parameters, so the appGuid and formType
        /// query values from the redirect are not bound here.
        /// </summary>
        public ActionResult Successfull()
        {
            return View("Successfull");
        }

        public ActionResult Unsuccessfull()
        {
            return View("Unsuccessfull");
        }

        /// <summary>
        /// This action and the ones below carry no verb attribute, so any HTTP method reaches them,
        /// and MVC writes each returned string as the response body.
        /// </summary>
        public string SendPaymentRequest(Guid applicationFormGuid)
        {

            return _paymentService.GeneratePaymentRequest(applicationFormGuid);

        }

        public string GetAccessCode(string paymentRequestId, Guid? applicationFormGuid)
        {
            return _paymentService.GetAccessCode(paymentRequestId, applicationFormGuid);
        }

        public string GetPaymentsById(string[] requestIds)
        {
            return _paymentService.GetPaymentsById(requestIds);
          
        }

        public string GetPaymentsStatusById(string[] requestIds)
        {
            return _paymentService.GetPaymentsStatusById(requestIds);
        }

        public string SuspendPaymentRequest(string paymentRequestId)
        {
            return _paymentService.SuspendPaymentRequest(paymentRequestId);             
        }

        public string SetStatusPaid(string paymentRequestId, int paymentMethod, string paymentDescription)
        {
            return _paymentService.SetStatusPaid(paymentRequestId, paymentMethod, paymentDescription);         
        }

        /// <summary>
        /// Returning Task&lt;string&gt; makes this an asynchronous action, and the awaited string
        /// becomes the response content.
        /// </summary>
        public Task<string> GetPaymentOrder(string paymentRequestId)
        {
            return _paymentService.GetPaymentOrder(paymentRequestId);                
        }

        public string VposPayment(string paymentRequestId)
        {
            return _paymentService.VposPayment(paymentRequestId);
        }
    }
}
