/*
 * Serves the admin screens for reference lists. Generic nomenclature tables are reached through a
 * repository by table name, while form-to-required-document links, professional directions and
 * sections are handled directly through Entity Framework. Each new or moved section also keeps a
 * matching menu entry. Every public method wraps its work in try/catch and turns any exception,
 * including the BusinessException thrown by validators, into an OperationResult instead of letting
 * it escape. The Submit methods share one path: validate, look the record up by its GUID, then
 * create it when absent or update it when present. Generic nomenclature writes are delegated to
 * the repository; the rest are staged on the shared context and persisted by its SaveChanges.
 */
using AutoMapper;
using MediationPortal.RegisterData;
using MediationPortal.RegisterData.Models;
using MediationPortal.RegisterData.Repositories;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;

namespace MediationPortal.Services.Services.Implementations
{
    public class NomenclatureService : INomenclatureService
    {
        /// <summary>
        /// Repository for the generic nomenclature tables, addressed by a nomenclature GUID that it
        /// resolves to a table name.
        /// </summary>
        private readonly INomenclatureRepository _nomenclatureRepository;
        /// <summary>
        /// Context used directly by the form, document type, professional direction and section
        /// methods; changes staged on it are written only when its SaveChanges runs.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;

        /// <summary>
        /// Leaves all three dependencies unassigned; only the other constructor sets them.
        /// </summary>
        public NomenclatureService()
        {
        }

        public NomenclatureService(INomenclatureRepository nomenclatureRepository,
            MediationPortalEntitiesLoggable db, 
            IMapper mapper)
        {
            _nomenclatureRepository = nomenclatureRepository;
            this.db = db;
            _mapper = mapper;
        }

        /// <summary>
        /// Maps the repository's header rows to models, then sets HasCodeColumn on each header by
        /// asking the repository whether that header's table has a code column. It then clears
        /// TableName, so the physical table name is not part of what is returned.
        /// </summary>
        public OperationResult<List<NomenclatureMetadataModel>> GetNomenclatureHeaders()
        {
            try
            {
                var headers = _mapper.Map<List<NomenclatureMetadataModel>>(_nomenclatureRepository.GetNomenclatureHeaders());
                // Select is used only for its side effect on each header object; ToList forces it
                // to run and its own result is discarded, so the changes appear in the headers
                // list itself.
                headers.Select(h =>
                {
                    h.HasCodeColumn = _nomenclatureRepository.TableHasCodeColumn(h.TableName);
                    h.TableName = null;
                    return h;
                }).ToList();

                return OperationResult<List<NomenclatureMetadataModel>>.Success(headers);
            }
            catch (Exception ex)
            {
                return OperationResult<List<NomenclatureMetadataModel>>.Exception(ex);
            }
        }

        /// <summary>
        /// Returns the mapped rows of the nomenclature identified by guid; resolving the guid to a
        /// table is left to the repository.
        /// </summary>
        public OperationResult<List<NomenclatureModel>> GetNomenclatureItems(Guid guid)
        {
            try
            {
                var items = _mapper.Map<List<NomenclatureModel>>(_nomenclatureRepository.GetNomenclatureItems(guid));
                return OperationResult<List<NomenclatureModel>>.Success(items);
            }
            catch (Exception ex)
            {
                return OperationResult<List<NomenclatureModel>>.Exception(ex);
            }
        }

        /// <summary>
        /// Upsert for a generic nomenclature row. Field validation errors are returned as they are,
        /// while empty identifiers throw and end in the catch. The row is then looked up by
        /// item.GUID in the table resolved from item.NomenclatureGUID, which decides between create
        /// and update.
        /// </summary>
        public OperationResult<NomenclatureModel> SubmitNomenclature(NomenclatureModel item)
        {
            try
            {
                var validationResult = ValidateNomenclature(item);
                if (validationResult.Type != ResultType.Success)
                {
                    return validationResult;
                }

                var tableName = _nomenclatureRepository.GetTableName(item.NomenclatureGUID);

                // A null repository result maps to null here, which is what selects the create
                // path.
                var itemDB = _mapper.Map<NomenclatureModel>(_nomenclatureRepository.GetNomenclatureItem(tableName, item.GUID));
                if (itemDB == null)
                {
                    return CreateNomenclature(item, tableName);
                }

                return UpdateNomenclature(itemDB, item, tableName);
            }
            catch (Exception ex)
            {
                return OperationResult<NomenclatureModel>.Exception(ex);
            }
        }

