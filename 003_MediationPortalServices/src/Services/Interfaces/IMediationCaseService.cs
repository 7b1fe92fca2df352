/*
 * Declares the contract for work on a mediation case keyed by a Guid. It covers reading and saving
 * the case form, responding and representative parties, additional mediators, privacy and
 * procedure agreements, events, termination, logs, and outgoing invitations. Every member returns
 * an OperationResult<T>, either directly or inside a Task, so callers read the outcome from that
 * wrapper. Most members wrap the resulting MediationCaseForm. The Task-returning members must be
 * awaited, and the rest run synchronously. The interface itself imposes no call order between
 * steps.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.MediationCaseModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IMediationCaseService
    {
        /// <summary>
        /// respondingPartyAccessToken is optional and defaults to null, so a caller can pass only
        /// the case Guid. The two members below take the same nullable token without a default, so
        /// an argument, even null, must be supplied.
        /// </summary>
        OperationResult<MediationCaseForm> GetForm(Guid caseGuid, Guid? respondingPartyAccessToken = null);
        OperationResult<string> GetRespondingPartyEmail(Guid caseGuid, Guid? respondingPartyAccessToken);
        OperationResult<string> GetRespondingPartyUserName(Guid caseGuid, Guid? respondingPartyAccessToken);
        OperationResult<MediationCaseForm> SaveForm(MediationCaseForm caseForm);
        Task<OperationResult<MediationCaseForm>> RegisterForm(MediationCaseForm caseForm);
        Task<OperationResult<MediationCaseForm>> RefuseToMediate(Guid caseGuid, string message);
        Task<OperationResult<MediationCaseForm>> AgreeToMediate(Guid caseGuid);
        Task<OperationResult<MediationCaseForm>> RegisterRespondingParty(Guid caseGuid, Guid accessToken);
        OperationResult<MediationCaseForm> MarkTaxesAgreed(Guid caseGuid, string taxesNotes);
        /// <summary>
        /// RepresentingUserId is the only optional string parameter in this interface and defaults
        /// to null. Its capitalised name is part of the contract, so callers using named arguments
        /// must spell it this way.
        /// </summary>
        OperationResult<MediationCaseForm> GrantAccessToThirdParty(Guid caseGuid, string name, string description, string RepresentingUserId = null);
        Task<OperationResult<string>> GrantAccessToAdditionalMediator(Guid caseGuid, Guid newMediatorGuid);
        Task<OperationResult<MediationCaseForm>> SignPrivacyStatement(Guid caseGuid, Guid privacyStatementGUID);
        Task<OperationResult<MediationCaseForm>> SignAgreementForPocedureOpening(Guid caseGuid);
        /// <summary>
        /// Takes a case Guid, an event Guid and cred, where the neighbouring lookups take only the
        /// case Guid. GetFormDataForMediatorConfirmation below pairs the case Guid with a new
        /// mediator Guid instead.
        /// </summary>
        OperationResult<MediationCaseForm> GetFormDataFormConfirmation(Guid caseGuid, Guid eventGuid, Guid cred);

        OperationResult<MediationCaseForm> GetFormDataForMediatorConfirmation(Guid caseGuid, Guid newMediatorGuid);
        OperationResult<MediationCaseForm> StartEvent(Guid caseGuid, Guid eventType, string Description, List<string> participantUserIds);
        OperationResult<MediationCaseForm> EndEvent(Guid eventGuid, string eventResult);
        Task<OperationResult<MediationCaseForm>> RequestTermination(Guid caseGuid, string message);
        Task<OperationResult<MediationCaseForm>> Termination(Guid caseGuid, string message);
        OperationResult<List<CaseFormLog>> GetCaseFormLog(Guid id);
        OperationResult<List<KeyValuePair<Guid, string>>> GetDisputeSubjects();
        OperationResult<MediationCaseForm> SaveRespondingPartyChangedForm(MediationCaseForm form);
        /// <summary>
        /// The caller supplies the confirmation URL as a string.
        /// SendConfirmationEmailForActiveMediation below has the same parameter list and result
        /// type.
        /// </summary>
        Task<OperationResult<string>> SendRespondingPartyInvitation(Guid caseGuid, Guid respondingPartyAccessToken, string respondingPartyConfirmationURL);
        Task<OperationResult<string>> AdditionalMediatorRefuseToMediate(Guid caseGuid, string message);
        Task<OperationResult<string>> SendConfirmationEmailForActiveMediation(Guid caseGuid, Guid respondingPartyAccessToken, string respondingPartyConfirmationURL);
        /// <summary>
        /// The list filter is a free-form string, not an enum, so the compiler does not check which
        /// values callers pass.
        /// </summary>
        OperationResult<List<MediationCaseFormVM>> GetMyMediations(string type);
        Task<OperationResult<string>> SendInvitationToAdditionalMediator(Guid caseGuid, Guid newMediatorGuid, string url);
        /// <summary>
        /// Takes the whole form, a URL and a flag that is true for an applicant representative and
        /// false otherwise. It returns the RepresentativePerson rather than the form.
        /// </summary>
        Task<OperationResult<RepresentativePerson>> SignInRepresentativeParty(MediationCaseForm form, string url, bool isApplicantRepresentative);
        Task<OperationResult<string>> ConfirmRepresentativePerson(Guid caseGuid, Guid cred);
        Task<OperationResult<string>> RejectRepresentativePerson(Guid caseGuid, Guid cred);
        Task<OperationResult<MediationCaseForm>> SendMediationAdreementToSides(Guid caseGuid, string agreementContent, string url);
        Task<OperationResult<MediationCaseForm>> SendAgreementForPocedureClosing(Guid caseGuid, string agreementContent, string url);
        Task<OperationResult<MediationCaseForm>> SignAgreementForPocedureClosing(Guid caseGuid);
        Task<OperationResult<MediationCaseForm>> SendRefuseEmailForMediation(Guid caseGuid, Guid respondingPartyAccessToken);
    }
}
