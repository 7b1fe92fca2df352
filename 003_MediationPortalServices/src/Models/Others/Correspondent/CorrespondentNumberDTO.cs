/*
 * Carries a correspondent's registration number text and optional registration date, the same pair
 * that DocCorrespondent stores.
 */
using System;

namespace MediationPortal.Services.Models.Others.Correspondent
{
    public class CorrespondentNumberDTO
    {
        public string CorrRegNumber { get; set; }
        public DateTime? CorrRegDate { get; set; }
    }
}
