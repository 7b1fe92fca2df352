/*
 * Registers AutoMapper conversions from data-layer entities into service-layer form and view
 * models. The entities cover users, mediator and training organization revisions, logs,
 * nomenclatures and cases. All maps are declared in one constructor under the profile name
 * "MyProfile", and AutoMapper applies them once the profile is added to its configuration. Most
 * maps copy same-named members and use ForMember to pull values from related entities or
 * nomenclature names. AfterMap blocks then run after member mapping and overwrite or fill fields,
 * such as turning child collections into GUID lists or reading court registration data from a
 * revision's stored form XML.
 */
namespace MediationPortal.Services.Configuration
{
    using System.Linq;
    using AutoMapper;
    using MediationPortal.RegisterData;
    using Models.FormFilingClasses;
    using Models.MediatorModels;
    using MediationPortal.Services.Models.MediationCaseModels;
    using static MediationPortal.Services.Helpers.BussinessNomenclatures;
    using MediationPortal.Services.Helpers;
    using MediationPortal.Services.Models;

    public class AutoMapperProfile : Profile
    {
        /// <summary>
        /// The name passed to the base constructor identifies this profile inside AutoMapper's
        /// configuration; every map below is registered when the profile is constructed.
        /// </summary>
        public AutoMapperProfile()
            : base("MyProfile")
        {
            // RoleId comes from the first role in the user's AspNetRoles collection; a user with
            // several roles gets only the first one enumerated, so the result depends on that
            // collection's order.
            this.CreateMap<AspNetUser, UserInfo>()
                .ForMember(src => src.RoleId,
                    opt => opt.MapFrom(srs => srs.AspNetRoles.FirstOrDefault().Id));

            // Person, contact and education records map into nested form sections through their
            // own type maps. The AfterMap then flattens each child table into a list holding one
            // column per row, so three profession rows become three ProfessionGUID values.
            this.CreateMap<tbl_MediatorRevision, ModifyMediatorForm>()
            .ForMember(dst => dst.GeneralInfo,
                    opt => opt.MapFrom(src => src.tbl_Person))
            .ForMember(dst => dst.MailingAddress,
                    opt => opt.MapFrom(src => src.tbl_Contact))
            .ForMember(dst => dst.MediatorEducation,
            opt => opt.MapFrom(src => src.tbl_MediatorEducation))
            .AfterMap((src, dest) =>
                        {
                            // AfterMap runs after member mapping, so these assignments replace
                            // anything AutoMapper put into these list properties by name.
                            dest.Professions = src.tbl_MediatorProfession.Select(x => x.ProfessionGUID).ToList();
                            dest.Citizenships = src.tbl_MediatorCitizenship.Select(x => x.CitizenshipGUID).ToList();
                            dest.Specializations = src.tbl_MediatorSpecialization.Select(x => x.SpecializationGUID).ToList();
                            dest.ForeignLanguages = src.tbl_MediatorForeignLanguage.Select(x => x.ForeignLanuageGUID).ToList();
                            dest.Specializations = src.tbl_MediatorSpecialization.Select(x => x.SpecializationGUID).ToList();
                            dest.AdditionalQualifications = src.tbl_MediatorQualification.Select(x => x.Qualification).ToList();
                            dest.OrganizationMemberships = src.tbl_MediatorOrganizationMembership.Select(x => x.Name).ToList();
                        });

            // Same projection as the modify form, used when building a cancellation form from a
            // mediator revision; keeping the two maps in step keeps both forms showing the same
            // mediator data.
            this.CreateMap<tbl_MediatorRevision, CancelMediatorForm>()
            .ForMember(dst => dst.GeneralInfo,
                    opt => opt.MapFrom(src => src.tbl_Person))
            .ForMember(dst => dst.MailingAddress,
                    opt => opt.MapFrom(src => src.tbl_Contact))
            .ForMember(dst => dst.MediatorEducation,
            opt => opt.MapFrom(src => src.tbl_MediatorEducation))
            .AfterMap((src, dest) =>
            {
                dest.Professions = src.tbl_MediatorProfession.Select(x => x.ProfessionGUID).ToList();
                dest.Citizenships = src.tbl_MediatorCitizenship.Select(x => x.CitizenshipGUID).ToList();
                dest.Specializations = src.tbl_MediatorSpecialization.Select(x => x.SpecializationGUID).ToList();
                dest.ForeignLanguages = src.tbl_MediatorForeignLanguage.Select(x => x.ForeignLanuageGUID).ToList();
                dest.Specializations = src.tbl_MediatorSpecialization.Select(x => x.SpecializationGUID).ToList();
                dest.AdditionalQualifications = src.tbl_MediatorQualification.Select(x => x.Qualification).ToList();
                dest.OrganizationMemberships = src.tbl_MediatorOrganizationMembership.Select(x => x.Name).ToList();
            });

            // Copies the Name of each of the three related nomenclature records into the view
            // model. Each lookup is dereferenced directly, so the education row needs all three
            // related records loaded.
            this.CreateMap<tbl_MediatorEducation, MediatorInfoEducation>()
                .AfterMap((src, dest) =>
                        {
                            dest.EducationDegree = src.nom_EducationDegree.Name;
                            dest.EducationField = src.nom_EducationField.Name;
                            dest.ProfessionalDirection = src.nom_ProfessionalDirection.Name;
                        });

            // The action type name is read from the linked nomenclature. The form GUID and signing
            // user are mapped explicitly because their destination names differ from the source's:
            // ApplicationFormGUID becomes ActionApplicationFormGUID, and AspNetUser becomes
            // ElectronicSignatureUser.
            this.CreateMap<log_ApplicationFormLog, ApplicationFormLog>()
                .ForMember(src => src.ActionTypeName,
                    opt => opt.MapFrom(src => src.nom_ApplicationFormActionType.Name))
                .ForMember(src => src.ActionTypeGUID,
                    opt => opt.MapFrom(src => src.ActionTypeGUID))
                .ForMember(src => src.ActionApplicationFormGUID,
                    opt => opt.MapFrom(src => src.ApplicationFormGUID))
                .ForMember(src => src.ElectronicSignatureUser,
                    opt => opt.MapFrom(src => src.AspNetUser))
                    .IgnoreAllMissing();

            // Case log entries carry the action type's name rather than its key; the user is
            // mapped member to member under the same name.
            this.CreateMap<log_CaseLog, CaseFormLog>()
                .ForMember(src => src.CaseActionType,
                    opt => opt.MapFrom(src => src.nom_CaseActionType.Name))
                .ForMember(src => src.AspNetUser,
                    opt => opt.MapFrom(src => src.AspNetUser));

            // Copies the person's names and EGN from the revision, and the registration number
            // from the parent mediator, into one flat row for selection lists.
            this.CreateMap<tbl_MediatorRevision, MediatorSelectVM>()
                .ForMember(src => src.FirstName,
                    opt => opt.MapFrom(src => src.tbl_Person.FirstName))
                .ForMember(src => src.MiddleName,
                    opt => opt.MapFrom(src => src.tbl_Person.MiddleName))
                .ForMember(src => src.LastName,
                    opt => opt.MapFrom(src => src.tbl_Person.LastName))
                .ForMember(src => src.EGN,
                    opt => opt.MapFrom(src => src.tbl_Person.EGN))
                .ForMember(src => src.RegistrationNumber,
                    opt => opt.MapFrom(src => src.tbl_Mediator.RegistrationNumber));

            // Renames the nomenclature's GUID and Name to the view model's prefixed members.
            // IsChecked is the constant false, so every document type starts unselected.
            this.CreateMap<nom_AttachedDocumentType, AttachedDocumentType>()
                .ForMember(src => src.AttachedDocumentTypeGUID,
                    opt => opt.MapFrom(src => src.GUID))
                .ForMember(src => src.AttachedDocumentTypeName,
                    opt => opt.MapFrom(src => src.Name))
                .ForMember(src => src.IsChecked,
                    opt => opt.MapFrom(src => false));

            // Registration number and EIK are held by the parent training organization, not the
            // revision, so they are read through that navigation property.
            this.CreateMap<tbl_TrainingOrganizationRevision, OrganizationSelectVM>()
                .ForMember(src => src.RegistrationNumber,
                    opt => opt.MapFrom(src => src.tbl_TrainingOrganization.RegistrationNumber))
                .ForMember(src => src.EIK,
                    opt => opt.MapFrom(src => src.tbl_TrainingOrganization.EIK));

            // Name and EIK get the Organization prefix, and representatives are projected from the
            // link table to their person records. The AfterMap then fills missing sections and
            // pulls CourtRegistration from the submitted form.
            this.CreateMap<tbl_TrainingOrganizationRevision, ModifyOrganizationForm>()
                .ForMember(scr => scr.OrganizationName,
                    opt => opt.MapFrom(scr => scr.Name))
                .ForMember(scr => scr.OrganizationEIK,
                    opt => opt.MapFrom(scr => scr.tbl_TrainingOrganization.EIK))
                .ForMember(scr => scr.OrganizationContact,
                    opt => opt.MapFrom(scr => scr.tbl_Contact))
                .ForMember(dest => dest.OrganizationRepresentative,
                    opt => opt.MapFrom(src => src.tbl_TrainingOrganizationRepresentative.Select(x => x.tbl_Person)))
                .AfterMap((src, dest) =>
                    {
                        // When the revision has no linked address or contact key, the field is
                        // replaced with a new empty object, so views binding into these sections
                        // receive an object instead of null.
                        if (!src.RegistrationAddressGUID.HasValue)
                        {
                            dest.RegistrationAddress = new FullAddress();
                        }
                        if (!src.MailingAddressGUID.HasValue)
                        {
                            dest.MailingAddress = new FullAddress();
                        }
                        if (!src.ContactGUID.HasValue)
                        {
                            dest.OrganizationContact = new Contact();
                        }

                        // CourtRegistration is read from the XML of the application form behind
                        // this revision, deserialized as the form class matching its type. For
                        // example, a revision from a modify request is read as
                        // ModifyOrganizationForm and its CourtRegistration is copied over. For any
                        // other form type, the field keeps whatever member mapping gave it.
                        if (src.tbl_ApplicationForm.FormTypeGUID == eApplicationFormType.RegisterOrganizationForm)
                        {
                            var data = new XMLHelper().DeserializeXML<RegisterOrganizationForm>(src.tbl_ApplicationForm.FormXML);

                            dest.CourtRegistration = data.CourtRegistration;
                        }
                        else if (src.tbl_ApplicationForm.FormTypeGUID == eApplicationFormType.ModifyOrganizationForm)
                        {
                            var data = new XMLHelper().DeserializeXML<ModifyOrganizationForm>(src.tbl_ApplicationForm.FormXML);

                            dest.CourtRegistration = data.CourtRegistration;
                        }
                        else if (src.tbl_ApplicationForm.FormTypeGUID == eApplicationFormType.RemoveOrganizationForm)
                        {
                            var data = new XMLHelper().DeserializeXML<CancelOrganizationForm>(src.tbl_ApplicationForm.FormXML);

                            dest.CourtRegistration = data.CourtRegistration;
                        }
                    });

            // Mirrors the modify-organization map for the cancellation form, including the
            // empty-object defaults and the XML lookup; here the representatives are materialized
            // into a list.
            this.CreateMap<tbl_TrainingOrganizationRevision, CancelOrganizationForm>()
                .ForMember(scr => scr.OrganizationName,
                    opt => opt.MapFrom(scr => scr.Name))
                .ForMember(scr => scr.OrganizationEIK,
                    opt => opt.MapFrom(scr => scr.tbl_TrainingOrganization.EIK))
                .ForMember(scr => scr.OrganizationContact,
                    opt => opt.MapFrom(scr => scr.tbl_Contact))
                .ForMember(dest => dest.OrganizationRepresentative,
                    opt => opt.MapFrom(src => src.tbl_TrainingOrganizationRepresentative.Select(x => x.tbl_Person).ToList()))
                .AfterMap((src, dest) =>
                {
                    if (!src.RegistrationAddressGUID.HasValue)
                    {
                        dest.RegistrationAddress = new FullAddress();
                    }
                    if (!src.MailingAddressGUID.HasValue)
                    {
                        dest.MailingAddress = new FullAddress();
                    }
                    if (!src.ContactGUID.HasValue)
                    {
                        dest.OrganizationContact = new Contact();
                    }

                    // Same dispatch on form type as the modify map: the XML is read as the class
                    // of the form that created the revision, and only CourtRegistration is taken
                    // from it.
                    if (src.tbl_ApplicationForm.FormTypeGUID == eApplicationFormType.RegisterOrganizationForm)
                    {
                        var data = new XMLHelper().DeserializeXML<RegisterOrganizationForm>(src.tbl_ApplicationForm.FormXML);

                        dest.CourtRegistration = data.CourtRegistration;
                    }
                    else if (src.tbl_ApplicationForm.FormTypeGUID == eApplicationFormType.ModifyOrganizationForm)
                    {
                        var data = new XMLHelper().DeserializeXML<ModifyOrganizationForm>(src.tbl_ApplicationForm.FormXML);

                        dest.CourtRegistration = data.CourtRegistration;
                    }
                    else if (src.tbl_ApplicationForm.FormTypeGUID == eApplicationFormType.RemoveOrganizationForm)
                    {
                        var data = new XMLHelper().DeserializeXML<CancelOrganizationForm>(src.tbl_ApplicationForm.FormXML);

                        dest.CourtRegistration = data.CourtRegistration;
                    }
                });

            // Case views carry the status name from the case status nomenclature rather than its
            // key; all other members map by matching names.
            this.CreateMap<tbl_Case, MediationCaseFormVM>()
                .ForMember(scr => scr.CaseStatusName,
                    opt => opt.MapFrom(src => src.nom_CaseStatus.Name));

        }
    }
}
