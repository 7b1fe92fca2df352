/*
 * Describes a correspondent with identity, naming, grouping and tenant data, plus a collection of
 * contacts. A new instance starts active with an empty contact list, and its display name is taken
 * from Search.
 */
using MediationPortal.Services.Enums;
using MediationPortal.Services.Models.Others.Location;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.Others.Correspondent
{
    public class Correspondent
    {
        public const string Empty = "Empty";

        /// <summary>
        /// Starting with an empty list lets callers add contacts without a null check. New
        /// correspondents stay active until IsActive is cleared.
        /// </summary>
        public Correspondent()
        {
            CorrespondentContacts = new List<CorrespondentContact>();
            IsActive = true;
        }

        public int CorrespondentId { get; set; }
        public int? TenantId { get; set; }
        public CorrespondentType CorrespondentType { get; set; }
        /// <summary>
        /// The integer id and the CorrespondentGroup object are separate properties for the same
        /// group, and nothing here keeps them in step.
        /// </summary>
        public int CorrespondentGroupId { get; set; }
        public CorrespondentGroup CorrespondentGroup { get; set; }
        public int? RegisterIndexId { get; set; }
        public string Uin { get; set; }
        public string Name { get; set; }
        public string Search { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string ForeignerUINType { get; set; }
        public DateTime? BirthDate { get; set; }
        public string LegalEntityRegisterName { get; set; }
        public string LegalEntityOtherData { get; set; }
        public ICollection<CorrespondentContact> CorrespondentContacts { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUserId { get; set; }
        public string Alias { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Returns Search unchanged, so it is null whenever Search is unset.
        /// </summary>
        public string DisplayName => Search;        
    }
}
