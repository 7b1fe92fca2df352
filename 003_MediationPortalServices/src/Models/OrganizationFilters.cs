/*
 * Holds the criteria for filtering organizations: text fields, a status GUID, an optional
 * creation-date range, and an address whose missing country and district GUIDs are filled in when
 * it is assigned.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using System;

namespace MediationPortal.Services.Models
{
    public class OrganizationFilters
    {
        private FullAddress _OrgFullAddress;
        public string Name { get; set; }
        public string EIK { get; set; }
        public Guid Status { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime? DateCreatedFrom { get; set; }
        public DateTime? DateCreatedTo { get; set; }
        public string OrganizationContacts { get; set; }
        public string Email { get; set; }
        public FullAddress OrgFullAddress
        {
            get
            {
                return _OrgFullAddress;
            }
            set
            {
                _OrgFullAddress = value;
                // The setter requires a non-null address, since it reads properties of value.
                // Right after the set, CountryGUID and DistrictGUID hold Guid.Empty wherever they
                // had no value.
                if (!value.CountryGUID.HasValue)
                {
                    _OrgFullAddress.CountryGUID = Guid.Empty;
                }
                if (!value.DistrictGUID.HasValue)
                {
                    _OrgFullAddress.DistrictGUID = Guid.Empty;
                }
            }
        }
    }
}
