/*
 * Row shape for one dbo.tbl_Nomenclature catalogue entry, which names the data table behind it.
 */
using System;

namespace MediationPortal.RegisterData.Models
{
    public class NomenclatureMetadataServiceModel
    {
        public Guid GUID { get; set; }
        public string TableName { get; set; }
        public string TitleToBeDisplayed { get; set; }
        public bool HasCodeColumn { get; set; }
    }
}
