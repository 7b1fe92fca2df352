/*
 * Implements the training-organization service over the register database: paged search,
 * single-organization and full-history lookups, the status list, and CSV, XML and JSON exports.
 * Data is read from revision rows of each organization and mapped with AutoMapper into service
 * models before being returned. Search builds a list of expression predicates from the filter
 * object, then applies them all to one query that is paged, mapped and counted. Query methods wrap
 * their work in try/catch and return an OperationResult, while the export methods let exceptions
 * escape. Every export reads only revisions whose EffectiveTo is null and returns UTF-8 bytes that
 * begin with the byte-order mark.
 */
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.ExportModels;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using static MediationPortal.Services.Helpers.BussinessNomenclatures;

namespace MediationPortal.Services.Services.Implementations
{
    /// <summary>
    /// Every member reads through the three injected dependencies, so an instance must come from
    /// the main constructor before any of its methods is used.
    /// </summary>
    public class TrainingOrganizationService : ITrainingOrganizationService
    {
        #region Private members

        /// <summary>
        /// Entity Framework context used for every query; it is only read here, never saved.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;

        /// <summary>
        /// Turns revision entities into info, view and export models; the mapping profiles decide
        /// which related entities each model reads.
        /// </summary>
        private readonly AutoMapper.IMapper _mapper;

        /// <summary>
        /// Used only by the search to find the role of the current user.
        /// </summary>
        private readonly IUserManagementService _userManagementService;

        #endregion Private members

        #region COnstructor

        /// <summary>
        /// Empty constructor
        /// </summary>
        public TrainingOrganizationService()
        {
        }

        /// <summary>
        /// Main Constructor
        /// </summary>
        /// <param name="database"></param>
        /// <param name="mapper"></param>
        /// <param name="userManagementService"></param>
        public TrainingOrganizationService(
            MediationPortalEntitiesLoggable database,
            AutoMapper.IMapper mapper,
            IUserManagementService userManagementService)
        {
            // The parameterless constructor assigns none of these, so on such an instance each
            // field stays null.
            db = database;

            _mapper = mapper;

            _userManagementService = userManagementService;
        }

        #endregion COnstructor

        #region Public members

        /// <summary>
        /// Service method for getting all organizations with basic filtration
        /// </summary>
        /// <param name="page"></param>
        /// <param name="perpage"></param>
        /// <param name="filters"></param>
        /// <returns></returns>
        public OperationResult<SearchModel<TrainingOrganizationInfoModel>> SearchTrainingOrganizations(int page, int perpage, OrganizationFilters filters)
        {
            try
            {
                // Turns the 1-based page into a row offset, e.g. page 3 with perpage 10 skips 20
                // rows; page 1 skips none.
                int pageItemsIndex = (page - 1) * perpage;

                // The current user's id comes from the ambient app context, so the result depends
                // on who is signed in.
                var userDetails = _userManagementService.GetUserInfo(CustomAppContext.Current.UserId).ResultData;

                // Both a user with no details and one whose role matches the User role (compared
                // case-insensitively) can see only approved organizations, whatever status the
                // caller asked for.
                if (userDetails == null || userDetails.RoleId.ToLower() == eUserRoles.User.ToString().ToLower())
                {
                    // This changes the caller's filter object, so the forced status is visible to
                    // the caller after the call.
                    filters.Status = eTrainingOrganizationStatus.Approved;

                }

                // Each non-empty criterion adds one predicate; together they are ANDed by the
                // query builder.
                var conditions = SeedFilteringConditions(filters);

                var result = GetTrainingOrganizationsByExpression(perpage, pageItemsIndex, conditions);

                return result;
            }
            catch (Exception exception)
            {
                return OperationResult<SearchModel<TrainingOrganizationInfoModel>>.Exception(exception);
            }
        }

