/*
 * Declares the content administration calls: navigation menu definitions and pages, public page
 * lookup by URL, service descriptions with file attachments, role and menu dropdowns, the
 * mediators' privacy statement, and home page data. Most calls wrap their results in
 * OperationResult; GetPage and GetPublicService return raw values.
 */
using System;
using System.Collections.Generic;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.ContentManagement;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IContentManagementService
    {
        /// <summary>
        /// isGloballyVisible is nullable, which gives a third state beside true and false; page and
        /// pageSize control paging.
        /// </summary>
        OperationResult<object> GetMenuDefinitionsForNavigation(bool? isGloballyVisible, int page, int pageSize);
        OperationResult<object> GetSingleMenuDefinition(Guid id);
        OperationResult<MenuDefinition> SubmitPage(MenuDefinition page);
        OperationResult<List<MenuDefinition>> AllPages();
        OperationResult<MenuDefinition> GetPageData(Guid id);
        OperationResult<MenuPublicDefinition> GetPublicPageData(string url);
        OperationResult<bool> CreateMenuDefinition(MenuDefinition model);
        OperationResult<bool> UpdateMenuDefinition(MenuDefinition model);
        /// <summary>
        /// Takes the id as a string, unlike the Guid ids the lookup methods use.
        /// </summary>
        OperationResult<bool> DeleteMenuDefinition(string id);
        OperationResult<MenuDefinition> DeletePageFile(Guid pageGuid, Guid attachmentGuid);
        OperationResult<object[]> GetSubMenuDefinitionsDropdown();
        OperationResult<object[]> GetMainMenuDefinitionsDropdown();
        OperationResult<List<ServicesViewModel>> GetServices();
        OperationResult<ServicesViewModel> GetServiceDetails(Guid id);
        /// <summary>
        /// Returns only a Guid, not the updated model.
        /// </summary>
        OperationResult<Guid> ArchiveAndUpdateService(ServicesViewModel model);
        OperationResult<ServicesViewModel> DeleteServiceFile(Guid serviceGuid, Guid attachmentGuid);
        OperationResult<object[]> GetRolesDropdown();
        OperationResult<PrivacyDeclarationVM> GetMediatorsPrivacyStatement();
        OperationResult<PrivacyDeclarationVM> GetMediatorsSignedPrivacyStatement(Guid privacyStatementGuid);
        string GetPage(string id);
        OperationResult<PublicService> GetPublicServiceContent(Guid serviceGuid);
        PublicService GetPublicService(Guid serviceGuid);
        OperationResult<HomePage> GetHomePageData();
    }
}
