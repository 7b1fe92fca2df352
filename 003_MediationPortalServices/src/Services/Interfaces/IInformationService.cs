/*
 * Declares the management of information items grouped in sections: section lists, submitting and
 * listing items, and public reads that find a section by its URL, either as a page of items or as
 * one item by its own URL.
 */
using System;
using System.Collections.Generic;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.ContentManagement;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IInformationService
    {
        OperationResult<List<KeyValuePair<Guid, string>>> GetSections();
        OperationResult<List<SectionInfo>> GetActiveSections();
        OperationResult<InformationModel> SubmitInformation(InformationModel info);
        OperationResult<List<InformationModel>> GetInformations();
        OperationResult<InformationModel> GetInfoContent(Guid id);
        OperationResult<PublicSectionResult> GetPublicInfosBySection(string sectionUrl, int page, int perpage);
        OperationResult<PublicInformationModel> GetPublicInfoContentBySectionAndUrl(string sectionUrl, string url);
    }
}
