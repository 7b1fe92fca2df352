/*
 * Builds lists of mediation cases for a user or for a mediator, filtered by a list type string,
 * and fills in display names for each case. It also sends notification emails, returns the active
 * dispute subjects, and joins name parts. Each list query loads the case with its status and user
 * navigations and turns the rows into a list. AutoMapper then maps them in memory. A second pass
 * runs extra lookups per case to set the dispute subject, responding party and mediator names.
 */
using AutoMapper;
using MediationPortal.Services.Helpers;
using static MediationPortal.Services.Helpers.BussinessNomenclatures;
using MediationPortal.Services.Models.MediationCaseModels;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using MediationPortal.RegisterData;
using System.Data.Entity.SqlServer;
using AutoMapper.QueryableExtensions;
using System.Data.Entity.Core.Objects;

namespace MediationPortal.Services.Services.Implementations
{
    /// <summary>
    /// Provides case functionalities
    /// </summary>
    public partial class MediationCaseService : IMediationCaseService
    {
        /// <summary>
        /// Picks cases where the user is applicant or responding party. A null or empty type
        /// returns all of them, and "InProgress", "Drafts" and "Finished" narrow them by status.
        /// Any other type string leaves the list empty but still returns Success.
        /// </summary>
        private OperationResult<List<MediationCaseFormVM>> GetUserMediations(string type, string currentUserId)
        {
            List<MediationCaseFormVM> forms = new List<MediationCaseFormVM>();
            if (string.IsNullOrEmpty(type))
            {
                // ToList runs before Select, so the AutoMapper call runs in memory on the loaded
                // entities rather than inside the Entity Framework query, which could not
                // translate it to SQL.
                forms = db.tbl_Case.Where(x => x.ApplicantUserId == currentUserId || x.RespondingPartyUserId == currentUserId)
                    .OrderByDescending(x => x.DateCreated)
                    .Include(x => x.nom_CaseStatus)
                    .Include(x => x.AspNetUser)
                    .ToList()
                    .Select(x => _mapper.Map<MediationCaseFormVM>(x))
                    .ToList();
            }
            else if (type == "InProgress")
            {
                // The representative columns are compared as Guids while the party columns are
                // strings, so the id is parsed here. Guid.Parse throws if currentUserId is not in
                // Guid format, and only this branch parses it.
                Guid parsedCurrentUserId = Guid.Parse(currentUserId);
                forms = db.tbl_Case.Where(x => x.ApplicantUserId == currentUserId || x.RespondingPartyUserId == currentUserId
                || x.RepresentativeApplicantUserId == parsedCurrentUserId || x.RepresentativeRespondingPartyUserId == parsedCurrentUserId)
                    .Where(x => x.StatusGUID == eCaseStatus.Registered || x.StatusGUID == eCaseStatus.ChoosingNewMediator ||
                    x.StatusGUID == eCaseStatus.Initiated || x.StatusGUID == eCaseStatus.ProcedureStarted ||
                    x.StatusGUID == eCaseStatus.TerminationRequested)
                    .OrderByDescending(x => x.DateCreated)
                    .Include(x => x.nom_CaseStatus)
                    .Include(x => x.AspNetUser)
                    .ToList()
                    .Select(x =>
                    {
                        return _mapper.Map<MediationCaseFormVM>(x);
                    })
                    .ToList();
            }
            else if (type == "Drafts")
            {
                forms = db.tbl_Case.Where(x => x.ApplicantUserId == currentUserId || x.RespondingPartyUserId == currentUserId)
                    .Where(x => x.StatusGUID == eCaseStatus.Draft)
                    .OrderByDescending(x => x.DateCreated)
                    .Include(x => x.nom_CaseStatus)
                    .Include(x => x.AspNetUser)
                    .ToList()
                    .Select(x => _mapper.Map<MediationCaseFormVM>(x))
                    .ToList();
            }
            else if (type == "Finished")
            {
                // TerminationRequested is also in the "InProgress" filter above, so a case in that
                // status shows in both lists.
                forms = db.tbl_Case.Where(x => x.ApplicantUserId == currentUserId || x.RespondingPartyUserId == currentUserId)
                    .Where(x => x.StatusGUID == eCaseStatus.Terminated || x.StatusGUID == eCaseStatus.TerminationRequested)
                    .OrderByDescending(x => x.DateCreated)
                    .Include(x => x.nom_CaseStatus)
                    .Include(x => x.AspNetUser)
                    .ToList()
                    .Select(x =>
                    {
                        return _mapper.Map<MediationCaseFormVM>(x);
                    })
                    .ToList();
            }

            // Each mapped form costs up to two further queries: one for its dispute subject and
            // one for its responding party.
            foreach (MediationCaseFormVM form in forms)
            {
                nom_DisputeSubject subjectdispute = db.nom_DisputeSubject.FirstOrDefault(x => x.GUID == form.SubjectDisputeGUID);
                if (subjectdispute != null)
                {
                    form.SubjectDispute = subjectdispute.Name;
                }
                else
                {
                    // Used whenever SubjectDisputeGUID matches no nomenclature row, including when
                    // no subject was set.
                    form.SubjectDispute = "Не е избран";
                }

                if (!string.IsNullOrEmpty(form.RespondingPartyUserId))
                {
                    var resPartyUser = db.AspNetUsers.FirstOrDefault(x => x.Id == form.RespondingPartyUserId);
                    // Joins only first and last name with one space; the middle name is not used
                    // here, unlike in getUserFullName.
                    form.RespondingPartyUserName = resPartyUser.FirstName + " " + resPartyUser.LastName;
                }
            }
            return OperationResult<List<MediationCaseFormVM>>.Success(forms);
        }

