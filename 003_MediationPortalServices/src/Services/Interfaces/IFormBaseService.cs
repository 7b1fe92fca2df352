/*
 * Declares the operations that each form service shares for a FormBase type. These are loading,
 * saving and revisioning forms, listing required attachment types and the form log, and generating
 * a document. The action, cancellation and internal-system transfer calls are asynchronous.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IFormBaseService<T> where T : FormBase
    {
        OperationResult<T> GetForm(Guid id);
        OperationResult<T> GetFormRevision(Guid id);
        OperationResult<T> SaveForm(T form);
        OperationResult<T> SaveFormRevision(Guid gUID);
        OperationResult<T> SaveFormChanges(T form);
        OperationResult<List<AttachedDocumentType>> GetRequiredFormAttachmentTypes();
        /// <summary>
        /// The action is identified by a Guid; actionMessage and url default to null, so callers
        /// may omit them.
        /// </summary>
        Task<OperationResult<T>> PerformActionOnForm(Guid formGuid, Guid action, string actionMessage = null, string url = null);
        OperationResult<List<ApplicationFormLog>> GetApplicationFormLog(Guid formGuid);
        FileVM GenerateDocument(Guid docGuid, Guid formGuid);
        Task<OperationResult<T>> CancelProcedure(Guid formGuid, string message);
        Task<OperationResult<T>> FillApplicationIntoInternalSystem(Guid formGuid);
    }
}