        /// <summary>
        /// Passes the current user's id from CustomAppContext along with the mapped row, and
        /// returns the caller's item unchanged rather than a reloaded copy.
        /// </summary>
        private OperationResult<NomenclatureModel> CreateNomenclature(NomenclatureModel item, string tableName)
        {
            _nomenclatureRepository.CreateNomenclature(_mapper.Map<NomenclatureServiceModel>(item), tableName, CustomAppContext.Current.UserId);

            return OperationResult<NomenclatureModel>.Success(item, "Успешен запис!");
        }

        /// <summary>
        /// Hands both the stored row and the incoming one to the repository, so it has the old and
        /// the new values; returns the incoming item.
        /// </summary>
        private OperationResult<NomenclatureModel> UpdateNomenclature(NomenclatureModel itemDB, NomenclatureModel item, string tableName)
        {
            _nomenclatureRepository.UpdateNomenclature(_mapper.Map<NomenclatureServiceModel>(itemDB), _mapper.Map<NomenclatureServiceModel>(item), tableName, CustomAppContext.Current.UserId);

            return OperationResult<NomenclatureModel>.Success(item, "Успешно запазена номенклатура!");
        }

        /// <summary>
        /// Fails at two levels. An empty GUID or NomenclatureGUID throws BusinessException. A
        /// missing Name, or a missing Code when item.HasCodeColumn is set, is collected instead, so
        /// all field errors come back together in one Error result. HasCodeColumn is taken from the
        /// submitted item as is.
        /// </summary>
        private OperationResult<NomenclatureModel> ValidateNomenclature(NomenclatureModel item)
        {
            List<string> Errors = new List<string>();
            if (item.GUID == Guid.Empty)
            {
                throw new BusinessException("Невалиден уникален идентификатор");
            }
            if (item.NomenclatureGUID == Guid.Empty)
            {
                throw new BusinessException("Невалиден уникален идентификатор");
            }
            if (string.IsNullOrEmpty(item.Name))
            {
                Errors.Add("Въведете наименование");
            }
            if (item.HasCodeColumn && string.IsNullOrEmpty(item.Code))
            {
                Errors.Add("Въведете код");
            }

            if (Errors.Any())
            {
                return OperationResult<NomenclatureModel>.Error("Невалидни данни!", Errors);
            }

            return OperationResult<NomenclatureModel>.Success();
        }

        /// <summary>
        /// Lists active application form types by ColumnOrderNumber, each with the GUIDs of the
        /// attached document types linked to it in tbl_RequiredFormAttachmentType; a form with no
        /// links gets an empty list.
        /// </summary>
        public OperationResult<List<RequiredFormDocumentsModel>> GetData()
        {
            try
            {
                var result =
                    db.nom_ApplicationFormType
                        .Include(x => x.tbl_RequiredFormAttachmentType)
                        .Where(x => x.IsActive == true)
                        .OrderBy(x => x.ColumnOrderNumber)
                        .Select(x => new RequiredFormDocumentsModel()
                        {
                            FormTypeGuid = x.GUID,
                            FormTypeName = x.Name,
                            RequiredDocuments = x.tbl_RequiredFormAttachmentType.Where(m => x.GUID == m.FormTypeGUID).Select(m => m.AttachedDocumentTypeGUID).ToList()
                        }).ToList();

                return OperationResult<List<RequiredFormDocumentsModel>>.Success(result);
            }
            catch (Exception ex)
            {
                return OperationResult<List<RequiredFormDocumentsModel>>.Exception(ex);
            }
        }

