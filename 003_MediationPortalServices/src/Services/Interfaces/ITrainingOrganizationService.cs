/*
 * Declares the training organization register contract. It covers paged search with
 * OrganizationFilters, a status lookup, detail reads by Guid and exports in several formats.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.ExportModels;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface ITrainingOrganizationService
    {
        OperationResult<SearchModel<TrainingOrganizationInfoModel>> SearchTrainingOrganizations(int page, int perpage, OrganizationFilters filters);
        OperationResult<List<KeyValuePair<Guid, string>>> GetOrganizationStatuses();
        OperationResult<TrainingOrganizationInfoModelView> GetOrganizationDetails(Guid id);
        OperationResult<List<TrainingOrganizationInfoModel>> GetOrganizationsFullDetails(Guid id);
        /// <summary>
        /// The file exports return raw bytes with no OperationResult.
        /// ExportTrainingOrganizationsToJson returns the ExportTrainingOrganization list directly.
        /// </summary>
        byte[] ExportTrainingOrganizationsToCSV();
        byte[] ExportTrainingOrganizationsToXml();
        byte[] ExportTrainingOrganizationsToJsonFile();
        List<ExportTrainingOrganization> ExportTrainingOrganizationsToJson();
    }
}
