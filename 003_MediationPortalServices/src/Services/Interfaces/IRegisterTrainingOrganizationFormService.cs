/*
 * Extends IFormBaseService for RegisterOrganizationForm. It has the same print, payment and
 * payment-information members as IRegisterMediatorFormService, typed for training organizations,
 * without the certificate or credential members.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.PrintModels;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using System;
using System.Threading.Tasks;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IRegisterTrainingOrganizationFormService : IFormBaseService<RegisterOrganizationForm>
    {
        OperationResult<TrainingOrganizationPrintVM> PrintForm(Guid id);
        Task<OperationResult<RegisterOrganizationForm>> SavePayment(RegisterOrganizationForm form);
        /// <summary>
        /// Returns only a bool, so no message or data comes back with it.
        /// </summary>
        Task<bool> SavePaymentByService(Guid applicationGuid, string paymentDescription);
        OperationResult<TrainingOrganizationPaymentInfoModel> GetApplicationForPaymentInstructionsForm(Guid id, string urlScheme);
        OperationResult<PaymentApplicationPublicInfo> GetPaymentInformation(Guid applicationGuid);
    }
}
