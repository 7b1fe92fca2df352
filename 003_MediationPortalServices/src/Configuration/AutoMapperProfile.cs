/*
 * Registers AutoMapper maps from register entities (mediator and training organization revisions,
 * application forms and their logs, cases, case events, content pages, nomenclatures) to service
 * models, plus a few maps back from models to entities. Display names come from related
 * nomenclature rows. A missing contact or address link is often replaced by an empty entity, so
 * the nested map gives an empty model rather than null. Values that are not columns come from
 * private static helpers that read the linked application form's log or XML, or walk the
 * mediator's other revisions. AfterMap callbacks run once member mapping is done, so AddressLine,
 * ListNames and ListGuids work on destinations that are already filled.
 */
using AutoMapper;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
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
    /// come from the Name of the related nomenclature row. Members with the same name are copied
    /// by convention.
    /// </summary>
    public class AutoMapperProfile : Profile
    {
        /// <summary>
        /// AutoMapper runs this constructor when the profile is added to a configuration, and each
        /// CreateMap registers one source and destination pair. The lambdas walk navigation
        /// properties, so the related rows must be reachable from the entity when a map is
        /// executed.
        /// </summary>
        public AutoMapperProfile()
        {
            // Listing representatives follows the organization-representative link to each person.
            CreateMap<tbl_TrainingOrganizationRevision, TrainingOrganizationInfoModel>()
               .ForMember(x => x.StatusName, op => op.MapFrom(src => src.nom_TrainingOrganizationStatus.Name))
               .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_TrainingOrganization.DateCreated))
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.tbl_TrainingOrganization.RegistrationNumber))
               .ForMember(x => x.Contact, op => op.MapFrom(src => src.tbl_Contact ?? new tbl_Contact()))
               .ForMember(x => x.EIK, op => op.MapFrom(src => src.tbl_TrainingOrganization.EIK))
               .ForMember(x => x.RegistrationAddress, op => op.MapFrom(src => src.tbl_Address ?? new tbl_Address()))
               .ForMember(x => x.MailingAddress, op => op.MapFrom(src => src.tbl_Address1 ?? new tbl_Address()))
               .ForMember(x => x.Representatives, op => op.MapFrom(src => src.tbl_TrainingOrganizationRepresentative.Select(z => z.tbl_Person)))
               .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => MinisterOrder(src.tbl_ApplicationForm, src.BasedOnFormGUID)))
               .ForMember(x => x.CourtRegistration, op => op.MapFrom(src => CourtRegistration(src.tbl_ApplicationForm)));

            // Same members as the TrainingOrganizationInfoModel map above, except that
            // Representatives is not mapped from the representative link. Any other member of the
            // view model is left to name convention.
            CreateMap<tbl_TrainingOrganizationRevision, TrainingOrganizationInfoModelView>()
               .ForMember(x => x.StatusName, op => op.MapFrom(src => src.nom_TrainingOrganizationStatus.Name))
               .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_TrainingOrganization.DateCreated))
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.tbl_TrainingOrganization.RegistrationNumber))
               .ForMember(x => x.Contact, op => op.MapFrom(src => src.tbl_Contact ?? new tbl_Contact()))
               .ForMember(x => x.EIK, op => op.MapFrom(src => src.tbl_TrainingOrganization.EIK))
               .ForMember(x => x.RegistrationAddress, op => op.MapFrom(src => src.tbl_Address ?? new tbl_Address()))
               .ForMember(x => x.MailingAddress, op => op.MapFrom(src => src.tbl_Address1 ?? new tbl_Address()))
               .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => MinisterOrder(src.tbl_ApplicationForm, src.BasedOnFormGUID)))
               .ForMember(x => x.CourtRegistration, op => op.MapFrom(src => CourtRegistration(src.tbl_ApplicationForm)));

            // The export also gives each address as one line.
            CreateMap<tbl_TrainingOrganizationRevision, TrainingOrganizationExportModel>()
               .ForMember(x => x.Contact, op => op.MapFrom(src => src.tbl_Contact ?? new tbl_Contact()))
               .ForMember(x => x.EIK, op => op.MapFrom(src => src.tbl_TrainingOrganization.EIK))
               .ForMember(x => x.RegistrationAddress, op => op.MapFrom(src => src.tbl_Address ?? new tbl_Address()))
               .ForMember(x => x.MailingAddress, op => op.MapFrom(src => src.tbl_Address1 ?? new tbl_Address()))
               .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => MinisterOrder(src.tbl_ApplicationForm, src.BasedOnFormGUID)))
               .ForMember(x => x.CourtRegistration, op => op.MapFrom(src => CourtRegistration(src.tbl_ApplicationForm)))
               .AfterMap((src, dest) =>
               {
                   // By this point RegistrationAddress already holds the FullAddressVM mapped from
                   // tbl_Address. The `?? new tbl_Address()` above makes it an empty model rather
                   // than null, so AddressLine gets an object even when the organization has no
                   // registration address.
                   dest.FullRegistrationAddress = AddressLine(dest.RegistrationAddress);
                   // The mailing address comes from tbl_Address1 and is flattened in the same way.
                   // An empty substituted address gives a line made only of the separator before
                   // the street part.
                   dest.FullMailingAddress = AddressLine(dest.MailingAddress);
               });


            // Nomenclature names replace the four location GUIDs. AddressLine later reads these
            // names from the mapped FullAddressVM.
            CreateMap<tbl_Address, FullAddressVM>()
               .ForMember(x => x.CountryName, op => op.MapFrom(src => src.nom_Country.Name))
               .ForMember(x => x.DistrictName, op => op.MapFrom(src => src.nom_District.Name))
               .ForMember(x => x.MunicipalityName, op => op.MapFrom(src => src.nom_Municipality.Name))
               .ForMember(x => x.SettlementName, op => op.MapFrom(src => src.nom_Settlement.Name));

            // The user name is that of the user who attached the document, joined with single
            // spaces. An empty middle name yields two spaces in a row, for example "Ivan  Petrov".
            CreateMap<tbl_AttachedDocument, AttachedDocumentInfo>()
               .ForMember(x => x.UserName, op => op.MapFrom(src => src.AspNetUser.FirstName + " " + src.AspNetUser.MiddleName + " " + src.AspNetUser.LastName));


            // The applicant name is built from the form's applicant user, not from the person record;
            // ApplicantNameApplication is the name the form itself gives. Missing parts leave doubled
            // spaces. A draft has no registration date.
            CreateMap<tbl_ApplicationForm, ApplicationFormIndexItem>()
               .ForMember(x => x.ApplicantName, op => op.MapFrom(src => src.AspNetUser.FirstName + " " + src.AspNetUser.MiddleName + " " + src.AspNetUser.LastName))
               .ForMember(x => x.ApplicantNameApplication, op => op.MapFrom(src => ApplicantNameApplication(src)))
               .ForMember(x => x.DateRegistered, op => op.MapFrom(src => src.log_ApplicationFormLog.Where(z => z.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.Register).Select(z => (DateTime?)z.Timestamp).Min()))
               .ForMember(x => x.FormTypeName, op => op.MapFrom(src => src.nom_ApplicationFormType.Name))
               .ForMember(x => x.FormStatusName, op => op.MapFrom(src => src.nom_ApplicationFormStatus.Name))
               .ForMember(x => x.Documents, op => op.Ignore());

            // Fields are copied by name. When the revision has no contact, the `?? new
            // tbl_Contact()` used above sends an empty row here, so the destination gets a Contact
            // whose fields are all null instead of a null Contact.
            CreateMap<tbl_Contact, Contact>();

            // Unlike CurrentAddress and MailingAddress, PermanentAddress gets no empty substitute,
            // so a revision without tbl_Address leaves it null. TrainingOrganization is the Name
            // of the active revision of the linked organization, or null when none is active.
            // ListNames then fills the list members with display names.
            CreateMap<tbl_MediatorRevision, MediatorInfoModel>()
               .ForMember(x => x.FirstName, op => op.MapFrom(src => src.tbl_Person.FirstName))
               .ForMember(x => x.MiddleName, op => op.MapFrom(src => src.tbl_Person.MiddleName))
               .ForMember(x => x.LastName, op => op.MapFrom(src => src.tbl_Person.LastName))
               .ForMember(x => x.StatusName, op => op.MapFrom(src => src.nom_MediatorStatus.Name))
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.tbl_Mediator.RegistrationNumber))
               .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_Mediator.DateCreated))
               .ForMember(x => x.MediatorContacts, op => op.MapFrom(src => src.tbl_Contact ?? new tbl_Contact()))
               .ForMember(x => x.PermanentAddress, op => op.MapFrom(src => src.tbl_Address))
               .ForMember(x => x.CurrentAddress, op => op.MapFrom(src => src.tbl_Address1 ?? new tbl_Address()))
               .ForMember(x => x.MailingAddress, op => op.MapFrom(src => src.tbl_Address2 ?? new tbl_Address()))
               .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => MinisterOrder(src.tbl_ApplicationForm, src.BasedOnFormGUID)))
               .ForMember(x => x.TrainingOrganization, op => op.MapFrom(src => src.tbl_TrainingOrganization.tbl_TrainingOrganizationRevision.Where(z => z.IsActive).Select(z => z.Name).FirstOrDefault()))
               .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
               .AfterMap((src, dest) => ListNames(src, dest));

            // Same as the MediatorInfoModel map except that MiddleName is not mapped explicitly.
            // It falls to convention, if the view model has that member.
            CreateMap<tbl_MediatorRevision, MediatorInfoModelView>()
               .ForMember(x => x.FirstName, op => op.MapFrom(src => src.tbl_Person.FirstName))
               .ForMember(x => x.LastName, op => op.MapFrom(src => src.tbl_Person.LastName))
               .ForMember(x => x.StatusName, op => op.MapFrom(src => src.nom_MediatorStatus.Name))
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.tbl_Mediator.RegistrationNumber))
               .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_Mediator.DateCreated))
               .ForMember(x => x.MediatorContacts, op => op.MapFrom(src => src.tbl_Contact ?? new tbl_Contact()))
               .ForMember(x => x.PermanentAddress, op => op.MapFrom(src => src.tbl_Address))
               .ForMember(x => x.CurrentAddress, op => op.MapFrom(src => src.tbl_Address1 ?? new tbl_Address()))
               .ForMember(x => x.MailingAddress, op => op.MapFrom(src => src.tbl_Address2 ?? new tbl_Address()))
               .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => MinisterOrder(src.tbl_ApplicationForm, src.BasedOnFormGUID)))
               .ForMember(x => x.TrainingOrganization, op => op.MapFrom(src => src.tbl_TrainingOrganization.tbl_TrainingOrganizationRevision.Where(z => z.IsActive).Select(z => z.Name).FirstOrDefault()))
               .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
               .AfterMap((src, dest) => ListNames(src, dest));

            // Slim list entry that maps only names, status, registration number and creation date
            // explicitly. Other members of the list model are left to convention.
            CreateMap<tbl_MediatorRevision, MediatorListInfoModel>()
              .ForMember(x => x.FirstName, op => op.MapFrom(src => src.tbl_Person.FirstName))
              .ForMember(x => x.LastName, op => op.MapFrom(src => src.tbl_Person.LastName))
              .ForMember(x => x.StatusName, op => op.MapFrom(src => src.nom_MediatorStatus.Name))
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.tbl_Mediator.RegistrationNumber))
               .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_Mediator.DateCreated));

            // Admin list entry: the fields of the public list plus the incoming number, which
            // IncomingNumber takes from the mediator's earliest revision.
            CreateMap<tbl_MediatorRevision, MediatorListAdminInfoModel>()
            .ForMember(x => x.FirstName, op => op.MapFrom(src => src.tbl_Person.FirstName))
            .ForMember(x => x.LastName, op => op.MapFrom(src => src.tbl_Person.LastName))
            .ForMember(x => x.StatusName, op => op.MapFrom(src => src.nom_MediatorStatus.Name))
            .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.tbl_Mediator.RegistrationNumber))
            .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_Mediator.DateCreated))
            .ForMember(x => x.IncomingNumber, op => op.MapFrom(src => IncomingNumber(src)));

            // ContactInfo has no empty substitute here, so a missing contact stays null while the
            // three addresses become empty models. ListGuids fills the list members with GUIDs
            // rather than names, which matches members edited by selection.
            CreateMap<tbl_MediatorRevision, MediatorAdminModel>()
              .ForMember(x => x.PersonInfo, op => op.MapFrom(src => src.tbl_Person))
              .ForMember(x => x.ContactInfo, op => op.MapFrom(src => src.tbl_Contact))
              .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
              .ForMember(x => x.PermanentAddress, op => op.MapFrom(src => src.tbl_Address ?? new tbl_Address()))
              .ForMember(x => x.CurrentAddress, op => op.MapFrom(src => src.tbl_Address1 ?? new tbl_Address()))
              .ForMember(x => x.MailingAddress, op => op.MapFrom(src => src.tbl_Address2 ?? new tbl_Address()))
              .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.tbl_Mediator.RegistrationNumber))
              .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => MinisterOrder(src.tbl_ApplicationForm, src.BasedOnFormGUID)))
              .ForMember(x => x.IncomingNumber, op => op.MapFrom(src => IncomingNumber(src)))
              .AfterMap((src, dest) => ListGuids(src, dest));

            // Only the first role in the user's role collection is kept. A user with several roles
            // shows just one, chosen by collection order.
            CreateMap<AspNetUser, UserInfo>()
              .ForMember(x => x.RoleId, op => op.MapFrom(src => src.AspNetRoles.FirstOrDefault().Id));

            // GUID and Documents are ignored, so they keep whatever the ModifyMediatorForm
            // constructor gives them; the revision's own Guid and attachments are not carried
            // over. The person, contact, addresses and educations of the current revision fill the
            // rest, and ListGuids sets the lists as GUIDs.
            CreateMap<tbl_MediatorRevision, ModifyMediatorForm>()
              .ForMember(x => x.GUID, op => op.Ignore())
              .ForMember(x => x.Documents, op => op.Ignore())
              .ForMember(x => x.PersonInfo, op => op.MapFrom(src => src.tbl_Person))
              .ForMember(x => x.ContactInfo, op => op.MapFrom(src => src.tbl_Contact))
              .ForMember(x => x.PermanentAddress, op => op.MapFrom(src => src.tbl_Address))
              .ForMember(x => x.CurrentAddress, op => op.MapFrom(src => src.tbl_Address1))
              .ForMember(x => x.MailingAddress, op => op.MapFrom(src => src.tbl_Address2))
              .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
              .AfterMap((src, dest) => ListGuids(src, dest));

            // Mirror of the ModifyMediatorForm map for the cancel form. It starts from the same
            // revision data, with GUID and Documents left at their defaults.
            CreateMap<tbl_MediatorRevision, CancelMediatorForm>()
              .ForMember(x => x.GUID, op => op.Ignore())
              .ForMember(x => x.Documents, op => op.Ignore())
              .ForMember(x => x.PersonInfo, op => op.MapFrom(src => src.tbl_Person))
              .ForMember(x => x.ContactInfo, op => op.MapFrom(src => src.tbl_Contact))
              .ForMember(x => x.PermanentAddress, op => op.MapFrom(src => src.tbl_Address))
              .ForMember(x => x.CurrentAddress, op => op.MapFrom(src => src.tbl_Address1))
              .ForMember(x => x.MailingAddress, op => op.MapFrom(src => src.tbl_Address2))
              .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
              .AfterMap((src, dest) => ListGuids(src, dest));

          

            // Person fields are copied by name. The map at the end of the constructor copies them
            // back the other way.
            CreateMap<tbl_Person, Person>();

            // Plain address copy by name, keeping GUIDs rather than names. FullAddressVM above is
            // the variant that carries display names.
            CreateMap<tbl_Address, FullAddress>();

            // Education rows are copied by name with their nomenclature GUIDs.
            // MediatorInfoEducation below is the variant that shows names.
            CreateMap<tbl_MediatorEducation, MediatorEducation>();

            // Each of the three nomenclature links is shown by its Name instead of its GUID.
            CreateMap<tbl_MediatorEducation, MediatorInfoEducation>()
              .ForMember(x => x.EducationDegree, op => op.MapFrom(src => src.nom_EducationDegree.Name))
              .ForMember(x => x.EducationField, op => op.MapFrom(src => src.nom_EducationField.Name))
              .ForMember(x => x.ProfessionalDirection, op => op.MapFrom(src => src.nom_ProfessionalDirection.Name));

            // The log row's ApplicationFormGUID is exposed as FormRevisionGUID. The acting user is
            // mapped from its AspNetUser row by whatever map matches the User member's type.
            CreateMap<log_ApplicationFormLog, ApplicationFormLog>()
              .ForMember(x => x.ActionTypeName, op => op.MapFrom(src => src.nom_ApplicationFormActionType.Name))
              .ForMember(x => x.FormRevisionGUID, op => op.MapFrom(src => src.ApplicationFormGUID))
              .ForMember(x => x.User, op => op.MapFrom(src => src.AspNetUser));

            // The action type is shown by name, and the user's id is exposed as UserGUID alongside
            // the mapped user row.
            CreateMap<log_CaseLog, CaseFormLog>()
              .ForMember(x => x.ActionTypeName, op => op.MapFrom(src => src.nom_CaseActionType.Name))
              .ForMember(x => x.UserGUID, op => op.MapFrom(src => src.UserId))
              .ForMember(x => x.User, op => op.MapFrom(src => src.AspNetUser));

            // Picker entry carrying the person's three names, EGN and the mediator's registration
            // number.
            CreateMap<tbl_MediatorRevision, MediatorSelectVM>()
              .ForMember(x => x.FirstName, op => op.MapFrom(src => src.tbl_Person.FirstName))
              .ForMember(x => x.MiddleName, op => op.MapFrom(src => src.tbl_Person.MiddleName))
              .ForMember(x => x.LastName, op => op.MapFrom(src => src.tbl_Person.LastName))
              .ForMember(x => x.EGN, op => op.MapFrom(src => src.tbl_Person.EGN))
              .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.tbl_Mediator.RegistrationNumber));

            // The nomenclature row's GUID and Name are renamed to the attachment-type members.
            CreateMap<nom_AttachedDocumentType, AttachedDocumentType>()
              .ForMember(x => x.AttachedDocumentTypeGUID, op => op.MapFrom(src => src.GUID))
              .ForMember(x => x.AttachmentTypeName, op => op.MapFrom(src => src.Name));


            // Picker entry for organizations; registration number and EIK come from the parent
            // organization row, not the revision.
            CreateMap<tbl_TrainingOrganizationRevision, OrganizationSelectVM>()
               .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.tbl_TrainingOrganization.RegistrationNumber))
               .ForMember(x => x.EIK, op => op.MapFrom(src => src.tbl_TrainingOrganization.EIK));

            // GUID and Documents stay at the form's defaults. Contact and both addresses get empty
            // substitutes when missing, and representatives are the person rows reached through
            // the representative join.
            CreateMap<tbl_TrainingOrganizationRevision, ModifyOrganizationForm>()
               .ForMember(x => x.GUID, op => op.Ignore())
               .ForMember(x => x.Documents, op => op.Ignore())
               .ForMember(x => x.OrganizationName, op => op.MapFrom(src => src.Name))
               .ForMember(x => x.OrganizationEIK, op => op.MapFrom(src => src.tbl_TrainingOrganization.EIK))
               .ForMember(x => x.OrganizationContact, op => op.MapFrom(src => src.tbl_Contact ?? new tbl_Contact()))
               .ForMember(x => x.RegistrationAddress, op => op.MapFrom(src => src.tbl_Address ?? new tbl_Address()))
               .ForMember(x => x.MailingAddress, op => op.MapFrom(src => src.tbl_Address1 ?? new tbl_Address()))
               .ForMember(x => x.CourtRegistration, op => op.MapFrom(src => CourtRegistration(src.tbl_ApplicationForm)))
               .ForMember(x => x.OrganizationRepresentatives, op => op.MapFrom(src => src.tbl_TrainingOrganizationRepresentative.Select(z => z.tbl_Person)));

            // Same member setup as the ModifyOrganizationForm map, used to prefill the cancel
            // form.
            CreateMap<tbl_TrainingOrganizationRevision, CancelOrganizationForm>()
               .ForMember(x => x.GUID, op => op.Ignore())
               .ForMember(x => x.Documents, op => op.Ignore())
               .ForMember(x => x.OrganizationName, op => op.MapFrom(src => src.Name))
               .ForMember(x => x.OrganizationEIK, op => op.MapFrom(src => src.tbl_TrainingOrganization.EIK))
               .ForMember(x => x.OrganizationContact, op => op.MapFrom(src => src.tbl_Contact ?? new tbl_Contact()))
               .ForMember(x => x.RegistrationAddress, op => op.MapFrom(src => src.tbl_Address ?? new tbl_Address()))
               .ForMember(x => x.MailingAddress, op => op.MapFrom(src => src.tbl_Address1 ?? new tbl_Address()))
               .ForMember(x => x.CourtRegistration, op => op.MapFrom(src => CourtRegistration(src.tbl_ApplicationForm)))
               .ForMember(x => x.OrganizationRepresentatives, op => op.MapFrom(src => src.tbl_TrainingOrganizationRepresentative.Select(z => z.tbl_Person)));

            // Join row between case and mediator, copied by name.
            CreateMap<tbl_CaseMediator, CaseMediator>();

            // The subject of the dispute is kept in the case's XML; the mediator is the primary one.
            CreateMap<tbl_Case, MediationCaseFormVM>()
              .ForMember(x => x.CaseStatusName, op => op.MapFrom(src => src.nom_CaseStatus.Name))
              .ForMember(x => x.SubjectDisputeGUID, op => op.MapFrom(src => new XMLHelper().DeserializeXML<MediationCaseForm>(src.FormXML).SubjectDisputeGUID))
              .ForMember(x => x.MediatorName, op => op.MapFrom(src => src.tbl_CaseMediator.Where(z => z.IsPrimary).SelectMany(z => z.tbl_Mediator.tbl_MediatorRevision).Where(z => z.IsActive).Select(z => z.tbl_Person.FirstName + " " + z.tbl_Person.MiddleName + " " + z.tbl_Person.LastName).FirstOrDefault()));

            // ConfirmedParticipants counts only rows whose IsParticipating is exactly true, so
            // null counts as not confirmed. For example, three participants marked true, false and
            // null give ConfirmedParticipants 1 and TotalParticipants 3.
            CreateMap<tbl_CaseEvent, CaseEventViewModel>()
              .ForMember(x => x.Documents, op => op.MapFrom(src => src.tbl_CaseEventAttachement.Select(z => z.tbl_AttachedDocument)))
              .ForMember(x => x.CaseEventStatusName, op => op.MapFrom(src => src.nom_CaseEventStatus.Name))
              .ForMember(x => x.CaseParticipants, op => op.MapFrom(src => src.tbl_CaseEventParticipant.ToList()))
              .ForMember(x => x.CaseEventName, op => op.MapFrom(src => src.nom_CaseEventType.Name))
              .ForMember(x => x.ConfirmedParticipants, op => op.MapFrom(src => src.tbl_CaseEventParticipant.Where(z => z.IsParticipating == true).Count()))
              .ForMember(x => x.TotalParticipants, op => op.MapFrom(src => src.tbl_CaseEventParticipant.Count()));

            // Participants are split by kind: rows with a UserId give the list of user ids, and
            // rows with a third person give that person row. A row with both would appear in both
            // lists.
            CreateMap<tbl_CaseEvent, CaseEventFormModel>()
              .ForMember(x => x.CaseGuid, op => op.MapFrom(src => src.CaseGUID))
              .ForMember(x => x.Documents, op => op.MapFrom(src => src.tbl_CaseEventAttachement.Select(z => z.tbl_AttachedDocument)))
              .ForMember(x => x.CaseParticipants, op => op.MapFrom(src => src.tbl_CaseEventParticipant.Where(z => z.UserId != null).Select(z => z.UserId).ToList()))
              .ForMember(x => x.CaseThirdPerson, op => op.MapFrom(src => src.tbl_CaseEventParticipant.Where(z => z.tbl_CaseThirdPerson != null).Select(z => z.tbl_CaseThirdPerson).ToList()));

            // Third-person rows are copied by name.
            CreateMap<tbl_CaseThirdPerson, CaseThirdPersonViewModel>();

            // Menu rows are copied by name for the admin model.
            CreateMap<tbl_MenuDefinition, MenuDefinition>();

            // Menu rows are copied by name for the public model.
            CreateMap<tbl_MenuDefinition, MenuPublicDefinition>();

            // UserId is stored as a string and turned into a Guid with Guid.Parse, which throws
            // FormatException on text that is not a GUID. A null string gives a null Guid.
            // AccessToken is null unless a third person is linked.
            CreateMap<tbl_CaseEventParticipant, CaseEventParticipantViewModel>()
              .ForMember(x => x.UserId, op => op.MapFrom(src => src.UserId == null ? (Guid?)null : Guid.Parse(src.UserId)))
              .ForMember(x => x.AccessToken, op => op.MapFrom(src => src.tbl_CaseThirdPerson != null ? (Guid?)src.tbl_CaseThirdPerson.AccessToken : null));

            // Copied by name.
            CreateMap<nom_ProfessionalDirection, ProfessionalDirectionModel>();

            // A stored revision of a content page, copied by name into the declaration model.
            CreateMap<tbl_ContentManagementServicesRevision, PrivacyDeclarationVM>();

            // Both the page and its revision map to PublicService by name, so either one can feed
            // the same public model.
            CreateMap<tbl_ContentManagementServicesRevision, PublicService>();
            CreateMap<tbl_ContentManagementServices, PublicService>();

            // Files holds only the GUIDs of the attached documents, not the documents themselves.
            CreateMap<tbl_ContentManagementServices, ServicesViewModel>()
              .ForMember(x => x.Files, op => op.MapFrom(src => src.tbl_ContentManagementServicesAttachment.Select(z => z.AttachedDocumentGUID)));

            // The declaration as it stands now: its current title and content.
            CreateMap<tbl_ContentManagementServices, PrivacyDeclarationVM>().ForMember(x => x.PreviousName, op => op.MapFrom(src => src.Name))
              .ForMember(x => x.PreviousHTMLContent, op => op.MapFrom(src => src.HTMLContent))
              .ForMember(x => x.Timestamp, op => op.MapFrom(src => src.LastModified));

            // Sections are copied by name.
            CreateMap<nom_Section, Section>();

            // Information rows are copied by name for the public detail model.
            CreateMap<tbl_Information, PublicInformationModel>();

            // Information rows are copied by name for the public list model.
            CreateMap<tbl_Information, PublicInformationListModel>();

            // Section is shown by name, and attachments as a list of document GUIDs.
            CreateMap<tbl_Information, InformationModel>()
              .ForMember(x => x.SectionName, op => op.MapFrom(src => src.nom_Section.Name))
              .ForMember(x => x.Files, op => op.MapFrom(src => src.tbl_InformationAttachment.Select(z => z.AttachedDocumentGUID)));

            // The three addresses get no empty substitutes here, so missing ones stay null. The
            // AfterMap therefore builds FullMailingAddress only when a mailing address was mapped,
            // and leaves it null otherwise.
            CreateMap<tbl_MediatorRevision, MediatorExportModel>()
              .ForMember(x => x.PersonInfo, op => op.MapFrom(src => src.tbl_Person))
              .ForMember(x => x.ContactInfo, op => op.MapFrom(src => src.tbl_Contact))
              .ForMember(x => x.Educations, op => op.MapFrom(src => src.tbl_MediatorEducation.ToList()))
              .ForMember(x => x.PermanentAddress, op => op.MapFrom(src => src.tbl_Address))
              .ForMember(x => x.CurrentAddress, op => op.MapFrom(src => src.tbl_Address1))
              .ForMember(x => x.MailingAddress, op => op.MapFrom(src => src.tbl_Address2))
              .ForMember(x => x.RegistrationNumber, op => op.MapFrom(src => src.tbl_Mediator.RegistrationNumber))
              .ForMember(x => x.DateCreated, op => op.MapFrom(src => src.tbl_Mediator.DateCreated))
              .ForMember(x => x.TrainingOrganization, op => op.MapFrom(src => src.tbl_TrainingOrganization.tbl_TrainingOrganizationRevision.Where(z => z.IsActive).Select(z => z.Name).FirstOrDefault()))
              .ForMember(x => x.MinisterOrder, op => op.MapFrom(src => MinisterOrder(src.tbl_ApplicationForm, src.BasedOnFormGUID)))
              .AfterMap((src, dest) =>
              {
                  // Fills the list members with display names, as the info models do.
                  ListNames(src, dest);
                  // With mailing parts country C, settlement S and street A, and no district or
                  // municipality, this yields "C, S, A".
                  dest.FullMailingAddress = dest.MailingAddress == null ? null : AddressLine(dest.MailingAddress);
              });

            // Reverse of the tbl_Person to Person map, for writing person data from a model back
            // to an entity.
            CreateMap<Person, tbl_Person>();

            // A new page keeps its Guid and its place in the tree, written in capitals as the
            // menu rows are, and is stamped with its creation time.
            CreateMap<Models.ContentManagement.MenuDefinition, tbl_MenuDefinition>()
              .ForMember(x => x.Id, op => op.MapFrom(src => src.Id.ToString().ToUpper()))
              .ForMember(x => x.ParentGUID, op => op.MapFrom(src => src.ParentGUID.ToUpper()))
              .ForMember(x => x.LastModificationUTC, op => op.MapFrom(src => DateTime.UtcNow));

            // These four maps go both ways between the services and register nomenclature models
            // and their metadata, so nomenclature data can pass between the two layers in either
            // direction.
            CreateMap<MediationPortal.Services.Models.NomenclatureModel, MediationPortal.RegisterData.Models.NomenclatureServiceModel>();
            CreateMap<MediationPortal.Services.Models.NomenclatureMetadataModel, MediationPortal.RegisterData.Models.NomenclatureMetadataServiceModel>();
            CreateMap<MediationPortal.RegisterData.Models.NomenclatureServiceModel, MediationPortal.Services.Models.NomenclatureModel>();
            CreateMap<MediationPortal.RegisterData.Models.NomenclatureMetadataServiceModel, MediationPortal.Services.Models.NomenclatureMetadataModel>();
        }

        /// <summary>
        /// The list fields of the mediator models, rebuilt from the revision's join rows: names for the
        /// models that show them, GUIDs for the ones that edit them.
        /// </summary>
        private static void ListNames(tbl_MediatorRevision src, dynamic dest)
        {
            // dest is dynamic, so each assignment is bound at run time. A destination type without
            // one of these members throws a RuntimeBinderException when the map runs. Names follow
            // the order of the join rows.
            dest.Citizenships = src.tbl_MediatorCitizenship.Select(x => x.nom_Citizenship.Name).ToList();
            dest.Professions = src.tbl_MediatorProfession.Select(x => x.nom_Profession.Name).ToList();
            dest.ForeignLanguages = src.tbl_MediatorForeignLanguage.Select(x => x.nom_ForeignLanguage.Name).ToList();
            dest.Specializations = src.tbl_MediatorSpecialization.Select(x => x.nom_Specialization.Name).ToList();
            // Qualifications are free text on the join row, with no nomenclature to look up.
            dest.AdditionalQualifications = src.tbl_MediatorQualification.Select(x => x.Qualification).ToList();
            // Membership names are also stored on the row itself.
            dest.OrganizationMemberships = src.tbl_MediatorOrganizationMembership.Select(x => x.Name).ToList();
        }

        /// <summary>
        /// The minister's order: the message of the minister's approval in the log of the form the
        /// revision is based on.
        /// </summary>
        private static string MinisterOrder(tbl_ApplicationForm form, Guid? basedOnFormGuid)
        {
            // Only log rows of the form the revision is based on are searched, and only
            // minister-approval actions count. If several match, the first in collection order is
            // used; with no form or no match, the result is null.
            return form == null ? null : form.log_ApplicationFormLog
                .Where(x => x.ApplicationFormGUID == basedOnFormGuid && x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval)
                .Select(x => x.Message).FirstOrDefault();
        }

        /// <summary>
        /// The court registration is no column of the revision: it is read from the XML of the form
        /// the revision is based on, with the form class of its type ("" without a form).
        /// </summary>
        private static string CourtRegistration(tbl_ApplicationForm form)
        {
            // Without a linked form the result is an empty string, while an unknown form type
            // below gives null. Callers therefore see two different results for "nothing".
            if (form == null)
            {
                return "";
            }
            // A new helper is created for each call; the XML is read with the form class that
            // matches the form type.
            var xml = new XMLHelper();
            // Registration form of an organization.
            if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
            {
                return xml.DeserializeXML<RegisterOrganizationForm>(form.FormXML).CourtRegistration;
            }
            // Modification form of an organization.
            if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
            {
                return xml.DeserializeXML<ModifyOrganizationForm>(form.FormXML).CourtRegistration;
            }
            // Removal form, read with CancelOrganizationForm.
            if (form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
            {
                return xml.DeserializeXML<CancelOrganizationForm>(form.FormXML).CourtRegistration;
            }
            // Any other form type, for example a mediator form, has no court registration here.
            return null;
        }

        /// <summary>
        /// The applicant as the form names it: the person of a mediator form, the organization of an
        /// organization form.
        /// </summary>
        private static string ApplicantNameApplication(tbl_ApplicationForm src)
        {
            // A form without XML has no applicant name, whatever its type.
            if (src.FormXML == null)
            {
                return null;
            }
            // person is set only by the three mediator branches; organization branches return the
            // organization name at once.
            var xml = new XMLHelper();
            Person person = null;
            if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
            {
                // Registration form of a mediator.
                person = xml.DeserializeXML<RegisterMediatorForm>(src.FormXML).PersonInfo;
            }
            else if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm)
            {
                // Modification form of a mediator.
                person = xml.DeserializeXML<ModifyMediatorForm>(src.FormXML).PersonInfo;
            }
            else if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm)
            {
                // Removal form, read with CancelMediatorForm.
                person = xml.DeserializeXML<CancelMediatorForm>(src.FormXML).PersonInfo;
            }
            else if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
            {
                // Registration form of an organization.
                return xml.DeserializeXML<RegisterOrganizationForm>(src.FormXML).OrganizationName;
            }
            else if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
            {
                // Modification form of an organization.
                return xml.DeserializeXML<ModifyOrganizationForm>(src.FormXML).OrganizationName;
            }
            else if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
            {
                // Removal form of an organization, read with CancelOrganizationForm.
                return xml.DeserializeXML<CancelOrganizationForm>(src.FormXML).OrganizationName;
            }
            // Reached for mediator forms and unknown types. An unknown type or a missing
            // PersonInfo gives null, and empty name parts leave doubled spaces as in the other
            // name joins.
            return person == null ? null : person.FirstName + " " + person.MiddleName + " " + person.LastName;
        }

        /// <summary>
        /// The incoming number of the registration form that the mediator's earliest revision is
        /// based on, which the administration binds to a registry document.
        /// </summary>
        private static string IncomingNumber(tbl_MediatorRevision src)
        {
            // Sorts all revisions of the same mediator by EffectiveFrom and takes the form of the
            // earliest one, whichever revision is being mapped.
            var form = src.tbl_Mediator.tbl_MediatorRevision.OrderBy(x => x.EffectiveFrom).Select(x => x.tbl_ApplicationForm).FirstOrDefault();
            // Only a register-mediator form gives a number. If the earliest revision came from,
            // say, a modification form, or has no form, the result is null even when a later
            // revision has a registration form.
            return form != null && form.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm ? form.IncomingNumber : null;
        }

        /// <summary>
        /// An address as one line: the country, the district, municipality and settlement that are
        /// given, then the street address.
        /// </summary>
        private static string AddressLine(FullAddressVM address)
        {
            // Country comes first with no check; each of the next three parts is added with a ", "
            // prefix only when it is not null or empty. The street part is always added after ",
            // ". With country C, district D, municipality empty, settlement S and street A, the
            // result is "C, D, S, A".
            return address.CountryName
                + (!String.IsNullOrEmpty(address.DistrictName) ? ", " + address.DistrictName : "")
                + (!String.IsNullOrEmpty(address.MunicipalityName) ? ", " + address.MunicipalityName : "")
                + (!String.IsNullOrEmpty(address.SettlementName) ? ", " + address.SettlementName : "")
                + ", " + address.Address;
        }

        /// <summary>
        /// Counterpart of ListNames for editing and admin models: the same list members filled with
        /// nomenclature GUIDs instead of names. Qualifications and memberships stay as text because
        /// they have no nomenclature. As in ListNames, dest is bound at run time, so each member
        /// must exist on the destination type.
        /// </summary>
        private static void ListGuids(tbl_MediatorRevision src, dynamic dest)
        {
            dest.Citizenships = src.tbl_MediatorCitizenship.Select(x => x.CitizenshipGUID).ToList();
            dest.Professions = src.tbl_MediatorProfession.Select(x => x.ProfessionGUID).ToList();
            // The foreign language GUID is read from the row's property as it is named,
            // ForeignLanuageGUID.
            dest.ForeignLanguages = src.tbl_MediatorForeignLanguage.Select(x => x.ForeignLanuageGUID).ToList();
            dest.Specializations = src.tbl_MediatorSpecialization.Select(x => x.SpecializationGUID).ToList();
            dest.AdditionalQualifications = src.tbl_MediatorQualification.Select(x => x.Qualification).ToList();
            dest.OrganizationMemberships = src.tbl_MediatorOrganizationMembership.Select(x => x.Name).ToList();
        }
    }
}
