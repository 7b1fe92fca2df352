/*
 * Reads template attachments and overwrites stored document content through the injected loggable
 * entity context, with AutoMapper turning entity rows into AttachedDocumentInfo models. Each
 * public method wraps its work in try/catch and reports failure through OperationResult.Exception
 * instead of throwing, so callers check the result's outcome rather than catching exceptions
 * themselves.
 */
namespace MediationPortal.Services.Services.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AutoMapper;
    using MediationPortal.RegisterData;
    using MediationPortal.Services.Helpers;
    using Models;
    using Services.Interfaces;

    public class DocumentTemplateService : IDocumentTemplateService
    {
        readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;

        public DocumentTemplateService()
        {
        }



        public DocumentTemplateService(MediationPortalEntitiesLoggable database, IMapper mapper)
        {
            this._mapper = mapper;
            this.db = database;

        }

        /// <summary>
        ///     Връща шаблонните документи, подредени по пореден номер
        /// </summary>
        /// <returns></returns>
        public OperationResult<List<AttachedDocumentInfo>> GetTemplateDocuments()
        {
            try
            {
                // ToList runs the ordered query before Select, so the mapping lambda runs in
                // memory rather than being translated by the query provider; each template row is
                // mapped through its tbl_AttachedDocument navigation, and the list keeps the
                // OrderNumber order.
                List<AttachedDocumentInfo> attachedDocuments = db.tbl_TemplateAttachement
                                .OrderBy(x => x.OrderNumber)
                                .ToList()
                                .Select(x =>
                                {
                                    return _mapper.Map<AttachedDocumentInfo>(x.tbl_AttachedDocument);
                                })
                                .ToList();

                return OperationResult<List<AttachedDocumentInfo>>.Success(attachedDocuments);
            }
            catch (Exception ex)
            {
                return OperationResult<List<AttachedDocumentInfo>>.Exception(ex);
            }
        }

        /// <summary>
        ///     Запис на съдържание на документ
        /// </summary>
        /// <returns></returns>
        public OperationResult<Guid> SaveDocument(byte[] fileContent,Guid fileGuid)
        {
            try
            {



                // The content row is looked up by its GUID; an unknown GUID raises a
                // BusinessException that the catch below turns into a failed result, so nothing is
                // saved.
                var f = db.tbl_AttachedDocumentContent.FirstOrDefault(x => x.GUID == fileGuid);
                if (f == null)
                {
                    throw new BusinessException("Несъществуващ файл");

                }
                // The whole blob is replaced, SaveChanges persists it, and the GUID returned on
                // success is the same one that was passed in.
                f.Blob = fileContent;
                db.SaveChanges();
                return OperationResult<Guid>.Success(f.GUID);
            }
             catch (Exception ex)
            {
                return OperationResult<Guid>.Exception(ex);
            }
        }

    }

}
