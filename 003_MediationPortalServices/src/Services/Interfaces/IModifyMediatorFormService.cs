/*
 * Extends IFormBaseService for ModifyMediatorForm. It adds loading a mediator's current data into
 * a form, listing mediators for selection, printing by Guid and reading additional
 * ApplicationFormLog information.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.PrintModels;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IModifyMediatorFormService : IFormBaseService<ModifyMediatorForm>
    {
        OperationResult<ModifyMediatorForm> GetMediatorsCurrentData(Guid mediatorGuid);
        OperationResult<List<MediatorSelectVM>> GetMediatorsForSelection();
        OperationResult<MediatorPrintVM> PrintForm(Guid id);
        OperationResult<ApplicationFormLog> GetMediatorAdditionalInfo(Guid mediatorGuid);
    }
}
