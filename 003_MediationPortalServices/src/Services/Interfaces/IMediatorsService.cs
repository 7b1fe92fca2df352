/*
 * Declares the mediator register contract. It covers status and organization lookups, paged
 * searches for public and admin views, detail reads by Guid, admin saves and exports. Both
 * searches take a page, a page size and a MediatorFilters object, and return a SearchModel
 * wrapper.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.ExportModels;
using MediationPortal.Services.Models.MediatorModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IMediatorsService
    {
        OperationResult<List<KeyValuePair<Guid, string>>> GetMediatorStatuses();
        OperationResult<SearchModel<MediatorListInfoModel>> SearchMediators(int page, int perpage, MediatorFilters filters);
        OperationResult<SearchModel<MediatorListAdminInfoModel>> SearchMediatorsByAdmin(int page, int perpage, MediatorFilters filters);
        OperationResult<List<KeyValuePair<Guid, string>>> GetOrganizations();
        OperationResult<MediatorInfoModel> GetMediatorDetails(Guid id);
        OperationResult<MediatorInfoModelView> GetMediatorViewDetails(Guid id);
        OperationResult<List<MediatorInfoModel>> GetMediatorFullDetails(Guid id);
        OperationResult<MediatorAdminModel> GetMediatorFullDetailsAdministrator(Guid id);
        /// <summary>
        /// Unlike its neighbours, this returns a bare nullable Guid rather than an OperationResult,
        /// so callers must test for null instead of checking a result.
        /// </summary>
        Guid? GetMediatorByUser(string userId);
        OperationResult<List<MediatorInfoModel>> GetCaseMediators(Guid caseGuid);
        OperationResult<MediatorAdminModel> SaveMediatorByAdmin(MediatorAdminModel mediator);
        Task<OperationResult<MediatorAdminModel>> SaveMediatorIncomingNumberByAdmin(MediatorAdminModel mediator);
        /// <summary>
        /// The three file exports return raw byte arrays with no OperationResult wrapper.
        /// ExportMediatorsToJson returns the ExportMediator list itself.
        /// </summary>
        byte[] ExportMediatorsToCSV();
        byte[] ExportMediatorsToXml();
        byte[] ExportMediatorsToJsonFile();
        List<ExportMediator> ExportMediatorsToJson();

    }
}
