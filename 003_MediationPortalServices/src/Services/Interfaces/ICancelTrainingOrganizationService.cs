/*
 * Extends the shared form service for organization cancellation forms. It adds an organization
 * list for selection, loading an organization's current data as a cancellation form, printing, and
 * the organization's additional information as an ApplicationFormLog.
 */
using System;
using System.Collections.Generic;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.PrintModels;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface ICancelTrainingOrganizationService : IFormBaseService<CancelOrganizationForm>
    {
        OperationResult<List<OrganizationSelectVM>> GetOrganizationsForSelection();
        OperationResult<CancelOrganizationForm> GetOrganizationCurrentData(Guid id);
        OperationResult<TrainingOrganizationPrintVM> PrintForm(Guid id);
        OperationResult<ApplicationFormLog> GetOrganizationAdditionalInfo(Guid organizationGuid);
    }
}
