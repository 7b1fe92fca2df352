/*
 * Reads application forms from the shared database context and maps them to
 * ApplicationFormIndexItem with AutoMapper for list screens. GetMyApplicationForms returns one
 * applicant's forms, newest change first. GetAllApplicationForms turns a 1-based page into a skip
 * offset and builds equality conditions from the filters with SeedFilteringConditions. It then
 * hands both to GetAllApplicationFormsByExpression, which returns one page of non-draft forms plus
 * their total. GetApplicationFormStatuses supplies status id/name pairs. All three public methods
 * catch exceptions and return them as an OperationResult instead of throwing.
 */
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Services.Interfaces;
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Linq.Expressions;

namespace MediationPortal.Services.Services.Implementations
{
    /// <summary>
    /// Service Implementation
    /// Transaction-per-Request -> The DbContext gets instantiated in the Controller constructor
    /// It shares between all services withing request
    /// </summary>
    public class ApplicationFormIndexService : IApplicationFormIndexService
    {
        /// <summary>
        /// Leaves db and _mapper unset, so the query methods need an instance built with the
        /// two-argument constructor.
        /// </summary>
        public ApplicationFormIndexService() { }


        public ApplicationFormIndexService(MediationPortalEntitiesLoggable database, IMapper mapper)
        {
            this.db = database;
            this._mapper = mapper;
        }

        #region Service extra params

        private readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;

        #endregion

        #region Implemenetation


        public OperationResult<List<ApplicationFormIndexItem>> GetMyApplicationForms(string userId)
        {
            try
            {
                // Include loads the applicant user and the log rows in the same query so the
                // mapper can read them. A form that was never modified sorts by its creation date,
                // so a form created yesterday and not changed ranks above one last modified two
                // days ago.
                var result = db.tbl_ApplicationForm
                    .Where(x => x.ApplicantUserId == userId)
                    .Include(x=>x.AspNetUser)
                    .Include(x=>x.log_ApplicationFormLog)
                    .OrderByDescending(x => x.DateLastModified.HasValue ? x.DateLastModified : x.DateCreated)
                    .ToList()
                    .Select(x =>
                    {
                         // The mapping runs after the first ToList has executed the query, so
                         // AutoMapper works on loaded entities rather than inside SQL.
                         return _mapper.Map<ApplicationFormIndexItem>(x);
                    })
                    .ToList();

                return OperationResult<List<ApplicationFormIndexItem>>.Success(result);
            }
            catch (Exception ex)
            {
                return OperationResult<List<ApplicationFormIndexItem>>.Exception(ex);
            }
        }
  

        public OperationResult<SearchModel<ApplicationFormIndexItem>> GetAllApplicationForms(int page, int perpage, ApplicationFilters filters, string userId)
        {
            try
            {
                // Worked example: page 3 with perpage 20 gives 40, so the page holds items 41 to
                // 60; page 1 gives offset 0.
                var pageItemsIndex = (page - 1) * perpage;
                var conditions = SeedFilteringConditions(filters, userId);

                return GetAllApplicationFormsByExpression(perpage, pageItemsIndex, conditions, filters);
            }
            catch (Exception ex)
            {
                return OperationResult<SearchModel<ApplicationFormIndexItem>>.Exception(ex);
            }
        }

        private OperationResult<SearchModel<ApplicationFormIndexItem>> GetAllApplicationFormsByExpression(int perpage, int pageItemsIndex, List<Expression<Func<tbl_ApplicationForm, bool>>> conditions, ApplicationFilters filters)
        {
            // Loads the whole table with ToList and matches the identity number as a substring of
            // the form XML in memory; an empty IdentityNumber lets every row through. AsQueryable
            // wraps the in-memory sequence, so the following Where, Skip and Take run as LINQ to
            // Objects, not SQL.
            var query = db.tbl_ApplicationForm.ToList().Where(x =>
            {
                if (!string.IsNullOrEmpty(filters.IdentityNumber))
                {
                    return x.FormXML.Contains(filters.IdentityNumber);
                }
                else
                {
                    return true;
                }
                
            }).AsQueryable();

            foreach (var c in conditions)
            {
                // Each condition narrows the query further, so filters combine with AND.
                query = query.Where(c);
            }
            // Drafts are excluded whatever the filters say.
            query = query.Where(x => x.FormStatusGUID != BussinessNomenclatures.eApplicationFormStatus.Draft);

            // Pages by creation date, newest first, which differs from the last-modified ordering
            // used by GetMyApplicationForms.
            var dataItems = query
                .OrderByDescending(x => x.DateCreated)
                .Include(x=>x.AspNetUser)
                .Include(x=>x.log_ApplicationFormLog)
                .Skip(pageItemsIndex)
                .Take(perpage)
                .ToList()
                .Select(x =>
                {
                   return _mapper.Map<ApplicationFormIndexItem>(x);
                })
                .ToList();

        
            // Applying the same predicates again does not change which rows match, so the count
            // below covers the same filtered set as the page.
            foreach (var c in conditions)
            {
                query = query.Where(c);
            }

            // Counts every matching non-draft form, not just this page: 45 matches with perpage 20
            // give Total 45 and at most 20 Data items.
            var totalItems = query.Count();

            var searchResult = new SearchModel<ApplicationFormIndexItem>()
            {
                Data = dataItems,
                Total = totalItems
            };

            return OperationResult<SearchModel<ApplicationFormIndexItem>>.Success(searchResult);
        }

    

        /// <summary>
        /// Adds one equality expression per filled-in filter. A Guid.Empty status or a null or
        /// empty number means no filter for that field, so all-empty filters give an empty list and
        /// only the draft exclusion applies. The lambdas capture filters, so its values are read
        /// when a condition runs, not when it is added.
        /// </summary>
        private List<Expression<Func<tbl_ApplicationForm, bool>>> SeedFilteringConditions(ApplicationFilters filters, string userId)
        {
            var conditions = new List<Expression<Func<tbl_ApplicationForm, bool>>>();

            if(Guid.Empty != filters.StatusGUID)
            {
                conditions.Add(x => x.FormStatusGUID == filters.StatusGUID);
            }

            if(!string.IsNullOrEmpty(filters.InternalNumber))
            {
                conditions.Add(x => x.InternalNumber == filters.InternalNumber);
            }

            if(!string.IsNullOrEmpty(filters.IncomingNumber))
            {
                conditions.Add(x => x.IncomingNumber == filters.IncomingNumber);
            }

            return conditions;
        }

        /// <summary>
        /// Извличане на статусите 
        /// </summary>
        /// <returns>nom id and описание</returns>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetApplicationFormStatuses()
        {
            try
            {
                // Returns every status, with no IsActive filter and no ordering, as GUID and Name
                // pairs.
                var result = db.nom_ApplicationFormStatus
                    .ToList()
                    .Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name))
                    .ToList();

                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(result);
            }
            catch (Exception ex)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }
        #endregion

    }
}
