using MediationPortal.Services.Models.MediationCaseEventModels;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.MediationCaseEventModels
{
    /// <summary>
    /// CaseEvent form model
    /// </summary>
    public class CaseEventFormModel
    {
        /// <summary>
        /// Guid
        /// </summary>
        public Guid GUID { get; set; }
        /// <summary>
        /// Event's case Guid
        /// </summary>
        public Guid CaseGuid { get; set; }
        /// <summary>
        /// Event start date
        /// </summary>		
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// Event end date
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Event description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Description of the resolution or other reason that the event was not held.
        /// </summary>
        public string Notes { get; set; }
        /// <summary>
        /// List of third persons
        /// </summary>
        public List<CaseThirdPersonViewModel> CaseThirdPerson { get; set; }
        /// <summary>
        /// List of participant GUIDs
        /// </summary>
        public List<string> CaseParticipants { get; set; }
        /// <summary>
        /// Attached documents
        /// </summary>
        public List<AttachedDocumentInfo> Documents { get; set; }

		/// <summary>
		/// Event duration
		/// </summary>
		public string Duration { get; set; }
		/// <summary>
		/// Notes to event
		/// </summary>
		public string EventNotes { get; set; }
		/// <summary>
		/// Result of the event
		/// </summary>
		public string Result { get; set; }
        /// <summary>
        /// Event type Guid
        /// </summary>
        public Guid TypeGUID { get; set; }

        /// <summary>
        /// The lists start empty, so a posted form that omits third persons, participants or
        /// documents keeps empty lists, not null.
        /// </summary>
        public CaseEventFormModel()
        {
            CaseThirdPerson = new List<CaseThirdPersonViewModel>();
            // Entries are participant GUIDs held as strings. They must be parsed before they are
            // compared with Guid members such as UserId.
            CaseParticipants = new List<string>();
            Documents = new List<AttachedDocumentInfo>();
        }
    }
}
