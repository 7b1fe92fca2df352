/*
 * Links one document to one correspondent by integer keys, with a correspondent type and a contact
 * identifier string.
 */
using MediationPortal.Services.Models.Enums;


namespace MediationPortal.Services.Models
{
    public class DocCorrespondents
    {
        //Primary key
        public int Id { get; set; }

        //Foreign keys
        public int DocId { get; set; }

        public int CorrespondentId { get; set; }

        public InternalSystemDocCorrespondentType DocCorrespondentType { get; set; }

        public string Correspondentcontactid { get; set; }
    }
}