        private static List<System.Linq.Expressions.Expression<System.Func<tbl_TrainingOrganizationRevision, bool>>> SeedFilteringConditions(OrganizationFilters filters)
        {
            var conditions = new List<System.Linq.Expressions.Expression<System.Func<tbl_TrainingOrganizationRevision, bool>>>();

            #region Values from main criteria

            // An empty or null name adds no condition, so that field does not narrow the search.
            if (!string.IsNullOrEmpty(filters.Name))
            {
                // The trimmed upper-case value is written back into the filter, and the lambda
                // below captures the filter object, so the query uses this normalized value.
                filters.Name = filters.Name.ToUpper().Trim();

                // Matches in either direction: a search of "ALPHA CENTER" finds a revision named
                // "Alpha" because the search text contains the name, and a search of "ALPHA" finds
                // "Alpha Center".
                conditions.Add(x => x.Name.ToUpper().Contains(filters.Name) || filters.Name.Contains(x.Name.ToUpper()));
            }

            if (!string.IsNullOrEmpty(filters.EIK))
            {
                // EIK lives on the parent organization, not the revision, and is matched as a
                // case-sensitive substring.
                conditions.Add(x => x.tbl_TrainingOrganization.EIK.Contains(filters.EIK));
            }

            if (filters.Status != Guid.Empty)
            {
                // Guid.Empty means no status filter; for plain users the status was already set to
                // approved above.
                conditions.Add(x => x.StatusGUID == filters.Status);
            }
            if (!string.IsNullOrEmpty(filters.RegistrationNumber))
            {
                // Both sides are upper-cased, so registration-number matching ignores case.
                conditions.Add(x => x.tbl_TrainingOrganization.RegistrationNumber.ToUpper().Contains(filters.RegistrationNumber.ToUpper()));
            }

            if (filters.DateCreatedFrom != null)
            {
                // The lower bound is inclusive and compared against the exact stored timestamp.
                conditions.Add(x => filters.DateCreatedFrom <= x.tbl_TrainingOrganization.DateCreated);
            }
            if (filters.DateCreatedTo != null)
            {
                // Extends the upper bound to the last second of that day, so a To value at
                // midnight still includes rows created later on that day, e.g. 18:30 the same day.
                DateTime dateCreated = filters.DateCreatedTo.Value.AddDays(1).AddSeconds(-1);
                conditions.Add(x => x.tbl_TrainingOrganization.DateCreated <= dateCreated);
            }

            #endregion

            #region Extended criteria

            if (!string.IsNullOrEmpty(filters.OrganizationContacts))
            {
                // One text box searches landline, mobile and fax, each matched in both directions
                // like the name, so a single stored number inside a longer typed string still
                // matches.
                conditions.Add(x =>
                    x.tbl_Contact.LandlinePhone.Contains(filters.OrganizationContacts) || filters.OrganizationContacts.Contains(x.tbl_Contact.LandlinePhone) ||
                    x.tbl_Contact.MobilePhone.Contains(filters.OrganizationContacts) || filters.OrganizationContacts.Contains(x.tbl_Contact.MobilePhone) ||
                    x.tbl_Contact.Fax.Contains(filters.OrganizationContacts) || filters.OrganizationContacts.Contains(x.tbl_Contact.Fax));
            }
            if (!string.IsNullOrEmpty(filters.Email))
            {
                // Email is matched as a plain substring in one direction only.
                conditions.Add(x => x.tbl_Contact.Email.Contains(filters.Email));
            }

            // OrgFullAddress is dereferenced without a null check, so callers must always supply
            // it; an empty or null country GUID adds no condition.
            if (filters.OrgFullAddress.CountryGUID != null && filters.OrgFullAddress.CountryGUID != Guid.Empty)
            {
                conditions.Add(x => x.tbl_Address.CountryGUID == filters.OrgFullAddress.CountryGUID);
            }

            // District filtering is independent of the country filter; both may apply at once.
            if (filters.OrgFullAddress.DistrictGUID != null && filters.OrgFullAddress.DistrictGUID != Guid.Empty)
            {
                conditions.Add(x => x.tbl_Address.DistrictGUID == filters.OrgFullAddress.DistrictGUID);
            }
            #endregion

            // Always appended, so only active revisions ever appear in search results, even with
            // an otherwise empty filter.
            conditions.Add(x => x.IsActive == true);
            return conditions;
        }

