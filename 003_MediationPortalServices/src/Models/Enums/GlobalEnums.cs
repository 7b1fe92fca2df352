/*
 * Holds numeric codes for documents, their files and correspondents, exchange status and text
 * extraction, split over two namespaces. Every member sets its value explicitly, and some
 * sequences skip numbers.
 */
namespace MediationPortal.Services.Models.Enums {
    public enum DocDirection {
        Incoming = 1,
        Internal = 2,
        Outgoing = 3
    }

    public enum DocRegistrationType {
        /// <summary>
        /// Values are declared out of order and are not contiguous (7, 3, 4), so casting any other
        /// integer gives an unnamed value.
        /// </summary>
        ByParentDocRegistrationNumber = 7,
        ByDocType = 3,
        ExternalRegistrationNumber = 4
    }

    public enum DocStatus {
        Draft = 1,
        Processed = 3,
        Finished = 4,
        Canceled = 5,
        Archived = 6,
        Deleted = 7
    }

    public enum ReceivedOriginalState {
        WaitingForOriginal = 1,
        ReceivedOriginal = 2
    }

    public enum DocFileVisibility {
        PrivateAttachedFile = 1,
        PublicAttachedFile = 2
    }

    public enum InternalSystemDocCorrespondentType
    {
        WithoutType = 1,
        Applicant = 2,
        Representative = 3
    }
}

namespace MediationPortal.Services.Models.InternalSystem
{
    public enum EGovDocExchangeStatus
    {
        Active = 1,
        TemporarilyInactive = 2,
        PermanentlyInactive = 3,
        Inactive = 4,
    }

    public enum TextExtractStatus
    {
        /// <summary>
        /// NotMarked is 0, so it is the default of an uninitialized field.
        /// </summary>
        NotMarked = 0,
        Unprocesed = 1,
        Forced = 2,
        Processing = 3,
        Processed = 4,
        Unsuported = 5,
        ErrorWhenProcessed = 6,
        MissingBlob = 7
    };
}
