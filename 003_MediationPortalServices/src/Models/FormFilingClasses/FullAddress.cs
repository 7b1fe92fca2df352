/*
 * An address made of nullable country, district, municipality and settlement GUIDs plus a
 * free-text line; any part may be left unset.
 */
using System;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class FullAddress
    {
        public Guid? CountryGUID { get; set; }
        public Guid? DistrictGUID { get; set; }
        public Guid? MunicipalityGUID { get; set; }
        public Guid? SettlementGUID { get; set; }
        public string Address { get; set; }
    }
}
