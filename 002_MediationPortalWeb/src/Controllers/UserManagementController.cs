/*
 * Gives the client JSON about the signed-in user and related mediators: profile, roles, allowed
 * actions, and case-linked user data. Most actions take the user id from CustomAppContext.Current,
 * so they act on the caller. Only GetUserInfo carries its own Authorize attribute. Each action
 * passes its arguments to the injected user management service.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace MediationPortal.Web.Controllers
{
    public class UserManagementController : BaseController
    {
        private readonly IUserManagementService _userManagementService;
        public UserManagementController()
        {
        }

        public UserManagementController(IUserManagementService userManagementService)
        {
            _userManagementService = userManagementService;
        }

        public JsonResult GetCurrentUser()
        {
            // Uses the current request's user id, so this always describes the caller.
            return Json(_userManagementService.GetUserInfo(CustomAppContext.Current.UserId),
                JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Both Guids are optional and go to the service unchanged, together with the caller's id.
        /// </summary>
        public JsonResult GetCurrentUserInfo(Guid? caseGuid, Guid? primaryMediatorGuid)
        {
            return Json(
                _userManagementService.GetCurrentUserInfo(caseGuid, primaryMediatorGuid,
                    CustomAppContext.Current.UserId), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Unlike GetCurrentUserInfo this does not use the caller's id; all three Guids come from
        /// the request and are required.
        /// </summary>
        public JsonResult GetCurrentUserForEvent(Guid caseGuid, Guid primaryMediatorGuid,Guid cred)
        {
            return Json(
                _userManagementService.GetCurrentUserForEvent(caseGuid, primaryMediatorGuid,cred), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Looks up any user by the id string given, not only the caller, and requires sign-in.
        /// </summary>
        [Authorize]
        public JsonResult GetUserInfo(string id)
        {
            return Json(_userManagementService.GetUserInfo(id),
                JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetAdditinalMediatorInfo(Guid caseGuid, Guid newMediatorGuid)
        {
            return Json(_userManagementService.GetAdditinalMediatorInfo(caseGuid, newMediatorGuid),
                JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Turns the caller's allowed actions into a map from enum name to true; for example
        /// CreateReport and ViewReport give {"CreateReport": true, "ViewReport": true}. Actions not
        /// granted are simply absent rather than false. A repeated action in the list makes
        /// Dictionary.Add throw.
        /// </summary>
        public JsonResult GetAllowedActions()
        {
            List<eAllowedAction> eAllowedActionsList = _userManagementService.GetUserAllowedActions(CustomAppContext.Current.UserId);
            Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
            foreach(eAllowedAction eAllowedActions in eAllowedActionsList)
            {
                dictionary.Add(eAllowedActions.ToString(), true);
            }
            return Json(OperationResult<Dictionary<string, bool>>.Success(dictionary), JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetUserRoles()
        {
            return Json(_userManagementService.GetUserRoles(), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetMediatorUserId(Guid id)
        {
            return Json(_userManagementService.GetMediatorUserId(id), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Passes the caller's id; the service decides whether that user is a mediator.
        /// </summary>
        public JsonResult CurrentUserIsMediator()
        {
            return Json(_userManagementService.CurrentUserIsMediator(CustomAppContext.Current.UserId), JsonRequestBehavior.AllowGet);
        }
    }
}
