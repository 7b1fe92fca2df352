/*
 * Registers AutoMapper maps that turn database entities into the portal's view, form and export
 * models, plus one map from MenuDefinition back into tbl_MenuDefinition. Most maps flatten
 * navigation properties into flat members with ForMember and leave the other members to
 * AutoMapper's name matching. The case and mediator-export maps also use AfterMap, which runs
 * after member mapping, so it can read values already copied into the destination. All maps are
 * created in the constructor, so they exist only where this profile has been added to a mapper
 * configuration.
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
using System;
using System.Linq;
using System.Web;

namespace MediationPortal.Services.Configuration
{	
	/// <summary>
	/// The Map configuration file
	/// </summary>
    public class AutoMapperProfile : Profile
    {		
        /// <summary>
        /// The default constructor configures the maps using CreateMap
        /// </summary>
        public AutoMapperProfile()
        {
            //Case into MediationCaseFormVM with the primary mediator's name
            CreateMap<tbl_Case, MediationCaseFormVM>().AfterMap((src, dest) => {
                // The case's stored FormXML is parsed again on every map, and the parsed form, not
                // a table column, supplies the subject dispute GUID and the primary mediator GUID.
                MediationCaseForm formXML = new XMLHelper().DeserializeXML<MediationCaseForm>(src.FormXML);
                dest.SubjectDisputeGUID = formXML.SubjectDisputeGUID;
                // Skips the name lookup when the form names no primary mediator or the case has no
                // linked mediators.
                if (formXML.PrimaryMediatorGUID != null && src.tbl_CaseMediator.Count > 0)
                {
                    // Takes the first mediator flagged primary, then its active revision whose
                    // MediatorGUID equals the form's PrimaryMediatorGUID. A case with no primary
                    // mediator, or no matching active revision, leaves MediatorName as the map
                    // set it.
                    var person = src.tbl_CaseMediator.Where(cm => cm.IsPrimary).Select(m => m.tbl_Mediator).FirstOrDefault()?.tbl_MediatorRevision.Where(mr => mr.IsActive == true && mr.MediatorGUID == formXML.PrimaryMediatorGUID).FirstOrDefault()?.tbl_Person;

                    // Name parts are joined with single spaces whatever their content, so
                    // FirstName "A", a null MiddleName and LastName "C" give "A  C", with two
                    // spaces.
                    if (person != null)
                        dest.MediatorName = person.FirstName + " " + person.MiddleName + " " + person.LastName;
                }


            }
            );

            //CaseEvent into CaseEventViewModel
            CreateMap<tbl_CaseEvent, CaseEventViewModel>()
                .ForMember(x => x.AttachedDocumentInfo, opt => opt.MapFrom(src => src.tbl_CaseEventAttachement.Select(x => x.tbl_AttachedDocument)))                                
                .ForMember(x => x.CaseEventStatus, opt => opt.MapFrom(src => src.nom_CaseEventStatus.Name))
                .ForMember(x => x.Participants, opt => opt.MapFrom(src => src.tbl_CaseEventParticipant))
                .ForMember(x => x.CaseEventTypeGUID, opt => opt.MapFrom(src => src.nom_CaseEventType.GUID))
                .ForMember(x => x.CaseEventTypeName, opt => opt.MapFrom(src => src.nom_CaseEventType.Name))
                .ForMember(x => x.IsParticipating, opt => opt.MapFrom(src => src.tbl_CaseEventParticipant.Where(p => p.IsParticipating == true).Count()))
                .ForMember(x => x.AllParticipants, opt => opt.MapFrom(src => src.tbl_CaseEventParticipant.Count()));            
            
            //CaseEvent into CaseEventFormModel
            CreateMap<tbl_CaseEvent, CaseEventFormModel>()
                .ForMember(x => x.ParticipatingUsersEmails, opt => opt.MapFrom(src => src.tbl_CaseEventParticipant.Where(x => x.UserId != null).Select(x => x.UserId)))
                .ForMember(x => x.ThridPersonParticipants, opt => opt.MapFrom(srs => srs.tbl_CaseEventParticipant.Where(x => x.CaseThirdPersonGUID != null).Select(x => x.tbl_CaseThirdPerson)))
                ;
            //CaseEventParticipant into CaseEventParticipantViewModel
            CreateMap<tbl_CaseEventParticipant, CaseEventParticipantViewModel>()                
                .ForMember(x => x.AccessToken, opt => opt.MapFrom(src => src.tbl_CaseThirdPerson.AccessToken));                

            
            //Models from Mediator and FormFIlingClasses
            CreateMap<tbl_MediatorRevision, MediatorExportModel>()
                .ForMember(m => m.Person, opt => opt.MapFrom(src => src.tbl_Person))
                .ForMember(m => m.Contact, opt => opt.MapFrom(src => src.tbl_Contact))
                .ForMember(m => m.Educations, opt => opt.MapFrom(src => src.tbl_MediatorEducation))
                .ForMember(m => m.RegisterNumber, opt => opt.MapFrom(src => src.tbl_Mediator.RegistrationNumber))
                .ForMember(m => m.RegisterDate, opt => opt.MapFrom(src => src.tbl_Mediator.DateCreated))
                .ForMember(m => m.MinisterRemarks, opt => opt.MapFrom(src => src.tbl_ApplicationForm.log_ApplicationFormLog.Where(x => x.ApplicationFormGUID == src.BasedOnFormGUID && x.ActionTypeGUID == BussinessNomenclatures.eApplicationFormActionType.MinisterApproval).FirstOrDefault().Message))
                .AfterMap((src, dest) =>
                {
                    // Reads dest.MailingAddress, which member mapping has already filled before
                    // AfterMap runs. Country and Address are always included, and district,
                    // municipality and settlement only when non-empty. For example, country "BG",
                    // empty district, municipality "M", settlement "S" and address "X" give "BG,
                    // M, S, X". An empty Address still leaves a trailing ", ".
                    dest.FullMailingAddress = dest.MailingAddress.CountryName + (!String.IsNullOrEmpty(dest.MailingAddress.DistrictName) ? ", " + dest.MailingAddress.DistrictName : "") + (!String.IsNullOrEmpty(dest.MailingAddress.MunicipalityName) ? ", " + dest.MailingAddress.MunicipalityName : "") + (!String.IsNullOrEmpty(dest.MailingAddress.SettlementName) ? ", " + dest.MailingAddress.SettlementName : "") + ", " + dest.MailingAddress.Address;
                    // With no training organization GUID, TrainingOrganization is left as member
                    // mapping set it. Otherwise the first revision's name is taken without any
                    // ordering, so the result follows the collection's enumeration order.
                    if (src.TrainingOrganizationGUID != null)
                        dest.TrainingOrganization = src.tbl_TrainingOrganization.tbl_TrainingOrganizationRevision.Select(x => x.Name).FirstOrDefault();
                    // The linked nomenclature rows are reduced to their Name strings, and each
                    // ToList replaces the destination list with a new one.
                    dest.Professions = src.tbl_MediatorProfession.Select(x => x.nom_Profession.Name).ToList();
                    dest.Citizenships = src.tbl_MediatorCitizenship.Select(x => x.nom_Citizenship.Name).ToList();
                    dest.Specializations = src.tbl_MediatorSpecialization.Select(x => x.nom_Specialization.Name).ToList();
                    dest.ForeignLanguages = src.tbl_MediatorForeignLanguage.Select(x => x.nom_ForeignLanguage.Name).ToList();
                    // Qualifications and memberships use the link rows' own text columns, with no
                    // nomenclature lookup.
                    dest.AdditionalQualifications = src.tbl_MediatorQualification.Select(x => x.Qualification).ToList();
                    dest.OrganizationMemberships = src.tbl_MediatorOrganizationMembership.Select(x => x.Name).ToList();
                });


            // Only the section's name and the attachments' document GUIDs are carried over, not
            // the attached documents themselves.
            CreateMap<tbl_Information, InformationModel>()
            .ForMember(x => x.SectionName, opt => opt.MapFrom(src => src.nom_Section.Name))
            .ForMember(x => x.AttachmentGUIDs, opt => opt.MapFrom(src => src.tbl_InformationAttachment.Select(f => f.AttachedDocumentGUID)));
            // Renames Name to Title and HTMLContent to Content, so the page can use the same
            // content-management row as a privacy declaration.
            CreateMap<tbl_ContentManagementServices, PrivacyDeclarationVM>()
                .ForMember(x => x.Title, opt => opt.MapFrom(src => src.Name))
                .ForMember(x => x.Content, opt => opt.MapFrom(src => src.HTMLContent))
                .ForMember(x => x.LastModified, opt => opt.MapFrom(src => src.LastModified));
            // The same entity type also maps to ServicesViewModel. Only the attachment GUID list
            // is configured here, and the other members rely on matching names.
            CreateMap<tbl_ContentManagementServices, ServicesViewModel>()
                .ForMember(x => x.AttachmentGUIDs, opt => opt.MapFrom(src => src.tbl_ContentManagementServicesAttachment.Select(f => f.AttachedDocumentGUID)));
            // Runs in the reverse direction, from model to entity. Id and ParentGUID are stored as
            // upper-case strings, and DateCreated is stamped with the current UTC time at mapping
            // rather than copied from the source.
            CreateMap<MenuDefinition, tbl_MenuDefinition>()
                .ForMember(x => x.ID, opt => opt.MapFrom(src => src.Id.ToString().ToUpper()))
                .ForMember(x => x.ParentID, opt => opt.MapFrom(src => src.ParentGUID.ToUpper()))
                .ForMember(x => x.DateCreated, opt => opt.MapFrom(src => DateTime.UtcNow));
        }
    }
}
