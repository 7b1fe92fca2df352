/*
 * Data-access contract for nomenclatures. Catalogue entries list the tables, and GetTableName or
 * GetMetadata resolves a catalogue GUID to a table name. The item reads and writes take that name,
 * and each write takes the user id recorded in the change log.
 */
using MediationPortal.RegisterData.Models;
using System;
using System.Collections.Generic;

namespace MediationPortal.RegisterData.Repositories
{
    public interface INomenclatureRepository
    {
        List<NomenclatureMetadataServiceModel> GetNomenclatureHeaders();
        bool TableHasCodeColumn(string tableName);
        List<NomenclatureServiceModel> GetNomenclatureItems(Guid guid);
        string GetTableName(Guid guid);
        NomenclatureServiceModel GetNomenclatureItem(string tableName, Guid guid);
        void CreateNomenclature(NomenclatureServiceModel item, string tableName, string userId);
        void UpdateNomenclature(NomenclatureServiceModel itemDB, NomenclatureServiceModel item, string tableName, string userId);
        NomenclatureMetadataServiceModel GetMetadata(Guid nomenclatureGUID);
    }
}
