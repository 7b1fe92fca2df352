/*
 * Declares asynchronous string-returning calls for correspondents keyed by Guid, for documents and
 * for token renewal. CreateDocument defaults to a null form and a correspondent id of 0.
 */
using System;
using System.Threading.Tasks;
using MediationPortal.RegisterData;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IInternalSystemService
    {
        Task<string> CreateCorrespondent(Guid guid);
        Task<string> CreateDocument(tbl_ApplicationForm applicationForm = null, int correspondentId = 0);
        Task<string> GetDocumentIDByRegistrationNumber(string registerNumber);
        Task<string> GetDocumentByDocId(string docId);
        Task<string> GetCorrespondent(Guid guid);
        Task<string> CheckCorrespondent(Guid guid);
        Task<string> RenewToken();
    }
}
