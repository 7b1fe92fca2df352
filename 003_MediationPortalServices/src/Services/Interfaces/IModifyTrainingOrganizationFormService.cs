/*
 * Extends IFormBaseService for ModifyOrganizationForm. Its select, current-data, print and
 * additional-info members mirror IModifyMediatorFormService, typed for training organizations.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.PrintModels;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IModifyTrainingOrganizationFormService : IFormBaseService<ModifyOrganizationForm>
    {
        OperationResult<List<OrganizationSelectVM>> GetOrganizationsForSelection();
        OperationResult<ModifyOrganizationForm> GetOrganizationCurrentData(Guid id);
        OperationResult<TrainingOrganizationPrintVM> PrintForm(Guid id);
        OperationResult<ApplicationFormLog> GetOrganizationAdditionalInfo(Guid organizationGuid);
    }
}
