/*
 * Reads lookup tables from the database context and returns them as pick lists wrapped in
 * OperationResult, together with a fixed main menu tree. Most lookups load the matching rows,
 * project each to a GUID/display-text pair, and optionally sort them in memory. Municipalities and
 * settlements narrow by a parent GUID, so callers pick a district, then a municipality, then a
 * settlement. Each database lookup catches any exception and returns it through
 * OperationResult.Exception instead of throwing.
 */
namespace MediationPortal.Services.Services.Implementations
{
    using AutoMapper;
    using Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Models;
    using Interfaces;

    public class MetaDataService : IMetaDataService
    {
        /// <summary>
        /// Database context supplied by the injecting constructor; every lookup except
        /// GetMainMenuItems reads from it.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;
        /// <summary>
        /// Used only by GetProfessionalDirections to turn entity rows into
        /// ProfessionalDirectionModel instances.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly INomenclatureService _nomenclatureService;

        /// <summary>
        /// Leaves all fields unset, so each lookup that touches db or _mapper fails inside its try
        /// block and returns an Exception result, while GetMainMenuItems still works.
        /// </summary>
        public MetaDataService()
        {
        }

        public MetaDataService(MediationPortalEntitiesLoggable database,
            IMapper mapper,
            INomenclatureService nomenclatureService)
        {
            this.db = database;
            _mapper = mapper;
            _nomenclatureService = nomenclatureService;

        }

        /// <summary>
        /// ToList loads every country row before projection, so the pair creation and the sort run
        /// in memory. The sort key is the uppercased name with the literal word replaced by "1".
        /// Digits normally sort ahead of letters, so a name containing that word moves to the top.
        /// Only the key changes, and the returned pair keeps the original Name. Uppercasing comes
        /// first because the literal is in upper case and the match is case-sensitive.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetCountries()
        {
            try
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(
                    this.db.nom_Country.ToList().Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name)).OrderBy(x => x.Value.ToUpper().Replace("БЪЛГАРИЯ","1")).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// All districts are returned with no active filter, sorted by name in memory after
        /// loading.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetDistricts()
        {
            try
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(
                    this.db.nom_District.ToList().Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name)).OrderBy(x => x.Value).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// Rows are kept only when DistrictGUID equals the argument. A GUID that matches nothing
        /// still yields Success with an empty list. The pair text comes from DisplayName rather
        /// than Name.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetMunicipalities(Guid? districtID)
        {
            try
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(
                    this.db.nom_Municipality.Where(x => x.DistrictGUID == districtID).ToList().Select(x => new KeyValuePair<Guid, string>(x.GUID, x.DisplayName)).OrderBy(x => x.Value).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// Same pattern as GetMunicipalities one level down: rows are filtered on MunicipalityGUID,
        /// labelled by DisplayName and sorted by that text.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetSettlements(Guid? municipalityID)
        {
            try
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(
                    this.db.nom_Settlement.Where(x => x.MunicipalityGUID == municipalityID).ToList().Select(x => new KeyValuePair<Guid, string>(x.GUID, x.DisplayName)).OrderBy(x => x.Value).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// Only rows with IsActive set to true are loaded. They are then sorted with the same
        /// uppercase-and-replace key as GetCountries, so the entry containing that word comes
        /// first.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetCitizenships()
        {
            try
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(
                    this.db.nom_Citizenship.Where(x => x.IsActive == true).ToList().Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name)).OrderBy(x => x.Value.ToUpper().Replace("БЪЛГАРИЯ", "1")).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// The tree is hardcoded and built fresh on each call, so callers may change the returned
        /// list without affecting later calls.
        /// </summary>
        public List<MainMenuItem> GetMainMenuItems()
        {
            // Top-level entries that receive a child list pass null for the path, while the leaf
            // entries pass a route path and null children. The last entry is a leaf placed
            // directly at the top level.
            List<MainMenuItem> items = new List<MainMenuItem>()
            {
                new MainMenuItem(
                    "Регистър",
                    null,
                    new List<MainMenuItem>()
                    {
                        new MainMenuItem("Регистър на Медиаторите", "/Register/Mediators/Search", null),
                        new MainMenuItem("Регистър на Организациите", "/Register/TrainingOrganizations/Search", null),
                    }
                ),

                new MainMenuItem(
                    "Подаване на заявления",
                    null,
                    new List<MainMenuItem>()
                    {
                        new MainMenuItem("Регистрация на Медиатор", "/FormFiling/MediatorForm/CreateMediator", null),
                        new MainMenuItem("Заличаване на Медиатор", "/FormFiling/MediatorForm/RemoveMediator", null),
                        new MainMenuItem("Промяна в обстоятелствата на Медиатор", "/FormFiling/MediatorForm/EditMediator", null),

                        new MainMenuItem("Регистрация на Организация", "/FormFiling/TrainingOrganizationForm/CreateOrganization", null),
                        new MainMenuItem("Заличаване на Органзиация", "/FormFiling/TrainingOrganizationForm/RemoveOrganization", null),
                        new MainMenuItem("Промяна в обстоятелства на Организация", "/FormFiling/TrainingOrganizationForm/EditOrganization", null),
                        
                    }
                ),

                new MainMenuItem("Моите заявления", "/FormFiling/ApplicationForm/MyApplications", null),
            };


            return items;
        }

        /// <summary>
        /// Active rows are returned without any OrderBy, so the list keeps whatever order the query
        /// produces. GetEducationFields, GetProfessions and GetSpecializations share this unsorted
        /// behaviour.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetEducationDegrees()
        {
            try
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(db.nom_EducationDegree.Where(x => x.IsActive == true).ToList().Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name)).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        public OperationResult<List<KeyValuePair<Guid, string>>> GetEducationFields()
        {
            try
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(db.nom_EducationField.Where(x => x.IsActive == true).ToList().Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name)).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        public OperationResult<List<KeyValuePair<Guid, string>>> GetProfessions()
        {
            try
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(db.nom_Profession.Where(x => x.IsActive == true).ToList().Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name)).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// Unlike the other IsActive lookups, this one sorts the pairs by name in memory.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetForeignLanguages()
        {
            try
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(
                    db.nom_ForeignLanguage.Where(x => x.IsActive == true).ToList().Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name)).OrderBy(x => x.Value).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        public OperationResult<List<KeyValuePair<Guid, string>>> GetSpecializations()
        {
            try
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(db.nom_Specialization.Where(x => x.IsActive == true).ToList().Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name)).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// Unlike the other lookups, OrderBy comes before ToList, so the sort is part of the
        /// database query. Each loaded entity is then mapped one at a time through AutoMapper.
        /// Every professional direction is returned without an active filter. A mapping failure is
        /// caught and returned like a query failure.
        /// </summary>
        public OperationResult<List<ProfessionalDirectionModel>> GetProfessionalDirections()
        {
            try
            {
                return OperationResult<List<ProfessionalDirectionModel>>.Success(db.nom_ProfessionalDirection.OrderBy(x => x.Name).ToList().Select(x => _mapper.Map<ProfessionalDirectionModel>(x)).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<ProfessionalDirectionModel>>.Exception(ex);
            }
        }


        /// <summary>
        /// Filters on a non-nullable education field GUID and sorts by name in the query, returning
        /// only GUID/name pairs instead of mapped models. This lets a dependent list be filled once
        /// an education field is chosen.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetProfessionalDirectionsFiltered(Guid educationFieldGUID)
        {
            try
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(
                    db.nom_ProfessionalDirection.Where(x => x.EducationFieldGUID == educationFieldGUID).OrderBy(x => x.Name).ToList().Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name)).ToList());
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }
    }
}
