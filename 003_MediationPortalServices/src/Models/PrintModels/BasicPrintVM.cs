/*
 * Defines two print models, one for a mediator and one for a training organization, that gather
 * display-ready data: people, addresses already resolved to names, contact data, form numbers,
 * document names and a map of differences from the last form. Each constructor creates empty
 * collections so callers can add items at once. Single-value properties stay null until set.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using System.Collections.Generic;
using System.Web;

namespace MediationPortal.Services.Models.PrintModels
{
    public class MediatorPrintVM
    {
        public Person PersonInfo { get; set; }
        public FullAddressVM PermanentAddress { get; set; }
        public FullAddressVM CurrentAddress { get; set; }
        public FullAddressVM MailingAddress { get; set; }
        public Contact ContactInfo { get; set; }
        public string TrainingOrganization { get; set; }
        /// <summary>
        /// Education entries use MediatorEducationVM, while the other lists hold plain strings.
        /// </summary>
        public List<MediatorEducationVM> Educations { get; set; }
        public List<string> Citizenships { get; set; }
        public List<string> Professions { get; set; }
        public List<string> ForeignLanguages { get; set; }
        public List<string> Specializations { get; set; }
        public List<string> OrganizationMemberships { get; set; }
        public List<string> AdditionalQualifications { get; set; }
        public string FormType { get; set; }
        public string FormStatusName { get; set; }
        public string IncomingNumber { get; set; }
        public string InternalNumber { get; set; }

        public List<string> Documents { get; set; }
        /// <summary>
        /// Starts empty. Each key can appear only once, so calling Add twice with the same key
        /// throws.
        /// </summary>
        public Dictionary<string, string> LastFormDifferences { get; set; }


        /// <summary>
        /// All eight lists and the dictionary are created here, so none of them is null on a new
        /// instance.
        /// </summary>
        public MediatorPrintVM()
        {
            Educations = new List<MediatorEducationVM>();
            Citizenships = new List<string>();
            Professions = new List<string>();
            ForeignLanguages = new List<string>();
            Specializations = new List<string>();
            OrganizationMemberships = new List<string>();
            AdditionalQualifications = new List<string>();
            Documents = new List<string>();
            LastFormDifferences = new Dictionary<string, string>();
        }
    }

    public class TrainingOrganizationPrintVM
    {
        public string Name { get; set; }
        public string EIK { get; set; }
        public string StatusName { get; set; }
        public string RegistrationNumber { get; set; }
        /// <summary>
        /// The constructor does not create this list, so it is null until assigned, unlike
        /// Documents and LastFormDifferences.
        /// </summary>
        public List<Person> OrganizationRepresentatives { get; set; }
        public FullAddressVM RegistrationAddress { get; set; }
        public FullAddressVM MailingAddress { get; set; }
        public Contact Contact { get; set; }
        public string FormType { get; set; }
        public string InternalNumber { get; set; }
        public string IncomingNumber { get; set; }
        public List<string> Documents { get; set; }
        public Dictionary<string, string> LastFormDifferences { get; set; }
        public TrainingOrganizationPrintVM()
        {
            Documents = new List<string>();
            LastFormDifferences = new Dictionary<string, string>();
        }
    }
}
