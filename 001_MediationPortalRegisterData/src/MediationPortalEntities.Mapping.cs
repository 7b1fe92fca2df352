using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace MediationPortal.RegisterData
{
    /// <summary>
    /// The model's mapping, written in code in place of the missing .edmx: table names equal to class names,
    /// the keys, every relationship with its foreign key, and the columns the database generates.
    /// </summary>
    public partial class MediationPortalEntities
    {
        private static void MapModel(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Conventions.Remove<OneToManyCascadeDeleteConvention>();
            modelBuilder.Conventions.Remove<ManyToManyCascadeDeleteConvention>();
            modelBuilder.Ignore<C__MigrationHistory>();

            // Code sets every GUID before Add; only tbl_AttachedDocument takes its key from its content.
            modelBuilder.Properties<Guid>().Configure(p => p.HasDatabaseGeneratedOption(DatabaseGeneratedOption.None));
            modelBuilder.Properties<Guid>().Where(p => p.Name == "GUID").Configure(p => p.IsKey());
            modelBuilder.Entity<tbl_ServiceUniqueIdentifier>().HasKey(e => e.ContentServiceGUID);
            modelBuilder.Entity<tbl_ReportCategory>().HasKey(e => e.ReportCategoryID);
            modelBuilder.Entity<tbl_ReportDefinition>().HasKey(e => e.ReportDefinitionID);
            modelBuilder.Entity<tbl_ReportFilters>().HasKey(e => e.ReportFilterID);
            modelBuilder.Entity<tbl_ReportType>().HasKey(e => e.ReportTypeID);
            modelBuilder.Entity<AspNetUserLogin>().HasKey(e => new { e.LoginProvider, e.ProviderKey, e.UserId }).ToTable("AspNetUserLogins");
            modelBuilder.Entity<AspNetUser>().ToTable("AspNetUsers");
            modelBuilder.Entity<AspNetRole>().ToTable("AspNetRoles");
            modelBuilder.Entity<AspNetUserClaim>().ToTable("AspNetUserClaims");
            modelBuilder.Entity<tbl_ApplicationForm>().Property(e => e.DocumentId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // The public tbl_Address aliases of the numbered navigations.
            modelBuilder.Entity<tbl_MediatorRevision>().Ignore(e => e.PermanentAddress).Ignore(e => e.CurrentAddress).Ignore(e => e.MailingAddress);
            modelBuilder.Entity<tbl_TrainingOrganizationRevision>().Ignore(e => e.RegistrationAddress).Ignore(e => e.MailingAddress);

            modelBuilder.Entity<tbl_AttachedDocument>().HasRequired(e => e.tbl_AttachedDocumentContent).WithOptional(e => e.tbl_AttachedDocument);
            modelBuilder.Entity<AspNetUser>().HasMany(e => e.AspNetRoles).WithMany(e => e.AspNetUsers)
                .Map(m => m.ToTable("AspNetUserRoles").MapLeftKey("UserId").MapRightKey("RoleId"));
            modelBuilder.Entity<AspNetUserClaim>().HasRequired(e => e.AspNetUser).WithMany(e => e.AspNetUserClaims).HasForeignKey(e => e.UserId);
            modelBuilder.Entity<AspNetUserLogin>().HasRequired(e => e.AspNetUser).WithMany(e => e.AspNetUserLogins).HasForeignKey(e => e.UserId);
            modelBuilder.Entity<log_ApplicationFormLog>().HasRequired(e => e.tbl_ApplicationForm).WithMany(e => e.log_ApplicationFormLog).HasForeignKey(e => e.ApplicationFormGUID);
            modelBuilder.Entity<log_ApplicationFormLog>().HasRequired(e => e.nom_ApplicationFormActionType).WithMany(e => e.log_ApplicationFormLog).HasForeignKey(e => e.ActionTypeGUID);
            modelBuilder.Entity<log_ApplicationFormLog>().HasOptional(e => e.AspNetUser).WithMany(e => e.log_ApplicationFormLog).HasForeignKey(e => e.UserGUID);
            modelBuilder.Entity<log_CaseLog>().HasRequired(e => e.tbl_Case).WithMany(e => e.log_CaseLog).HasForeignKey(e => e.CaseGUID);
            modelBuilder.Entity<log_CaseLog>().HasRequired(e => e.nom_CaseActionType).WithMany(e => e.log_CaseLog).HasForeignKey(e => e.ActionTypeGUID);
            modelBuilder.Entity<log_CaseLog>().HasOptional(e => e.AspNetUser).WithMany(e => e.log_CaseLog).HasForeignKey(e => e.UserId);
            modelBuilder.Entity<log_DBContextLog>().HasOptional(e => e.AspNetUser).WithMany(e => e.log_DBContextLog).HasForeignKey(e => e.UserID);
            modelBuilder.Entity<log_UserActivityLog>().HasRequired(e => e.nom_UserActivityType).WithMany(e => e.log_UserActivityLog).HasForeignKey(e => e.ActivityTypeGUID);
            modelBuilder.Entity<tbl_ApplicationForm>().HasRequired(e => e.nom_ApplicationFormStatus).WithMany(e => e.tbl_ApplicationForm).HasForeignKey(e => e.FormStatusGUID);
            modelBuilder.Entity<tbl_ApplicationForm>().HasRequired(e => e.nom_ApplicationFormType).WithMany(e => e.tbl_ApplicationForm).HasForeignKey(e => e.FormTypeGUID);
            modelBuilder.Entity<tbl_ApplicationForm>().HasRequired(e => e.AspNetUser).WithMany(e => e.tbl_ApplicationForm).HasForeignKey(e => e.ApplicantUserId);
            modelBuilder.Entity<tbl_ApplicationForm>().HasOptional(e => e.tbl_ApplicationForm2).WithMany(e => e.tbl_ApplicationForm1).HasForeignKey(e => e.CorrectiveToApplicationFormGUID);
            modelBuilder.Entity<tbl_ApplicationFormAttachment>().HasRequired(e => e.tbl_ApplicationForm).WithMany(e => e.tbl_ApplicationFormAttachment).HasForeignKey(e => e.ApplicationFormGUID);
            modelBuilder.Entity<tbl_ApplicationFormAttachment>().HasRequired(e => e.tbl_AttachedDocument).WithMany(e => e.tbl_ApplicationFormAttachment).HasForeignKey(e => e.AttachedDocumentGUID);
            modelBuilder.Entity<tbl_ApplicationFormPayment>().HasRequired(e => e.tbl_ApplicationForm).WithMany(e => e.tbl_ApplicationFormPayment).HasForeignKey(e => e.ApplicationFormGUID);
            modelBuilder.Entity<tbl_ApplicationFormRevision>().HasRequired(e => e.tbl_ApplicationForm).WithMany(e => e.tbl_ApplicationFormRevision).HasForeignKey(e => e.ApplicationFormRevisionGUID);
            modelBuilder.Entity<tbl_ApplicationFormRevision>().HasOptional(e => e.AspNetUser).WithMany(e => e.tbl_ApplicationFormRevision).HasForeignKey(e => e.UserId);
            modelBuilder.Entity<tbl_RequiredFormAttachmentType>().HasRequired(e => e.nom_ApplicationFormType).WithMany(e => e.tbl_RequiredFormAttachmentType).HasForeignKey(e => e.FormTypeGUID);
            modelBuilder.Entity<tbl_RequiredFormAttachmentType>().HasRequired(e => e.nom_AttachedDocumentType).WithMany(e => e.tbl_RequiredFormAttachmentType).HasForeignKey(e => e.AttachedDocumentTypeGUID);
            modelBuilder.Entity<tbl_AttachedDocument>().HasOptional(e => e.nom_AttachedDocumentType).WithMany(e => e.tbl_AttachedDocument).HasForeignKey(e => e.AttachedDocumentTypeGUID);
            modelBuilder.Entity<tbl_AttachedDocument>().HasOptional(e => e.AspNetUser).WithMany(e => e.tbl_AttachedDocument).HasForeignKey(e => e.AttachedByUserId);
            modelBuilder.Entity<tbl_CaseEventAttachement>().HasRequired(e => e.tbl_CaseEvent).WithMany(e => e.tbl_CaseEventAttachement).HasForeignKey(e => e.CaseEventGUID);
            modelBuilder.Entity<tbl_CaseEventAttachement>().HasRequired(e => e.tbl_AttachedDocument).WithMany(e => e.tbl_CaseEventAttachement).HasForeignKey(e => e.AttachedDocumentGUID);
            modelBuilder.Entity<tbl_MenuDefinitionAttachment>().HasRequired(e => e.tbl_MenuDefinition).WithMany(e => e.tbl_MenuDefinitionAttachment).HasForeignKey(e => e.MenuDefinitionGUID);
            modelBuilder.Entity<tbl_MenuDefinitionAttachment>().HasRequired(e => e.tbl_AttachedDocument).WithMany(e => e.tbl_MenuDefinitionAttachment).HasForeignKey(e => e.AttachedDocumentGUID);
            modelBuilder.Entity<tbl_TemplateAttachement>().HasRequired(e => e.tbl_AttachedDocument).WithMany(e => e.tbl_TemplateAttachement).HasForeignKey(e => e.AttachedDocumentGUID);
            modelBuilder.Entity<tbl_ContentManagementServicesAttachment>().HasRequired(e => e.tbl_ContentManagementServices).WithMany(e => e.tbl_ContentManagementServicesAttachment).HasForeignKey(e => e.ServiceGUID);
            modelBuilder.Entity<tbl_ContentManagementServicesAttachment>().HasRequired(e => e.tbl_AttachedDocument).WithMany(e => e.tbl_ContentManagementServicesAttachment).HasForeignKey(e => e.AttachedDocumentGUID);
            modelBuilder.Entity<tbl_ContentManagementServicesRevision>().HasRequired(e => e.tbl_ContentManagementServices).WithMany(e => e.tbl_ContentManagementServicesRevision).HasForeignKey(e => e.ContentManagementServicesGUID);
            modelBuilder.Entity<tbl_InformationAttachment>().HasRequired(e => e.tbl_Information).WithMany(e => e.tbl_InformationAttachment).HasForeignKey(e => e.InformationGUID);
            modelBuilder.Entity<tbl_InformationAttachment>().HasRequired(e => e.tbl_AttachedDocument).WithMany(e => e.tbl_InformationAttachment).HasForeignKey(e => e.AttachedDocumentGUID);
            modelBuilder.Entity<tbl_Information>().HasRequired(e => e.nom_Section).WithMany(e => e.tbl_Information).HasForeignKey(e => e.SectionGUID);
            modelBuilder.Entity<tbl_Case>().HasRequired(e => e.nom_CaseStatus).WithMany(e => e.tbl_Case).HasForeignKey(e => e.StatusGUID);
            modelBuilder.Entity<tbl_Case>().HasRequired(e => e.AspNetUser).WithMany(e => e.tbl_Case).HasForeignKey(e => e.ApplicantUserId);
            modelBuilder.Entity<tbl_Case>().HasOptional(e => e.AspNetUser1).WithMany(e => e.tbl_Case1).HasForeignKey(e => e.RespondingPartyUserId);
            modelBuilder.Entity<tbl_CaseEvent>().HasRequired(e => e.tbl_Case).WithMany(e => e.tbl_CaseEvent).HasForeignKey(e => e.CaseGUID);
            modelBuilder.Entity<tbl_CaseEvent>().HasRequired(e => e.nom_CaseEventType).WithMany(e => e.tbl_CaseEvent).HasForeignKey(e => e.TypeGUID);
            modelBuilder.Entity<tbl_CaseEvent>().HasRequired(e => e.nom_CaseEventStatus).WithMany(e => e.tbl_CaseEvent).HasForeignKey(e => e.CaseEventStatusGUID);
            modelBuilder.Entity<tbl_CaseEventParticipant>().HasRequired(e => e.tbl_CaseEvent).WithMany(e => e.tbl_CaseEventParticipant).HasForeignKey(e => e.CaseEventGUID);
            modelBuilder.Entity<tbl_CaseEventParticipant>().HasOptional(e => e.tbl_CaseThirdPerson).WithMany(e => e.tbl_CaseEventParticipant).HasForeignKey(e => e.CaseThirdPersonGUID);
            modelBuilder.Entity<tbl_CaseEventParticipant>().HasOptional(e => e.AspNetUser).WithMany(e => e.tbl_CaseEventParticipant).HasForeignKey(e => e.UserId);
            modelBuilder.Entity<tbl_CaseMediator>().HasRequired(e => e.tbl_Mediator).WithMany(e => e.tbl_CaseMediator).HasForeignKey(e => e.MediatorGUID);
            modelBuilder.Entity<tbl_CaseMediator>().HasRequired(e => e.tbl_Case).WithMany(e => e.tbl_CaseMediator).HasForeignKey(e => e.CaseGUID);
            modelBuilder.Entity<tbl_CaseThirdPerson>().HasRequired(e => e.tbl_Case).WithMany(e => e.tbl_CaseThirdPerson).HasForeignKey(e => e.CaseGUID);
            modelBuilder.Entity<tbl_CaseThirdPerson>().HasOptional(e => e.AspNetUser).WithMany(e => e.tbl_CaseThirdPerson).HasForeignKey(e => e.RepresentingUserId);
            modelBuilder.Entity<tbl_MediatorRevision>().HasRequired(e => e.tbl_Mediator).WithMany(e => e.tbl_MediatorRevision).HasForeignKey(e => e.MediatorGUID);
            modelBuilder.Entity<tbl_MediatorRevision>().HasRequired(e => e.nom_MediatorStatus).WithMany(e => e.tbl_MediatorRevision).HasForeignKey(e => e.StatusGUID);
            modelBuilder.Entity<tbl_MediatorRevision>().HasRequired(e => e.tbl_Person).WithMany(e => e.tbl_MediatorRevision).HasForeignKey(e => e.PersonGUID);
            modelBuilder.Entity<tbl_MediatorRevision>().HasRequired(e => e.tbl_Address).WithMany(e => e.tbl_MediatorRevision).HasForeignKey(e => e.PermanentAddressGUID);
            modelBuilder.Entity<tbl_MediatorRevision>().HasOptional(e => e.tbl_Address1).WithMany(e => e.tbl_MediatorRevision1).HasForeignKey(e => e.CurrentAddressGUID);
            modelBuilder.Entity<tbl_MediatorRevision>().HasOptional(e => e.tbl_Address2).WithMany(e => e.tbl_MediatorRevision2).HasForeignKey(e => e.MailingAddressGUID);
            modelBuilder.Entity<tbl_MediatorRevision>().HasOptional(e => e.tbl_Contact).WithMany(e => e.tbl_MediatorRevision).HasForeignKey(e => e.ContactGUID);
            modelBuilder.Entity<tbl_MediatorRevision>().HasOptional(e => e.tbl_TrainingOrganization).WithMany(e => e.tbl_MediatorRevision).HasForeignKey(e => e.TrainingOrganizationGUID);
            modelBuilder.Entity<tbl_MediatorRevision>().HasOptional(e => e.tbl_ApplicationForm).WithMany(e => e.tbl_MediatorRevision).HasForeignKey(e => e.BasedOnFormGUID);
            modelBuilder.Entity<tbl_MediatorCitizenship>().HasRequired(e => e.tbl_MediatorRevision).WithMany(e => e.tbl_MediatorCitizenship).HasForeignKey(e => e.MediatorRevisionGUID);
            modelBuilder.Entity<tbl_MediatorForeignLanguage>().HasRequired(e => e.tbl_MediatorRevision).WithMany(e => e.tbl_MediatorForeignLanguage).HasForeignKey(e => e.MediatorRevisionGUID);
            modelBuilder.Entity<tbl_MediatorOrganizationMembership>().HasRequired(e => e.tbl_MediatorRevision).WithMany(e => e.tbl_MediatorOrganizationMembership).HasForeignKey(e => e.MediatorRevisionGUID);
            modelBuilder.Entity<tbl_MediatorProfession>().HasRequired(e => e.tbl_MediatorRevision).WithMany(e => e.tbl_MediatorProfession).HasForeignKey(e => e.MediatorRevisionGUID);
            modelBuilder.Entity<tbl_MediatorQualification>().HasRequired(e => e.tbl_MediatorRevision).WithMany(e => e.tbl_MediatorQualification).HasForeignKey(e => e.MediatorRevisionGUID);
            modelBuilder.Entity<tbl_MediatorSpecialization>().HasRequired(e => e.tbl_MediatorRevision).WithMany(e => e.tbl_MediatorSpecialization).HasForeignKey(e => e.MediatorRevisionGUID);
            modelBuilder.Entity<tbl_MediatorEducation>().HasRequired(e => e.tbl_MediatorRevision).WithMany(e => e.tbl_MediatorEducation).HasForeignKey(e => e.MediatorRevisionGUID);
            modelBuilder.Entity<tbl_MediatorCitizenship>().HasRequired(e => e.nom_Citizenship).WithMany(e => e.tbl_MediatorCitizenship).HasForeignKey(e => e.CitizenshipGUID);
            modelBuilder.Entity<tbl_MediatorForeignLanguage>().HasRequired(e => e.nom_ForeignLanguage).WithMany(e => e.tbl_MediatorForeignLanguage).HasForeignKey(e => e.ForeignLanuageGUID);
            modelBuilder.Entity<tbl_MediatorProfession>().HasRequired(e => e.nom_Profession).WithMany(e => e.tbl_MediatorProfession).HasForeignKey(e => e.ProfessionGUID);
            modelBuilder.Entity<tbl_MediatorSpecialization>().HasRequired(e => e.nom_Specialization).WithMany(e => e.tbl_MediatorSpecialization).HasForeignKey(e => e.SpecializationGUID);
            modelBuilder.Entity<tbl_MediatorEducation>().HasRequired(e => e.nom_EducationDegree).WithMany(e => e.tbl_MediatorEducation).HasForeignKey(e => e.EducationDegreeGUID);
            modelBuilder.Entity<tbl_MediatorEducation>().HasRequired(e => e.nom_EducationField).WithMany(e => e.tbl_MediatorEducation).HasForeignKey(e => e.EducationFieldGUID);
            modelBuilder.Entity<tbl_MediatorEducation>().HasRequired(e => e.nom_ProfessionalDirection).WithMany(e => e.tbl_MediatorEducation).HasForeignKey(e => e.ProfessionalDirectionGUID);
            modelBuilder.Entity<tbl_TrainingOrganizationRevision>().HasRequired(e => e.tbl_TrainingOrganization).WithMany(e => e.tbl_TrainingOrganizationRevision).HasForeignKey(e => e.TrainingOrganizationGUID);
            modelBuilder.Entity<tbl_TrainingOrganizationRevision>().HasOptional(e => e.nom_TrainingOrganizationStatus).WithMany(e => e.tbl_TrainingOrganizationRevision).HasForeignKey(e => e.StatusGUID);
            modelBuilder.Entity<tbl_TrainingOrganizationRevision>().HasOptional(e => e.tbl_Address).WithMany(e => e.tbl_TrainingOrganizationRevision).HasForeignKey(e => e.RegistrationAddressGUID);
            modelBuilder.Entity<tbl_TrainingOrganizationRevision>().HasOptional(e => e.tbl_Address1).WithMany(e => e.tbl_TrainingOrganizationRevision1).HasForeignKey(e => e.MailingAddressGUID);
            modelBuilder.Entity<tbl_TrainingOrganizationRevision>().HasOptional(e => e.tbl_Contact).WithMany(e => e.tbl_TrainingOrganizationRevision).HasForeignKey(e => e.ContactGUID);
            modelBuilder.Entity<tbl_TrainingOrganizationRevision>().HasOptional(e => e.tbl_ApplicationForm).WithMany(e => e.tbl_TrainingOrganizationRevision).HasForeignKey(e => e.BasedOnFormGUID);
            modelBuilder.Entity<tbl_TrainingOrganizationRepresentative>().HasRequired(e => e.tbl_TrainingOrganizationRevision).WithMany(e => e.tbl_TrainingOrganizationRepresentative).HasForeignKey(e => e.TrainingOrganizationRevisionGUID);
            modelBuilder.Entity<tbl_TrainingOrganizationRepresentative>().HasRequired(e => e.tbl_Person).WithMany(e => e.tbl_TrainingOrganizationRepresentative).HasForeignKey(e => e.PersonGUID);
            modelBuilder.Entity<tbl_Address>().HasOptional(e => e.nom_Country).WithMany(e => e.tbl_Address).HasForeignKey(e => e.CountryGUID);
            modelBuilder.Entity<tbl_Address>().HasOptional(e => e.nom_District).WithMany(e => e.tbl_Address).HasForeignKey(e => e.DistrictGUID);
            modelBuilder.Entity<tbl_Address>().HasOptional(e => e.nom_Municipality).WithMany(e => e.tbl_Address).HasForeignKey(e => e.MunicipalityGUID);
            modelBuilder.Entity<tbl_Address>().HasOptional(e => e.nom_Settlement).WithMany(e => e.tbl_Address).HasForeignKey(e => e.SettlementGUID);
            modelBuilder.Entity<nom_Nuts1>().HasRequired(e => e.nom_Country).WithMany(e => e.nom_Nuts1).HasForeignKey(e => e.CounrtyGUID);
            modelBuilder.Entity<nom_Nuts2>().HasRequired(e => e.nom_Nuts1).WithMany(e => e.nom_Nuts2).HasForeignKey(e => e.Nuts1GUID);
            modelBuilder.Entity<nom_District>().HasRequired(e => e.nom_Nuts2).WithMany(e => e.nom_District).HasForeignKey(e => e.Nuts2GUID);
            modelBuilder.Entity<nom_Municipality>().HasRequired(e => e.nom_District).WithMany(e => e.nom_Municipality).HasForeignKey(e => e.DistrictGUID);
            modelBuilder.Entity<nom_Settlement>().HasRequired(e => e.nom_Municipality).WithMany(e => e.nom_Settlement).HasForeignKey(e => e.MunicipalityGUID);
            modelBuilder.Entity<nom_ProfessionalDirection>().HasRequired(e => e.nom_EducationField).WithMany(e => e.nom_ProfessionalDirection).HasForeignKey(e => e.EducationFieldGUID);
            modelBuilder.Entity<tbl_MenuDefinitionToRole>().HasRequired(e => e.tbl_MenuDefinition).WithMany(e => e.tbl_MenuDefinitionToRole).HasForeignKey(e => e.DefinitionID);
            modelBuilder.Entity<tbl_MenuDefinitionToRole>().HasRequired(e => e.AspNetRole).WithMany(e => e.tbl_MenuDefinitionToRole).HasForeignKey(e => e.RoleId);
            modelBuilder.Entity<tbl_MenuDefinitionToUser>().HasRequired(e => e.tbl_MenuDefinition).WithMany(e => e.tbl_MenuDefinitionToUser).HasForeignKey(e => e.DefinitionID);
            modelBuilder.Entity<tbl_MenuDefinitionToUser>().HasRequired(e => e.AspNetUser).WithMany(e => e.tbl_MenuDefinitionToUser).HasForeignKey(e => e.UserId);
            modelBuilder.Entity<tbl_UserAction2AspNetRoles>().HasRequired(e => e.tbl_UserAction).WithMany(e => e.tbl_UserAction2AspNetRoles).HasForeignKey(e => e.UserActionGUID);
            modelBuilder.Entity<tbl_UserAction2AspNetRoles>().HasRequired(e => e.AspNetRole).WithMany(e => e.tbl_UserAction2AspNetRoles).HasForeignKey(e => e.AspNetRolesGUID);
            modelBuilder.Entity<tbl_ReportDefinition>().HasRequired(e => e.tbl_ReportCategory).WithMany(e => e.tbl_ReportDefinition).HasForeignKey(e => e.ReportCategoryID);
            modelBuilder.Entity<tbl_ReportToUser>().HasRequired(e => e.tbl_ReportDefinition).WithMany(e => e.tbl_ReportToUser).HasForeignKey(e => e.ReportDefinitionID);
            modelBuilder.Entity<tbl_ReportToUser>().HasRequired(e => e.AspNetUser).WithMany(e => e.tbl_ReportToUser).HasForeignKey(e => e.UserID);
            modelBuilder.Entity<tbl_ReportDefinitionToReportFilterId>().HasRequired(e => e.tbl_ReportFilters).WithMany(e => e.tbl_ReportDefinitionToReportFilterId).HasForeignKey(e => e.ReportFilterID);
        }
    }
}
