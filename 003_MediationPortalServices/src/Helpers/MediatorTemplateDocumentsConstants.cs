/*
 * Declares the placeholder tokens used in mediator and training-organization document templates.
 * Each token is literal text wrapped in double percent signs. It is this text, not the field name,
 * that must appear in a template: APPLICANT_NAME, for instance, stands for %%APP_NAME%%. The
 * tokens cover applicant identity, addresses both as whole values and by part, education and
 * qualification lists, contact data, and a documents list.
 */
namespace MediationPortal.Services.Helpers
{
    /// <summary>
    /// The fields are static readonly strings rather than const, so they cannot be used as switch
    /// case labels.
    /// </summary>
    public static class MediatorTemplateDocumentsConstants
    {
        /// <summary>
        /// Because each token ends with its own closing %% marker, no token occurs inside another.
        /// For example, %%APP_EDU%% is not a substring of %%APP_EDU_DEGREES%%, so a plain string
        /// replace of one leaves the other intact whatever the order.
        /// </summary>
        public static readonly string EMPLOYEE_NAME = "%%EMPLOYEE_NAME%%";
        public static readonly string INCOMING_NUMBER = "%%INCOMING_NUMBER%%";
        public static readonly string INTERNAL_NUMBER = "%%INTERNAL_NUMBER%%";
        /// <summary>
        /// The full name has its own token alongside the first, middle and last name tokens, so a
        /// template can use either form.
        /// </summary>
        public static readonly string APPLICANT_NAME = "%%APP_NAME%%";
        public static readonly string APPLICANT_FIRST_NAME = "%%APP_FIRST_NAME%%";
        public static readonly string APPLICANT_MIDDLE_NAME = "%%APP_MIDDLE_NAME%%";
        public static readonly string APPLICANT_LAST_NAME = "%%APP_LAST_NAME%%";
        public static readonly string TRAINING_ORGANIZATION = "%%TR_ORG%%";
        public static readonly string TRAINING_ORGANIZATION_REPRESENTATIVES = "%%TR_ORG_REP%%";
        public static readonly string TRAINING_ORGANIZATION_MINISTER_ORDER = "%%TR_ORG_MIN_ORDER%%";
        public static readonly string COURT_REGISTRATION = "%%COURT_REG%%";
        public static readonly string APPLICANT_EGN = "%%APPLICANT_EGN%%";
        public static readonly string APPLICANT_EIK = "%%APPLICANT_EIK%%";

        public static readonly string APPLICANT_CITIZENSHIP = "%%APP_CITIZEN%%";
        //ADDRESSES
        public static readonly string APPLICANT_PERMANENT_ADDRESS = "%%APP_PER_ADD%%";
        /// <summary>
        /// The four combined address tokens use an APP_ prefix. The per-part tokens below instead
        /// use a short prefix for each address kind, such as PA_ for the permanent address and MA_
        /// for the mailing address.
        /// </summary>
        public static readonly string APPLICANT_CURRENT_ADDRESS = "%%APP_CUR_ADD%%";
        public static readonly string APPLICANT_MAILING_ADDRESS = "%%APP_MAIL_ADD%%";
        public static readonly string APPLICANT_REG_ADDRESS = "%%APP_REG_ADD%%";

        public static readonly string APPLICANT_EDUCATIONS = "%%APP_EDU%%";
        public static readonly string APPLICANT_PROFESSIONS = "%%APP_PROF%%";
        public static readonly string APPLICANT_FOREIGNLANGUAGES = "%%APP_LANG%%";

