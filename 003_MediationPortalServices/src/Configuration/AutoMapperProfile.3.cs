/*
 * Registers AutoMapper maps that turn one stored mediator revision (tbl_MediatorRevision) into
 * five shapes: a public detail model, a view model, a public list row, an admin list row and an
 * admin edit model. Each map pulls values from related records: the mediator, the person, the
 * status nomenclature and the application form with its log. Some maps then run an AfterMap step
 * that replaces missing address and contact objects with empty ones and flattens link tables into
 * lists. The two admin maps also find the mediator's earliest revision to read the registration
 * form's incoming number.
 */
using MediationPortal.RegisterData;
using System;
using AutoMapper;
using MediationPortal.Services.Models.MediatorModels;
using System.Linq;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using MediationPortal.Services.Helpers;

namespace MediationPortal.Services.Configuration
{
    /// <summary>
    /// Profile that AutoMapper picks up; all its work happens in the constructor, which only
    /// records map definitions and maps nothing itself.
    /// </summary>
    public class AutoMapperProfile:Profile
    {
        
            /// <summary>
            /// Each CreateMap call here adds one source-to-destination rule; AutoMapper runs these
            /// rules later whenever a revision is mapped to one of these five model types.
            /// </summary>
            public AutoMapperProfile()
            {
                
                // MediatorLetterSent comes from the application form log entry that belongs to the
                // form this revision is based on (BasedOnFormGUID) and has the MinisterApproval
                // action type; only the first such entry's Message is used.
                CreateMap<tbl_MediatorRevision, MediatorInfoModel>()
                .ForMember(dest => dest.RegistrationNumber, opt => opt.MapFrom(src => src.tbl_Mediator.RegistrationNumber))
                .ForMember(dest => dest.DateCreated, opt => opt.MapFrom(src => src.tbl_Mediator.DateCreated))
                .ForMember(dest => dest.MediatorContacts, opt => opt.MapFrom(scr=>scr.tbl_Contact))
                .ForMember(dest => dest.MediatorEducation, opt => opt.MapFrom(src => src.tbl_MediatorEducation))
                .ForMember(dest => dest.MediatorLetterSent, opt => opt.MapFrom(src => src.tbl_ApplicationForm.log_ApplicationFormLog.FirstOrDefault(x => x.ApplicationFormGUID == src.BasedOnFormGUID && x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval).Message))
                .AfterMap((src,dest)=> {

                    // AfterMap runs after the member mappings above, so these assignments
                    // overwrite whatever those mappings produced; a revision with no contact link
                    // gets an empty Contact object instead of the mapped value.
                    if (!src.ContactGUID.HasValue)
                        dest.MediatorContacts = new Contact();

                    // The same rule applies to each optional address: with no CurrentAddressGUID,
                    // the destination holds an empty FullAddressVM.
                    if (!src.CurrentAddressGUID.HasValue)
                        dest.CurrentAddress = new FullAddressVM();

                    if (!src.MailingAddressGUID.HasValue)
                        dest.MailingAddress = new FullAddressVM();
                    // Starts from an empty string, so a revision without a training organization
                    // link ends with "" rather than an unset value.
                    dest.TrainingOrganization = "";
                    if (src.TrainingOrganizationGUID.HasValue)
                    {
                        // Takes the Name of whichever training organization revision the
                        // collection yields first; no ordering is applied, and if the collection
                        // is empty FirstOrDefault returns null.
                        dest.TrainingOrganization = src.tbl_TrainingOrganization.tbl_TrainingOrganizationRevision.Select(x=> { return x.Name; }).FirstOrDefault();
                    }
                    // Each link table row is reduced to the Name of its nomenclature entry, so the
                    // model holds display text rather than identifiers; an empty link table gives
                    // an empty list.
                    dest.Citizenships = src.tbl_MediatorCitizenship.Select(x => { return x.nom_Citizenship.Name; }).ToList();
                    dest.Professions = src.tbl_MediatorProfession.Select(x => { return x.nom_Profession.Name; }).ToList();
                    dest.ForeignLanguages = src.tbl_MediatorForeignLanguage.Select(x => { return x.nom_ForeignLanguage.Name; }).ToList();
                    dest.Specializations = src.tbl_MediatorSpecialization.Select(x => { return x.nom_Specialization.Name; }).ToList();
                    // Qualifications and organization memberships are free-text rows, so their own
                    // text columns are copied directly.
                    dest.AdditionalQualifications = src.tbl_MediatorQualification.Select(x => { return x.Qualification; }).ToList();
                    dest.OrganizationMemberships = src.tbl_MediatorOrganizationMembership.Select(x => { return x.Name; }).ToList();


                });

            // Same rules as the MediatorInfoModel map, plus first name, last name and the status
            // name; any change to one of these two maps usually needs the same change in the
            // other.
            CreateMap<tbl_MediatorRevision, MediatorInfoModelView>()
                 .ForMember(dest => dest.FirstName, opt => opt.MapFrom(src => src.tbl_Person.FirstName))
                .ForMember(dest => dest.LastName, opt => opt.MapFrom(src => src.tbl_Person.LastName))
                .ForMember(dest => dest.MediatorStatus, opt => opt.MapFrom(src =>src.nom_MediatorStatus.Name))
                .ForMember(dest => dest.RegistrationNumber, opt => opt.MapFrom(src => src.tbl_Mediator.RegistrationNumber))
                .ForMember(dest => dest.DateCreated, opt => opt.MapFrom(src => src.tbl_Mediator.DateCreated))
                .ForMember(dest => dest.MediatorContacts, opt => opt.MapFrom(scr => scr.tbl_Contact))
                .ForMember(dest => dest.MediatorEducation, opt => opt.MapFrom(src => src.tbl_MediatorEducation))
                .ForMember(dest => dest.MediatorLetterSent, opt => opt.MapFrom(src => src.tbl_ApplicationForm.log_ApplicationFormLog.FirstOrDefault(x => x.ApplicationFormGUID == src.BasedOnFormGUID && x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval).Message))
                .AfterMap((src, dest) => {

                    if (!src.ContactGUID.HasValue)
                        dest.MediatorContacts = new Contact();

                    if (!src.CurrentAddressGUID.HasValue)
                        dest.CurrentAddress = new FullAddressVM();

                    if (!src.MailingAddressGUID.HasValue)
                        dest.MailingAddress = new FullAddressVM();
                    dest.TrainingOrganization = "";
                    if (src.TrainingOrganizationGUID.HasValue)
                    {
                        dest.TrainingOrganization = src.tbl_TrainingOrganization.tbl_TrainingOrganizationRevision.Select(x => { return x.Name; }).FirstOrDefault();
                    }
                    dest.Citizenships = src.tbl_MediatorCitizenship.Select(x => { return x.nom_Citizenship.Name; }).ToList();
                    dest.Professions = src.tbl_MediatorProfession.Select(x => { return x.nom_Profession.Name; }).ToList();
                    dest.ForeignLanguages = src.tbl_MediatorForeignLanguage.Select(x => { return x.nom_ForeignLanguage.Name; }).ToList();
                    dest.Specializations = src.tbl_MediatorSpecialization.Select(x => { return x.nom_Specialization.Name; }).ToList();
                    dest.AdditionalQualifications = src.tbl_MediatorQualification.Select(x => { return x.Qualification; }).ToList();
                    dest.OrganizationMemberships = src.tbl_MediatorOrganizationMembership.Select(x => { return x.Name; }).ToList();


                });

            // Lightweight list row with only name, status text, registration number and creation
            // date; there is no AfterMap step, so no related lists are loaded.
            CreateMap<tbl_MediatorRevision, MediatorListInfoModel>()
                .ForMember(dest => dest.FirstName, opt => opt.MapFrom(src =>src.tbl_Person.FirstName))
                .ForMember(dest => dest.LastName, opt => opt.MapFrom(src => src.tbl_Person.LastName))
                .ForMember(dest => dest.MediatorStatus, opt => opt.MapFrom(src =>
                src.nom_MediatorStatus.Name
                ))
                .ForMember(dest => dest.RegistrationNumber, opt => opt.MapFrom(src => src
                .tbl_Mediator.RegistrationNumber))
                .ForMember(dest => dest.DateCreated, opt => opt.MapFrom(src => src.tbl_Mediator.DateCreated));

            // Admin list row, which adds the incoming number of the registration form in its
            // AfterMap step.
            CreateMap<tbl_MediatorRevision, MediatorListAdminInfoModel>()
               .ForMember(dest => dest.FirstName, opt => opt.MapFrom(src => src.tbl_Person.FirstName))
               .ForMember(dest => dest.LastName, opt => opt.MapFrom(src => src.tbl_Person.LastName))
               .ForMember(dest => dest.MediatorStatus, opt => opt.MapFrom(src => src.nom_MediatorStatus.Name))
               .ForMember(dest => dest.RegistrationNumber, opt => opt.MapFrom(src => src.tbl_Mediator.RegistrationNumber))
               .ForMember(dest => dest.DateCreated, opt => opt.MapFrom(src => src.tbl_Mediator.DateCreated))
               .AfterMap((src, dest) => {

                   // Looks at all revisions of the parent mediator and takes the one with the
                   // smallest EffectiveFrom, which is the first revision in time; if revisions
                   // with EffectiveFrom 1 and 3 exist, the one with 1 supplies the application
                   // form.
                   var applicationForm = src.tbl_Mediator.tbl_MediatorRevision.Where(x=> x.MediatorGUID == src.MediatorGUID)
                   .OrderBy(x=> x.EffectiveFrom).FirstOrDefault().tbl_ApplicationForm;
                   // A first revision with no linked application form leaves IncomingNumber at its
                   // default value.
                   if (applicationForm == null)
                       return;
                   // The incoming number is copied only when that form is a register-mediator
                   // form; forms of any other type are ignored.
                   if(applicationForm.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
                   {
                       dest.IncomingNumber = applicationForm.IncomingNumber;

                   }
               });

            // Admin edit model: it keeps the person and contact records as nested objects and
            // stores nomenclature GUIDs instead of names.
            CreateMap<tbl_MediatorRevision, MediatorAdminModel>()
                .ForMember(dest => dest.MediatorPerson, opt => opt.MapFrom(src => src.tbl_Person))
                .ForMember(dest => dest.MediatorContacts, opt => opt.MapFrom(src => src.tbl_Contact))
                .ForMember(dest => dest.MediatorEducation, opt => opt.MapFrom(src => src.tbl_MediatorEducation))
                .ForMember(dest => dest.RegistrationNumber, opt => opt.MapFrom(src => src.tbl_Mediator.RegistrationNumber))
                .ForMember(dest => dest.MediatorLetterSent, opt => opt.MapFrom(src => src.tbl_ApplicationForm.log_ApplicationFormLog.FirstOrDefault(x => x.ApplicationFormGUID == src.BasedOnFormGUID && x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval).Message))
                .AfterMap((src, dest) => {
                    // PermanentAddressGUID is only compared with Guid.Empty, while the other two
                    // address keys below are also checked for null; an empty key in each case
                    // gives an empty FullAddress.
                    if (src.PermanentAddressGUID == Guid.Empty)
                        dest.PermanentAddress = new FullAddress();

                    if (!src.CurrentAddressGUID.HasValue || src.CurrentAddressGUID == Guid.Empty)
                        dest.CurrentAddress = new FullAddress();

                    if (!src.MailingAddressGUID.HasValue || src.MailingAddressGUID == Guid.Empty)
                        dest.MailingAddress = new FullAddress();

                    // Lists of GUIDs from the link tables; for example, two profession rows give a
                    // two-element GUID list in row order.
                    dest.Professions = src.tbl_MediatorProfession.Select(x => { return x.ProfessionGUID; }).ToList();
                    dest.Citizenships = src.tbl_MediatorCitizenship.Select(x => { return x.CitizenshipGUID; }).ToList();
                    dest.Specializations = src.tbl_MediatorSpecialization.Select(x => { return x.SpecializationGUID; }).ToList();
                    dest.ForeignLanguages = src.tbl_MediatorForeignLanguage.Select(x => { return x.ForeignLanuageGUID; }).ToList();
                    // Qualifications and memberships have no nomenclature, so their text is
                    // copied, as in the public maps.
                    dest.AdditionalQualifications = src.tbl_MediatorQualification.Select(x => { return x.Qualification; }).ToList();
                    dest.OrganizationMemberships = src.tbl_MediatorOrganizationMembership.Select(x => { return x.Name; }).ToList();

                    // Same earliest-revision lookup as the admin list map, so both admin models
                    // show the same incoming number for one mediator.
                    var applicationForm = src.tbl_Mediator.tbl_MediatorRevision.Where(x => x.MediatorGUID == src.MediatorGUID)
                  .OrderBy(x => x.EffectiveFrom).FirstOrDefault().tbl_ApplicationForm;
                    // The return here only ends this AfterMap step; the lists assigned above stay
                    // filled.
                    if (applicationForm == null)
                        return;
                    // IncomingNumber is set only for register-mediator forms, matching the admin
                    // list row.
                    if (applicationForm.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
                    {
                        dest.IncomingNumber = applicationForm.IncomingNumber;

                    }

                });
             
            }
    }
}
