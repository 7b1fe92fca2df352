/*
 * Classifies correspondents by kind of person or entity and by their role on a document, with a
 * Bulgarian Description text on each member; numbering starts at 1, so a default 0 names no
 * member.
 */
using System.ComponentModel;

namespace MediationPortal.Services.Enums
{
    public enum CorrespondentType
    {
        [Description("Български гражданин")]
        BulgarianCitizen = 1,
        [Description("Чужденец")]
        Foreigner = 2,
        [Description("Юридическо лице")]
        LegalEntity = 3,
        [Description("Чуждестранно юридическо лице")]
        ForeignLegalEntity = 4
    }

    public enum DocCorrespondentType
    {
        [Description("Кореспондент")]
        Correspondent = 1,
        [Description("Заявител")]
        Applicant = 2,
        [Description("Представител")]
        Representative = 3
    }
}
