/*
 * Looks up portal users and their roles, permitted actions and mediator links in the register
 * database, and checks Bulgarian identifiers with checksum rules. Users are linked to people by
 * EGN: an AspNetUser's EGN matches tbl_Person rows, whose active tbl_MediatorRevision supplies a
 * MediatorGUID. That GUID is then matched against a case's primary mediator or its non-primary
 * tbl_CaseMediator rows, and the UserInfo is tagged to match. Most lookups wrap failures in
 * OperationResult. The validators never throw: any parse error returns false.
 */
using AutoMapper;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.Entity;
using System.Globalization;

namespace MediationPortal.Services.Services.Implementations
{
    public class UserManagementService : IUserManagementService
    {
        /// <summary>
        /// Multipliers for the first nine EGN digits, indexed by digit position in IsValidEGN.
        /// </summary>
        private static int[] EGN_WEIGHTS = new int[] { 2, 4, 8, 5, 10, 9, 7, 3, 6 };
        /// <summary>
        /// Multipliers for the first nine LNCH digits, indexed by digit position in IsValidLNCH.
        /// </summary>
        private static int[] LNCH_WEIGHTS = new int[] { 21, 19, 17, 13, 11, 9, 7, 3, 1 };
        /// <summary>
        /// Database context shared by every query in this service; it is either created here or
        /// supplied by the caller.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;
        private readonly IMapper _mapper;

        public UserManagementService()
        {
        }

        /// <summary>
        /// Creates its own MediationPortalEntitiesLoggable, so this instance owns that context.
        /// </summary>
        public UserManagementService(IMapper mapper)
        {
            this.db = new MediationPortalEntitiesLoggable();
            this._mapper = mapper;
        }

        /// <summary>
        /// Uses a context supplied by the caller, so several services can share one unit of work.
        /// </summary>
        public UserManagementService(MediationPortalEntitiesLoggable database, IMapper mapper)
        {
            this.db = database;
            _mapper = mapper;
        }