        public static readonly string TRAINING_ORGANIZATION_ADDRESS = "%%TR_ORG_ADD%%";
        public static readonly string APPLICANT_SPECIALIZATIONS = "%%APP_SPEC%%";
        public static readonly string APPLICANT_EDUCATIONS_DEGREE = "%%APP_EDU_DEGREES%%";
        public static readonly string APPLICANT_EDUCATIONS_FIELD = "%%APP_EDU_FIELDS%%";
        public static readonly string APPLICANT_EDUCATIONS_PROFESSIONAL_DIRECTION = "%%APP_EDU_PROF_DIRECTIONS%%";
        public static readonly string APPLICANT_ORG_MEMBERSHIPS = "%%APP_ORG_MEMBERSHIPS%%";
        public static readonly string APPLICANT_ADDIT_QUALIFICATIONS = "%%APP_ADDIT_QUALIFICATIONS%%";

        /// <summary>
        /// Each address kind has five part tokens in the same order: country, DISTINCT,
        /// municipality, settlement and address line. A template can lay out these parts separately
        /// instead of using the combined value.
        /// </summary>
        public static readonly string APPLICANT_PERMANENT_ADDRESS_COUNTRY = "%%PA_COUNTRY%%";
        public static readonly string APPLICANT_PERMANENT_ADDRESS_DISTINCT = "%%PA_DISTINCT%%";
        public static readonly string APPLICANT_PERMANENT_ADDRESS_MUNICIPALITY = "%%PA_MUNICIPALITY%%";
        public static readonly string APPLICANT_PERMANENT_ADDRESS_SETTLEMENT = "%%PA_SETTLEMENT%%";
        public static readonly string APPLICANT_PERMANENT_ADDRESS_ADDRESS = "%%PA_ADDRESS%%";

        public static readonly string APPLICANT_CURRENT_ADDRESS_COUNTRY = "%%CA_COUNTRY%%";
        public static readonly string APPLICANT_CURRENT_ADDRESS_DISTINCT = "%%CA_DISTINCT%%";
        public static readonly string APPLICANT_CURRENT_ADDRESS_MUNICIPALITY = "%%CA_MUNICIPALITY%%";
        public static readonly string APPLICANT_CURRENT_ADDRESS_SETTLEMENT = "%%CA_SETTLEMENT%%";
        public static readonly string APPLICANT_CURRENT_ADDRESS_ADDRESS = "%%CA_ADDRESS%%";

        public static readonly string APPLICANT_MAILING_ADDRESS_COUNTRY = "%%MA_COUNTRY%%";
        public static readonly string APPLICANT_MAILING_ADDRESS_DISTINCT = "%%MA_DISTINCT%%";
        public static readonly string APPLICANT_MAILING_ADDRESS_MUNICIPALITY = "%%MA_MUNICIPALITY%%";
        public static readonly string APPLICANT_MAILING_ADDRESS_SETTLEMENT = "%%MA_SETTLEMENT%%";
        public static readonly string APPLICANT_MAILING_ADDRESS_ADDRESS = "%%MA_ADDRESS%%";

        public static readonly string APPLICANT_REG_ADDRESS_COUNTRY = "%%REG_COUNTRY%%";
        public static readonly string APPLICANT_REG_ADDRESS_DISTINCT = "%%REG_DISTINCT%%";
        public static readonly string APPLICANT_REG_ADDRESS_MUNICIPALITY = "%%REG_MUNICIPALITY%%";
        public static readonly string APPLICANT_REG_ADDRESS_SETTLEMENT = "%%REG_SETTLEMENT%%";
        public static readonly string APPLICANT_REG_ADDRESS_ADDRESS = "%%REG_ADDRESS%%";


        //CONTACT DATA

        public static readonly string APPLICANT_PHONE = "%%APP_PHONE%%";
        /// <summary>
        /// The contact tokens keep the APP_ prefix like the identity tokens, unlike the address
        /// part tokens.
        /// </summary>
        public static readonly string APPLICANT_MOBILE_PHONE = "%%APP_MOBILE_PHONE%%";
        public static readonly string APPLICANT_EMAIL = "%%APP_EMAIL%%";
        public static readonly string APPLICANT_FAX = "%%APP_FAX%%";
        public static readonly string DOCUMENTS = "%%DOCUMENTS%%";
    }
}