        /// <summary>
        /// Filters to active document types in the database, then materializes before building
        /// KeyValuePair values, because Entity Framework 6 queries cannot call a constructor with
        /// arguments inside a projection.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetAttachedDocumentTypes()
        {
            try
            {
                var result = db.nom_AttachedDocumentType
                    .Where(x => x.IsActive == true)
                    .ToList()
                    .Select(x =>
                    {
                        return new KeyValuePair<Guid, string>(x.GUID, x.Name);
                    })
                    .ToList();

                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(result);
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// Replaces, for each submitted form type, its full set of required document types; forms
        /// absent from container are left alone. Everything is validated first. All removals and
        /// additions are then staged and written by a single SaveChanges, so a failure before that
        /// point writes nothing.
        /// </summary>
        public OperationResult<List<RequiredFormDocumentsModel>> SaveChanges(List<RequiredFormDocumentsModel> container)
        {
            try
            {
                //Validate container:
                var applicationTypes = db.nom_ApplicationFormType.ToList().Select(x => x.GUID).ToList();
                // Validation compares against every row of both tables, active or not, so the GUID
                // of an inactive form or document type passes.
                var attachedDocTypes = db.nom_AttachedDocumentType.ToList().Select(x => x.GUID).ToList();
                // Throws BusinessException on the first unknown GUID, before any change is staged.
                ValidateContent(container, applicationTypes, attachedDocTypes);

                // Snapshot of the existing (form, document) links, used only to tell whether a
                // form already has any link.
                var requiredFormAttachmentTypes = db.tbl_RequiredFormAttachmentType.ToList()
                                .Select(x =>
                                    new KeyValuePair<Guid, Guid>(x.FormTypeGUID, x.AttachedDocumentTypeGUID)
                                ).ToList();

                foreach (var item in container)
                {
                    // The form has no stored links and nothing is requested, so there is nothing
                    // to change.
                    if (!requiredFormAttachmentTypes.Any(x => x.Key == item.FormTypeGuid) && item.RequiredDocuments.Count() == 0)
                    {
                        continue;
                    }

                    //New application form type to be added:
                    if (!requiredFormAttachmentTypes.Any(x => x.Key == item.FormTypeGuid) && item.RequiredDocuments.Count() != 0)
                    {
                        // The form has no stored links, so each requested document becomes a new
                        // row with a fresh GUID and Mandatory set to true; a GUID listed twice
                        // gives two rows.
                        foreach (var doc in item.RequiredDocuments)
                        {
                            var record = new tbl_RequiredFormAttachmentType()
                            {
                                GUID = Guid.NewGuid(),
                                FormTypeGUID = item.FormTypeGuid,
                                AttachedDocumentTypeGUID = doc,
                                Mandatory = true
                            };
                            db.tbl_RequiredFormAttachmentType.Add(record);
                        }
                        continue;
                    }
                    else
                    {
                        // The form already has links, so all of its rows are removed and the
                        // requested set is added back as new rows; an empty RequiredDocuments
                        // therefore clears the form. Example: stored {D1, D2} and requested {D2,
                        // D3} give two removals and two new rows, for D2 and D3.
                        db.tbl_RequiredFormAttachmentType.RemoveRange(db.tbl_RequiredFormAttachmentType.Where(x => x.FormTypeGUID == item.FormTypeGuid));

                        foreach (var doc in item.RequiredDocuments)
                        {
                            var record = new tbl_RequiredFormAttachmentType()
                            {
                                GUID = Guid.NewGuid(),
                                FormTypeGUID = item.FormTypeGuid,
                                AttachedDocumentTypeGUID = doc,
                                Mandatory = true
                            };
                            db.tbl_RequiredFormAttachmentType.Add(record);
                        }
                    }
                }

                // One save for all forms in container.
                db.SaveChanges();
                return OperationResult<List<RequiredFormDocumentsModel>>.Success("Успешна промяна на данните");
            }
            catch (Exception ex)
            {
                return OperationResult<List<RequiredFormDocumentsModel>>.Exception(ex);
            }

        }

        /// <summary>
        /// Stops at the first form GUID not in applicationTypes or the first document GUID not in
        /// attachedDocTypes; an empty container passes.
        /// </summary>
        private void ValidateContent(List<RequiredFormDocumentsModel> container, List<Guid> applicationTypes, List<Guid> attachedDocTypes)
        {
            foreach (var item in container)
            {
                if (!applicationTypes.Contains(item.FormTypeGuid))
                {
                    throw new BusinessException("Несъществуваща форма!");
                }

                foreach (var type in item.RequiredDocuments)
                {
                    if (!attachedDocTypes.Contains(type))
                    {
                        throw new BusinessException("Несъществуващ вид документ!");
                    }
                }
            }
        }

        /// <summary>
        /// Returns all professional directions, active or not, ordered by name; mapping runs after
        /// materialization.
        /// </summary>
        public OperationResult<List<ProfessionalDirectionModel>> GetProfessionalDirections()
        {
            try
            {
                var result = db.nom_ProfessionalDirection
                    .OrderBy(x => x.Name)
                    .ToList()
                    .Select(x => _mapper.Map<ProfessionalDirectionModel>(x))
                    .ToList();
                return OperationResult<List<ProfessionalDirectionModel>>.Success(result);
            }
            catch (Exception ex)
            {
                return OperationResult<List<ProfessionalDirectionModel>>.Exception(ex);
            }
        }

        /// <summary>
        /// Key/name pairs of the directions under one education field, ordered by name; a GUID with
        /// no directions gives an empty list.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetProfessionalDirectionsFiltered(Guid educationFieldGUID)
        {
            try
            {
                List<KeyValuePair<Guid, string>> result = db.nom_ProfessionalDirection.Where(x => x.EducationFieldGUID == educationFieldGUID)
                    .OrderBy(x => x.Name)
                    .ToList()
                    .Select(x =>
                    {
                        return new KeyValuePair<Guid, string>(x.GUID, x.Name);
                    })
                    .ToList();
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(result);
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// Same flow as SubmitNomenclature, but against nom_ProfessionalDirection directly: a row
        /// with item.GUID is updated, otherwise a new row is created with that GUID.
        /// </summary>
        public OperationResult<ProfessionalDirectionModel> SubmitProfessionalDirection(ProfessionalDirectionModel item)
        {
            try
            {
                var validationResult = ValidateProfessionalDirection(item);
                if (validationResult.Type != ResultType.Success)
                {
                    return validationResult;
                }

                var itemDB = db.nom_ProfessionalDirection.Where(x => x.GUID == item.GUID).FirstOrDefault();

                if (itemDB == null)
                {
                    return CreateProfessionalDirection(item);
                }

                return UpdateProfessionalDirection(itemDB, item);
            }
            catch (Exception ex)
            {
                return OperationResult<ProfessionalDirectionModel>.Exception(ex);
            }
        }

        /// <summary>
        /// Keeps the caller's GUID as the key and saves at once; the result is mapped from the
        /// saved entity.
        /// </summary>
        private OperationResult<ProfessionalDirectionModel> CreateProfessionalDirection(ProfessionalDirectionModel item)
        {
            var itemDB = new nom_ProfessionalDirection()
            {
                GUID = item.GUID,
                Name = item.Name,
                IsActive = item.IsActive,
                EducationFieldGUID = item.EducationFieldGUID
            };

            db.nom_ProfessionalDirection.Add(itemDB);
            db.SaveChanges();

            return OperationResult<ProfessionalDirectionModel>.Success(_mapper.Map<ProfessionalDirectionModel>(itemDB), "Успешен запис!");
        }

        /// <summary>
        /// The entity came from the query in SubmitProfessionalDirection and is tracked by the
        /// context, so setting its properties and calling SaveChanges writes the update; the GUID
        /// itself never changes.
        /// </summary>
        private OperationResult<ProfessionalDirectionModel> UpdateProfessionalDirection(nom_ProfessionalDirection itemDB, ProfessionalDirectionModel item)
        {
            itemDB.Name = item.Name;
            itemDB.IsActive = item.IsActive;
            itemDB.EducationFieldGUID = item.EducationFieldGUID;

            db.SaveChanges();

            return OperationResult<ProfessionalDirectionModel>.Success(_mapper.Map<ProfessionalDirectionModel>(itemDB), "Успешно запазена номенклатура!");
        }

        /// <summary>
        /// An empty GUID throws; a missing Name and a missing EducationFieldGUID are collected and
        /// returned together.
        /// </summary>
        private OperationResult<ProfessionalDirectionModel> ValidateProfessionalDirection(ProfessionalDirectionModel item)
        {
            List<string> Errors = new List<string>();
            if (item.GUID == Guid.Empty)
            {
                throw new BusinessException("Невалиден уникален идентификатор");
            }
            if (string.IsNullOrEmpty(item.Name))
            {
                Errors.Add("Въведете наименование");
            }
            if (item.EducationFieldGUID == Guid.Empty)
            {
                Errors.Add("Изберете област на образование, към която се отнася професионалното направление");
            }
            if (Errors.Any())
            {
                return OperationResult<ProfessionalDirectionModel>.Error("Невалидни данни!", Errors);
            }

            return OperationResult<ProfessionalDirectionModel>.Success();
        }

        /// <summary>
        /// All sections, active or not, ordered by name, mapped after materialization.
        /// </summary>
        public OperationResult<List<Section>> GetSections()
        {
            try
            {
                var result = db.nom_Section
                    .OrderBy(x => x.Name)
                    .ToList()
                    .Select(x => _mapper.Map<Section>(x))
                    .ToList();
                return OperationResult<List<Section>>.Success(result);
            }
            catch (Exception ex)
            {
                return OperationResult<List<Section>>.Exception(ex);
            }
        }

        /// <summary>
        /// Upsert of a section by GUID along the same validate, look up, then create or update
        /// path; both branches also maintain the menu entry for the section's page.
        /// </summary>
        public OperationResult<Section> SubmitSection(Section item)
        {
            try
            {
                var validationResult = ValidateSection(item);
                if (validationResult.Type != ResultType.Success)
                {
                    return validationResult;
                }

                var itemDB = db.nom_Section.Where(x => x.GUID == item.GUID).FirstOrDefault();

                if (itemDB == null)
                {
                    return CreateSection(item);
                }

                return UpdateSection(itemDB, item);
            }
            catch (Exception ex)
            {
                return OperationResult<Section>.Exception(ex);
            }
        }

        /// <summary>
        /// An empty GUID throws; Name and URL are both required, and their errors are returned
        /// together.
        /// </summary>
        private OperationResult<Section> ValidateSection(Section item)
        {
            List<string> Errors = new List<string>();
            if (item.GUID == Guid.Empty)
            {
                throw new BusinessException("Невалиден уникален идентификатор");
            }
            if (string.IsNullOrEmpty(item.Name))
            {
                Errors.Add("Въведете наименование");
            }
            if (string.IsNullOrEmpty(item.URL))
            {
                Errors.Add("Въведете адрес");
            }
            if (Errors.Any())
            {
                return OperationResult<Section>.Error("Невалидни данни!", Errors);
            }

            return OperationResult<Section>.Success();
        }

        /// <summary>
        /// Creates the section and a menu entry whose URL is the section URL placed under
        /// "/Informations/", so URL "rules" gives "/Informations/rules". Both rows are saved by one
        /// SaveChanges. The menu entry is always active, whatever item.IsActive says.
        /// </summary>
        private OperationResult<Section> CreateSection(Section item)
        {
            var menuDefinition = new nom_Section()
            {
                GUID = item.GUID,
                Name = item.Name,
                URL = item.URL,
                IsActive = item.IsActive
            };

            // One new GUID serves as both the menu entry's Id and its ParentGUID.
            Guid guid = Guid.NewGuid();

            var menuDefinitionModel = new tbl_MenuDefinition()
            {
                Id = guid.ToString(),
                MenuLabel = menuDefinition.Name,
                PageHeader = menuDefinition.Name,
                URL = "/Informations/" + menuDefinition.URL,
                Level = default(int?),
                ParentGUID = guid.ToString(),
                SourceCodeViewPath = null,
                IsGloballyVisible = true,
                LastModificationUTC = DateTime.Now,
                LinkInformation = null,
                HTMLContent = null,
                IsHidden = false,
                RowNumber = default(int?),
                Icon = null,
                Is_Active = true,
                IsSystemPage = true
            };

            db.nom_Section.Add(menuDefinition);
            db.tbl_MenuDefinition.Add(menuDefinitionModel);

            db.SaveChanges();

            return OperationResult<Section>.Success(_mapper.Map<Section>(menuDefinition), "Успешен запис!");
        }

        /// <summary>
        /// The menu entry is found through the section's stored URL, so this lookup must run before
        /// itemDB.URL is overwritten below. Example: stored "rules" and submitted "faq" find the
        /// entry at "/Informations/rules" and move it to "/Informations/faq".
        /// </summary>
        private OperationResult<Section> UpdateSection(nom_Section itemDB, Section item)
        {

            var itemDefinitionModel = db.tbl_MenuDefinition.Where(x => (x.URL == "/Informations/" + itemDB.URL)).FirstOrDefault();
            if (itemDefinitionModel != null)
            {
                itemDefinitionModel.MenuLabel = item.Name;
                itemDefinitionModel.PageHeader = item.Name;
                itemDefinitionModel.URL = "/Informations/" + item.URL;
                itemDefinitionModel.Is_Active = item.IsActive;
            }
            else
            {
                // With no entry at the old URL, a new one is built as in CreateSection, except
                // that its active state follows item.IsActive.
                Guid guid = Guid.NewGuid();

                var menuDefinitionModel = new tbl_MenuDefinition()
                {
                    Id = guid.ToString(),
                    MenuLabel = item.Name,
                    PageHeader = item.Name,
                    URL = "/Informations/" + item.URL,
                    Level = default(int?),
                    ParentGUID = guid.ToString(),
                    SourceCodeViewPath = null,
                    IsGloballyVisible = true,
                    LastModificationUTC = DateTime.Now,
                    LinkInformation = null,
                    HTMLContent = null,
                    IsHidden = false,
                    RowNumber = default(int?),
                    Icon = null,
                    Is_Active = item.IsActive,
                    IsSystemPage = true
                };
                db.tbl_MenuDefinition.Add(menuDefinitionModel);
            }

            // Runs after the menu lookup, which needs the old URL.
            itemDB.Name = item.Name;
            itemDB.IsActive = item.IsActive;
            itemDB.URL = item.URL;

            // One save covers both the section and its menu entry.
            db.SaveChanges();

            return OperationResult<Section>.Success(_mapper.Map<Section>(itemDB), "Успешно запазена номенклатура!");
        }
    }
}
