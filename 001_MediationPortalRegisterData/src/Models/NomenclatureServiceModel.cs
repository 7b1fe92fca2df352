/*
 * Row shape for one item of a nomenclature data table. HasCodeColumn tells the writes whether to
 * include the Code column.
 */
using System;

namespace MediationPortal.RegisterData.Models
{
    public class NomenclatureServiceModel
    {
        public Guid GUID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsActive { get; set; }
        public bool HasCodeColumn { get; set; }
        public Guid NomenclatureGUID { get; set; }
    }
}