        /// <summary>
        /// Selects cases linked to the mediator through any tbl_CaseMediator row, whoever the
        /// parties are. "PendingReply", "InProgress" and "Finished" choose the statuses. Any other
        /// type, null included, returns an empty list as Success.
        /// </summary>
        private OperationResult<List<MediationCaseFormVM>> GetMediatorMediations(string type, Guid mediatorGuid)
        {
            List<MediationCaseFormVM> forms = new List<MediationCaseFormVM>();
            if (type == "PendingReply")
            {
                forms = db.tbl_Case.Where(x => x.StatusGUID == eCaseStatus.Registered || x.StatusGUID == eCaseStatus.ChoosingNewMediator)
                    .Where(x => x.tbl_CaseMediator.Any(m => m.MediatorGUID == mediatorGuid))
                    .OrderByDescending(x => x.DateCreated)
                    .Include(x => x.nom_CaseStatus)
                    .Include(x => x.AspNetUser)
                    .ToList()
                    .Select(x => _mapper.Map<MediationCaseFormVM>(x))
                    .ToList();
            }
            else if (type == "InProgress")
            {
                forms = db.tbl_Case.Where(x => x.StatusGUID == eCaseStatus.Initiated || x.StatusGUID == eCaseStatus.ProcedureStarted)
                    .Where(x => x.tbl_CaseMediator.Any(m => m.MediatorGUID == mediatorGuid))
                    .OrderByDescending(x => x.DateCreated)
                    .Include(x => x.nom_CaseStatus)
                    .Include(x => x.AspNetUser)
                    .ToList()
                    .Select(x => _mapper.Map<MediationCaseFormVM>(x))
                    .ToList();
            }
            else if (type == "Finished")
            {
                // The mediator's "Finished" list also counts AgreementReached, which the user's
                // "Finished" list does not.
                forms = db.tbl_Case.Where(x => x.StatusGUID == eCaseStatus.Terminated || x.StatusGUID == eCaseStatus.TerminationRequested || x.StatusGUID == eCaseStatus.AgreementReached)
                    .Where(x => x.tbl_CaseMediator.Any(m => m.MediatorGUID == mediatorGuid))
                    .OrderByDescending(x => x.DateCreated)
                    .Include(x => x.nom_CaseStatus)
                    .Include(x => x.AspNetUser)
                    .ToList()
                    .Select(x => _mapper.Map<MediationCaseFormVM>(x))
                    .ToList();
            }

            foreach (MediationCaseFormVM form in forms)
            {
                nom_DisputeSubject subjectdispute = db.nom_DisputeSubject.FirstOrDefault(x => x.GUID == form.SubjectDisputeGUID);
                if (subjectdispute != null)
                {
                    form.SubjectDispute = subjectdispute.Name;
                }
                else
                {
                    form.SubjectDispute = "Не е избран";
                }

                // Both null and Guid.Empty count as "no primary mediator" and leave MediatorName
                // unset.
                if (form.PrimaryMediatorGUID != null && form.PrimaryMediatorGUID != Guid.Empty)
                {
                    // Takes the person of the first revision row for that mediator. There is no
                    // ordering, so the row chosen is whichever the database returns first.
                    var mediator = db.tbl_MediatorRevision.Where(x => x.MediatorGUID == form.PrimaryMediatorGUID).Select(x => x.tbl_Person).FirstOrDefault();
                    form.MediatorName = mediator.FirstName + " " + mediator.LastName;
                }

                if (!string.IsNullOrEmpty(form.RespondingPartyUserId))
                {
                    var resPartyUser = db.AspNetUsers.FirstOrDefault(x => x.Id == form.RespondingPartyUserId);
                    form.RespondingPartyUserName = resPartyUser.FirstName + " " + resPartyUser.LastName;
                }
            }
            return OperationResult<List<MediationCaseFormVM>>.Success(forms);
        }

