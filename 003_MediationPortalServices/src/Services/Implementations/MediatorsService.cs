/*
 * Reads, searches, edits and exports mediator register data held as revision rows in an Entity
 * Framework context, and maps those rows to view models with AutoMapper. A search builds a list of
 * LINQ predicate expressions from a filter object, ANDs them onto a revision query, then returns
 * one ordered page together with a total count. Detail lookups pick the active revision of a
 * mediator by its GUID. The admin save methods change tracked entities, call SaveChanges once, and
 * then re-read the active revision to return it. The export methods take every revision with no
 * EffectiveTo, map it to an export model and render CSV, XML or JSON, prefixing byte outputs with
 * the UTF-8 byte order mark. The search, detail and nomenclature lookups catch exceptions and
 * return them as an OperationResult, while the user lookup, case, save and export methods let
 * exceptions propagate.
 */
using AutoMapper;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.ExportModels;
using MediationPortal.Services.Models.InternalSystem;
using MediationPortal.Services.Models.MediatorModels;
using MediationPortal.Services.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace MediationPortal.Services.Services.Implementations
{
    /// <summary>
    /// Implements IMediatorsService over one MediationPortalEntitiesLoggable instance. Every query
    /// and SaveChanges in one call goes through the same context, so entities loaded earlier in a
    /// method are tracked and saved together.
    /// </summary>
    public class MediatorsService : IMediatorsService
    {
        /// <summary>
        /// Context used by every query and save in the class. It is set only by the four-argument
        /// constructor.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;
        /// <summary>
        /// Turns revision entities into the list, detail, admin and export models. The mapping
        /// profiles decide which fields each model receives.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// Used only by GetMediatorByUser to turn a user id into that user's EGN.
        /// </summary>
        private readonly IUserManagementService _userManagementService;
        /// <summary>
        /// Used only by SaveMediatorIncomingNumberByAdmin to resolve a registration number to a
        /// document id and then read that document.
        /// </summary>
        private readonly IInternalSystemService _internalSystemService;

        /// <summary>
        /// Leaves all four fields null. Any method that touches db, the mapper or the services
        /// needs an instance built with the other constructor.
        /// </summary>
        public MediatorsService()
        { }
        
        /// <summary>
        /// Stores the injected context, mapper and services as given. None of them is checked for
        /// null here.
        /// </summary>
        public MediatorsService(MediationPortalEntitiesLoggable database, IMapper mapper, IUserManagementService userManagementService, IInternalSystemService internalSystemService)
        {
            this.db = database;
            this._mapper = mapper;
            this._userManagementService = userManagementService;
            this._internalSystemService = internalSystemService;
        }

        /// <summary>
        /// Returns one page of active revisions that match every set filter, newest mediator first,
        /// plus the total number of matches for paging. page is 1-based.
        /// </summary>
        public OperationResult<SearchModel<MediatorListInfoModel>> SearchMediators(int page,
                                                                          int perpage,
                                                                          MediatorFilters filters)
        {
            try
            {
                // Converts the 1-based page into a row offset. For example, page 3 with perpage 20
                // gives 40, so rows 41 to 60 of the ordered result come back, and page 1 gives
                // offset 0.
                int pageItemsIndex = (page - 1) * perpage;

                // The predicates are built once here and then ANDed onto the query by the helper.
                var filteringConditions = SeedFilteringConditions(filters);

                return GetMediatorsByExpression(perpage, pageItemsIndex, filteringConditions);
            }
            catch (Exception ex)
            {
                // Any failure comes back as an exception result instead of being thrown, including
                // a null filters object (dereferenced in SeedFilteringConditions) or a database
                // error.
                return OperationResult<SearchModel<MediatorListInfoModel>>.Exception(ex);
            }
        }

        /// <summary>
        /// Admin variant of SearchMediators. It uses the same filters, offset calculation, ordering
        /// and counting, but maps each row to MediatorListAdminInfoModel.
        /// </summary>
        public OperationResult<SearchModel<MediatorListAdminInfoModel>> SearchMediatorsByAdmin(int page,
                                                                         int perpage,
                                                                         MediatorFilters filters)
        {
            try
            {
                // Same 1-based offset as the public search: page 2 with perpage 10 skips 10 rows.
                int pageItemsIndex = (page - 1) * perpage;

                var filteringConditions = SeedFilteringConditions(filters);

                return GetMediatorsByExpressionAdmin(perpage, pageItemsIndex, filteringConditions);
            }
            catch (Exception ex)
            {
                return OperationResult<SearchModel<MediatorListAdminInfoModel>>.Exception(ex);
            }
        }

        /// <summary>
        /// Turns each set filter value into one predicate on a revision. Unset values (null, empty
        /// string, Guid.Empty or an empty list) add nothing. The caller ANDs every returned
        /// predicate, so a row must satisfy all of them. MediatorFullAddress, MediatorEducation and
        /// the two GUID lists are read without null checks, so the filters object must supply them.
        /// </summary>
        private static List<Expression<Func<tbl_MediatorRevision, bool>>> SeedFilteringConditions(MediatorFilters filters)
        {
            var filteringConditions = new List<Expression<Func<tbl_MediatorRevision, bool>>>();

            if (!string.IsNullOrEmpty(filters.FullName))
            {
                // Each space-separated word becomes its own predicate, compared in upper case
                // against the first, middle and last name. For the input "Ivan Petrov", a revision
                // matches only if some name part contains IVAN and some name part contains PETROV,
                // in any order.
                var names = filters.FullName.ToUpper().Split(' ');
                foreach (var name in names)
                {
                    // The lambda captures the foreach variable. Since C# 5 each iteration gets its
                    // own variable, so each predicate keeps its own word rather than the last one.
                    filteringConditions.Add(x => x.tbl_Person.FirstName.ToUpper().Contains(name) ||
                    x.tbl_Person.MiddleName.ToUpper().Contains(name) ||
                    x.tbl_Person.LastName.ToUpper().Contains(name));
                }
            }

            if (!string.IsNullOrEmpty(filters.EGN))
            {
                // Substring match, so a partial EGN finds every person whose EGN contains it.
                filteringConditions.Add(x => x.tbl_Person.EGN.Contains(filters.EGN));
            }

            if (filters.DateCreatedFrom != null)
            {
                // Inclusive lower bound on the mediator's creation date.
                filteringConditions.Add(x => filters.DateCreatedFrom <= x.tbl_Mediator.DateCreated);
            }

            if (filters.DateCreatedTo != null)
            {
                // Moves the upper bound to one second before the next day so that records from the
                // whole chosen day match. A DateCreatedTo at midnight becomes 23:59:59 of that
                // same day.
                var dateCreated = filters.DateCreatedTo.Value.AddDays(1).AddSeconds(-1);
                filteringConditions.Add(x => x.tbl_Mediator.DateCreated <= dateCreated);
            }

            // Guid.Empty means no status was chosen.
            if (filters.MediatorStatus != Guid.Empty)
            {
                filteringConditions.Add(x => x.StatusGUID == filters.MediatorStatus);
            }

            if (filters.OrganizationMembership != Guid.Empty)
            {
                // Compares the revision's training organization GUID. The organization GUIDs
                // listed by GetOrganizations are the same kind of value.
                filteringConditions.Add(x => x.TrainingOrganizationGUID == filters.OrganizationMembership);
            }

            if (!string.IsNullOrEmpty(filters.RegistrationNumber))
            {
                // Case-insensitive substring match on the registration number, with both sides
                // upper-cased.
                filteringConditions.Add(x => x.tbl_Mediator.RegistrationNumber.ToUpper().Contains(filters.RegistrationNumber.ToUpper()));
            }

            if (!string.IsNullOrEmpty(filters.MediatorContact))
            {
                // Matches in both directions on each of the three numbers. A stored number that
                // contains the typed text matches, and so does typed text that contains the stored
                // number. For example, typing a number with a prefix in front of it still finds a
                // record that stores only the number.
                filteringConditions.Add(x => x.tbl_Contact.LandlinePhone.Contains(filters.MediatorContact) ||
                filters.MediatorContact.Contains(x.tbl_Contact.LandlinePhone) ||
                x.tbl_Contact.MobilePhone.Contains(filters.MediatorContact) ||
                filters.MediatorContact.Contains(x.tbl_Contact.MobilePhone) ||
                x.tbl_Contact.Fax.Contains(filters.MediatorContact) ||
                filters.MediatorContact.Contains(x.tbl_Contact.Fax)
                );
            }

            if (!string.IsNullOrEmpty(filters.MediatorEmail))
            {
                // Same two-way containment as the phone filter, applied to the email address.
                filteringConditions.Add(x => x.tbl_Contact.Email.Contains(filters.MediatorEmail) ||
                filters.MediatorEmail.Contains(x.tbl_Contact.Email));
            }

            // A revision matches if any one of its three linked addresses is in the chosen
            // country.
            if (filters.MediatorFullAddress.CountryGUID != Guid.Empty)
            {
                filteringConditions.Add(x => x.tbl_Address.CountryGUID == filters.MediatorFullAddress.CountryGUID ||
                x.tbl_Address1.CountryGUID == filters.MediatorFullAddress.CountryGUID ||
                x.tbl_Address2.CountryGUID == filters.MediatorFullAddress.CountryGUID);
            }

            // Same any-of-three-addresses rule as the country filter, applied to the district.
            if (filters.MediatorFullAddress.DistrictGUID != Guid.Empty)
            {
                filteringConditions.Add(x => x.tbl_Address.DistrictGUID == filters.MediatorFullAddress.DistrictGUID ||
                x.tbl_Address1.DistrictGUID == filters.MediatorFullAddress.DistrictGUID ||
                x.tbl_Address2.DistrictGUID == filters.MediatorFullAddress.DistrictGUID);
            }

            // Matches when at least one education entry has the chosen degree. The degree and
            // field filters are separate predicates, so when both are set they can be satisfied by
            // different education entries.
            if (filters.MediatorEducation.EducationDegreeGUID != Guid.Empty)
            {
                filteringConditions.Add(x => x.tbl_MediatorEducation.Where(e => e.EducationDegreeGUID == filters.MediatorEducation.EducationDegreeGUID).Any());
            }

            if (filters.MediatorEducation.EducationFieldGUID != Guid.Empty)
            {
                filteringConditions.Add(x => x.tbl_MediatorEducation.Where(e => e.EducationFieldGUID == filters.MediatorEducation.EducationFieldGUID).Any());
            }

            if (filters.MediatorForeignLanguages.Any())
            {
                // The filter list holds GUIDs as strings, so the stored language GUIDs are
                // converted to strings before the intersection. A revision matches if it has at
                // least one of the chosen languages.
                filteringConditions.Add(x => x.tbl_MediatorForeignLanguage.Select(l => l.ForeignLanuageGUID.ToString()).Intersect(filters.MediatorForeignLanguages).Any());
            }

            if (filters.MediatorSpecializations.Any())
            {
                // Same at-least-one rule for specializations, again comparing GUIDs as strings.
                filteringConditions.Add(x => x.tbl_MediatorSpecialization.Select(s => s.SpecializationGUID.ToString()).Intersect(filters.MediatorSpecializations).Any());
            }

            // A null HasIncomingNumber leaves this filter off entirely.
            if (filters.HasIncomingNumber != null)
            {
                if(filters.HasIncomingNumber == true)
                {
                    // Takes the earliest revision of the same mediator by EffectiveFrom and tests
                    // the incoming number on the application form that revision points to. The
                    // test therefore depends on the mediator's first revision, not on the revision
                    // being filtered.
                    filteringConditions.Add(x => x.tbl_Mediator.tbl_MediatorRevision.Where(y=>y.MediatorGUID == x.MediatorGUID).OrderBy(e=>e.EffectiveFrom).FirstOrDefault().tbl_ApplicationForm.IncomingNumber != null);
                }
                else if(filters.HasIncomingNumber == false)
                {
                    // Opposite test on the same earliest revision's form: keeps mediators whose
                    // first form has no incoming number.
                    filteringConditions.Add(x => x.tbl_Mediator.tbl_MediatorRevision.Where(y => y.MediatorGUID == x.MediatorGUID).OrderBy(e => e.EffectiveFrom).FirstOrDefault().tbl_ApplicationForm.IncomingNumber == null);
                }
            }

            // Added unconditionally as the last predicate, so even an empty filter returns only
            // active revisions.
            filteringConditions.Add(x => x.IsActive == true);
            return filteringConditions;
        }


        /// <summary>
        /// Applies every predicate with Where, which ANDs them, eagerly loads the related rows the
        /// mapping reads, orders by mediator creation date newest first, and pages in the database.
        /// ToList runs the SQL, so AutoMapper then maps materialized entities in memory instead of
        /// being translated into the query.
        /// </summary>
        private OperationResult<SearchModel<MediatorListInfoModel>> GetMediatorsByExpression(int perpage,
                                                                                             int pageItemsIndex,
                                                                                             List<Expression<Func<tbl_MediatorRevision, bool>>> conditions)
        {
            IQueryable<tbl_MediatorRevision> query = db.tbl_MediatorRevision.AsQueryable();

            var usersQuery = db.AspNetUsers.AsQueryable();

            foreach (var condition in conditions)
            {
                query = query.Where(condition);
            }

            // Skip and Take come after the ordering, so each page is a slice of the same ordered
            // result. Only perpage rows are loaded and mapped.
            List<MediatorListInfoModel> resultData = query
                .Include(x => x.tbl_Mediator)
                .Include(x => x.tbl_Person)
                .Include(x => x.tbl_Address)
                .Include(x => x.tbl_Address1)
                .Include(x => x.tbl_Address2)
                .Include(x => x.tbl_Contact)
                .OrderByDescending(x => x.tbl_Mediator.DateCreated)
                .Skip(pageItemsIndex)
                .Take(perpage)       
                .ToList()
                .Select(x =>
                {
                    return _mapper.Map<MediatorListInfoModel>(x);
                }).ToList();

            foreach (var condition in conditions) //if there are any conditions for the filtering, apply them
            {
                query = query.Where(condition);
            }

            // Count is a separate query without Skip and Take, so Total covers every match across
            // all pages. With 45 matches and perpage 20, the caller can work out 3 pages.
            int total = query.Count(); //all records, so we can calcute the pagination

            return OperationResult<SearchModel<MediatorListInfoModel>>.Success(
                new SearchModel<MediatorListInfoModel>()
                {
                    Data = resultData,
                    Total = total
                });
        }

        /// <summary>
        /// Admin counterpart of GetMediatorsByExpression. It uses the same filtering, includes,
        /// ordering, paging and separate count, and maps each row to MediatorListAdminInfoModel.
        /// </summary>
        private OperationResult<SearchModel<MediatorListAdminInfoModel>> GetMediatorsByExpressionAdmin(int perpage,
                                                                                             int pageItemsIndex,
                                                                                             List<Expression<Func<tbl_MediatorRevision, bool>>> conditions)
        {
            IQueryable<tbl_MediatorRevision> query = db.tbl_MediatorRevision.AsQueryable();
            var usersQuery = db.AspNetUsers.AsQueryable();

            foreach (var condition in conditions)
            {
                query = query.Where(condition);
            }

            List<MediatorListAdminInfoModel> resultData = query
                .Include(x => x.tbl_Mediator)
                .Include(x => x.tbl_Person)
                .Include(x => x.tbl_Address)
                .Include(x => x.tbl_Address1)
                .Include(x => x.tbl_Address2)
                .Include(x => x.tbl_Contact)
                .OrderByDescending(x => x.tbl_Mediator.DateCreated)
                .Skip(pageItemsIndex)
                .Take(perpage)       
                .ToList()
                .Select(x =>
                {
                    return _mapper.Map<MediatorListAdminInfoModel>(x);
                }).ToList();

            foreach (var condition in conditions) //if there are any conditions for the filtering, apply them
            {
                query = query.Where(condition);
            }

            // As in the public search, Total ignores Skip and Take.
            int total = query.Count(); //all records, so we can calcute the pagination

            return OperationResult<SearchModel<MediatorListAdminInfoModel>>.Success(
                new SearchModel<MediatorListAdminInfoModel>()
                {
                    Data = resultData,
                    Total = total
                });
        }


        /// <summary>
        /// Returns every revision whose person EGN matches some user account and whose contact
        /// email matches some user account, newest mediator first, mapped to the open-data model.
        /// The two Any checks are independent, so the EGN and the email can be found on different
        /// accounts. No IsActive filter and no paging are applied.
        /// </summary>
        private OperationResult<List<MediatorOpenDataModel>> GetAllMediatorsOpenData()
        {
            var query = db.tbl_MediatorRevision.AsQueryable();

            var usersQuery = db.AspNetUsers.AsQueryable();

            // The lambda is typed as an expression so that usersQuery becomes a subquery and the
            // whole test runs in the database.
            var condition = (Expression<Func<tbl_MediatorRevision, bool>>)
            ((x) =>
            usersQuery.Any(u =>
            u.EGN == x.tbl_Person.EGN)
            && usersQuery.Any(u =>
            u.Email == x.tbl_Contact.Email));

            List<MediatorOpenDataModel> resultData = query
                .Where(condition)
                .Include(x => x.tbl_Mediator)
                .Include(x => x.tbl_Person)
                .Include(x => x.tbl_Address)
                .Include(x => x.tbl_Address1)
                .Include(x => x.tbl_Address2)
                .Include(x => x.tbl_Contact)
                .OrderByDescending(x => x.tbl_Mediator.DateCreated)
                .ToList()
                .Select(x => _mapper.Map<MediatorOpenDataModel>(x)).ToList();

            return OperationResult<List<MediatorOpenDataModel>>.Success(resultData);
        }

        /// <summary>
        /// Returns the active revision of the mediator with this GUID, mapped to MediatorInfoModel.
        /// No ordering is given, so if several revisions were active, FirstOrDefault takes
        /// whichever the database returns first.
        /// </summary>
        public OperationResult<MediatorInfoModel> GetMediatorDetails(Guid id)
        {
            try
            {
                var mediator = db.tbl_MediatorRevision.Where(x => x.MediatorGUID == id && x.IsActive == true).FirstOrDefault();

                if (mediator == null)
                {
                    // Thrown only to reach the catch below, which turns it into a failure result
                    // carrying this message.
                    throw new BusinessException("Несъществуващ медиатор");
                }

                return OperationResult<MediatorInfoModel>.Success(_mapper.Map<MediatorInfoModel>(mediator));
            }
            catch (Exception ex)
            {
                return OperationResult<MediatorInfoModel>.Exception(ex);
            }
        }

        /// <summary>
        /// Same active-revision lookup as GetMediatorDetails, mapped to MediatorInfoModelView
        /// instead.
        /// </summary>
        public OperationResult<MediatorInfoModelView> GetMediatorViewDetails(Guid id)
        {
            try
            {
                var mediator = db.tbl_MediatorRevision.Where(x => x.MediatorGUID == id && x.IsActive == true).FirstOrDefault();

                if (mediator == null)
                {
                    throw new BusinessException("Несъществуващ медиатор");
                }

                return OperationResult<MediatorInfoModelView>.Success(_mapper.Map<MediatorInfoModelView>(mediator));
            }
            catch (Exception ex)
            {
                return OperationResult<MediatorInfoModelView>.Exception(ex);
            }
        }

        /// <summary>
        /// Returns every revision of the mediator, active or not, with the newest EffectiveFrom
        /// first. Each revision that was based on a form is labelled with that form's type.
        /// </summary>
        public OperationResult<List<MediatorInfoModel>> GetMediatorFullDetails(Guid id)
        {
            try
            {
                // This query is deferred, so Count and the mapping each run it against the
                // database separately.
                var data = db.tbl_MediatorRevision.Where(x => x.MediatorGUID == id).Include(x => x.nom_MediatorStatus)
                .OrderByDescending(x => x.EffectiveFrom);

                // An unknown GUID gives no rows, which becomes a failure result through the catch.
                if (data.Count() == 0)
                {
                    throw new BusinessException("Несъществуващ медиатор");
                }

                var resultData = _mapper.Map<List<MediatorInfoModel>>(data);
                foreach (var revision in resultData)
                {
                    if (revision.BasedOnFormGUID.HasValue)
                    {
                        // Looks up the source form of each revision, one query per revision that
                        // has a BasedOnFormGUID.
                        var formType = db.tbl_ApplicationForm.Where(x => x.GUID == revision.BasedOnFormGUID).FirstOrDefault().FormTypeGUID;
                        if (BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm == formType)
                        {
                            revision.FormType = "RegisterMediator";
                        }
                        else if (BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm == formType)
                        {
                            revision.FormType = "ModifyMediator";
                        }
                        else
                        {
                            // Any form type other than register or modify is labelled
                            // CancelMediator.
                            revision.FormType = "CancelMediator";
                        }
                    }
                }
                return OperationResult<List<MediatorInfoModel>>.Success(resultData);
            }
            catch (Exception ex)
            {
                return OperationResult<List<MediatorInfoModel>>.Exception(ex);
            }
        }

        /// <summary>
        /// Returns the active revision of the mediator with its status loaded. Both admin save
        /// methods use it to return fresh data after saving. Before taking the first row, the
        /// revisions are ordered descending by a key that is null when the form's DateLastModified
        /// is null and is the form's DateCreated otherwise.
        /// </summary>
        public OperationResult<MediatorAdminModel> GetMediatorFullDetailsAdministrator(Guid id)
        {
            try
            {
                var mediator = db.tbl_MediatorRevision
                    .Where(x => x.MediatorGUID == id && x.IsActive == true)
                    .OrderByDescending(x => x.tbl_ApplicationForm.DateLastModified == null ? x.tbl_ApplicationForm.DateLastModified : (DateTime?)x.tbl_ApplicationForm.DateCreated)
                    .Include(x => x.nom_MediatorStatus)
                    .FirstOrDefault();

                if (mediator == null)
                {
                    throw new BusinessException("Несъществуващ медиатор");
                }

                return OperationResult<MediatorAdminModel>.Success(_mapper.Map<MediatorAdminModel>(mediator));
            }
            catch (Exception ex)
            {
                return OperationResult<MediatorAdminModel>.Exception(ex);
            }
        }

        /// <summary>
        /// Lists active training organization revisions as GUID and name pairs. Sorting by name
        /// happens in SQL, and the pairs are built in memory after ToList.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetOrganizations()
        {
            try
            {
                var orgs = db.tbl_TrainingOrganizationRevision
                                .Where(x => x.IsActive == true)
                                .OrderBy(x => x.Name)
                                .ToList()
                                .Select(x => new KeyValuePair<Guid, string>(x.TrainingOrganizationGUID, x.Name)).ToList();

                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(orgs);
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// Loads every status row, builds the pairs in memory and then sorts them by name.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetMediatorStatuses()
        {
            try
            {
                var statuses = db.nom_MediatorStatus
                                .ToList()
                                .Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name))
                                .OrderBy(x => x.Value)
                                .ToList();

                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(statuses);
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// Finds the active mediator whose person EGN equals the EGN of the given user account,
        /// returning its mediator GUID, or null when nothing matches. A failed user lookup is
        /// thrown as a BusinessException with the service's message, not returned, so callers must
        /// catch it.
        /// </summary>
        public Guid? GetMediatorByUser(string userId)
        {
            var user = this._userManagementService.GetUserInfo(userId);
            if (user.Type != ResultType.Success)
            {
                throw new BusinessException(user.Message);
            }

            // If several active revisions share the EGN, the first row the database returns is
            // used.
            var mediator = db.tbl_MediatorRevision.Where(x => x.IsActive).Where(x => x.tbl_Person.EGN == user.ResultData.EGN).FirstOrDefault();
            if (mediator != null)
            {
                return mediator.MediatorGUID;
            }

            return null;
        }

        /// <summary>
        /// Builds the list of mediators on a case with the primary mediator first: true sorts above
        /// false when descending. Each mediator is loaded through GetMediatorDetails, and one
        /// without an active revision returns a failure that is silently left out of the list.
        /// </summary>
        public OperationResult<List<MediatorInfoModel>> GetCaseMediators(Guid caseGuid)
        {
            var caseMediators = db.tbl_CaseMediator.Where(x => x.CaseGUID == caseGuid).OrderByDescending(x => x.IsPrimary).AsQueryable();
            var mediators = new List<MediatorInfoModel>();
            foreach (var caseMediator in caseMediators)
            {
                var result = GetMediatorDetails(caseMediator.MediatorGUID);
                if (result.Type == ResultType.Success)
                {
                    var mediator = result.ResultData;
                    mediator.IsPrimaryMediator = caseMediator.IsPrimary;
                    // Gets the EGN from the revision that matches the mediator GUID and the
                    // IsActive value copied into the model, for the user account lookup that
                    // follows.
                    var mediatorEGN = db.tbl_MediatorRevision.Where(x => x.MediatorGUID == mediator.MediatorGUID && x.IsActive == mediator.IsActive).FirstOrDefault().tbl_Person.EGN;
                    // This looks for a user account with the mediator's EGN. Without one,
                    // MediatorUserId gets the default value of the Id type.
                    mediator.MediatorUserId = db.AspNetUsers.Where(x => x.EGN == mediatorEGN).Select(x => x.Id).FirstOrDefault();
                    mediators.Add(mediator);
                }
            }

            // Always a success result, which may hold an empty list when the case has no loadable
            // mediators.
            return OperationResult<List<MediatorInfoModel>>.Success(mediators);
        }

        /// <summary>
        /// Links the mediator's registration application to a document in the internal system. It
        /// finds the mediator's register-type form, resolves the typed incoming number to a
        /// document id and stores that id. It then reads the document and stores its RegUri as the
        /// form's incoming number, saves, and returns the re-read admin model with a success
        /// message.
        /// </summary>
        public async Task<OperationResult<MediatorAdminModel>> SaveMediatorIncomingNumberByAdmin(MediatorAdminModel mediator)
        {
            tbl_ApplicationForm _form = null;
            // Searches every revision of the mediator, active or not, for the register form.
            var revisions = db.tbl_MediatorRevision.Where(x => x.MediatorGUID == mediator.MediatorGUID).ToList();
            foreach (var revision in revisions)
            {
                // One query per revision. If several revisions point to register forms, the form
                // from the last revision in the list is kept, because each match overwrites _form.
                var form = db.tbl_ApplicationForm.Where(x => x.GUID == revision.BasedOnFormGUID).FirstOrDefault();
                // Each revision is expected to reference an existing form. A revision without one
                // is skipped.
                if (form != null && form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
                {
                    _form = form;
                }
            }

            // Without a register form there is nothing to link, so an error result is returned and
            // nothing is saved.
            if (_form == null)
            {
                return OperationResult<MediatorAdminModel>.Error("Не е намерено заявление за вписване на медиатор");
            }

            // The service returns the document id as a string. The code treats the literal text
            // "null" as "no document with that registration number".
            var docId = await this._internalSystemService.GetDocumentIDByRegistrationNumber(mediator.IncomingNumber);
            if (docId != "null")
            {
                _form.IncomingRegisterNumber = docId.ToString();
            }
            else
            {
                return OperationResult<MediatorAdminModel>.Error("Не е намерена преписка в деловодната система с номер <b>" + mediator.IncomingNumber + "</b>");
            }

            // Reads the document by the id just stored on the form and parses the JSON reply into
            // DocResponseModel.
            var docRes = await this._internalSystemService.GetDocumentByDocId(_form.IncomingRegisterNumber);
            var doc = JsonConvert.DeserializeObject<DocResponseModel>(docRes);
            // The stored incoming number becomes the document's RegUri, not the number the admin
            // typed.
            _form.IncomingNumber = doc.RegUri;
            // The document id and the RegUri are written to the form together in this one
            // SaveChanges.
            this.db.SaveChanges();
            // Re-reads the active revision so the returned model and the success message reflect
            // the saved form.
            var item = GetMediatorFullDetailsAdministrator(mediator.MediatorGUID).ResultData;
            return OperationResult<MediatorAdminModel>.Success(item, "Заявлението за вписване в регистъра от <b>" + item.PersonInfo.FirstName + " " + item.PersonInfo.LastName + "</b> е обвързано успешно с преписка от деловодството с номер <b>" + _form.IncomingNumber + "</b>");
        }

        /// <summary>
        /// Overwrites the revision with the given GUID from the admin model. This covers the
        /// training organization, person names and EGN, all seven child collections, the three
        /// addresses and the contact fields, all written in one SaveChanges. The revision, its
        /// person and its contact must already exist, and every list and address in the model must
        /// be non-null.
        /// </summary>
        public OperationResult<MediatorAdminModel> SaveMediatorByAdmin(MediatorAdminModel mediatorRevision)
        {            
            var revision = db.tbl_MediatorRevision.Where(x => x.GUID == mediatorRevision.GUID).FirstOrDefault();

            revision.TrainingOrganizationGUID = mediatorRevision.TrainingOrganizationGUID;
            revision.tbl_Person.FirstName = mediatorRevision.PersonInfo.FirstName;
            revision.tbl_Person.MiddleName = mediatorRevision.PersonInfo.MiddleName;
            revision.tbl_Person.LastName = mediatorRevision.PersonInfo.LastName;
            revision.tbl_Person.EGN = mediatorRevision.PersonInfo.EGN;

            // Each child collection is replaced wholesale. The existing rows are marked for
            // deletion and new rows with fresh GUIDs are added from the model, so child GUIDs
            // change on every save even when the values are the same. An empty list in the model
            // clears that collection.
            db.tbl_MediatorCitizenship.RemoveRange(revision.tbl_MediatorCitizenship.Where(x => x.MediatorRevisionGUID == revision.GUID).ToList());
            foreach (var citizenship in mediatorRevision.Citizenships)
            {
                // Adding the row to the revision's navigation collection is what links it to the
                // revision, so MediatorRevisionGUID is not set by hand.
                revision.tbl_MediatorCitizenship.Add(new tbl_MediatorCitizenship()
                {
                    GUID = Guid.NewGuid(),
                    CitizenshipGUID = citizenship
                });
            }

            db.tbl_MediatorForeignLanguage.RemoveRange(revision.tbl_MediatorForeignLanguage.Where(x => x.MediatorRevisionGUID == revision.GUID).ToList());
            foreach (var language in mediatorRevision.ForeignLanguages)
            {
                revision.tbl_MediatorForeignLanguage.Add(new tbl_MediatorForeignLanguage()
                {
                    GUID = Guid.NewGuid(),
                    ForeignLanuageGUID = language
                });
            }

            db.tbl_MediatorOrganizationMembership.RemoveRange(revision.tbl_MediatorOrganizationMembership.Where(x => x.MediatorRevisionGUID == revision.GUID).ToList());
            foreach (var membership in mediatorRevision.OrganizationMemberships)
            {
                // Memberships are stored as free-text names, not nomenclature GUIDs.
                revision.tbl_MediatorOrganizationMembership.Add(new tbl_MediatorOrganizationMembership()
                {
                    GUID = Guid.NewGuid(),
                    Name = membership
                });
            }

            db.tbl_MediatorProfession.RemoveRange(revision.tbl_MediatorProfession.Where(x => x.MediatorRevisionGUID == revision.GUID).ToList());
            foreach (var profession in mediatorRevision.Professions)
            {
                revision.tbl_MediatorProfession.Add(new tbl_MediatorProfession()
                {
                    GUID = Guid.NewGuid(),
                    ProfessionGUID = profession
                });
            }

            db.tbl_MediatorQualification.RemoveRange(revision.tbl_MediatorQualification.Where(x => x.MediatorRevisionGUID == revision.GUID).ToList());
            foreach (var qualification in mediatorRevision.AdditionalQualifications)
            {
                revision.tbl_MediatorQualification.Add(new tbl_MediatorQualification()
                {
                    GUID = Guid.NewGuid(),
                    Qualification = qualification
                });
            }

            db.tbl_MediatorSpecialization.RemoveRange(revision.tbl_MediatorSpecialization.Where(x => x.MediatorRevisionGUID == revision.GUID).ToList());
            foreach (var spec in mediatorRevision.Specializations)
            {
                revision.tbl_MediatorSpecialization.Add(new tbl_MediatorSpecialization()
                {
                    GUID = Guid.NewGuid(),
                    SpecializationGUID = spec
                });
            }

            db.tbl_MediatorEducation.RemoveRange(revision.tbl_MediatorEducation.Where(x => x.MediatorRevisionGUID == revision.GUID).ToList());
            foreach (var education in mediatorRevision.Educations)
            {
                // Each education row copies its degree, field and professional direction GUIDs
                // from the model entry.
                revision.tbl_MediatorEducation.Add(new tbl_MediatorEducation()
                {
                    GUID = Guid.NewGuid(),
                    EducationDegreeGUID = education.EducationDegreeGUID,
                    EducationFieldGUID = education.EducationFieldGUID,
                    ProfessionalDirectionGUID = education.ProfessionalDirectionGUID
                });
            }

            // A revision with no permanent address gets a new address row holding the model's
            // values. An existing address is edited in place and keeps its GUID. The current and
            // mailing addresses below follow the same rule.
            if (revision.PermanentAddress == null)
            {
                revision.PermanentAddress = new tbl_Address()
                {
                    GUID = Guid.NewGuid(),
                    CountryGUID = mediatorRevision.PermanentAddress.CountryGUID,
                    MunicipalityGUID = mediatorRevision.PermanentAddress.MunicipalityGUID,
                    DistrictGUID = mediatorRevision.PermanentAddress.DistrictGUID,
                    SettlementGUID = mediatorRevision.PermanentAddress.SettlementGUID,
                    Address = mediatorRevision.PermanentAddress.Address
                };
            }
            else
            {
                revision.PermanentAddress.CountryGUID = mediatorRevision.PermanentAddress.CountryGUID;
                revision.PermanentAddress.MunicipalityGUID = mediatorRevision.PermanentAddress.MunicipalityGUID;
                revision.PermanentAddress.DistrictGUID = mediatorRevision.PermanentAddress.DistrictGUID;
                revision.PermanentAddress.SettlementGUID = mediatorRevision.PermanentAddress.SettlementGUID;
                revision.PermanentAddress.Address = mediatorRevision.PermanentAddress.Address;
            }

            if (revision.CurrentAddress == null)
            {
                revision.CurrentAddress = new tbl_Address()
                {
                    GUID = Guid.NewGuid(),
                    CountryGUID = mediatorRevision.CurrentAddress.CountryGUID,
                    MunicipalityGUID = mediatorRevision.CurrentAddress.MunicipalityGUID,
                    DistrictGUID = mediatorRevision.CurrentAddress.DistrictGUID,
                    SettlementGUID = mediatorRevision.CurrentAddress.SettlementGUID,
                    Address = mediatorRevision.CurrentAddress.Address
                };
            }
            else
            {
                revision.CurrentAddress.CountryGUID = mediatorRevision.CurrentAddress.CountryGUID;
                revision.CurrentAddress.MunicipalityGUID = mediatorRevision.CurrentAddress.MunicipalityGUID;
                revision.CurrentAddress.DistrictGUID = mediatorRevision.CurrentAddress.DistrictGUID;
                revision.CurrentAddress.SettlementGUID = mediatorRevision.CurrentAddress.SettlementGUID;
                revision.CurrentAddress.Address = mediatorRevision.CurrentAddress.Address;
            }

            if (revision.MailingAddress == null)
            {
                revision.MailingAddress = new tbl_Address()
                {
                    GUID = Guid.NewGuid(),
                    CountryGUID = mediatorRevision.MailingAddress.CountryGUID,
                    MunicipalityGUID = mediatorRevision.MailingAddress.MunicipalityGUID,
                    DistrictGUID = mediatorRevision.MailingAddress.DistrictGUID,
                    SettlementGUID = mediatorRevision.MailingAddress.SettlementGUID,
                    Address = mediatorRevision.MailingAddress.Address
                };
            }
            else
            {
                revision.MailingAddress.CountryGUID = mediatorRevision.MailingAddress.CountryGUID;
                revision.MailingAddress.MunicipalityGUID = mediatorRevision.MailingAddress.MunicipalityGUID;
                revision.MailingAddress.DistrictGUID = mediatorRevision.MailingAddress.DistrictGUID;
                revision.MailingAddress.SettlementGUID = mediatorRevision.MailingAddress.SettlementGUID;
                revision.MailingAddress.Address = mediatorRevision.MailingAddress.Address;
            }

            // The contact row is edited in place, so it must already exist on the revision.
            revision.tbl_Contact.Email = mediatorRevision.ContactInfo.Email;
            revision.tbl_Contact.Fax = mediatorRevision.ContactInfo.Fax;
            revision.tbl_Contact.LandlinePhone = mediatorRevision.ContactInfo.LandlinePhone;
            revision.tbl_Contact.MobilePhone = mediatorRevision.ContactInfo.MobilePhone;
            // All deletions, additions and edits above are written in this single call.
            this.db.SaveChanges();

            // The re-read goes by mediator GUID and takes the active revision. If the edited
            // revision is not the active one, the returned model shows the active revision
            // instead.
            var item = GetMediatorFullDetailsAdministrator(revision.MediatorGUID).ResultData;

            return OperationResult<MediatorAdminModel>.Success(item, "Успешно извършени промени по медиатор <b>" + item.PersonInfo.FirstName + " " + item.PersonInfo.LastName + "</b>");
        }

        /// <summary>
        /// Builds a CSV file from every revision with no EffectiveTo, whether active or not. It
        /// writes one row per revision after a fixed Bulgarian header of 16 columns.
        /// </summary>
        public byte[] ExportMediatorsToCSV()
        {
            var revisions = db.tbl_MediatorRevision.Where(x => x.EffectiveTo == null).ToList();
            List<MediatorExportModel> mediators = _mapper.Map<List<MediatorExportModel>>(revisions);

            StringBuilder csvContent = new StringBuilder();
            string newLine = string.Empty;

            // The order of these 16 header names must stay aligned with the 16 values appended in
            // the loop below.
            newLine = "Номер на вписване,Дата на регистрация,Име,Фамилия,Гражданства,Заповед на министър,Телефон,Моб. Телефон,Ел. Поща,Адрес за кореспонденция,Езици,Професии,Обучителна организация,Доп. специализация в областта на медиацията,Доп. квалификации,Членство в организации";
            csvContent.Append(newLine);
            csvContent.AppendLine();

            for (var i = 0; i < mediators.Count; i++)
            {
                newLine = string.Empty;
                newLine += EscapeCSVString(mediators[i].RegistrationNumber) + ",";
                newLine += EscapeCSVString(mediators[i].DateCreated.ToString("yyyy-MM-dd")) + ",";
                newLine += EscapeCSVString(mediators[i].PersonInfo.FirstName) + ",";
                newLine += EscapeCSVString(mediators[i].PersonInfo.LastName) + ",";

                // Multi-valued fields are joined with ", ". The comma makes EscapeCSVString quote
                // the whole cell, so two citizenships A and B become one quoted cell "A, B" and
                // stay in one column.
                newLine += EscapeCSVString(string.Join(", ", mediators[i].Citizenships)) + ",";
                newLine += EscapeCSVString(string.Join(", ", mediators[i].MinisterOrder)) + ",";
                // Semicolons in phones, email and address are turned into commas, which in turn
                // forces quoting. A null or empty value gives an empty cell.
                newLine += (!string.IsNullOrEmpty(mediators[i].ContactInfo.LandlinePhone) ? EscapeCSVString(mediators[i].ContactInfo.LandlinePhone.Replace(";", ",")) : "") + ",";
                newLine += (!string.IsNullOrEmpty(mediators[i].ContactInfo.MobilePhone) ? EscapeCSVString(mediators[i].ContactInfo.MobilePhone.Replace(";", ",")) : "") + ",";
                newLine += (!string.IsNullOrEmpty(mediators[i].ContactInfo.Email) ? EscapeCSVString(mediators[i].ContactInfo.Email.Replace(";", ",")) : "") + ",";
                newLine += (!string.IsNullOrEmpty(mediators[i].FullMailingAddress) ? EscapeCSVString(mediators[i].FullMailingAddress.Replace(";", ",")) : "") + ",";
                newLine += EscapeCSVString(string.Join(", ", mediators[i].ForeignLanguages)) + ",";
                newLine += EscapeCSVString(string.Join(", ", mediators[i].Professions)) + ",";
                newLine += EscapeCSVString(string.Join(", ", mediators[i].TrainingOrganization)) + ",";
                newLine += EscapeCSVString(string.Join(", ", mediators[i].Specializations)) + ",";
                newLine += EscapeCSVString(string.Join(", ", mediators[i].AdditionalQualifications)) + ",";
                newLine += EscapeCSVString(string.Join(", ", mediators[i].OrganizationMemberships));
                csvContent.Append(newLine);
                csvContent.AppendLine();
            }
            // AppendLine writes Environment.NewLine, so the row separator follows the host
            // platform.
            var byteArray = Encoding.UTF8.GetBytes(csvContent.ToString());

            // Prepending the three-byte UTF-8 byte order mark lets readers that check for it
            // detect the encoding of the Cyrillic text.
            return Encoding.UTF8.GetPreamble().Concat(byteArray).ToArray();
        }

        /// <summary>
        /// Builds an XML document with a MediatorsList root and one Mediator child per revision
        /// with no EffectiveTo. Each child holds the same 16 fields as the CSV export. XElement
        /// escapes text content itself, so no CSV-style quoting is applied here.
        /// </summary>
        public byte[] ExportMediatorsToXml()
        {
            var revisions = db.tbl_MediatorRevision.Where(x => x.EffectiveTo == null).ToList();
            List<MediatorExportModel> mediators = _mapper.Map<List<MediatorExportModel>>(revisions);

            var itemsXMLDoc = new XDocument();
            itemsXMLDoc.Add(new XElement("MediatorsList"));

            for (var i = 0; i < mediators.Count; i++)
            {
                var mediator = new XElement("Mediator");
                itemsXMLDoc.Element("MediatorsList").Add(mediator);
                mediator.Add(new XElement("RegistrationNumber", mediators[i].RegistrationNumber));
                // The value is passed as a DateTime, so XElement writes it in XML date-time form
                // including the time. The CSV and JSON exports use date-only yyyy-MM-dd instead.
                mediator.Add(new XElement("RegistrationDate", mediators[i].DateCreated));
                mediator.Add(new XElement("FirstName", mediators[i].PersonInfo.FirstName));
                mediator.Add(new XElement("LastName", mediators[i].PersonInfo.LastName));
                mediator.Add(new XElement("Citizenships", string.Join(", ", mediators[i].Citizenships)));
                mediator.Add(new XElement("MinisterOrder", mediators[i].MinisterOrder));
                mediator.Add(new XElement("LandlinePhone", !string.IsNullOrEmpty(mediators[i].ContactInfo.LandlinePhone) ? mediators[i].ContactInfo.LandlinePhone.Replace(";", ",") : ""));
                mediator.Add(new XElement("MobilePhone", !string.IsNullOrEmpty(mediators[i].ContactInfo.MobilePhone) ? mediators[i].ContactInfo.MobilePhone.Replace(";", ",") : ""));
                mediator.Add(new XElement("Email", !string.IsNullOrEmpty(mediators[i].ContactInfo.Email) ? mediators[i].ContactInfo.Email.Replace(";", ",") : ""));
                mediator.Add(new XElement("Address", !string.IsNullOrEmpty(mediators[i].FullMailingAddress) ? mediators[i].FullMailingAddress.Replace(";", ",") : ""));
                mediator.Add(new XElement("ForeignLanguages", string.Join(", ", mediators[i].ForeignLanguages)));
                mediator.Add(new XElement("Professions", string.Join(", ", mediators[i].Professions)));
                mediator.Add(new XElement("TrainingOrganization", string.Join(", ", mediators[i].TrainingOrganization)));
                mediator.Add(new XElement("Specializations", string.Join(", ", mediators[i].Specializations)));
                mediator.Add(new XElement("AdditionalQualifications", string.Join(", ", mediators[i].AdditionalQualifications)));
                mediator.Add(new XElement("OrganizationMemberships", string.Join(", ", mediators[i].OrganizationMemberships)));
            }

            // XDocument.ToString writes no XML declaration, so the byte order mark is the only
            // encoding marker in the output.
            var byteArray = Encoding.UTF8.GetBytes(itemsXMLDoc.Document.ToString());

            return Encoding.UTF8.GetPreamble().Concat(byteArray).ToArray();
        }

        /// <summary>
        /// Produces the JSON text of the export from the same rows and fields as
        /// ExportMediatorsToJson. Null or empty text becomes an empty string, and dates use
        /// yyyy-MM-dd. The declared type is object, but the value is the string returned by
        /// JsonConvert.SerializeObject.
        /// </summary>
        public object generateMediatorsToJson()
        {
            var revisions = db.tbl_MediatorRevision.Where(x => x.EffectiveTo == null).ToList();
            List<MediatorExportModel> mediators = _mapper.Map<List<MediatorExportModel>>(revisions);

            var itemsXMLDoc = new XDocument();
            itemsXMLDoc.Add(new XElement("MediatorsList"));

            var MediatorsList = new List<ExportMediator>();


            for (var i = 0; i < mediators.Count; i++)
            {
                ExportMediator med = new ExportMediator();
                med.RegistrationNumber = !string.IsNullOrEmpty(mediators[i].RegistrationNumber) ? mediators[i].RegistrationNumber : "";
                med.RegistrationDate = mediators[i].DateCreated.ToString("yyyy-MM-dd");
                med.FirstName = !string.IsNullOrEmpty(mediators[i].PersonInfo.FirstName) ? mediators[i].PersonInfo.FirstName : "";
                med.LastName = !string.IsNullOrEmpty(mediators[i].PersonInfo.LastName) ? mediators[i].PersonInfo.LastName : "";
                med.Citizenships = string.Join(", ", mediators[i].Citizenships);
                med.MinisterOrder = !string.IsNullOrEmpty(mediators[i].MinisterOrder) ? mediators[i].MinisterOrder : "";
                med.LandlinePhone = !string.IsNullOrEmpty(mediators[i].ContactInfo.LandlinePhone) ? mediators[i].ContactInfo.LandlinePhone.Replace(";", ",") : "";
                med.MobilePhone = !string.IsNullOrEmpty(mediators[i].ContactInfo.MobilePhone) ? mediators[i].ContactInfo.MobilePhone.Replace(";", ",") : "";
                med.Email = !string.IsNullOrEmpty(mediators[i].ContactInfo.Email) ? mediators[i].ContactInfo.Email.Replace(";", ",") : "";
                med.Address = !string.IsNullOrEmpty(mediators[i].FullMailingAddress) ? mediators[i].FullMailingAddress.Replace(";", ",") : "";
                med.ForeignLanguages = string.Join(", ", mediators[i].ForeignLanguages);
                med.Professions = string.Join(", ", mediators[i].Professions);
                med.TrainingOrganization = string.Join(", ", mediators[i].TrainingOrganization);
                med.Specializations = string.Join(", ", mediators[i].Specializations);
                med.AdditionalQualifications = string.Join(", ", mediators[i].AdditionalQualifications);
                med.OrganizationMemberships = string.Join(", ", mediators[i].OrganizationMemberships);
                MediatorsList.Add(med);
            }

            return JsonConvert.SerializeObject(MediatorsList);
        }
        /// <summary>
        /// Returns the export rows as objects rather than text, for callers that serialize them
        /// themselves. Source rows and field rules match generateMediatorsToJson.
        /// </summary>
        public List<ExportMediator> ExportMediatorsToJson()
        {
            var revisions = db.tbl_MediatorRevision.Where(x => x.EffectiveTo == null).ToList();
            List<MediatorExportModel> mediators = _mapper.Map<List<MediatorExportModel>>(revisions);

            var MediatorsList = new List<ExportMediator>();

            for (var i = 0; i < mediators.Count; i++)
            {
                ExportMediator med = new ExportMediator();
                med.RegistrationNumber = !string.IsNullOrEmpty(mediators[i].RegistrationNumber) ? mediators[i].RegistrationNumber : "";
                med.RegistrationDate = mediators[i].DateCreated.ToString("yyyy-MM-dd");
                med.FirstName = !string.IsNullOrEmpty(mediators[i].PersonInfo.FirstName) ? mediators[i].PersonInfo.FirstName : "";
                med.LastName = !string.IsNullOrEmpty(mediators[i].PersonInfo.LastName) ? mediators[i].PersonInfo.LastName : "";
                med.Citizenships = string.Join(", ", mediators[i].Citizenships);
                med.MinisterOrder = !string.IsNullOrEmpty(mediators[i].MinisterOrder) ? mediators[i].MinisterOrder : "";
                med.LandlinePhone = !string.IsNullOrEmpty(mediators[i].ContactInfo.LandlinePhone) ? mediators[i].ContactInfo.LandlinePhone.Replace(";", ",") : "";
                med.MobilePhone = !string.IsNullOrEmpty(mediators[i].ContactInfo.MobilePhone) ? mediators[i].ContactInfo.MobilePhone.Replace(";", ",") : "";
                med.Email = !string.IsNullOrEmpty(mediators[i].ContactInfo.Email) ? mediators[i].ContactInfo.Email.Replace(";", ",") : "";
                med.Address = !string.IsNullOrEmpty(mediators[i].FullMailingAddress) ? mediators[i].FullMailingAddress.Replace(";", ",") : "";
                med.ForeignLanguages = string.Join(", ", mediators[i].ForeignLanguages);
                med.Professions = string.Join(", ", mediators[i].Professions);
                med.TrainingOrganization = string.Join(", ", mediators[i].TrainingOrganization);
                med.Specializations = string.Join(", ", mediators[i].Specializations);
                med.AdditionalQualifications = string.Join(", ", mediators[i].AdditionalQualifications);
                med.OrganizationMemberships = string.Join(", ", mediators[i].OrganizationMemberships);
                MediatorsList.Add(med);
            }

            return MediatorsList;
        }

        /// <summary>
        /// Turns the JSON string from generateMediatorsToJson into UTF-8 bytes with a byte order
        /// mark, in the same way as the CSV and XML exports.
        /// </summary>
        public byte[] ExportMediatorsToJsonFile()
        {
            object jsonString = generateMediatorsToJson();

            var byteArray = Encoding.UTF8.GetBytes(jsonString.ToString());

            return Encoding.UTF8.GetPreamble().Concat(byteArray).ToArray();
        }

        /// <summary>
        /// Quotes a CSV field only when it contains a comma, double quote, carriage return or line
        /// feed, and doubles any inner quotes. For example, He said "hi" becomes "He said ""hi"""
        /// in quotes. Null and empty give an empty field, and every other value passes through
        /// unchanged.
        /// </summary>
        private string EscapeCSVString(string value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                if (value.Any(x => x == ',' || x == '"' || x == '\r' || x == '\n'))
                {
                    value = value.Replace("\"", "\"\"");
                    return String.Format("\"{0}\"", value);
                }
                else
                {
                    return value;
                }
            }
            else
            {
                return "";
            }
        }
    }
}
