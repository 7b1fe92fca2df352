/*
 * Holds the criteria for filtering mediators: name, personal number, citizenship, creation date
 * range, contacts, address, education, languages, specializations, status and membership. The
 * address setter fills missing country and district GUIDs with Guid.Empty. The constructor starts
 * both list criteria empty so callers can add to them.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.MediatorModels
{
    public class MediatorFilters
    {
        public string FullName { get; set; }
        public string EGN { get; set; }
        public Guid CitizenshipGUID { get; set; }
        public DateTime? DateCreatedFrom { get; set; }
        public DateTime? DateCreatedTo { get; set; }
        public string RegistrationNumber { get; set; }
        public string MediatorContact { get; set; }

        public string MediatorEmail { get; set; }

        /// <summary>
        /// A private auto-property used as the backing store for MediatorFullAddress.
        /// </summary>
        FullAddress _MediatorFullAddress { get; set; }
        public FullAddress MediatorFullAddress
        {
            get { return _MediatorFullAddress; }

            // Stores value, then replaces a null CountryGUID or DistrictGUID with Guid.Empty.
            // Since the backing store and value are the same object, the caller's address is
            // changed too. Assigning null throws NullReferenceException, because value's members
            // are read.
            set
            {
                _MediatorFullAddress = value;

                if (value.CountryGUID == null)
                {
                    _MediatorFullAddress.CountryGUID = Guid.Empty;
                }

                if (value.DistrictGUID == null)
                {
                    _MediatorFullAddress.DistrictGUID = Guid.Empty;
                }
            }
        }

        MediatorEducation _MediatorEducation { get; set; }
        public MediatorEducation MediatorEducation
        {
            get { return _MediatorEducation; }

            set
            {
                // Stores value, then reads two of its GUIDs. Passing null therefore throws
                // NullReferenceException.
                _MediatorEducation = value;

                var isEducationDegreeGUIDValid = value.EducationDegreeGUID;
                var isEducationDiscriptionGUID = value.EducationFieldGUID;
            }
        }

        public List<string> MediatorForeignLanguages { get; set; }
        public List<string> MediatorSpecializations { get; set; }
        /// <summary>
        /// A plain Guid, so an unset value here and in OrganizationMembership is Guid.Empty, not
        /// null.
        /// </summary>
        public Guid MediatorStatus { get; set; }
        public Guid OrganizationMembership { get; set; }
        /// <summary>
        /// Nullable, so it has three states: true, false, or unset.
        /// </summary>
        public bool? HasIncomingNumber { get; set; }

        public MediatorFilters()
        {
            MediatorForeignLanguages = new List<string>();
            MediatorSpecializations = new List<string>();
        }
    }
}
