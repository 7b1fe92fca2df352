namespace MediationPortal.RegisterData
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class MediationPortalEntities : DbContext
    {
        public MediationPortalEntities()
            : base("name=MediationPortalEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            MapModel(modelBuilder);
        }
    
        public virtual DbSet<log_DBContextLog> log_DBContextLog { get; set; }
        public virtual DbSet<nom_ApplicationFormActionType> nom_ApplicationFormActionType { get; set; }
        public virtual DbSet<nom_ApplicationFormStatus> nom_ApplicationFormStatus { get; set; }
        public virtual DbSet<nom_Country> nom_Country { get; set; }
        public virtual DbSet<nom_District> nom_District { get; set; }
        public virtual DbSet<nom_MediatorStatus> nom_MediatorStatus { get; set; }
        public virtual DbSet<nom_Municipality> nom_Municipality { get; set; }
        public virtual DbSet<nom_Nuts1> nom_Nuts1 { get; set; }
        public virtual DbSet<nom_Nuts2> nom_Nuts2 { get; set; }
        public virtual DbSet<nom_Settlement> nom_Settlement { get; set; }
        public virtual DbSet<tbl_Address> tbl_Address { get; set; }
        public virtual DbSet<tbl_AttachedDocumentContent> tbl_AttachedDocumentContent { get; set; }
        public virtual DbSet<tbl_Contact> tbl_Contact { get; set; }
        public virtual DbSet<tbl_Mediator> tbl_Mediator { get; set; }
        public virtual DbSet<tbl_MediatorCitizenship> tbl_MediatorCitizenship { get; set; }
        public virtual DbSet<tbl_MediatorForeignLanguage> tbl_MediatorForeignLanguage { get; set; }
        public virtual DbSet<tbl_MediatorOrganizationMembership> tbl_MediatorOrganizationMembership { get; set; }
        public virtual DbSet<tbl_MediatorProfession> tbl_MediatorProfession { get; set; }
        public virtual DbSet<tbl_MediatorQualification> tbl_MediatorQualification { get; set; }
        public virtual DbSet<tbl_MediatorSpecialization> tbl_MediatorSpecialization { get; set; }
        public virtual DbSet<tbl_IncrementalNumber> tbl_IncrementalNumber { get; set; }
        public virtual DbSet<log_ApplicationFormLog> log_ApplicationFormLog { get; set; }
        public virtual DbSet<tbl_TrainingOrganizationRepresentative> tbl_TrainingOrganizationRepresentative { get; set; }
        public virtual DbSet<log_ExceptionLog> log_ExceptionLog { get; set; }
        public virtual DbSet<C__MigrationHistory> C__MigrationHistory { get; set; }
        public virtual DbSet<AspNetUserClaim> AspNetUserClaims { get; set; }
        public virtual DbSet<AspNetUserLogin> AspNetUserLogins { get; set; }
        public virtual DbSet<tbl_Person> tbl_Person { get; set; }
        public virtual DbSet<tbl_MediatorRevision> tbl_MediatorRevision { get; set; }
        public virtual DbSet<tbl_ApplicationFormAttachment> tbl_ApplicationFormAttachment { get; set; }
        public virtual DbSet<tbl_RequiredFormAttachmentType> tbl_RequiredFormAttachmentType { get; set; }
        public virtual DbSet<nom_AttachedDocumentType> nom_AttachedDocumentType { get; set; }
        public virtual DbSet<nom_Citizenship> nom_Citizenship { get; set; }
        public virtual DbSet<nom_EducationDegree> nom_EducationDegree { get; set; }
        public virtual DbSet<nom_ForeignLanguage> nom_ForeignLanguage { get; set; }
        public virtual DbSet<nom_Profession> nom_Profession { get; set; }
        public virtual DbSet<nom_Specialization> nom_Specialization { get; set; }
        public virtual DbSet<nom_TrainingOrganizationStatus> nom_TrainingOrganizationStatus { get; set; }
        public virtual DbSet<tbl_ReportCategory> tbl_ReportCategory { get; set; }
        public virtual DbSet<tbl_ReportDefinition> tbl_ReportDefinition { get; set; }
        public virtual DbSet<tbl_ReportDefinitionColumns> tbl_ReportDefinitionColumns { get; set; }
        public virtual DbSet<tbl_ReportDefinitionToColumnId> tbl_ReportDefinitionToColumnId { get; set; }
        public virtual DbSet<tbl_ReportDefinitionToReportFilterId> tbl_ReportDefinitionToReportFilterId { get; set; }
        public virtual DbSet<tbl_ReportFilters> tbl_ReportFilters { get; set; }
        public virtual DbSet<tbl_ReportHeaders> tbl_ReportHeaders { get; set; }
        public virtual DbSet<tbl_ReportToUser> tbl_ReportToUser { get; set; }
        public virtual DbSet<tbl_ReportType> tbl_ReportType { get; set; }
        public virtual DbSet<tbl_TrainingOrganizationRevision> tbl_TrainingOrganizationRevision { get; set; }
        public virtual DbSet<log_UserActivityLog> log_UserActivityLog { get; set; }
        public virtual DbSet<log_CaseLog> log_CaseLog { get; set; }
        public virtual DbSet<nom_CaseActionType> nom_CaseActionType { get; set; }
        public virtual DbSet<nom_CaseEventType> nom_CaseEventType { get; set; }
        public virtual DbSet<nom_UserActivityType> nom_UserActivityType { get; set; }
        public virtual DbSet<tbl_CaseMediator> tbl_CaseMediator { get; set; }
        public virtual DbSet<tbl_UserAction> tbl_UserAction { get; set; }
        public virtual DbSet<tbl_UserAction2AspNetRoles> tbl_UserAction2AspNetRoles { get; set; }
        public virtual DbSet<tbl_CaseEventParticipant> tbl_CaseEventParticipant { get; set; }
        public virtual DbSet<tbl_CaseThirdPerson> tbl_CaseThirdPerson { get; set; }
        public virtual DbSet<nom_CaseEventStatus> nom_CaseEventStatus { get; set; }
        public virtual DbSet<tbl_AttachedDocument> tbl_AttachedDocument { get; set; }
        public virtual DbSet<tbl_CaseEventAttachement> tbl_CaseEventAttachement { get; set; }
        public virtual DbSet<tbl_MenuDefinitionAttachment> tbl_MenuDefinitionAttachment { get; set; }
        public virtual DbSet<tbl_TrainingOrganization> tbl_TrainingOrganization { get; set; }
        public virtual DbSet<nom_ApplicationFormType> nom_ApplicationFormType { get; set; }
        public virtual DbSet<tbl_ApplicationFormPayment> tbl_ApplicationFormPayment { get; set; }
        public virtual DbSet<tbl_Nomenclature> tbl_Nomenclature { get; set; }
        public virtual DbSet<nom_EducationField> nom_EducationField { get; set; }
        public virtual DbSet<nom_ProfessionalDirection> nom_ProfessionalDirection { get; set; }
        public virtual DbSet<tbl_MediatorEducation> tbl_MediatorEducation { get; set; }
        public virtual DbSet<tbl_ApplicationFormRevision> tbl_ApplicationFormRevision { get; set; }
        public virtual DbSet<nom_DisputeSubject> nom_DisputeSubject { get; set; }
        public virtual DbSet<nom_CaseStatus> nom_CaseStatus { get; set; }
        public virtual DbSet<tbl_CaseEvent> tbl_CaseEvent { get; set; }
        public virtual DbSet<tbl_MenuDefinitionToRole> tbl_MenuDefinitionToRole { get; set; }
        public virtual DbSet<tbl_MenuDefinitionToUser> tbl_MenuDefinitionToUser { get; set; }
        public virtual DbSet<tbl_TemplateAttachement> tbl_TemplateAttachement { get; set; }
        public virtual DbSet<tbl_MenuDefinition> tbl_MenuDefinition { get; set; }
        public virtual DbSet<tbl_ContentManagementServices> tbl_ContentManagementServices { get; set; }
        public virtual DbSet<tbl_ContentManagementServicesAttachment> tbl_ContentManagementServicesAttachment { get; set; }
        public virtual DbSet<tbl_ContentManagementServicesRevision> tbl_ContentManagementServicesRevision { get; set; }
        public virtual DbSet<tbl_InformationAttachment> tbl_InformationAttachment { get; set; }
        public virtual DbSet<nom_Section> nom_Section { get; set; }
        public virtual DbSet<tbl_Information> tbl_Information { get; set; }
        public virtual DbSet<tbl_PaymentService> tbl_PaymentService { get; set; }
        public virtual DbSet<tbl_ServiceUniqueIdentifier> tbl_ServiceUniqueIdentifier { get; set; }
        public virtual DbSet<AspNetRole> AspNetRoles { get; set; }
        public virtual DbSet<AspNetUser> AspNetUsers { get; set; }
        public virtual DbSet<tbl_PaymentLog> tbl_PaymentLog { get; set; }
        public virtual DbSet<tbl_Case> tbl_Case { get; set; }
        public virtual DbSet<nom_UINType> nom_UINType { get; set; }
        public virtual DbSet<tbl_InternalSystemAccessTokens> tbl_InternalSystemAccessTokens { get; set; }
        public virtual DbSet<tbl_ApplicationForm> tbl_ApplicationForm { get; set; }
    }
}
