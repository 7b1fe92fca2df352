/*
 * Declares user lookups and checks. It covers allowed actions, roles, user info in case, event or
 * additional mediator context, mediator user lookups, and validators for identifier strings.
 */
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IUserManagementService
    {
        List<eAllowedAction> GetUserAllowedActions(string userId);
        OperationResult<UserInfo> GetUserInfo(string userId);
        OperationResult<List<string>> GetUserRoles();
        /// <summary>
        /// All three parameters are nullable or optional, so one member serves callers with or
        /// without a case, a primary mediator and an explicit user id.
        /// </summary>
        OperationResult<UserInfo> GetCurrentUserInfo(Guid? caseGuid, Guid? primaryMediatorGuid = null, string userId = null);
        /// <summary>
        /// The validators take raw strings and return a plain bool, so no reason for a rejection is
        /// reported.
        /// </summary>
        bool IsValidEGN(string egnStr);
        bool IsValidLNCH(string lnchStr);
        /// <summary>
        /// Returns the AspNetUser unwrapped, while GetMediatorUserId below wraps only the id
        /// string.
        /// </summary>
        AspNetUser GetMediatorUser(Guid id);
        OperationResult<string> GetMediatorUserId(Guid id);
        OperationResult<UserInfo> GetCurrentUserForEvent(Guid caseGuid, Guid primaryMediatorGuid, Guid cred);
        OperationResult<UserInfo> GetAdditinalMediatorInfo(Guid caseGuid, Guid newMediatorGuid);
        OperationResult<UserInfo> CurrentUserIsMediator(string userId);
        bool hasUserAttachments(string id);
        bool ValidateEIK(string eikString);
    }
}
