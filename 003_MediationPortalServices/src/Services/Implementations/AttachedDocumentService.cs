/*
 * Stores and reads uploaded files through the shared database context. A tbl_AttachedDocument
 * metadata row is paired with a tbl_AttachedDocumentContent row that holds the bytes. SaveDocument
 * creates both rows and commits them. CopyAttachedDocument duplicates a pair but only adds it to
 * the context, leaving the write to a later SaveChanges on that context. Lookups map entities to
 * AttachedDocumentInfo with AutoMapper, and GetFileContent returns name, MIME type and bytes. Most
 * methods report failures through OperationResult, while CopyAttachedDocument and GetFileContent
 * let exceptions reach the caller.
 */
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Services.Interfaces;
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

namespace MediationPortal.Services.Services.Implementations
{
    /// <summary>
    /// Service Implementation
    /// Transaction-per-Request -> The DbContext gets instantiated in the Controller constructor
    /// It shares between all services withing request
    /// </summary>
    public class AttachedDocumentService : IAttachedDocumentService
    {
        /// <summary>
        /// Leaves db and _mapper unset; the other methods need the two-argument constructor.
        /// </summary>
        public AttachedDocumentService() { }


        public AttachedDocumentService(MediationPortalEntitiesLoggable database, IMapper mapper)
        {
            this.db = database;
            this._mapper = mapper;
        }

        #region Service extra params

        private readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;

        #endregion

        #region Implemenetation

        public OperationResult<AttachedDocumentInfo> GetAttachedDocumentDetails(Guid attDocumentGUID)
        {
            try
            {
                var attDocument = db.tbl_AttachedDocument
                    .FirstOrDefault(x => x.GUID == attDocumentGUID);

                // An unknown id gives an error result with a user-facing message and a null
                // payload, rather than an exception.
                if(attDocument == null)
                {
                    return OperationResult<AttachedDocumentInfo>.Error("Файлът не съществува!", null);
                }

                return OperationResult<AttachedDocumentInfo>.Success(_mapper.Map<AttachedDocumentInfo>(attDocument));
            }
            catch (Exception ex)
            {
                return OperationResult<AttachedDocumentInfo>.Exception(ex);
            }
        }

        public OperationResult<List<AttachedDocumentInfo>> GetAttachedDocumentsDetails(List<string> attDocuments)
        {
            try
            {
                var attachedDocsResult = new List<AttachedDocumentInfo>();

                // One database query per entry. Unknown GUIDs are skipped silently, so the result
                // can be shorter than the input, and a repeated GUID appears twice. A string that
                // is not a GUID makes Guid.Parse throw; the catch then returns an exception result
                // instead of a partial list.
                foreach (var att in attDocuments)
                {
                    var fileGuid = Guid.Parse(att);

                    var attDoc = db.tbl_AttachedDocument.FirstOrDefault(x => x.GUID == fileGuid);

                    if (attDoc != null)
                    {

                        var attDocmodel = _mapper.Map<AttachedDocumentInfo>(attDoc);
                        attachedDocsResult.Add(attDocmodel);
                    }
                }

                return OperationResult<List<AttachedDocumentInfo>>.Success(attachedDocsResult);
            }
            catch (Exception ex)
            {
                return OperationResult<List<AttachedDocumentInfo>>.Exception(ex);
            }
        }


        public OperationResult<Guid> SaveDocument(string fileName, string mimeType, byte[] file)
        {
            try
            {
                // The content row is the root and the metadata row hangs off its navigation
                // property, so the single Add below inserts both. FileSize comes from the byte
                // count, the date is UTC, and the uploader is taken from the current request's
                // context.
                var content = new tbl_AttachedDocumentContent();
                content.GUID = Guid.NewGuid();
                content.Blob = file;
                content.tbl_AttachedDocument = new tbl_AttachedDocument();
                content.tbl_AttachedDocument.FileName = fileName;
                content.tbl_AttachedDocument.FileSize = file.Length;
                content.tbl_AttachedDocument.ContentMimeType = mimeType;
                content.tbl_AttachedDocument.DateCreated = DateTime.UtcNow;
                content.tbl_AttachedDocument.AttachedByUserId = CustomAppContext.Current.UserId;

                db.tbl_AttachedDocumentContent.Add(content);
                db.SaveChanges();

                // Returns the GUID generated for the content row.
                return OperationResult<Guid>.Success(content.GUID);
            }
            catch (Exception ex)
            {
                return OperationResult<Guid>.Exception(ex);
            }
        }

        public Guid CopyAttachedDocument(Guid originAttachedDocument)
        {
            // AsNoTracking keeps the loaded rows detached, so after they get a new GUID, Add
            // inserts them as new rows instead of changing the originals. Include brings the
            // metadata row along so it is copied too. An unknown id leaves attDocumentEntity null,
            // and the next line then throws to the caller.
            var attDocumentEntity = db.tbl_AttachedDocumentContent.AsNoTracking()
                .Include(x => x.tbl_AttachedDocument)
                .FirstOrDefault(x => x.GUID == originAttachedDocument);

            attDocumentEntity.GUID = Guid.NewGuid();
            // The copied metadata row takes the content row's new GUID and a fresh creation date;
            // file name, size, type and uploader are copied unchanged.
            attDocumentEntity.tbl_AttachedDocument.GUID = attDocumentEntity.GUID;
            attDocumentEntity.tbl_AttachedDocument.DateCreated = DateTime.UtcNow;

            // Nothing is saved here; the copy reaches the database only when the shared context is
            // saved.
            db.tbl_AttachedDocumentContent.Add(attDocumentEntity);

            return attDocumentEntity.GUID;
        }

        public FileVM GetFileContent(Guid attDocumentGUID)
        {
            // Find returns an entity the context already tracks without querying, otherwise it
            // loads it; for an unknown id it returns null and building the result throws.
            var file = this.db.tbl_AttachedDocument.Find(attDocumentGUID);

            return new FileVM()
            {
                FileName = file.FileName,
                MimeType = file.ContentMimeType,
                Content = file.tbl_AttachedDocumentContent.Blob
            };
        }

        public OperationResult<List<AttachedDocumentType>> GetAttachedDocumentTypes()
        {
            try
            {
                // Only types flagged active are offered.
                var result = db.nom_AttachedDocumentType
                     .Where(x => x.IsActive == true)
                     .ToList()
                     .Select(x =>
                     {
                         var entity = _mapper.Map<AttachedDocumentType>(x);
                         return entity;
                     })
                     .ToList();

                return OperationResult<List<AttachedDocumentType>>.Success(result);
            }
            catch (Exception ex)
            {
                return OperationResult<List<AttachedDocumentType>>.Exception(ex);
            }
        }

        public OperationResult<bool> DeleteAttachedDocument(Guid id)
        {
            try
            {
                // For an unknown id att is null and Remove throws; the catch turns that into an
                // exception result.
                var att = db.tbl_AttachedDocument.Where(x => x.GUID == id).FirstOrDefault();

                db.tbl_AttachedDocument.Remove(att);
                db.SaveChanges();

                return OperationResult<bool>.Success("Успешено изтрит файл!");
            }
            catch (Exception ex)
            {

                return OperationResult<bool>.Exception(ex);
            }
        }
        #endregion
    }
}
