/*
 * Registers AutoMapper maps that turn stored registry records (training organization revisions,
 * addresses, attached documents, application forms and mediator revisions) into the flat models
 * the services hand out. Member mappings pull names and numbers through related records and
 * nomenclature lookups. After that, AfterMap steps overwrite or add values that a member mapping
 * cannot express. They swap in empty address and contact objects where a revision has no key, and
 * they deserialize the XML stored on a linked application form to read the court registration or
 * the applicant's name. The export map then joins the address parts into single strings, so it
 * depends on those placeholders being set first.
 */
using System;
using System.Linq;

using AutoMapper;

using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.MediatorModels;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using Newtonsoft.Json;

namespace MediationPortal.Services.Configuration
{
    /// <summary>
    /// Groups every map in one profile, so adding this one profile to a mapper configuration makes
    /// all of them available together.
    /// </summary>
    public class AutoMapperProfile : Profile
    {
        /// <summary>
        /// Each CreateMap call only records a rule here; the mapping itself runs later, when a
        /// configured mapper maps a source object.
        /// </summary>
        public AutoMapperProfile()
        {

            // No member rules are given, so only properties whose names and types match between
            // the two models are copied.
            CreateMap<TrainingOrganizationInfoModel, RegisterOrganizationFormMV>();

            CreateMap<InstructorDataAccess.InstructorSearchResult, InstructorModels.InstructorListViewModel>();

            // The status name, creation date, registration number and identifier come from the
            // revision's related records rather than from same-named fields. The message is read
            // from the linked form's log: the first entry for the form this revision is based on
            // whose action is minister approval. With AutoMapper's expression MapFrom, a missing
            // log entry or link yields a null message instead of an exception.
            CreateMap<tbl_TrainingOrganizationRevision, TrainingOrganizationInfoModel>()
                .ForMember(dest => dest.Status, cfg => cfg.MapFrom(scr => scr.nom_TrainingOrganizationStatus.Name))
                .ForMember(dest => dest.DateCreated, cfg => cfg.MapFrom(scr => scr.tbl_TrainingOrganization.DateCreated))
                .ForMember(dest => dest.RegistrationNumber, cfg => cfg.MapFrom(scr => scr.tbl_TrainingOrganization.RegistrationNumber))
                .ForMember(dest => dest.Contact, cfg => cfg.MapFrom(scr => scr.tbl_Contact))
                .ForMember(dest => dest.EIK, cfg => cfg.MapFrom(scr => scr.tbl_TrainingOrganization.EIK))
                .ForMember(dest => dest.Employees, cfg => cfg.MapFrom(scr => scr.tbl_TrainingOrganizationRepresentative.Select(x => x.tbl_Person)))
                .ForMember(dest => dest.TrainingOrganizationMessage, cfg => cfg.MapFrom(src =>
                    src.tbl_ApplicationForm.log_ApplicationFormLog.FirstOrDefault(x =>
                        x.ApplicationFormGUID == src.BasedOnFormGUID &&
                        x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval).Message))
                .AfterMap((src, dest) =>
                {
                    // AfterMap runs after the member rules, so these assignments replace whatever
                    // the member mapping produced for a revision without an address or contact
                    // key, leaving an empty object rather than null.
                    if (!src.RegistrationAddressGUID.HasValue)
                    {
                        dest.RegistrationAddress = new FullAddressVM()
                        {

                        };
                    }
                    if (!src.MailingAddressGUID.HasValue)
                    {
                        dest.MailingAddress = new FullAddressVM()
                        {

                        };
                    }
                    if (!src.ContactGUID.HasValue)
                    {
                        dest.Contact = new Contact()
                        {

                        };
                    }
                    // Here the court registration is read only when the linked form record is
                    // present. A form whose type matches none of the three branches keeps the
                    // value from member mapping.
                    if (src.tbl_ApplicationForm != null)
                    {
                        if (src.tbl_ApplicationForm.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                        {
                            // The form XML is deserialized into the class that matches the form
                            // type, because the three form classes each carry their own
                            // CourtRegistration field.
                            RegisterOrganizationForm form = new XMLHelper().DeserializeXML<RegisterOrganizationForm>(src.tbl_ApplicationForm.FormXML);
                            dest.CourtRegistration = form.CourtRegistration;
                        }
                        else if (src.tbl_ApplicationForm.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
                        {
                            ModifyOrganizationForm form = new XMLHelper().DeserializeXML<ModifyOrganizationForm>(src.tbl_ApplicationForm.FormXML);
                            dest.CourtRegistration = form.CourtRegistration;
                        }
                        else if (src.tbl_ApplicationForm.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
                        {
                            CancelOrganizationForm form = new XMLHelper().DeserializeXML<CancelOrganizationForm>(src.tbl_ApplicationForm.FormXML);
                            dest.CourtRegistration = form.CourtRegistration;
                        }
                    }
                });

            // Same member rules as the map above, but the AfterMap chooses its branch by whether
            // the revision has a based-on form key, not by whether the linked form record was
            // loaded.
            CreateMap<tbl_TrainingOrganizationRevision, TrainingOrganizationInfoModelView>()
                .ForMember(dest => dest.Status, cfg => cfg.MapFrom(scr => scr.nom_TrainingOrganizationStatus.Name))
                .ForMember(dest => dest.DateCreated, cfg => cfg.MapFrom(scr => scr.tbl_TrainingOrganization.DateCreated))
                .ForMember(dest => dest.RegistrationNumber, cfg => cfg.MapFrom(scr => scr.tbl_TrainingOrganization.RegistrationNumber))
                .ForMember(dest => dest.Contact, cfg => cfg.MapFrom(scr => scr.tbl_Contact))
                .ForMember(dest => dest.EIK, cfg => cfg.MapFrom(scr => scr.tbl_TrainingOrganization.EIK))
                .ForMember(dest => dest.Employees, cfg => cfg.MapFrom(scr => scr.tbl_TrainingOrganizationRepresentative.Select(x => x.tbl_Person)))
                .ForMember(dest => dest.TrainingOrganizationMessage, cfg => cfg.MapFrom(src =>
                   src.tbl_ApplicationForm.log_ApplicationFormLog.FirstOrDefault(x =>
                       x.ApplicationFormGUID == src.BasedOnFormGUID &&
                       x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval).Message))
                .AfterMap((src, dest) =>
                {
                    if (!src.RegistrationAddressGUID.HasValue)
                    {
                        dest.RegistrationAddress = new FullAddressVM();
                    }
                    if (!src.MailingAddressGUID.HasValue)
                    {
                        dest.MailingAddress = new FullAddressVM();
                    }
                    if (!src.ContactGUID.HasValue)
                    {
                        dest.Contact = new Contact();
                    }
                    // With a key set, the linked form record is dereferenced directly, so it has
                    // to be loaded whenever the key has a value.
                    if (src.BasedOnFormGUID.HasValue)
                    {
                        if (src.tbl_ApplicationForm.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                        {
                            RegisterOrganizationForm form = new XMLHelper().DeserializeXML<RegisterOrganizationForm>(src.tbl_ApplicationForm.FormXML);
                            dest.CourtRegistration = form.CourtRegistration;
                        }
                        else if (src.tbl_ApplicationForm.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
                        {
                            ModifyOrganizationForm form = new XMLHelper().DeserializeXML<ModifyOrganizationForm>(src.tbl_ApplicationForm.FormXML);
                            dest.CourtRegistration = form.CourtRegistration;
                        }
                        else if (src.tbl_ApplicationForm.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
                        {
                            CancelOrganizationForm form = new XMLHelper().DeserializeXML<CancelOrganizationForm>(src.tbl_ApplicationForm.FormXML);
                            dest.CourtRegistration = form.CourtRegistration;
                        }
                    }
                    else
                    {
                        // A revision based on no form gets an empty string, not null, as its court
                        // registration.
                        dest.CourtRegistration = "";
                    }

                });

            // Only contact, identifier and the approval message have explicit rules. The other
            // export fields are copied by matching names before the AfterMap builds the combined
            // address strings.
            CreateMap<tbl_TrainingOrganizationRevision, TrainingOrganizationExportModel>()
               .ForMember(dest => dest.Contact, cfg => cfg.MapFrom(scr => scr.tbl_Contact))
               .ForMember(dest => dest.EIK, cfg => cfg.MapFrom(scr => scr.tbl_TrainingOrganization.EIK))
               .ForMember(dest => dest.TrainingOrganizationMessage, cfg => cfg.MapFrom(src =>
                   src.tbl_ApplicationForm.log_ApplicationFormLog.FirstOrDefault(x =>
                       x.ApplicationFormGUID == src.BasedOnFormGUID &&
                       x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval).Message))
                .AfterMap((src, dest) =>
                {
                    if (!src.RegistrationAddressGUID.HasValue)
                    {
                        dest.RegistrationAddress = new FullAddressVM();
                    }
                    if (!src.MailingAddressGUID.HasValue)
                    {
                        dest.MailingAddress = new FullAddressVM();
                    }
                    if (!src.ContactGUID.HasValue)
                    {
                        dest.Contact = new Contact();
                    }
                    // Same court registration rules as the view map: the matching form class is
                    // deserialized when a based-on key exists, and an empty string is used
                    // otherwise.
                    if (src.BasedOnFormGUID.HasValue)
                    {
                        if (src.tbl_ApplicationForm.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                        {
                            RegisterOrganizationForm form = new XMLHelper().DeserializeXML<RegisterOrganizationForm>(src.tbl_ApplicationForm.FormXML);
                            dest.CourtRegistration = form.CourtRegistration;
                        }
                        else if (src.tbl_ApplicationForm.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
                        {
                            ModifyOrganizationForm form = new XMLHelper().DeserializeXML<ModifyOrganizationForm>(src.tbl_ApplicationForm.FormXML);
                            dest.CourtRegistration = form.CourtRegistration;
                        }
                        else if (src.tbl_ApplicationForm.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
                        {
                            CancelOrganizationForm form = new XMLHelper().DeserializeXML<CancelOrganizationForm>(src.tbl_ApplicationForm.FormXML);
                            dest.CourtRegistration = form.CourtRegistration;
                        }
                    }
                    else
                    {
                        dest.CourtRegistration = "";
                    }
                    // This has to run after the placeholder assignments above, because it
                    // dereferences MailingAddress directly. Country and street are always written,
                    // while district, municipality and settlement are added only when non-empty.
                    // For example, country "Bulgaria", no district or municipality, settlement
                    // "Varna" and address "Main St 1" give "Bulgaria, Varna, Main St 1". An empty
                    // placeholder address gives just ", ".
                    dest.FullMailingAddress = $"{dest.MailingAddress.CountryName}" +
                     (!String.IsNullOrEmpty(dest.MailingAddress.DistrictName) ? $", {dest.MailingAddress.DistrictName}" : "") +
                     (!String.IsNullOrEmpty(dest.MailingAddress.MunicipalityName) ? $", {dest.MailingAddress.MunicipalityName}" : "") +
                     (!String.IsNullOrEmpty(dest.MailingAddress.SettlementName) ? $", {dest.MailingAddress.SettlementName}" : "") +
                     $", {dest.MailingAddress.Address}";

                    // Builds the registration address string by the same rules, so the same
                    // example values give the same text.
                    dest.FullRegistrationAddress = $"{dest.RegistrationAddress.CountryName}" +
                     (!String.IsNullOrEmpty(dest.RegistrationAddress.DistrictName) ? $", {dest.RegistrationAddress.DistrictName}" : "") +
                     (!String.IsNullOrEmpty(dest.RegistrationAddress.MunicipalityName) ? $", {dest.RegistrationAddress.MunicipalityName}" : "") +
                     (!String.IsNullOrEmpty(dest.RegistrationAddress.SettlementName) ? $", {dest.RegistrationAddress.SettlementName}" : "") +
                     $", {dest.RegistrationAddress.Address}";
                });



            #region FullAddress

            // Takes the country, district, municipality and settlement names from their
            // nomenclature records, and copies the rest by matching names. A missing district,
            // municipality or settlement comes through as a null name, which the export
            // concatenation then skips.
            CreateMap<tbl_Address, FullAddressVM>()
             .ForMember(dest => dest.CountryName, cfg => cfg.MapFrom(src => src.nom_Country.Name))
             .ForMember(dest => dest.DistrictName, cfg => cfg.MapFrom(src => src.nom_District.Name))
             .ForMember(dest => dest.MunicipalityName, cfg => cfg.MapFrom(src => src.nom_Municipality.Name))
             .ForMember(dest => dest.SettlementName, cfg => cfg.MapFrom(src => src.nom_Settlement.Name));

            #endregion

            #region AttachedDocument

            // The uploader's name is first and last name joined by one space. A null part formats
            // as empty, so a first name "Ana" with no last name gives "Ana ".
            CreateMap<tbl_AttachedDocument, AttachedDocumentInfo>()
              .ForMember(dest => dest.UploadedByName, cfg => cfg.MapFrom(scr => String.Format("{0} {1}", scr.AspNetUser.FirstName, scr.AspNetUser.LastName)));

            #endregion

            #region ApplicationForm

            // The register date is the earliest timestamp among log entries whose action is
            // registration. The submitter's name, type and status come from the related user and
            // nomenclature records.
            CreateMap<tbl_ApplicationForm, ApplicationFormIndexItem>()
             .ForMember(dest => dest.InsertedBy, cfg => cfg.MapFrom(src => String.Format("{0} {1}", src.AspNetUser.FirstName, src.AspNetUser.LastName)))
             .ForMember(dest => dest.Type, cfg => cfg.MapFrom(src => src.nom_ApplicationFormType.Name))
             .ForMember(dest => dest.Status, cfg => cfg.MapFrom(src => src.nom_ApplicationFormStatus.Name))
             .ForMember(dest => dest.RegisterDate, cfg => cfg.MapFrom(src => src.log_ApplicationFormLog.Where(x => x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.Register).DefaultIfEmpty().Min(x => x.Timestamp)))
             .AfterMap((src, dest) =>
             {
                 // The applicant name depends on the form type, so the XML is deserialized into
                 // the matching form class. A form type not listed leaves the value from member
                 // mapping unchanged.
                 if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterMediatorForm)
                 {
                     var obj = new XMLHelper().DeserializeXML<RegisterMediatorForm>(src.FormXML);
                     // The three names are joined with single spaces, and a null middle name adds
                     // nothing, so "Ivan", null, "Petrov" gives "Ivan  Petrov" with two spaces.
                     dest.ApplicantNameApplication = $"{obj.PersonInfo.FirstName + " " + obj.PersonInfo.MiddleName + " " + obj.PersonInfo.LastName}";
                 }
                 else if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyMediatorForm)
                 {
                     var obj = new XMLHelper().DeserializeXML<ModifyMediatorForm>(src.FormXML);
                     dest.ApplicantNameApplication = $"{obj.PersonInfo.FirstName + " " + obj.PersonInfo.MiddleName + " " + obj.PersonInfo.LastName}";
                 }
                 else if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveMediatorForm)
                 {
                     var obj = new XMLHelper().DeserializeXML<CancelMediatorForm>(src.FormXML);
                     dest.ApplicantNameApplication = $"{obj.PersonInfo.FirstName + " " + obj.PersonInfo.MiddleName + " " + obj.PersonInfo.LastName}";

                 }
                 else if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RegisterOrganizationForm)
                 {
                     var obj = new XMLHelper().DeserializeXML<RegisterOrganizationForm>(src.FormXML);
                     // Organization forms use the organization name from the XML as the applicant
                     // name instead of a person's name.
                     dest.ApplicantNameApplication = $"{obj.OrganizationName}";
                 }
                 else if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.ModifyOrganizationForm)
                 {
                     var obj = new XMLHelper().DeserializeXML<ModifyOrganizationForm>(src.FormXML);
                     dest.ApplicantNameApplication = $"{obj.OrganizationName}";
                 }
                 else if (src.FormTypeGUID == BussinessNomenclatures.eApplicationFormType.RemoveOrganizationForm)
                 {
                     var obj = new XMLHelper().DeserializeXML<CancelOrganizationForm>(src.FormXML);
                     dest.ApplicantNameApplication = $"{obj.OrganizationName}";
                 }
             });

            #endregion

            #region MediatorRevision
            // First, middle and last names come from the mediator's person record and the status
            // from its nomenclature name. Everything else is copied by matching names.
            CreateMap<tbl_MediatorRevision, MediatorInfoModel>()
                .ForMember(dest => dest.FirstName, src => src.MapFrom(scr => scr.tbl_Person.FirstName))
                .ForMember(dest => dest.MiddleName, src => src.MapFrom(scr => scr.tbl_Person.MiddleName))
                .ForMember(dest => dest.LastName, src => src.MapFrom(scr => scr.tbl_Person.LastName))
                .ForMember(dest => dest.Status, src => src.MapFrom(scr => scr.nom_MediatorStatus.Name));
            #endregion
        }

    }

}
