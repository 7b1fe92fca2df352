/*
 * Describes a settlement list reply. SettlementResponseModel wraps SettlementModel entries, and
 * each entry refers to its district and municipality by numeric id and by code, and can also carry
 * nested DistrictModel and MunicipalityModel objects.
 */
using System.Collections.Generic;

namespace MediationPortal.Services.Models.InternalSystem
{
    /// <summary>
    /// The ids and codes for the municipality and district are stored apart from the nested objects
    /// below, and nothing here keeps the two in step.
    /// </summary>
    public class SettlementModel
    {
        public int settlementId { get; set; }
        public int municipalityId { get; set; }
        public int districtId { get; set; }
        public string code { get; set; }
        public string municipalityCode { get; set; }
        public string districtCode { get; set; }
        public string municipalityCode2 { get; set; }
        public string districtCode2 { get; set; }
        public string name { get; set; }
        public string typeName { get; set; }
        public string settlementName { get; set; }
        public string settlementNameEn { get; set; }
        public string typeCode { get; set; }
        public string mayoraltyCode { get; set; }
        public string category { get; set; }
        /// <summary>
        /// Altitude is kept as a string, not a number.
        /// </summary>
        public string altitude { get; set; }
        public bool isDistrict { get; set; }
        public bool isActive { get; set; }

        public DistrictModel district { get; set; }
        public MunicipalityModel municipality { get; set; }
    }


    public class DistrictModel
    {
        public int id { get; set; }
        public int districtId { get; set; }
        public string code { get; set; }
        public string code2 { get; set; }
        public string secondLevelRegionCode { get; set; }
        public string name { get; set; }
        public string nameEn { get; set; }
        public string mainSettlementCode { get; set; }
        /// <summary>
        /// Here isActive is a string, as in MunicipalityModel, while SettlementModel uses a bool,
        /// so these values are kept as text.
        /// </summary>
        public string isActive { get; set; }
    }

    public class MunicipalityModel
    {
        public int id { get; set; }
        public int municipalityId { get; set; }
        public int districtId { get; set; }
        public string code { get; set; }
        public string code2 { get; set; }
        public string name { get; set; }
        public string nameEn { get; set; }
        public string mainSettlementCode { get; set; }
        public string category { get; set; }
        public string isActive { get; set; }
    }

    public class SettlementResponseModel
    {
        public List<SettlementModel> result { get; set; }
    }
}
