/*
 * Declares listings of application forms: one user's own forms, the status list as Guid and name
 * pairs, and a filtered, paged search that also receives the user id.
 */
using System;
using System.Collections.Generic;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IApplicationFormIndexService
    {
        OperationResult<List<ApplicationFormIndexItem>> GetMyApplicationForms(string userId);
        OperationResult<List<KeyValuePair<Guid, string>>> GetApplicationFormStatuses();
        OperationResult<SearchModel<ApplicationFormIndexItem>> GetAllApplicationForms(int page, int perpage, ApplicationFilters filters, string userId);
    }
}