        public List<eAllowedAction> GetUserAllowedActions(string userId)
        {
            try
            {
                // A null id gives an empty list rather than a query.
                if (userId == null)
                {
                    return new List<eAllowedAction>();
                }

                // Flattens every role of the user into its linked actions. Each action row's Name
                // is parsed into eAllowedAction, so a name with no matching enum member throws.
                return db.AspNetUsers.FirstOrDefault(x => x.Id == userId).AspNetRoles.SelectMany(ua2anr => ua2anr.tbl_UserAction2AspNetRoles.Select(ua => (eAllowedAction)Enum.Parse(typeof(eAllowedAction), ua.tbl_UserAction.Name))).ToList();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public OperationResult<UserInfo> GetUserInfo(string userId)
        {
            try
            {
                var user = db.AspNetUsers.FirstOrDefault(x => x.Id == userId);
                if (user == null)
                {
                    return OperationResult<UserInfo>.Error("Несъществуващ потребител");
                }

                return OperationResult<UserInfo>.Success(_mapper.Map<UserInfo>(user));

            }
            catch (Exception ex)
            {
                return OperationResult<UserInfo>.Exception(ex);
            }
        }

        /// <summary>
        /// Resolves the user and tags them as the case's primary mediator or as an additional
        /// mediator, depending on which link their active mediator revision has.
        /// </summary>
        public OperationResult<UserInfo> GetCurrentUserInfo(Guid? caseGuid, Guid? primaryMediatorGuid = null, string userId = null)
        {
            try
            {
                var user = db.AspNetUsers.FirstOrDefault(x => x.Id == userId);
                if (user == null)
                {
                    return OperationResult<UserInfo>.Error("Несъществуващ потребител");
                }

                // Several person rows may share the user's EGN.
                var persons = db.tbl_Person.Where(x => x.EGN == user.EGN);
                if (persons == null || persons.Count() == 0)
                {
                    return OperationResult<UserInfo>.Success(_mapper.Map<UserInfo>(user));
                }

                // допълнителен медиатор
                tbl_MediatorRevision mediatorRevision = null;
                // The ?? keeps the first active revision found, so later persons are skipped once
                // one matches.
                foreach (var person in persons)
                {
                    // Взема се само активната ревизия
                    mediatorRevision = mediatorRevision ?? person.tbl_MediatorRevision.FirstOrDefault(mr => mr.IsActive && mr.PersonGUID == person.GUID);

                }

                // A user whose person rows have no active revision is returned as a plain user.
                if (mediatorRevision == null)
                {
                    return OperationResult<UserInfo>.Success(_mapper.Map<UserInfo>(user));
                }

                var mediatorGuid = mediatorRevision.MediatorGUID;
                // The caller's primary mediator GUID decides the primary case; only when it
                // differs is the case's mediator table consulted.
                if (primaryMediatorGuid == mediatorGuid)
                {
                    var mediatorUser = _mapper.Map<UserInfo>(user);
                    mediatorUser.PrimaryMediatorGUID = mediatorRevision.MediatorGUID;

                    return OperationResult<UserInfo>.Success(mediatorUser);
                }
                else
                {
                    // Only a non-primary link for this case and this mediator counts as an
                    // additional mediator.
                    var additinalMediator = db.tbl_CaseMediator.FirstOrDefault(x => x.CaseGUID == caseGuid && x.MediatorGUID == mediatorRevision.MediatorGUID && x.IsPrimary == false);
                    if (additinalMediator != null)
                    {
                        var additinalMediatorUser = _mapper.Map<UserInfo>(user);
                        additinalMediatorUser.AdditinalMediatorGUID = mediatorRevision.MediatorGUID;

                        return OperationResult<UserInfo>.Success(additinalMediatorUser);
                    }
                    else
                    {
                        return OperationResult<UserInfo>.Success(_mapper.Map<UserInfo>(user));
                    }

                }

            }
            catch (Exception ex)
            {
                return OperationResult<UserInfo>.Exception(ex);
            }
        }

        /// <summary>
        /// cred is either an AspNetUsers Id or a third person's access token. The user table is
        /// tried first, and the event participants of the case only when no user has that Id.
        /// </summary>
        public OperationResult<UserInfo> GetCurrentUserForEvent(Guid caseGuid, Guid primaryMediatorGuid, Guid cred)
        {
            try
            {
                var user = db.AspNetUsers.FirstOrDefault(x => x.Id == cred.ToString());

                tbl_CaseEventParticipant caseEventParticipant = null;

                if (user == null)
                {
                    // Searches the participants of every event in the case for a third person
                    // whose AccessToken equals cred.
                    caseEventParticipant = db.tbl_CaseEvent
                        .Where(x => x.CaseGUID == caseGuid)
                        .SelectMany(x => x.tbl_CaseEventParticipant)
                        .FirstOrDefault(x => x.tbl_CaseThirdPerson.AccessToken == cred);
                }
                else
                {
                    // A registered user may only read this as themselves: cred must equal the
                    // logged-in user's Id.
                    if (CustomAppContext.Current.UserId == cred.ToString())
                    {
                        var persons = db.tbl_Person.Where(x => x.EGN == user.EGN);
                        if (persons == null || persons.Count() == 0)
                        {
                            return OperationResult<UserInfo>.Success(_mapper.Map<UserInfo>(user));
                        }

                        // допълнителен медиатор
                        tbl_MediatorRevision mediatorRevision = null;
                        foreach (var person in persons)
                        {
                            // Взема се само активната ревизия
                            mediatorRevision = mediatorRevision ?? person.tbl_MediatorRevision.FirstOrDefault(mr => mr.IsActive && mr.PersonGUID == person.GUID);

                        }

                        if (mediatorRevision == null)
                        {
                            return OperationResult<UserInfo>.Success(_mapper.Map<UserInfo>(user));
                        }

                        // Unlike GetCurrentUserInfo, there is no additional-mediator lookup here;
                        // a non-matching mediator gets an untagged UserInfo.
                        if (mediatorRevision.MediatorGUID == primaryMediatorGuid)
                        {
                            var mediatorUser = _mapper.Map<UserInfo>(user);
                            mediatorUser.PrimaryMediatorGUID = mediatorRevision.MediatorGUID;

                            return OperationResult<UserInfo>.Success(mediatorUser);
                        }
                        else
                        {
                            return OperationResult<UserInfo>.Success(_mapper.Map<UserInfo>(user));
                        }
                    }
                    else
                    {
                        return OperationResult<UserInfo>.Error("Моля влезте в системата с Вашият потребител, за да видите нужната информация.");
                    }
                }

                if (caseEventParticipant != null)
                {
                    // Token holders get only first and last name, not a mapped user record.
                    UserInfo uInf = new UserInfo()
                    {
                        FirstName = caseEventParticipant.tbl_CaseThirdPerson.FirstName,
                        LastName = caseEventParticipant.tbl_CaseThirdPerson.LastName
                    };
                    return OperationResult<UserInfo>.Success(uInf);
                }

                // Reached only when neither a user nor a participant matched. The catch below
                // turns this into an Exception result.
                throw new BusinessException("Invalid credentials");

            }
            catch (Exception ex)
            {
                return OperationResult<UserInfo>.Exception(ex);
            }
        }

        /// <summary>
        /// Succeeds only when the logged-in user's EGN and Email both equal those of the user
        /// linked to newMediatorGuid's active revision.
        /// </summary>
        public OperationResult<UserInfo> GetAdditinalMediatorInfo(Guid caseGuid, Guid newMediatorGuid)
        {
            try
            {
                var userInfo = GetUserInfo(CustomAppContext.Current.UserId).ResultData;

                // взема се само активната версия
                var userEgn = db.tbl_MediatorRevision.FirstOrDefault(x => x.MediatorGUID == newMediatorGuid && x.IsActive == true).tbl_Person.EGN;
                var newUser = db.AspNetUsers.FirstOrDefault(x => x.EGN == userEgn);

                if (userInfo.EGN == newUser.EGN && userInfo.Email == newUser.Email)
                {
                    return OperationResult<UserInfo>.Success(userInfo);
                }

                return OperationResult<UserInfo>.Error("Невалидни данни!");

            }
            catch (Exception ex)
            {
                return OperationResult<UserInfo>.Exception(ex);
            }
        }

        /// <summary>
        /// Returns Success for any existing user. MediatorGUID is filled only when an active
        /// revision's person shares the user's EGN.
        /// </summary>
        public OperationResult<UserInfo> CurrentUserIsMediator(string userId)
        {
            try
            {
                var user = db.AspNetUsers.FirstOrDefault(x => x.Id == userId);
                if (user == null)
                {
                    return OperationResult<UserInfo>.Error("Несъществуващ потребител");
                }
                var currentEGN = user.EGN;
                var isMediator = db.tbl_MediatorRevision.Where(x => x.IsActive == true && x.tbl_Person.EGN == currentEGN).FirstOrDefault();
                UserInfo currentUser = new UserInfo();
                currentUser = _mapper.Map<UserInfo>(user);

                if (isMediator != null)
                {
                    currentUser.MediatorGUID = isMediator.MediatorGUID;
                }
                return OperationResult<UserInfo>.Success(currentUser);

            }
            catch (Exception ex)
            {

                return OperationResult<UserInfo>.Exception(ex);
            }
        }

        public OperationResult<List<string>> GetUserRoles()
        {
            // Filters role names: three are kept when they contain a given substring, and one only
            // on an exact match.
            return OperationResult<List<string>>.Success(db.AspNetRoles.Select(x => x.Name).Where(x => x.Contains("Администратор МП") || x.Contains("Служител МП") || x.Contains("Служител отдел \"Регистри\"") || x == "Потребител").ToList());
        }

        /// <summary>
        /// EGN format: YYMMDD plus three digits and a check digit. The month field also encodes the
        /// century.
        /// </summary>
        public bool IsValidEGN(string egnStr)
        {

            try
            {

                if (egnStr.Length != 10)
                {
                    return false;
                }

                int year = int.Parse(egnStr.Substring(0, 2));
                int month = int.Parse(egnStr.Substring(2, 2));
                int date = int.Parse(egnStr.Substring(4, 2));

                // Month offsets select the century: month 42 means February of 2000+YY, month 25
                // means May of 1800+YY, and months 1 to 12 mean 1900+YY.
                if (month > 40)
                {
                    if (!CheckDate(month - 40, date, year + 2000))
                    {
                        return false;
                    }
                }
                else if (month > 20)
                {
                    if (!CheckDate((month - 20), date, (year + 1800)))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!CheckDate((month), date, (year + 1900)))
                    {
                        return false;
                    }
                }

                // A non-digit anywhere makes int.Parse throw, which the catch turns into false.
                int controlSum = int.Parse(egnStr.Substring(9, 1));
                int sum = 0;
                for (int i = 0; i < 9; i++)
                {
                    sum += int.Parse(egnStr.Substring(i, 1)) * EGN_WEIGHTS[i];
                }
                // Example: a weighted sum of 54 gives 54 % 11 = 10, which is mapped to 0, so the
                // tenth digit must be 0.
                int validChecksum = sum % 11;
                if (validChecksum == 10) validChecksum = 0;

                if (validChecksum == controlSum)
                    return true;
                else return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Weighted sum of the first nine digits mod 10 must equal the tenth digit.
        /// </summary>
        public bool IsValidLNCH(string lnchStr)
        {

            try
            {
                if (lnchStr.Length != 10)
                {
                    return false;
                }
                char[] num = lnchStr.ToCharArray();
                int[] lnch = new int[10];
                for (int i = 0; i < num.Length; i++)
                {
                    // Subtracting 48 (the code of '0') turns digit chars into their values. Other
                    // chars give out-of-range values rather than an exception.
                    lnch[i] = num[i] - 48;
                }

                int sum = 0;
                for (int i = 0; i < lnch.Length - 1; i++)
                {
                    sum += lnch[i] * LNCH_WEIGHTS[i];
                }

                // Example: a weighted sum of 123 leaves 3, so the tenth digit must be 3.
                sum %= 10;

                return sum == lnch[9];
            }
            catch (Exception e)
            {
                return false;
            }
        }




        /// <summary>
        /// Validates a real calendar date by round-tripping through an exact "dd-MM-yyyy" parse.
        /// For example, day 30, month 2, year 1999 builds "30-02-1999", which fails.
        /// </summary>
        private bool CheckDate(int month, int date, int year)
        {
            var date1 = new DateTime();
            // Day and month are zero-padded to two digits so they fit the exact format. Years here
            // are always 1800 or later, so they already have four digits.
            string dateString = (date < 10 ? "0" : "") + date + "-" + (month < 10 ? "0" : "") + month + "-" + year;
            if (DateTime.TryParseExact(dateString, "dd-MM-yyyy", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out date1))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes the first revision of the mediator (active or not) and returns the user with that
        /// person's EGN, or null if no user has it.
        /// </summary>
        public AspNetUser GetMediatorUser(Guid id)
        {

            // Include loads tbl_Person together with the revision.
            string mediatorEGN = this.db.tbl_MediatorRevision.Where(x => x.MediatorGUID == id).Include(x => x.tbl_Person).FirstOrDefault().tbl_Person.EGN;

            return this.db.AspNetUsers.Where(x => x.EGN == mediatorEGN).FirstOrDefault();
        }

        public OperationResult<string> GetMediatorUserId(Guid id)
        {
            string mediatorEGN = this.db.tbl_MediatorRevision.Where(x => x.MediatorGUID == id).Include(x => x.tbl_Person).FirstOrDefault().tbl_Person.EGN;

            // Same EGN lookup as GetMediatorUser, but returns only the user's Id.
            return OperationResult<string>.Success(resultObject: this.db.AspNetUsers.Where(x => x.EGN == mediatorEGN).FirstOrDefault().Id);
        }

        public bool hasUserAttachments(string id)
        {
            // Loads the matching attachment rows and counts them in memory.
            if (this.db.tbl_AttachedDocument.Where(x => x.AttachedByUserId == id).ToList().Count() > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts a 9-digit EIK or a 13-digit one with a second check digit. Whitespace anywhere
        /// is removed first.
        /// </summary>
        public bool ValidateEIK(string eikString)
        {
            try
            {
                eikString = eikString.Trim();
                eikString = Regex.Replace(eikString, @"\s+", "");

                int eikLengthLength = eikString.Length;
                if (eikLengthLength == 9 || eikLengthLength == 13)
                {
                    // Rejects input that is not numeric before per-digit parsing; the throw ends
                    // in the catch, which returns false.
                    long.Parse(eikString);

                    int sum = 0;
                    // First check digit: digits 1-8 weighted 1..8, mod 11. For example, eight 1s
                    // sum to 36, and 36 % 11 = 3.
                    for (int i = 0; i < 8; i++)
                    {
                        sum += int.Parse(eikString[i].ToString()) * (i + 1);
                    }
                    int controlDigit = sum % 11;
                    // A remainder of 10 triggers a second pass with weights 3..10. If that also
                    // leaves 10, the check digit is 0.
                    if (controlDigit == 10)
                    {
                        sum = 0;
                        for (int i = 0; i < 8; i++)
                        {
                            sum += int.Parse(eikString[i].ToString()) * (i + 3);
                        }
                        controlDigit = sum % 11;
                        if (controlDigit == 10)
                        {
                            controlDigit = 0;
                        }
                    }
                    if (controlDigit == int.Parse(eikString[8].ToString()))
                    {
                        // A 9-digit EIK is complete once the ninth digit matches.
                        if (eikLengthLength == 9)
                        {
                            return true;
                        }


                        // The 13-digit form checks digits 9-12 with weights 2, 7, 3, 5. A
                        // remainder of 10 retries with 4, 9, 5, 7, and 10 again means 0.
                        sum = int.Parse(eikString[8].ToString()) * 2 + int.Parse(eikString[9].ToString()) * 7 + int.Parse(eikString[10].ToString()) * 3 + int.Parse(eikString[11].ToString()) * 5;
                        controlDigit = sum % 11;
                        if (controlDigit == 10)
                        {
                            sum = int.Parse(eikString[8].ToString()) * 4 + int.Parse(eikString[9].ToString()) * 9 + int.Parse(eikString[10].ToString()) * 5 + int.Parse(eikString[11].ToString()) * 7;
                            controlDigit = sum % 11;
                            if (controlDigit == 10)
                            {
                                controlDigit = 0;
                            }

                        }
                        // The thirteenth digit must equal this second check value.
                        if (controlDigit == int.Parse(eikString[12].ToString()))
                        {
                            return true;
                        }

                        return false;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

    }
}