        /// <summary>
        /// Applies the predicates, fetches one page of mapped rows and a total count, and wraps
        /// both in a SearchModel.
        /// </summary>
        private OperationResult<SearchModel<TrainingOrganizationInfoModel>> GetTrainingOrganizationsByExpression(int perpage, int pageItemsIndex, List<System.Linq.Expressions.Expression<System.Func<tbl_TrainingOrganizationRevision, bool>>> conditions)
        {
            // Starting from the full revision set; each Where below narrows it, and the query runs
            // only when materialized.
            IQueryable<tbl_TrainingOrganizationRevision> queryable = db.tbl_TrainingOrganizationRevision.AsQueryable();

            foreach (var con in conditions)
            {
                queryable = queryable.Where(con);
            }

            // Newest organizations come first by the parent's creation date; ordering precedes
            // Skip/Take because Entity Framework requires an ordered query for paging.
            var revisions = queryable
                .OrderByDescending(x => x.tbl_TrainingOrganization.DateCreated)
                .Include(x => x.tbl_TrainingOrganization)
                .Skip(pageItemsIndex)
                .Take(perpage).ToList().Select(x =>
                {
                    // ToList before Select runs the SQL first, so the mapping happens in memory on
                    // the loaded page rather than being translated to SQL.
                    return _mapper.Map<TrainingOrganizationInfoModel>(x);
                }).ToList();

            foreach (var con in conditions)
            {
                queryable = queryable.Where(con);
            }
            // Counts every row matching the filters, not just the current page, so callers can
            // work out how many pages exist.
            var totalCount = queryable.Count();

            return OperationResult<SearchModel<TrainingOrganizationInfoModel>>.Success(new SearchModel<TrainingOrganizationInfoModel>
            {
                Data = revisions,
                Total = totalCount
            });
        }

        /// <summary>
        /// Service method for getting specipfic organization details by Id
        /// </summary>
        /// <param name="id">Organization GUID to search by</param>
        /// <returns></returns>
        public OperationResult<TrainingOrganizationInfoModelView> GetOrganizationDetails(Guid id)
        {
            try
            {
                // Takes the active revision of the organization; if several are active, the first
                // one the database returns is used.
                var organization = db.tbl_TrainingOrganizationRevision
                    .Where(x => x.TrainingOrganizationGUID == id && x.IsActive == true)
                    .Include(x => x.tbl_TrainingOrganization).FirstOrDefault();

                if (organization == null)
                {
                    // A missing organization is turned into an Exception result by the catch below
                    // rather than a null success.
                    throw new Exception("Несъществуваща организация");
                }

                return OperationResult<TrainingOrganizationInfoModelView>.Success(_mapper.Map<TrainingOrganizationInfoModelView>(organization));
            }
            catch (Exception e)
            {
                return OperationResult<TrainingOrganizationInfoModelView>.Exception(e);
            }
        }

        /// <summary>
        /// Service method for getting specipfic organization details by Id with all revisions
        /// </summary>
        /// <param name="id">Organization GUID to search by</param>
        /// <returns></returns>
        public OperationResult<List<TrainingOrganizationInfoModel>> GetOrganizationsFullDetails(Guid id)
        {
            try
            {
                // Every revision of the organization, active or not, newest EffectiveFrom first,
                // with status, organization and representative loaded for the mapping.
                var revisions = db.tbl_TrainingOrganizationRevision
                        .Where(x => x.TrainingOrganizationGUID == id)
                        .Include(x => x.nom_TrainingOrganizationStatus)
                        .Include(x => x.tbl_TrainingOrganization)
                        .Include(x => x.tbl_TrainingOrganizationRepresentative)
                        .OrderByDescending(x => x.EffectiveFrom);

                // Count issues its own query; with no revisions the catch returns an Exception
                // result.
                if (revisions.Count() == 0)
                {
                    throw new Exception("Несъществуваща организация");
                }

                // Mapping enumerates the query again, loading the revisions in the descending
                // EffectiveFrom order.
                var organizationRevisions = _mapper.Map<List<TrainingOrganizationInfoModel>>(revisions);

                foreach (var revision in organizationRevisions)
                {
                    // Revisions with no source application form keep FormType and the minister
                    // fields unset.
                    if (revision.BasedOnFormGUID != null)
                    {
                        // Each revision costs up to two extra queries: one for its source form's
                        // type and one for the approval log.
                        var applicationFormTypeGUID = db.tbl_ApplicationForm.Where(x => x.GUID == revision.BasedOnFormGUID).FirstOrDefault().FormTypeGUID;

                        // Register and modify forms get their own labels; any other form type is
                        // labeled as a cancellation.
                        if (eApplicationFormType.RegisterOrganizationForm == applicationFormTypeGUID)
                        {
                            revision.FormType = "RegisterTrainingOrganization";
                        }
                        else if (eApplicationFormType.ModifyOrganizationForm == applicationFormTypeGUID)
                        {
                            revision.FormType = "ModifyTrainingOrganization";
                        }
                        else
                        {
                            revision.FormType = "CancelTrainingOrganization";
                        }

                        // Takes the first minister-approval log entry for the form; its message is
                        // shown as the minister order and its timestamp as the order date.
                        var ministerActionLog = db.log_ApplicationFormLog.FirstOrDefault(x => x.ApplicationFormGUID == revision.BasedOnFormGUID && x.ActionTypeGUID == eApplicationFormActionType.MinisterApproval);

                        if (ministerActionLog != null)
                        {
                            revision.MinisterOrder = ministerActionLog.Message;
                            revision.MinisterOrderTimestamp = ministerActionLog.Timestamp;
                        }
                    }
                }

                return OperationResult<List<TrainingOrganizationInfoModel>>.Success(organizationRevisions);
            }
            catch (Exception e)
            {
                return OperationResult<List<TrainingOrganizationInfoModel>>.Exception(e);
            }
        }

