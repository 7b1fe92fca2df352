/*
 * Holds one contact point of a correspondent: address lines, phone, fax, email, and an optional
 * country, district, municipality and settlement, each kept as a nullable id plus an object
 * reference.
 */
using MediationPortal.Services.Models.Others.Location;
using System;

namespace MediationPortal.Services.Models.Others.Correspondent
{
    public class CorrespondentContact: Entity
    {
        public int CorrespondentContactId { get; set; }
        public int CorrespondentId { get; set; }
        public Correspondent Correspondent { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public int? CountryId { get; set; }
        public Country Country { get; set; }
        public string ForeignerSettlement { get; set; }
        public string PostCode { get; set; }
        public string Address { get; set; }   
        public string PostOfficeBox { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public int? DistrictId { get; set; }
        public District District { get; set; }
        public int? MunicipalityId { get; set; }
        public Municipality Municipality { get; set; }
        public int? SettlementId { get; set; }
        public Settlement Settlement { get; set; }
        /// <summary>
        /// Joins the settlement name and the address, then strips commas and spaces from the ends.
        /// With Settlement null and Address "Main St", the text ", Main St" becomes "Main St"; with
        /// both missing, ", " becomes an empty string.
        /// </summary>
        public string DisplayName => (this.Settlement?.Name + ", " + this.Address).Trim(',').Trim();
        public bool IsActive { get; set; }
    }
}
