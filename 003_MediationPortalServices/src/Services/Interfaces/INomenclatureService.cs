/*
 * Declares maintenance of nomenclature lists. It covers reading headers and the items for one
 * header Guid, and submitting single items, professional directions and sections. It also covers
 * reading and saving the required form documents list.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface INomenclatureService
    {
        OperationResult<List<NomenclatureMetadataModel>> GetNomenclatureHeaders();
        OperationResult<List<NomenclatureModel>> GetNomenclatureItems(Guid guid);
        OperationResult<NomenclatureModel> SubmitNomenclature(NomenclatureModel item);
        OperationResult<List<RequiredFormDocumentsModel>> GetData();
        OperationResult<List<KeyValuePair<Guid, string>>> GetAttachedDocumentTypes();
        /// <summary>
        /// Takes and returns a whole list of RequiredFormDocumentsModel, the same type GetData
        /// returns, so the list is saved in one call.
        /// </summary>
        OperationResult<List<RequiredFormDocumentsModel>> SaveChanges(List<RequiredFormDocumentsModel> container);
        /// <summary>
        /// This and GetProfessionalDirectionsFiltered repeat the IMetaDataService signatures
        /// exactly.
        /// </summary>
        OperationResult<List<ProfessionalDirectionModel>> GetProfessionalDirections();
        OperationResult<List<KeyValuePair<Guid, string>>> GetProfessionalDirectionsFiltered(Guid educationFieldGUID);
        OperationResult<ProfessionalDirectionModel> SubmitProfessionalDirection(ProfessionalDirectionModel item);
        OperationResult<List<Section>> GetSections();
        OperationResult<Section> SubmitSection(Section item);
    }
}
