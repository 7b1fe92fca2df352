/*
 * Extends IFormBaseService for RegisterMediatorForm. It adds printing, payment recording,
 * certificate attachment and sending, credential validation against an access token, and payment
 * information lookups.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.MediatorModels;
using MediationPortal.Services.Models.PrintModels;
using System;
using System.Threading.Tasks;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IRegisterMediatorFormService : IFormBaseService<RegisterMediatorForm>
    {
        OperationResult<MediatorPrintVM> PrintForm(Guid id);
        Task<OperationResult<RegisterMediatorForm>> SavePayment(RegisterMediatorForm form);
        /// <summary>
        /// Returns a bare Task&lt;bool&gt; keyed by application Guid and a description. SavePayment
        /// above instead takes the whole form and returns a wrapped form.
        /// </summary>
        Task<bool> SavePaymentByService(Guid applicationGuid, string paymentDescription);
        OperationResult<RegisterMediatorForm> AttachCertificateToForm(Guid formGuid, Guid certificateGuid);
        OperationResult<RegisterMediatorForm> ValidateCredentials(Guid formGUID, Guid certificateAccessToken);
        OperationResult<MediatorPaymentInfoModel> GetApplicationForPaymentInstructionsForm(Guid id, string urlScheme);
        OperationResult<PaymentApplicationPublicInfo> GetPaymentInformation(Guid applicationGuid);
        /// <summary>
        /// The lower-case name is part of the contract, so implementations and callers must use
        /// sendCertificate exactly. It takes the form Guid and a URL string.
        /// </summary>
        Task<OperationResult<RegisterMediatorForm>> sendCertificate(Guid formGuid, string URL);
    }
}
