using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.MediationCaseEventModels
{
    /// <summary>
    /// Case event view model
    /// </summary>
    public class CaseEventViewModel
    {
        /// <summary>
        /// Case event GUID
        /// </summary>
        public Guid GUID { get; set; }
        /// <summary>
        /// Case GUID
        /// </summary>
        public Guid CaseGUID { get; set; }
        /// <summary>
        /// Event type GUID
        /// </summary>
        public Guid TypeGUID { get; set; }
        /// <summary>
        /// Event start date
        /// </summary>
        public DateTime StartDate { get; set; }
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
        /// Result of the event
        /// </summary>	
        public string Result { get; set; }
        /// <summary>
        /// Notes to event
        /// </summary>	
        public string EventNotes { get; set; }
        /// <summary>
        /// Event duration
        /// </summary>	
        public string Duration { get; set; }
        /// <summary>
        /// Case event name
        /// </summary>	
        public string CaseEventName { get; set; }
        /// <summary>
        /// List of attached documents
        /// </summary>	
        public List<AttachedDocumentInfo> Documents { get; set; }
        /// <summary>
        /// List of third case members
        /// </summary>
        public List<CaseThirdPersonViewModel> CaseThirdPerson { get; set; }
        /// <summary>
        /// List of participants
        /// </summary>
        public List<CaseEventParticipantViewModel> CaseParticipants { get; set; }
        /// <summary>
        /// List of case members and third parties invited to participate in the event
        /// </summary>
        public List<KeyValuePair<string, string>> CaseEventParticipants { get; set; }
        /// <summary>
        /// List of third persons participating in the event
        /// </summary>
        public List<string> CaseEventThirdParticipants { get; set; }
        /// <summary>
        /// CaseEventStatusGUID
        /// </summary>
        public Guid CaseEventStatusGUID { get; set; }
        /// <summary>
        /// CaseEventStatusName
        /// </summary>
        public string CaseEventStatusName { get; set; }
        /// <summary>
        /// Event creator userid
        /// </summary>
        public string InitiatorUserId { get; set; }
        /// <summary>
        /// Confirmed event participants
        /// </summary>
        public int ConfirmedParticipants { get; set; }
        /// <summary>
        /// Total number of event participants
        /// </summary>
        public int TotalParticipants { get; set; }

        /// <summary>
        /// All five lists start empty, so views can iterate them without null checks. StartDate is
        /// non-nullable here, while CaseEventFormModel.StartDate is nullable. Converting a form
        /// with no start date therefore gives DateTime.MinValue unless a value is supplied.
        /// </summary>
        public CaseEventViewModel()
        {
            Documents = new List<AttachedDocumentInfo>();
            CaseThirdPerson = new List<CaseThirdPersonViewModel>();
            // CaseParticipants, CaseEventParticipants and CaseEventThirdParticipants are separate
            // lists, and this type does not keep them in sync. ConfirmedParticipants and
            // TotalParticipants are stored counts, not computed from the lists.
            CaseParticipants = new List<CaseEventParticipantViewModel>();
            // Key and value are both strings. Which side holds the identifier is decided by the
            // code that fills the list, not by this type.
            CaseEventParticipants = new List<KeyValuePair<string, string>>();
            CaseEventThirdParticipants = new List<string>();
        }
    }
}