        /// <summary>
        /// Method for getting all training organization statuses
        /// </summary>
        /// <returns></returns>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetOrganizationStatuses()
        {
            try
            {
                // ToList loads all statuses first, so the KeyValuePair projection and the ordering
                // by name run in memory.
                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(
                    db.nom_TrainingOrganizationStatus.ToList()
                    .Select(x => new KeyValuePair<Guid, string>(x.GUID, x.Name))
                    .OrderBy(x => x.Value).ToList());
            }
            catch (Exception e)
            {
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(e);
            }
        }


        /// <summary>
        /// Method for getting csv file with all organizations
        /// </summary>
        /// <returns></returns>
        public byte[] ExportTrainingOrganizationsToCSV()
        {
            StringBuilder sb = new StringBuilder();

            // EffectiveTo null marks the current revision, so each export holds one row per
            // organization, newest EffectiveFrom first.
            var revisions = db.tbl_TrainingOrganizationRevision
                    .Where(x => x.EffectiveTo == null)
                    .Include(x => x.tbl_TrainingOrganization)
                    .OrderByDescending(x => x.EffectiveFrom);

            var orgsExport = _mapper.Map<List<TrainingOrganizationExportModel>>(revisions);

            var newLine = string.Empty;
            // The header has nine columns, in the same order as the values appended for each row.
            newLine += "Име,ЕИК,Съдебна регистрация,Заповед на министър,Телефон,Моб. Телефон,Ел. Поща,Адрес на управление,Адрес на осъществяване на дейността";
            sb.Append(newLine);
            sb.AppendLine();

            for (int i = 0; i < orgsExport.Count; i++)
            {
                newLine = string.Empty;
                // Each field passes through EscapeCSVString, which turns null into an empty cell
                // and quotes values holding commas, quotes or line breaks.
                newLine += EscapeCSVString(orgsExport[i].Name) + ",";
                newLine += EscapeCSVString(orgsExport[i].EIK) + ",";
                newLine += EscapeCSVString(orgsExport[i].CourtRegistration) + ",";
                newLine += EscapeCSVString(orgsExport[i].MinisterOrder) + ",";
                // Contact must be non-null for every mapped row; semicolons in phone and email
                // lists become commas, which then forces quoting, e.g. 0888;0899 becomes
                // "0888,0899".
                newLine += EscapeCSVString(!string.IsNullOrEmpty(orgsExport[i].Contact.LandlinePhone) ? orgsExport[i].Contact.LandlinePhone.Replace(";", ",") : "") + ",";
                newLine += EscapeCSVString(!string.IsNullOrEmpty(orgsExport[i].Contact.MobilePhone) ? orgsExport[i].Contact.MobilePhone.Replace(";", ",") : "") + ",";
                newLine += EscapeCSVString(!string.IsNullOrEmpty(orgsExport[i].Contact.Email) ? orgsExport[i].Contact.Email.Replace(";", ",") : "") + ",";
                newLine += EscapeCSVString(orgsExport[i].FullRegistrationAddress) + ",";
                newLine += EscapeCSVString(orgsExport[i].FullMailingAddress);
                sb.Append(newLine);
                sb.AppendLine();
            }

            // The text is encoded as UTF-8 so the Cyrillic header and values keep their
            // characters.
            var bytes = Encoding.UTF8.GetBytes(sb.ToString());

            // Prepending the UTF-8 preamble gives the file a byte-order mark so readers can detect
            // the encoding.
            return Encoding.UTF8.GetPreamble().Concat(bytes).ToArray();
        }

