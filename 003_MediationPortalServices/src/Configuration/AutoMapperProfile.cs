using AutoMapper;
using MediationPortal.RegisterData;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.ContentManagement;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.MediationCaseEventModels;
using MediationPortal.Services.Models.MediationCaseModels;
using MediationPortal.Services.Models.MediatorModels;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using System;
using System.Linq;

namespace MediationPortal.Services.Configuration
{
    /// <summary>
    /// This profile holds every mapping between register entities and portal models. Display names
    /// always use the bg-BG translation. Editability flags are set in AfterMap, after the member
    /// mappings, so they can override the values copied by convention.
    /// </summary>
    public class AutoMapperProfile : Profile
    {
        public AutoMapperProfile()
        {
            // Editability for organizations depends on the application log. Listing
            // representatives follows the organization-representative link to each person.
            CreateMap<tbl_TrainingOrganizationRevision, TrainingOrganizationInfoModel>()
               .ForMember(x => x.StatusName, op => op.MapFrom(src => src.ApplicationFormStatuse.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
               .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_TrainingOrganization.DateCreated))
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.RegistrationNumber))
               .ForMember(x => x.Contact, op => op.MapFrom(src => src.tbl_Contact))
               .ForMember(x => x.EIK, op => op.MapFrom(src => src.nom_Organization.EIK))
               .ForMember(x => x.Representatives, op => op.MapFrom(src => src.tbl_OrganizationRepresentative.Select(z => z.tbl_Person)))
               .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => src.tbl_TrainingOrganization.MinisterOrder))
               .AfterMap((src, dest) =>
               {
                   // This locks the record if InitialSaved appears anywhere in the log, not only
                   // as the latest status. A form that later moved on to another status stays
                   // locked.
                   if (src.ApplicationForm.tbl_ApplicationFormLog.Any(l => l.ApplicationFormStatus.Code == "ApplicationForm_InitialSaved"))
                       dest.CanBeModified = false;
               });
               

            CreateMap<tbl_TrainingOrganizationRevision, TrainingOrganizationInfoModelView>()
               .ForMember(x => x.StatusName, op => op.MapFrom(src => src.ApplicationFormStatuse.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
               .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_TrainingOrganization.DateCreated))
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.RegistrationNumber))
               .ForMember(x => x.Contact, op => op.MapFrom(src => src.tbl_Contact))
               .ForMember(x => x.EIK, op => op.MapFrom(src => src.nom_Organization.EIK))
               .ForMember(x => x.CourtRegistration, op => op.MapFrom(src => src.nom_CityCourt.Translations.FirstOrDefault(t => t.Culture == "bg-BG").Value))
               .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => src.tbl_TrainingOrganization.MinisterOrder))
               .AfterMap((src, dest) =>
               {
                   // Same rule as the info model: any InitialSaved entry in the whole log locks
                   // the view.
                   if (src.ApplicationForm.tbl_ApplicationFormLog.Any(l => l.ApplicationFormStatus.Code == "ApplicationForm_InitialSaved"))
                       dest.CanBeModified = false;
               });

            CreateMap<tbl_TrainingOrganizationRevision, TrainingOrganizationExportModel>()
               .ForMember(x => x.Contact, op => op.MapFrom(src => src.tbl_Contact))
               .ForMember(x => x.EIK, op => op.MapFrom(src => src.nom_Organization.EIK))
               .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => src.tbl_TrainingOrganization.MinisterOrder))
               .AfterMap((src, dest) =>
               {
                   // The export model uses the same whole-log InitialSaved rule as the other
                   // organization maps.
                   if (src.ApplicationForm.tbl_ApplicationFormLog.Any(l => l.ApplicationFormStatus.Code == "ApplicationForm_InitialSaved"))
                       dest.CanBeModified = false;
               });


            CreateMap<tbl_Address, FullAddressVM>()
               .ForMember(x => x.CountryName, op => op.MapFrom(src => src.nom_Country.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
               .ForMember(x => x.DistrictName, op => op.MapFrom(src => src.nom_District.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
               .ForMember(x => x.MunicipalityName, op => op.MapFrom(src => src.nom_Municipality.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
               .ForMember(x => x.SettlementName, op => op.MapFrom(src => src.nom_Settlement.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName));

            // The full name is joined with single spaces. An empty middle name yields two spaces
            // in a row, for example "Ivan  Petrov".
            CreateMap<tbl_AttachedDocument, AttachedDocumentInfo>()
               .ForMember(x => x.UserName, op => op.MapFrom(src => src.FirstName + " " + src.MiddleName + " " + src.LastName));


            // The applicant name is built from the form's Creator, not from the person record.
            // Missing parts leave doubled spaces.
            CreateMap<tbl_ApplicationForm, ApplicationFormIndexItem>()
               .ForMember(x => x.ApplicantName, op => op.MapFrom(src => src.Creator.FirstName + " " + src.Creator.MidleName + " " + src.Creator.LastName))
               .ForMember(x => x.FormTypeName, op => op.MapFrom(src => src.ApplicationFormType.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
               .ForMember(x => x.FormStatusName, op => op.MapFrom(src => src.ApplicationFormStatus.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
               .ForMember(x => x.DateRegistered, op => op.MapFrom(src => src.RegistrationDate))
               .AfterMap((src, dest) =>
               {
                   // This looks at every log entry of the form. One InitialSaved entry anywhere
                   // marks the index row as not modifiable.
                   if (src.tbl_ApplicationFormLog.Any(l => l.ApplicationFormStatus.Code == "ApplicationForm_InitialSaved"))
                       dest.CanBeModified = false;
               });

            CreateMap<tbl_Contact, Contact>();

            CreateMap<tbl_MediatorRevision, MediatorInfoModel>()
               .ForMember(x => x.FirstName, op => op.MapFrom(src => src.FirstName))
               .ForMember(x => x.MiddleName, op => op.MapFrom(src => src.MiddleName))
               .ForMember(x => x.LastName, op => op.MapFrom(src => src.LastName))
               .ForMember(x => x.StatusName, op => op.MapFrom(src => src.ApplicationFormStatus.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.RegistrationNumber))
               .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_Mediator.DateCreated))
               .ForMember(x => x.MediatorContacts, op => op.MapFrom(src => src.tbl_Person.tbl_PersonContacts.Select(z => z.tbl_Contact)))
               .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
               .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => src.tbl_Mediator.MinisterOrder))
               .AfterMap((src, dest) =>
               {
                   // The latest application status is taken from the log entry with the newest
                   // ActionTimestamp. If the log is empty, status is null, no case below matches,
                   // and CanBeModified keeps whatever value the model starts with.
                   var status = src.ApplicationForm.tbl_ApplicationFormLog.OrderByDescending(x => x.ActionTimestamp).FirstOrDefault()?.ApplicationFormStatus?.Code;

                   // Only the statuses listed here override CanBeModified. Any other status code
                   // leaves the model's own default in place.
                   switch (status)
                   {
                       case "ApplicationForm_InitialSaved":
                       case "ApplicationForm_SentToPO":
                       case "ApplicationForm_IndictedRefusal":
                       case "ApplicationForm_Filed":
                           dest.CanBeModified = false;
                           break;
                       // After a results refusal, the record stays editable only while the person
                       // has no history rows. Once any tbl_Person_History row exists, editing is
                       // locked.
                       case "ApplicationForm_ResultsRefusal":
                           dest.CanBeModified = !src.ApplicationForm.tbl_Person.tbl_Person_History.Any();
                           break;
                   }
               });

            CreateMap<tbl_MediatorRevision, MediatorInfoModelView>()
               .ForMember(x => x.FirstName, op => op.MapFrom(src => src.FirstName))
               .ForMember(x => x.LastName, op => op.MapFrom(src => src.LastName))
               .ForMember(x => x.StatusName, op => op.MapFrom(src => src.ApplicationFormStatus.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.RegistrationNumber))
               .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_Mediator.DateCreated))
               .ForMember(x => x.MediatorContacts, op => op.MapFrom(src => src.tbl_Person.tbl_PersonContacts.Select(z => z.tbl_Contact)))
               .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
               .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => src.tbl_Mediator.MinisterOrder))
               .AfterMap((src, dest) =>
               {
                   // The view is locked if the person has any history, or if any check row's
                   // BLResult is not exactly the literal text shown. If there are no check rows at
                   // all, this condition does not lock the view.
                   if (src.ApplicationForm.tbl_Person.tbl_Person_History.Any() 
                       || src.ApplicationForm.tbl_EISPPData.Any(d => d.BLResult != "Успешна проверка"))
                       dest.CanBeModified = false;
               });

            CreateMap<tbl_MediatorRevision, MediatorListInfoModel>()
              .ForMember(x => x.FirstName, op => op.MapFrom(src => src.FirstName))
              .ForMember(x => x.LastName, op => op.MapFrom(src => src.LastName))
              .ForMember(x => x.StatusName, op => op.MapFrom(src => src.ApplicationFormStatus.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.RegistrationNumber))
               .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_Mediator.DateCreated));

            CreateMap<tbl_MediatorRevision, MediatorListAdminInfoModel>()
            .ForMember(x => x.FirstName, op => op.MapFrom(src => src.FirstName))
            .ForMember(x => x.LastName, op => op.MapFrom(src => src.LastName))
            .ForMember(x => x.StatusName, op => op.MapFrom(src => src.ApplicationFormStatus.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
            .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.RegistrationNumber))
            .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_Mediator.DateCreated))
            .AfterMap((src, dest) =>
            {
                // The blacklist flag is true when the person has any blacklist row at all.
                dest.Blacklist = src.ApplicationForm.tbl_Person.tbl_BlackList.Any();
            });

            CreateMap<tbl_MediatorRevision, MediatorAdminModel>()
              .ForMember(x => x.PersonInfo, op => op.MapFrom(src => src.ApplicationForm.tbl_Person))
              .ForMember(x => x.ContactInfo, op => op.MapFrom(src => src.ApplicationForm.tbl_Person.tbl_PersonContacts.Select(z => z.tbl_Contact)))
              .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
              .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.RegistrationNumber))
              
              .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => src.tbl_Mediator.MinisterOrder))
              .AfterMap((src, dest) =>
                        {
                            dest.Blacklist = src.ApplicationForm.tbl_Person.tbl_BlackList.Any();
                        });

            CreateMap<AspNetUser, UserInfo>()
              .ForMember(x => x.RoleId, op => op.MapFrom(src => src.AspNetRoles.FirstOrDefault().Id));

            CreateMap<tbl_MediatorRevision, ModifyMediatorForm>()
              .ForMember(x => x.PersonInfo, op => op.MapFrom(src => src.ApplicationForm.tbl_Person))
              .ForMember(x => x.ContactInfo, op => op.MapFrom(src => src.ApplicationForm.tbl_Person.tbl_PersonContacts.Select(z => z.tbl_Contact)))
              .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
              .AfterMap((src, dest) =>
              {
                  // The status-to-HasChanges table here mirrors the one in MediatorInfoModel. Keep
                  // the two in step if either one changes.
                  var status = src.ApplicationForm.tbl_ApplicationFormLog.OrderByDescending(x => x.ActionTimestamp).FirstOrDefault()?.ApplicationFormStatus?.Code;

                  switch (status)
                  {
                      case "ApplicationForm_InitialSaved":
                      case "ApplicationForm_SentToPO":
                      case "ApplicationForm_IndictedRefusal":
                      case "ApplicationForm_Filed":
                          dest.HasChanges = false;
                          break;
                      case "ApplicationForm_ResultsRefusal":
                          dest.HasChanges = !src.ApplicationForm.tbl_Person.tbl_Person_History.Any();
                          break;
                  }
              });

            CreateMap<tbl_MediatorRevision, CancelMediatorForm>()
              .ForMember(x => x.PersonInfo, op => op.MapFrom(src => src.ApplicationForm.tbl_Person))
              .ForMember(x => x.ContactInfo, op => op.MapFrom(src => src.ApplicationForm.tbl_Person.tbl_PersonContacts.Select(z => z.tbl_Contact)))
              .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
              .AfterMap((src, dest) =>
              {
                  // This is the same status table as the modify form, applied to the cancel form.
                  var status = src.ApplicationForm.tbl_ApplicationFormLog.OrderByDescending(x => x.ActionTimestamp).FirstOrDefault()?.ApplicationFormStatus?.Code;

                  switch (status)
                  {
                      case "ApplicationForm_InitialSaved":
                      case "ApplicationForm_SentToPO":
                      case "ApplicationForm_IndictedRefusal":
                      case "ApplicationForm_Filed":
                          dest.HasChanges = false;
                          break;
                      case "ApplicationForm_ResultsRefusal":
                          dest.HasChanges = !src.ApplicationForm.tbl_Person.tbl_Person_History.Any();
                          break;
                  }
              });

          

            CreateMap<tbl_Person, Person>();

            CreateMap<tbl_Address, FullAddress>();

            CreateMap<tbl_MediatorEducation, MediatorEducation>();

            CreateMap<tbl_MediatorEducation, MediatorInfoEducation>().AfterMap((src, dest) =>
              {
                  // The translation is copied only when a bg-BG name exists. Otherwise
                  // ProfessionalDirectionName keeps whatever the default mapping put there.
                  if (src.ProfessionalDirection?.Translations?.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName != null)
                  {
                      dest.ProfessionalDirectionName = src.ProfessionalDirection?.Translations?.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName;
                  }
              });

            CreateMap<log_ApplicationFormLog, ApplicationFormLog>()
              .ForMember(x => x.ActionTypeName, op => op.MapFrom(src => src.nom_ApplicationFormActionType.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
              .ForMember(x => x.ActionTypeGUID, op => op.MapFrom(src => src.nom_ApplicationFormActionType.ActionTypeGUID))
              .ForMember(x => x.FormRevisionGUID, op => op.MapFrom(src => src.tbl_ApplicationForm.FormRevisionGUID))
              .ForMember(x => x.User, op => op.MapFrom(src => src.AspNetUser));

            CreateMap<log_CaseLog, CaseFormLog>()
              .ForMember(x => x.ActionTypeName, op => op.MapFrom(src => src.nom_CaseActionType.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
              .ForMember(x => x.User, op => op.MapFrom(src => src.AspNetUser));

            CreateMap<tbl_MediatorRevision, MediatorSelectVM>()
              .ForMember(x => x.FirstName, op => op.MapFrom(src => src.FirstName))
              .ForMember(x => x.MiddleName, op => op.MapFrom(src => src.MiddleName))
              .ForMember(x => x.LastName, op => op.MapFrom(src => src.LastName))
              .ForMember(x => x.EGN, op => op.MapFrom(src => src.EGN))
              .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.RegistrationNumber));

            CreateMap<nom_AttachedDocumentType, AttachedDocumentType>()
              .ForMember(x => x.AttachedDocumentTypeGUID, op => op.MapFrom(src => src.AttachedDocumentTypeGUID))
              .ForMember(x => x.AttachmentTypeName, op => op.MapFrom(src => src.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
              .ForMember(x => x.Mandatory, op => op.MapFrom(src => src.Mandatory));


            CreateMap<tbl_TrainingOrganizationRevision, OrganizationSelectVM>()
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.RegistrationNumber))
               .ForMember(x => x.EIK, op => op.MapFrom(src => src.nom_Organization.EIK));

            CreateMap<tbl_TrainingOrganizationRevision, ModifyOrganizationForm>()
               .ForMember(x => x.OrganizationName, op => op.MapFrom(src => src.nom_Organization.Name))
               .ForMember(x => x.OrganizationEIK, op => op.MapFrom(src => src.nom_Organization.EIK))
               .ForMember(x => x.OrganizationContact, op => op.MapFrom(src => src.tbl_Contact))
               .ForMember(x => x.OrganizationRepresentatives, op => op.MapFrom(src => src.tbl_OrganizationRepresentative.Select(z => z.tbl_Person)))
               .AfterMap((src, dest) =>
               {

                    // For organizations, only ResultsRefusal sets HasChanges, and only to true.
                    // Every other status, or an empty log, leaves the form's default value.
                    var status =
                        src.ApplicationForm.tbl_ApplicationFormLog.OrderByDescending(x => x.ActionTimestamp).FirstOrDefault()?.ApplicationFormStatus?.Code;
                    switch (status)
                    {
                      case "ApplicationForm_ResultsRefusal":
                          dest.HasChanges = true;
                          break;
                    }

                });

            CreateMap<tbl_TrainingOrganizationRevision, CancelOrganizationForm>()
               .ForMember(x => x.OrganizationName, op => op.MapFrom(src => src.nom_Organization.Name))
               .ForMember(x => x.OrganizationEIK, op => op.MapFrom(src => src.nom_Organization.EIK))
               .ForMember(x => x.OrganizationContact, op => op.MapFrom(src => src.tbl_Contact))
               .ForMember(x => x.OrganizationRepresentatives, op => op.MapFrom(src => src.tbl_OrganizationRepresentative.Select(z => z.tbl_Person)))
               .AfterMap((src, dest) =>
               {

                   // This is the same rule as ModifyOrganizationForm. Change the two together.
                   var status =
                       src.ApplicationForm.tbl_ApplicationFormLog.OrderByDescending(x => x.ActionTimestamp).FirstOrDefault()?.ApplicationFormStatus?.Code;
                   switch (status)
                   {
                     case "ApplicationForm_ResultsRefusal":
                          dest.HasChanges = true;
                          break;
                   }

               });

            CreateMap<tbl_CaseMediator, CaseMediator>();

            CreateMap<tbl_Case, MediationCaseFormVM>()
              .ForMember(x => x.CaseStatusName, op => op.MapFrom(src => src.ApplicationFormStatus.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
              .AfterMap((src, dest) =>
              {
                  // A case counts as modifiable only once it has at least one event. A case with
                  // no events is reported as not modifiable.
                  dest.CanBeModified = src.tbl_CaseEvent.Any();
              });

            CreateMap<tbl_CaseEvent, CaseEventViewModel>()
              .ForMember(x => x.Documents, op => op.MapFrom(src => src.tbl_AttachedDocument))
              .ForMember(x => x.CaseEventStatusName, op => op.MapFrom(src => src.CaseEventStatuse.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
              .ForMember(x => x.CaseParticipants, op => op.MapFrom(src => src.tbl_CaseEventParticipant.ToList()))
              .ForMember(x => x.TypeGUID, op => op.MapFrom(src => src.nom_CaseEventType.CaseEventTypeGUID))
              .ForMember(x => x.CaseEventName, op => op.MapFrom(src => src.nom_CaseEventType.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
              .ForMember(x => x.ConfirmedParticipants, op => op.MapFrom(src => src.tbl_CaseEventParticipant.Where(z => z.Accepted == "+").Count()))
              .ForMember(x => x.TotalParticipants, op => op.MapFrom(src => src.tbl_CaseEventParticipant.Count()));

            CreateMap<tbl_CaseEvent, CaseEventFormModel>()
              .ForMember(x => x.CaseParticipants, op => op.MapFrom(src => src.tbl_CaseEventParticipant.Select(z => z.ParticipantPIN).ToList()))
              .ForMember(x => x.CaseThirdPerson, op => op.MapFrom(src => src.tbl_CaseEventDetail.ToList()));

            CreateMap<tbl_MenuDefinition, MenuDefinition>();

            CreateMap<tbl_MenuDefinition, MenuPublicDefinition>();

            CreateMap<tbl_CaseEventParticipant, CaseEventParticipantViewModel>()
              .ForMember(x => x.AccessToken, op => op.MapFrom(src => src.tbl_Case.tbl_Case_Access_Metadata.FirstOrDefault().AccessToken));

            CreateMap<nom_ProfessionalDirection, ProfessionalDirectionModel>();

            CreateMap<tbl_ContentManagementServicesRevision, PrivacyDeclarationVM>();

            CreateMap<tbl_ContentManagementServicesRevision, PublicService>();

            CreateMap<tbl_ContentManagementServices, ServicesViewModel>()
              .ForMember(x => x.Files, op => op.MapFrom(src => src.tbl_ContentManagementService_Attachment.Select(z => z.tbl_Attachment.AttachmentGUID)));

            // The previous values come from the first history entry whose revision source code is
            // "MP". There is no ordering, and PreviousName, PreviousHTMLContent and Timestamp each
            // repeat the same lookup independently.
            CreateMap<tbl_ContentManagementServices, PrivacyDeclarationVM>().ForMember(x => x.PreviousName,
                op => op.MapFrom(src => src.tbl_ContentManagementServices_History.FirstOrDefault(z => z.tbl_ContentManagementServicesRevision.nom_InformationSource.Code == "MP").tbl_ContentManagementServicesRevision.DisplayName))
              .ForMember(x => x.PreviousHTMLContent, op => op.MapFrom(src => src.tbl_ContentManagementServices_History.FirstOrDefault(z => z.tbl_ContentManagementServicesRevision.nom_InformationSource.Code == "MP").tbl_ContentManagementServicesRevision.HTMLContent))
              .ForMember(x => x.Timestamp, op => op.MapFrom(src => src.tbl_ContentManagementServices_History.FirstOrDefault(z => z.tbl_ContentManagementServicesRevision.nom_InformationSource.Code == "MP").tbl_ContentManagementServicesRevision.Timestamp));

            CreateMap<nom_Section, Section>();

            CreateMap<tbl_Information, PublicInformationModel>();

            CreateMap<tbl_Information, PublicInformationListModel>();

            CreateMap<tbl_Information, InformationModel>()
              .ForMember(x => x.SectionName, op => op.MapFrom(src => src.nom_Section.Translations.FirstOrDefault(t => t.Culture == "bg-BG").DisplayName))
              .ForMember(x => x.Files, op => op.MapFrom(src => src.tbl_InformationAttachment.Select(z => z.tbl_Attachment.AttachmentGUID)));

            CreateMap<tbl_MediatorRevision, MediatorExportModel>()
              .ForMember(x => x.PersonInfo, op => op.MapFrom(src => src.ApplicationForm.tbl_Person))
              .ForMember(x => x.ContactInfo, op => op.MapFrom(src => src.ApplicationForm.tbl_Person.tbl_PersonContacts.Select(z => z.tbl_Contact)))
              .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
              .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.RegistrationNumber))
              .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_Mediator.DateCreated))
              .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => src.tbl_Mediator.MinisterOrder))
              .AfterMap((src, dest) =>
              {
                  var status = src.ApplicationForm.tbl_ApplicationFormLog.OrderByDescending(x => x.ActionTimestamp).FirstOrDefault();

                  // This branch applies only when the person has no history and at least one check
                  // row carries both success codes. Because history is empty here, the
                  // ResultsRefusal part of the expression below can never be true, so in practice
                  // only InitialSaved makes the record editable.
                  if (!src.ApplicationForm.tbl_Person.tbl_Person_History.Any() &&
                        src.ApplicationForm.tbl_EISPPData.Any(x => x.ESGRAOCheckStatus.Code == "CriminalDataCheck_ResultsSuccessfull" && x.BLCheckStatus.Code == "RoleCheck_ResultsSuccessfull"))
                  {
                      // Editable when the latest status is InitialSaved, or when it is
                      // ResultsRefusal and some history row differs from the integration data in
                      // all four fields at once. The conditions are joined by AND, so a row that
                      // differs only in LastName does not count. With no log entry, status is null
                      // and the result is false.
                      dest.CanBeModified = status != null && (status.ApplicationFormStatus.Code == "ApplicationForm_InitialSaved" || (status.ApplicationFormStatus.Code == "ApplicationForm_ResultsRefusal" && src.ApplicationForm.tbl_Person.tbl_Person_History.Any(x =>
                                                x.FirstName != src.ApplicationForm.tbl_Person_IntegrationData.FirstName &&
                                                x.MiddleName != src.ApplicationForm.tbl_Person_IntegrationData.MiddleName &&
                                                x.LastName != src.ApplicationForm.tbl_Person_IntegrationData.LastName &&
                                                x.EGN != src.ApplicationForm.tbl_Person_IntegrationData.EGN)));
                  }
                  else if(src.ApplicationForm.tbl_Person.tbl_Person_History.Any() && src.ApplicationForm.tbl_EISPPData.Any(x => x.ESGRAOCheckStatus.Code == "CriminalDataCheck_Success" && x.BLCheckStatus.Code == "RoleCheck_Success"))
                  {
                      // Only history rows that are not the latest data revision are compared.
                      // Again, all four identity fields must differ from the integration data.
                      dest.CanBeModified = status != null &&
                        status.ApplicationFormStatus.Code == "ApplicationForm_ResultsRefusal" &&
                        src.ApplicationForm.tbl_Person.tbl_Person_History.Any(x => !x.IsLatestDataRevision &&
                        x.FirstName != src.ApplicationForm.tbl_Person_IntegrationData.FirstName &&
                        x.MiddleName != src.ApplicationForm.tbl_Person_IntegrationData.MiddleName &&
                        x.LastName != src.ApplicationForm.tbl_Person_IntegrationData.LastName &&
                        x.EGN != src.ApplicationForm.tbl_Person_IntegrationData.EGN);
                  }
              });

            // This is the reverse direction: the form's Person is mapped back onto the database
            // entity.
            CreateMap<Person, tbl_Person>();

            // Id, ParentGUID and LastModificationUTC are ignored, so mapping onto an existing
            // entity does not overwrite its key, its place in the tree, or its modification time.
            CreateMap<Models.ContentManagement.MenuDefinition, tbl_MenuDefinition>()
              .ForMember(x => x.Id, op => op.Ignore())
              .ForMember(x => x.ParentGUID, op => op.Ignore())
              .ForMember(x => x.LastModificationUTC, op => op.Ignore());

            // The nomenclature models are mapped both ways, so that service-layer and data-layer
            // shapes can be converted in either direction.
            CreateMap<MediationPortal.Services.Models.NomenclatureModel, MediationPortal.RegisterData.Models.NomenclatureServiceModel>();
            CreateMap<MediationPortal.Services.Models.NomenclatureMetadataModel, MediationPortal.RegisterData.Models.NomenclatureMetadataServiceModel>();
            CreateMap<MediationPortal.RegisterData.Models.NomenclatureServiceModel, MediationPortal.Services.Models.NomenclatureModel>();
            CreateMap<MediationPortal.RegisterData.Models.NomenclatureMetadataServiceModel, MediationPortal.Services.Models.NomenclatureMetadataModel>();
        }
    }
}
