/*
 * Manages information records grouped into sections, using an Entity Framework context and
 * AutoMapper. Admin-facing methods list records, fetch one by GUID, and save one through
 * SubmitInformation, which checks, validates and then creates or edits. CreateInfo and EditInfo
 * both replace the record's attachment rows with the caller's file list. Public methods resolve a
 * section by its URL and then page or look up active records inside it. Every public method
 * catches exceptions and returns them as an OperationResult instead of throwing.
 */
using AutoMapper;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.ContentManagement;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace MediationPortal.Services.Services.Implementations
{
    public class InformationService : IInformationService
    {
        private readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;
        public InformationService()
        {

        }

        /// <summary>
        /// Both dependencies are used by every data method; the context also tracks the entities
        /// that SubmitInformation later saves.
        /// </summary>
        public InformationService(MediationPortalEntitiesLoggable database, IMapper mapper)
        {
            db = database;
            _mapper = mapper;
        }
        public OperationResult<List<InformationModel>> GetInformations()
        {
            try
            {
                // Include loads each record's section row in the same query, and ToList runs the
                // query before mapping so the AutoMapper call happens in memory rather than being
                // translated to SQL.
                return OperationResult<List<InformationModel>>.Success(db.tbl_Information.Include(x => x.nom_Section).ToList().Select(x =>
                {
                    return _mapper.Map<InformationModel>(x);
                }).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<InformationModel>>.Exception(ex);
            }
        }

        public OperationResult<InformationModel> GetInfoContent(Guid id)
        {
            try
            {
                // At most one record should match the GUID; when none does, FirstOrDefault yields
                // null and the result is still Success, carrying a null model.
                return OperationResult<InformationModel>.Success(db.tbl_Information.Include(x => x.nom_Section).Where(x => x.GUID == id).ToList().Select(x =>
                {
                    return _mapper.Map<InformationModel>(x);
                }).FirstOrDefault());
            }
            catch (Exception ex)
            {
                return OperationResult<InformationModel>.Exception(ex);
            }
        }

        public OperationResult<InformationModel> SubmitInformation(InformationModel info)
        {
            try
            {
                // A BusinessException thrown here for an empty GUID is caught below and returned
                // as an Exception result, so validation never runs for it.
                DataIntegrityCheck(info);
                var validationResult = ValidateInfo(info);

                if (validationResult.Type != ResultType.Success)
                {
                    return validationResult;
                }

                // The caller supplies the GUID, so a GUID with no stored row means create and an
                // existing one means edit, with the new record keeping the caller's GUID.
                var currenInfo = db.tbl_Information.FirstOrDefault(x => x.GUID == info.GUID);

                if (currenInfo == null)
                {
                    return CreateInfo(info);
                }

                return EditInfo(currenInfo, info);
            }
            catch (Exception ex)
            {
                return OperationResult<InformationModel>.Exception(ex);
            }
        }

        /// <summary>
        /// The removal, the new attachment rows and the new record are all committed by the single
        /// SaveChanges call at the end.
        /// </summary>
        private OperationResult<InformationModel> CreateInfo(InformationModel info)
        {
            // Any attachment rows already stored under this GUID are deleted before the caller's
            // list is added, so the saved set matches info.Files exactly.
            var files = db.tbl_InformationAttachment.Where(x => x.InformationGUID == info.GUID);

            db.tbl_InformationAttachment.RemoveRange(files);

            // One new attachment row is added per entry, so an entry listed twice produces two
            // rows.
            foreach (var file in info.Files)
            {
                var attachement = new tbl_InformationAttachment
                {
                    GUID = Guid.NewGuid(),
                    InformationGUID = info.GUID,
                    AttachedDocumentGUID = file
                };

                db.tbl_InformationAttachment.Add(attachement);
            }

            var infoDb = new tbl_Information
            {
                GUID = info.GUID,
                Title = info.Title,
                URL = info.URL,
                SectionGUID = info.SectionGUID,
                IsActive = info.IsActive,
                Description = info.Description,
                HTMLContent = info.HTMLContent,
                Author = CustomAppContext.Current.UserId,
                DateCreated = DateTime.UtcNow
            };

            db.tbl_Information.Add(infoDb);
            db.SaveChanges();

            return OperationResult<InformationModel>.Success(_mapper.Map<InformationModel>(infoDb), "Успешно запазено");
        }

        /// <summary>
        /// Only the content fields are overwritten; Author and DateCreated keep the values set at
        /// creation.
        /// </summary>
        private OperationResult<InformationModel> EditInfo(tbl_Information infoDb, InformationModel info)
        {
            // Attachments are replaced rather than merged: every stored row for this GUID is
            // removed and rebuilt from info.Files.
            var files = db.tbl_InformationAttachment.Where(x => x.InformationGUID == info.GUID);

            db.tbl_InformationAttachment.RemoveRange(files);

            foreach (var file in info.Files)
            {
                var attachement = new tbl_InformationAttachment
                {
                    GUID = Guid.NewGuid(),
                    InformationGUID = info.GUID,
                    AttachedDocumentGUID = file
                };

                db.tbl_InformationAttachment.Add(attachement);
            }

            infoDb.Title = info.Title;
            infoDb.URL = info.URL;
            infoDb.SectionGUID = info.SectionGUID;
            infoDb.IsActive = info.IsActive;
            infoDb.Description = info.Description;
            infoDb.HTMLContent = info.HTMLContent;

            // Saves the attachment changes together with the field edits on infoDb, which the
            // context is already tracking from SubmitInformation's lookup.
            db.SaveChanges();

            return OperationResult<InformationModel>.Success(_mapper.Map<InformationModel>(infoDb), "Успешно запазено");
        }

        private OperationResult<InformationModel> ValidateInfo(InformationModel info)
        {
            // Every failed check adds a message, so the caller receives all problems at once
            // rather than only the first one.
            var validationErrors = new List<string>();

            if (string.IsNullOrEmpty(info.Title))
            {
                validationErrors.Add("Въведете име");
            }

            if (string.IsNullOrEmpty(info.URL))
            {
                validationErrors.Add("Въведете адрес(URL)");
            }

            if (info.SectionGUID == Guid.Empty)
            {
                validationErrors.Add("Въведете секция");
            }

            // URL uniqueness is checked across all sections; the GUID comparison excludes the
            // record being edited, so re-saving an unchanged URL passes.
            if (db.tbl_Information.Where(x => x.URL == info.URL && x.GUID != info.GUID).Any())
            {
                validationErrors.Add("Въведения адрес(URL) вече се използва.");
            }

            // A second lookup limited to the same section; a match is rejected only when it
            // belongs to a different GUID.
            var sameInfo = db.tbl_Information.FirstOrDefault(x => x.URL.ToLower() == info.URL.ToString() && x.SectionGUID == info.SectionGUID);

            if (sameInfo != null)
            {
                if (info.GUID.ToString().ToLower() != sameInfo.GUID.ToString().ToLower())
                {
                    validationErrors.Add("Съществува информация със същият URL");
                }

            }

            if (validationErrors.Any())
            {
                return OperationResult<InformationModel>.Error("Невалидни данни", validationErrors);
            }

            // Success without a model tells SubmitInformation to continue with saving.
            return OperationResult<InformationModel>.Success();
        }

        private void DataIntegrityCheck(InformationModel info)
        {
            if (info.GUID == Guid.Empty)
            {
                throw new BusinessException("Невалиден уникален идентификатор");
            }
        }

        public OperationResult<List<KeyValuePair<Guid, string>>> GetSections()
        {
            try
            {
                // All sections, active or not, are returned as GUID and name pairs sorted by name.
                var sections = db.nom_Section
                    .OrderBy(x => x.Name);

                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(sections.ToList().Select(x =>
                {
                    return new KeyValuePair<Guid, string>(x.GUID, x.Name);
                }).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        public OperationResult<List<SectionInfo>> GetActiveSections()
        {
            try
            {
                // Only active sections are included, reduced to the name and URL that public pages
                // need.
                var sections = db.nom_Section
                    .Where(x => x.IsActive == true)
                    .OrderBy(x => x.Name);

                return OperationResult<List<SectionInfo>>.Success(sections.ToList().Select(x =>
                {
                    return new SectionInfo
                    {
                        Name = x.Name,
                        URL = x.URL
                    };
                }).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<SectionInfo>>.Exception(ex);
            }
        }

        public OperationResult<PublicSectionResult> GetPublicInfosBySection(string sectionUrl, int page, int perpage)
        {

            try
            {
                // Converts a one-based page number into rows to skip: page 3 with perpage 10 gives
                // skip 20, so rows 21 to 30 are returned.
                var skip = (page - 1) * perpage;
                var sectionDB = db.nom_Section.Where(x => x.URL == sectionUrl).FirstOrDefault();

                if(sectionDB == null)
                {
                    return OperationResult<PublicSectionResult>.Error("Несъществуваща информационна секция");
                }


                // Only active records of the section are listed, newest first by DateCreated;
                // ordering must come before Skip and Take for paging to be stable.
                var infos = db.tbl_Information.Where(x => x.SectionGUID == sectionDB.GUID && x.IsActive == true).OrderByDescending(x => x.DateCreated).Skip(skip).Take(perpage).ToList().Select(e =>
                {
                    return _mapper.Map<PublicInformationListModel>(e);
                }).ToList();


                // A separate query counts every active record in the section, ignoring paging, so
                // the caller can work out the number of pages.
                var total = db.tbl_Information.Where(x => x.SectionGUID == sectionDB.GUID && x.IsActive == true).Count();

                return OperationResult<PublicSectionResult>.Success(new PublicSectionResult
                {
                    SectionName = sectionDB.Name,
                    Data = infos,
                    Total = total
                });
            }
            catch (Exception ex)
            {
                return OperationResult<PublicSectionResult>.Exception(ex);
            }
        }

        public OperationResult<PublicInformationModel> GetPublicInfoContentBySectionAndUrl(string sectionUrl, string url)
        {
            try
            {
                // The section is found by its URL first, so an unknown section returns an error
                // result before any record lookup.
                var sectionDB = db.nom_Section.Where(x => x.URL == sectionUrl).FirstOrDefault();

                if (sectionDB == null)
                {
                    return OperationResult<PublicInformationModel>.Error("Несъществуваща информационна секция");
                }

                // Records are matched by section and URL together, so the same URL may exist in
                // several sections; the first match is mapped.
                var info = db.tbl_Information.Where(x => x.SectionGUID == sectionDB.GUID  && x.URL == url).ToList().Select(x =>
                {
                    return _mapper.Map<PublicInformationModel>(x);
                }).FirstOrDefault();

                if (info == null)
                {
                    return OperationResult<PublicInformationModel>.Error("Несъществуваща информация");
                }

                // The section name is set here because the record query does not load the section
                // row.
                info.SectionName = sectionDB.Name;

                return OperationResult<PublicInformationModel>.Success(info);

            }
            catch (Exception ex)
            {
                return OperationResult<PublicInformationModel>.Exception(ex);
            }
        }
    }
}