        /// <summary>
        /// Method for getting xml file with all current organizations
        /// </summary>
        /// <returns></returns>
        public byte[] ExportTrainingOrganizationsToXml()
        {
            XDocument xdoc = new XDocument();

            // A single root element holds one Organization child per current revision.
            xdoc.Add(new XElement("OrganizationsList"));

            var revisions = db.tbl_TrainingOrganizationRevision
                    .Where(x => x.EffectiveTo == null)
                    .Include(x => x.tbl_TrainingOrganization)
                    .OrderByDescending(x => x.EffectiveFrom).ToList();

            var orgsExport = _mapper.Map<List<TrainingOrganizationExportModel>>(revisions);

            for (int i = 0; i < orgsExport.Count; i++)
            {
                XElement organization = new XElement("Organization");

                // The child is attached first and filled afterwards; this works because the tree
                // holds a reference to the same element.
                xdoc.Element("OrganizationsList").Add(organization);

                // Null or empty values are written as empty elements, so every Organization always
                // has all nine children.
                organization.Add(new XElement("Name", !string.IsNullOrEmpty(orgsExport[i].Name) ? orgsExport[i].Name : ""));
                organization.Add(new XElement("EIK", !string.IsNullOrEmpty(orgsExport[i].EIK) ? orgsExport[i].EIK : ""));
                organization.Add(new XElement("CourtRegistration", !string.IsNullOrEmpty(orgsExport[i].CourtRegistration) ? orgsExport[i].CourtRegistration : ""));
                organization.Add(new XElement("MinisterOrder", !string.IsNullOrEmpty(orgsExport[i].MinisterOrder) ? orgsExport[i].MinisterOrder : ""));
                organization.Add(new XElement("LandlinePhone", !string.IsNullOrEmpty(orgsExport[i].Contact.LandlinePhone) ? orgsExport[i].Contact.LandlinePhone : ""));
                organization.Add(new XElement("Phone", !string.IsNullOrEmpty(orgsExport[i].Contact.MobilePhone) ? orgsExport[i].Contact.MobilePhone : ""));
                organization.Add(new XElement("Email", !string.IsNullOrEmpty(orgsExport[i].Contact.Email) ? orgsExport[i].Contact.Email : ""));
                organization.Add(new XElement("RegistrationAddress", !string.IsNullOrEmpty(orgsExport[i].FullRegistrationAddress) ? orgsExport[i].FullRegistrationAddress : ""));
                organization.Add(new XElement("Address", !string.IsNullOrEmpty(orgsExport[i].FullMailingAddress) ? orgsExport[i].FullMailingAddress : ""));
            }

            // The tree is rendered to text without an XML declaration and then encoded as UTF-8.
            var bytes = Encoding.UTF8.GetBytes(xdoc.Document.ToString());

            return Encoding.UTF8.GetPreamble().Concat(bytes).ToArray();
        }

        /// <summary>
        /// Method for getting json file with all current organizations
        /// </summary>
        /// <returns></returns>
        public byte[] ExportTrainingOrganizationsToJsonFile()
        {
            XDocument xdoc = new XDocument();

            xdoc.Add(new XElement("OrganizationsList"));

            var revisions = db.tbl_TrainingOrganizationRevision
                    .Where(x => x.EffectiveTo == null)
                    .Include(x => x.tbl_TrainingOrganization)
                    .OrderByDescending(x => x.EffectiveFrom);

            // Same current-revision selection and mapping as the other exports, so all formats
            // list the same organizations in the same order.
            var orgsExport = _mapper.Map<List<TrainingOrganizationExportModel>>(revisions);

            var orgsExportJson = new List<ExportTrainingOrganization>();
            for (int i = 0; i < orgsExport.Count; i++)
            {
                var orgExportJson = new ExportTrainingOrganization();
                // Null or empty values become empty strings, so the serialized JSON has strings
                // rather than nulls for these fields.
                orgExportJson.Name = !string.IsNullOrEmpty(orgsExport[i].Name) ? orgsExport[i].Name : "";
                orgExportJson.EIK = !string.IsNullOrEmpty(orgsExport[i].EIK) ? orgsExport[i].EIK : "";
                orgExportJson.CourtRegistration = !string.IsNullOrEmpty(orgsExport[i].CourtRegistration) ? orgsExport[i].CourtRegistration : "";
                orgExportJson.MinisterOrder = !string.IsNullOrEmpty(orgsExport[i].MinisterOrder) ? orgsExport[i].MinisterOrder : "";
                orgExportJson.LandlinePhone = !string.IsNullOrEmpty(orgsExport[i].Contact.LandlinePhone) ? orgsExport[i].Contact.LandlinePhone : "";
                orgExportJson.Phone = !string.IsNullOrEmpty(orgsExport[i].Contact.MobilePhone) ? orgsExport[i].Contact.MobilePhone : "";
                orgExportJson.Email = !string.IsNullOrEmpty(orgsExport[i].Contact.Email) ? orgsExport[i].Contact.Email : "";
                orgExportJson.RegistrationAddress = !string.IsNullOrEmpty(orgsExport[i].FullRegistrationAddress) ? orgsExport[i].FullRegistrationAddress : "";
                orgExportJson.Address = !string.IsNullOrEmpty(orgsExport[i].FullMailingAddress) ? orgsExport[i].FullMailingAddress : "";
                orgsExportJson.Add(orgExportJson);
            }


            // Serialized with Newtonsoft default settings, giving a JSON array with one object per
            // organization.
            string strJSON = Newtonsoft.Json.JsonConvert.SerializeObject(orgsExportJson);

            var bytes = Encoding.UTF8.GetBytes(strJSON.ToString());

            // As with the other file exports, the UTF-8 byte-order mark is prepended to the JSON
            // bytes.
            return Encoding.UTF8.GetPreamble().Concat(bytes).ToArray();
        }


