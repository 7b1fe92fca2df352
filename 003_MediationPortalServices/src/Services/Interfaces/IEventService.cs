/*
 * Declares the handling of mediation case events: listing and saving events, listing participants,
 * and attaching files. It also covers participants confirming or rejecting, ending an event and
 * saving notes. Participant actions take a cred Guid beside the event Guid. SaveCaseEvent and
 * ConfirmEventParticipating are the asynchronous calls, and SaveCaseEvent also takes a URL.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.MediationCaseEventModels;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IEventService
    {
        OperationResult<List<CaseEventViewModel>> GetCaseEvents(Guid caseGuid);
        Task<OperationResult<CaseEventViewModel>> SaveCaseEvent(CaseEventFormModel model, string url);
        OperationResult<List<KeyValuePair<Guid, string>>> GetCaseParticipants(Guid caseGuid);
        OperationResult<string> UploadEventFile(Guid fileGuid, Guid fileGuid1);
        OperationResult<CaseEventViewModel> GetEventData(Guid caseGuid, Guid eventGuid, Guid cred);
        Task<OperationResult<CaseEventViewModel>> ConfirmEventParticipating(Guid eventGuid, Guid cred);
        OperationResult<CaseEventViewModel> RejectEventParticipating(Guid eventGuid, Guid cred);
        OperationResult<CaseEventViewModel> EndEvent(Guid eventGuid);
        OperationResult<CaseEventViewModel> SaveEventNotes(Guid eventGuid, string notes);
    }
}
