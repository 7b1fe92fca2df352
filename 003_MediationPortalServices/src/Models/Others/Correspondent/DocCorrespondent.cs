/*
 * Links a document, by DocId, to a correspondent and optionally to one of its contacts. It also
 * holds a role type, an optional exchange flag, and the correspondent's registration number and
 * date.
 */
using MediationPortal.Services.Enums;
using MediationPortal.Services.Models.Others.Correspondent;
using System;

namespace MediationPortal.Services.Models.Others.Correspondent
{
    public class DocCorrespondent : Entity
    {
        public int DocId { get; set; }
        public int CorrespondentId { get; set; }
        public Correspondent Correspondent { get; set; }
        public int? CorrespondentContactId { get; set; }
        public CorrespondentContact CorrespondentContact { get; set; }

        public DocCorrespondentType DocCorrespondentType { get; set; }

        /// <summary>
        /// Nullable, so it can be true, false or not set.
        /// </summary>
        public bool? IsDocExchanged { get; set; }
        public string CorrRegNumber { get; set; }
        public DateTime? CorrRegDate { get; set; }
    }
}
