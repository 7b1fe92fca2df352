/*
 * Defines the outcome codes for operation results and a flat list of permission names.
 * eAllowedAction sets no explicit values, so each member's number is its position counting from 0.
 * The first blocks cover own and representative creation, employee and minister approval, and
 * execution of the mediator and organization registration, modification and removal forms. Later
 * blocks add mediation forms, viewing rights, and role-like and screen-level names.
 */
using MediationPortal.RegisterData;

namespace MediationPortal.Services.Helpers
{
    /// <summary>
    /// Success is 1 and Error is 0, so an unassigned ResultType field reads as Error; Exception is
    /// -1, distinct from both.
    /// </summary>
    public enum ResultType
    {
        Success = 1,
        Error = 0,
        Exception = -1
    }

    /// <summary>
    /// No member sets a value, so CreateOwnMediatorRegistrationForm is 0 and each later member is
    /// one more than the one before it. Inserting or reordering members renumbers everything after
    /// that point, which changes any stored or cast integer.
    /// </summary>
    public enum eAllowedAction
    {
        CreateOwnMediatorRegistrationForm ,
        CreateOwnOrganizationRegistrationForm ,
        CreateOwnModifyMediatorForm ,
        CreateOwnModifyOrganizationForm ,
        CreateOwnRemoveMediatorForm ,
        CreateOwnRemoveOrganizationForm ,
        CreateRepMediatorRegistrationForm ,
        CreateRepOrganizationRegistrationForm ,
        CreateRepModifyMediatorForm ,
        CreateRepModifyOrganizationForm ,
        CreateRepRemoveMediatorForm ,
        CreateRepRemoveOrganizationForm ,

        /// <summary>
        /// Employee approval repeats the six form kinds of the creation blocks in the same order:
        /// mediator, then organization, for registration, modification and removal.
        /// </summary>
        EmployeeApproveMediatorRegistrationForm ,
        EmployeeApproveOrganizationRegistrationForm ,
        EmployeeApproveModifyMediatorForm ,
        EmployeeApproveModifyOrganizationForm ,
        EmployeeApproveRemoveMediatorForm ,
        EmployeeApproveRemoveOrganizationForm ,

        /// <summary>
        /// Minister approval keeps the same six-kind order as employee approval.
        /// </summary>
        MinisterApproveMediatorRegistrationForm ,
        MinisterApproveOrganizationRegistrationForm ,
        MinisterApproveModifyMediatorForm ,
        MinisterApproveModifyOrganizationForm ,
        MinisterApproveRemoveMediatorForm ,
        MinisterApproveRemoveOrganizationForm ,

        ExecuteMediatorRegistrationForm ,
        ExecuteOrganizationRegistrationForm ,
        ExecuteModifyMediatorForm ,
        ExecuteModifyOrganizationForm ,
        ExecuteRemoveMediatorForm ,
        ExecuteRemoveOrganizationForm,

        /// <summary>
        /// Mediation forms have only own and representative creation members, with no approval or
        /// execution counterparts.
        /// </summary>
        CreateOwnMediationForm ,
        CreateRepMediationForm ,

        ViewMediatorPreviousRevisions ,
        ViewTrainingOrganizationPreviousRevisions ,

        ViewAdministrationPanel ,
        ViewContent ,
        ViewReports ,
        ViewTemplates ,
        ViewUsers ,
        ViewNomenclatures,

        /// <summary>
        /// The actions the web part's AllowedAction attributes name, appended after the ones above.
        /// </summary>
        CMS_Administrator,
        /// <summary>
        /// These names come after ViewNomenclatures, so CMS_Administrator takes the next number,
        /// and adding members at the end leaves earlier numbers unchanged.
        /// </summary>
        Admin_super,
        Admin,
        Support,
        Program_manager,
        Modify,
        CommonModify,
        EmployeeView,
        EmployeeApprove,
        MinisterApprove,
        SystemAction,
        Applicant,
        Employee,
        SeniorEmployee,
        Minister,
        MAdministration,
        Administration,
        PortalAdmin,
        Mediator,
        Accountant,
        Secretary,
        ApplicantModifyMediatorForm,
        ModifyMediatorsEmployeeView,
        ModifyMediatorsJuristView,
        ModifyMediatorsMinisterView,
        ModifyMediatorsExecutorView,
        ModifyMediatorsRemoveView,
        RemoveMediatorsMinisterView,
        ModifyMediatorFormPrint,
        FormFillingProceccing,
        FormExpertProceccing,
        FormDomainExpert,
        FormDeputyMinister,
        FormExecution,
        FormFillingAdministration,
        AdministrationModeratorRead,
        EditCancelMediatorForm,
        EditCancelMediatorFormSpecial,
        PreviewCancelMediatorFormSpecial,
        PreviewCancelMediatorFormEmployee,
        PreviewCancelMediatorFormMinister,
        ExecuteCancelMediatorForm,
        Create,
        CancelTrainingOrganizationEdit,
        CancelTrainingOrganizationProcess,
        CancelTrainingOrganizationProcessing,
        CancelTrainingOrganizationExecution,
        AuditForCancelTrainingOrganization,
        ActionForChangePeStatusProcess,
        ActionForChangePeStatusProcessView,
        EntryNoticeCreate,
        EntryNoticeProcess,
        AddNewApplication,
        ToggleIsDeleted,
        EditApplication,
        WorkResult,
        CaseInterview,
        EditEvaluation,
        MediatorsComplete,
        OrganizationsComplete,
        MediatorsReportsExport,
        CreateReport,
        ViewReport
    }
}