        /// <summary>
        /// Method for getting the list of all current organizations for json export
        /// </summary>
        /// <returns></returns>
        public List<ExportTrainingOrganization> ExportTrainingOrganizationsToJson()
        {
            // Builds the same list as the JSON file export but returns the objects for the caller
            // to serialize.
            var revisions = db.tbl_TrainingOrganizationRevision
                    .Where(x => x.EffectiveTo == null)
                    .Include(x => x.tbl_TrainingOrganization)
                    .OrderByDescending(x => x.EffectiveFrom);

            var orgsExport = _mapper.Map<List<TrainingOrganizationExportModel>>(revisions);

            var orgsExportJson = new List<ExportTrainingOrganization>();
            // Each export model becomes a flat object, with the contact fields lifted to the top
            // level.
            for (int i = 0; i < orgsExport.Count; i++)
            {
                var orgExportJson = new ExportTrainingOrganization();
                orgExportJson.Name = !string.IsNullOrEmpty(orgsExport[i].Name) ? orgsExport[i].Name : "";
                orgExportJson.EIK = !string.IsNullOrEmpty(orgsExport[i].EIK) ? orgsExport[i].EIK : "";
                orgExportJson.CourtRegistration = !string.IsNullOrEmpty(orgsExport[i].CourtRegistration) ? orgsExport[i].CourtRegistration : "";
                orgExportJson.MinisterOrder = !string.IsNullOrEmpty(orgsExport[i].MinisterOrder) ? orgsExport[i].MinisterOrder : "";
                orgExportJson.LandlinePhone = !string.IsNullOrEmpty(orgsExport[i].Contact.LandlinePhone) ? orgsExport[i].Contact.LandlinePhone : "";
                orgExportJson.Phone = !string.IsNullOrEmpty(orgsExport[i].Contact.MobilePhone) ? orgsExport[i].Contact.MobilePhone : "";
                orgExportJson.Email = !string.IsNullOrEmpty(orgsExport[i].Contact.Email) ? orgsExport[i].Contact.Email : "";
                orgExportJson.RegistrationAddress = !string.IsNullOrEmpty(orgsExport[i].FullRegistrationAddress) ? orgsExport[i].FullRegistrationAddress : "";
                orgExportJson.Address = !string.IsNullOrEmpty(orgsExport[i].FullMailingAddress) ? orgsExport[i].FullMailingAddress : "";
                orgsExportJson.Add(orgExportJson);
            }

            return orgsExportJson;
        }

        #endregion Public members

        #region Private members

        /// <summary>
        /// Method for escaping CSV string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string EscapeCSVString(string value)
        {
            // Null and empty both give an empty string, so a CSV cell is never the text "null".
            if (!string.IsNullOrEmpty(value))
            {
                // Quoting is applied only when the value holds a comma, double quote, carriage
                // return or line feed; other values pass through unchanged.
                if (value.Any(x => x == ',' || x == '\"' || x == '\r' || x == '\n'))
                {
                    // Inner quotes are doubled before wrapping, e.g. He said "hi" becomes "He said
                    // ""hi""" as the final cell.
                    value = value.Replace("\"", "\"\"");
                    return String.Format("\"{0}\"", value);
                }
                return value;
            }
            else
            {
                return "";
            }
        }

        #endregion Private members
    }
}