        /// <summary>
        /// Finds the user's email by id and sends bodyText to that one address with a fixed
        /// subject. The mailing service's result is returned unchanged, so a failed send reaches
        /// the caller as that result.
        /// </summary>
        private async Task<OperationResult<string>> NotifyApplicantByMail(string applicantId, string bodyText)
        {
            var applicantEmail = db.AspNetUsers.FirstOrDefault(x => x.Id == applicantId).Email;
            var ret = await _mailingService.SendEmail(bodyText, "Заявление за онлайн медиация", new List<string> { applicantEmail }, false, true);
            return ret;
        }
        /// <summary>
        /// Same flow as NotifyApplicantByMail, with the mediator's user id as the lookup key.
        /// </summary>
        private async Task<OperationResult<string>> NotifyMediatorByMail(string mediatorId, string bodyText)
        {
            var mediatorEmail = db.AspNetUsers.FirstOrDefault(x => x.Id == mediatorId).Email;
            var ret = await _mailingService.SendEmail(bodyText, "Заявление за онлайн медиация", new List<string> { mediatorEmail }, false, true);
            return ret;
        }
        /// <summary>
        /// Same flow as NotifyApplicantByMail, with the responding party's user id as the lookup
        /// key.
        /// </summary>
        private async Task<OperationResult<string>> NotifyRespondingPartyByMail(string respondingPartyId, string bodyText)
        {
            var respondingPartyEmail = db.AspNetUsers.FirstOrDefault(x => x.Id == respondingPartyId).Email;
            var ret = await _mailingService.SendEmail(bodyText, "Заявление за онлайн медиация", new List<string> { respondingPartyEmail }, false, true);
            return ret;
        }


        /// <summary>
        /// Returns all the available dispute subjects.
        /// </summary>
        public OperationResult<List<KeyValuePair<Guid, string>>> GetDisputeSubjects()
        {
            try
            {
                // Only rows with IsActive set to true are returned. The pairs are built and sorted
                // by name in memory after ToList, so the order follows the current culture's
                // default string comparison.
                var retList = db.nom_DisputeSubject.Where(x=>x.IsActive == true).ToList().Select(x =>
                    {
                        return new KeyValuePair<Guid, string>(x.GUID, x.Name);
                    }).OrderBy(x => x.Value).ToList();

                return OperationResult<List<KeyValuePair<Guid, string>>>.Success(retList);
            }
            catch (Exception ex)
            {
                // Any failure while querying is wrapped into an Exception result instead of being
                // thrown; the list methods above have no such wrapper.
                return OperationResult<List<KeyValuePair<Guid, string>>>.Exception(ex);
            }
        }

        /// <summary>
        /// Joins the non-null, non-empty parts in first, middle, last order with single spaces. For
        /// example, ("A", null, "B") gives "A B", (null, "", "B") gives "B", and three empty parts
        /// give "". Parts made only of whitespace are kept as they are.
        /// </summary>
        public string getUserFullName(string FirstName, string MiddleName, string LastName)
        {
            string fullName = "";
            if (!string.IsNullOrEmpty(FirstName))
            {
                fullName += FirstName;
            }

            if (!string.IsNullOrEmpty(MiddleName))
            {
                // The length check keeps a leading space off when the first name was missing.
                if (fullName.Length > 0)
                {
                    fullName = fullName + " " + MiddleName;
                }
                else
                {
                    fullName = MiddleName;
                }
            }

            if (!string.IsNullOrEmpty(LastName))
            {
                // The same rule applies here, so the last name alone is returned without a leading
                // space.
                if (fullName.Length > 0)
                {
                    fullName = fullName + " " + LastName;
                }
                else
                {
                    fullName = LastName;
                }
            }

            return fullName;
        }
    }
}
