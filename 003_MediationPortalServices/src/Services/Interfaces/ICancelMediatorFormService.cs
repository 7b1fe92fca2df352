/*
 * Extends the shared form service for mediator cancellation forms. It adds a mediator list for
 * selection, loading a mediator's current data as a cancellation form, printing, and the
 * mediator's additional information as an ApplicationFormLog.
 */
using System;
using System.Collections.Generic;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.PrintModels;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface ICancelMediatorFormService : IFormBaseService<CancelMediatorForm>
    {
        OperationResult<CancelMediatorForm> GetMediatorsCurrentData(Guid mediatorGuid);
        OperationResult<List<MediatorSelectVM>> GetMediatorsForSelection();
        OperationResult<MediatorPrintVM> PrintForm(Guid id);
        OperationResult<ApplicationFormLog> GetMediatorAdditionalInfo(Guid mediatorGuid);
    }
}
