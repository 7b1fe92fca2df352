/*
 * Declares storage and lookup of attached files. SaveDocument returns a Guid, the same key type
 * the single-document calls take, and CopyAttachedDocument returns a Guid for the copy. The batch
 * details lookup takes its identifiers as strings.
 */
using System;
using System.Collections.Generic;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IAttachedDocumentService
    {
        OperationResult<Guid> SaveDocument(string fileName, string mimeType, byte[] file);
        OperationResult<AttachedDocumentInfo> GetAttachedDocumentDetails(Guid attDocumentGUID);
        FileVM GetFileContent(Guid attDocumentGUID);
        Guid CopyAttachedDocument(Guid originAttachedDocument);
        OperationResult<List<AttachedDocumentType>> GetAttachedDocumentTypes();
        OperationResult<List<AttachedDocumentInfo>> GetAttachedDocumentsDetails(List<string> attDocuments);
    }
}
