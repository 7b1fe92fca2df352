/*
 * Declares listing template documents and saving new content for a template under a given file
 * Guid, returning a Guid.
 */
using System;
using System.Collections.Generic;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IDocumentTemplateService
    {
        OperationResult<List<AttachedDocumentInfo>> GetTemplateDocuments();
        OperationResult<Guid> SaveDocument(byte[] fileContent, Guid fileGuid);
    }
}
