/*
 * Defines the lookup classes of the register, such as statuses, types, degrees, languages and the
 * geographic units. Each one pairs a Guid key with a Name, and many also carry an IsActive flag. A
 * constructor pre-fills every collection with an empty HashSet, so callers can Add records
 * straight after `new` without a null check, though a later setter can still replace or null the
 * collection. The geographic classes form a chain, country → Nuts1 → Nuts2 → district →
 * municipality → settlement, where each child holds its parent's Guid and a reference to the
 * parent object. Education fields own professional directions in the same way.
 */
using System;
using System.Collections.Generic;

namespace MediationPortal.RegisterData
{
    /// <summary>
    /// Lists the status values for application forms, with the set of forms linked to each status.
    /// </summary>
    public class nom_ApplicationFormStatus
    {
        public nom_ApplicationFormStatus()
        {
            // None of the classes shown override Equals, so the HashSet compares by reference. Two
            // separate objects with the same GUID therefore both stay in the set.
            this.tbl_ApplicationForm = new HashSet<tbl_ApplicationForm>();
        }
    
        public System.Guid GUID { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<tbl_ApplicationForm> tbl_ApplicationForm { get; set; }
    }

    /// <summary>
    /// Lists the application form types, with an optional display position and an IsActive flag.
    /// </summary>
    public class nom_ApplicationFormType
    {
        public nom_ApplicationFormType()
        {
            this.tbl_RequiredFormAttachmentType = new HashSet<tbl_RequiredFormAttachmentType>();
            this.tbl_ApplicationForm = new HashSet<tbl_ApplicationForm>();
        }

        public System.Guid GUID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// This is nullable, so a type may have no position. Being a short, it only holds values
        /// from -32768 to 32767.
        /// </summary>
        public Nullable<short> ColumnOrderNumber { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// nom_AttachedDocumentType holds a collection of this same class too, so each record links
        /// to one of each kind.
        /// </summary>
        public virtual ICollection<tbl_RequiredFormAttachmentType> tbl_RequiredFormAttachmentType { get; set; }
        public virtual ICollection<tbl_ApplicationForm> tbl_ApplicationForm { get; set; }
    }

    /// <summary>
    /// Lists the attached document types, with an IsActive flag. Documents point here through a
    /// nullable key, so a document may have no type.
    /// </summary>
    public class nom_AttachedDocumentType
    {
        public nom_AttachedDocumentType()
        {
            this.tbl_RequiredFormAttachmentType = new HashSet<tbl_RequiredFormAttachmentType>();
            this.tbl_AttachedDocument = new HashSet<tbl_AttachedDocument>();
        }

        public System.Guid GUID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<tbl_RequiredFormAttachmentType> tbl_RequiredFormAttachmentType { get; set; }
        public virtual ICollection<tbl_AttachedDocument> tbl_AttachedDocument { get; set; }
    }

    /// <summary>
    /// Lists the case action types, with the log_CaseLog entries recorded for each.
    /// </summary>
    public class nom_CaseActionType
    {
        public nom_CaseActionType()
        {
            this.log_CaseLog = new HashSet<log_CaseLog>();
        }

        public System.Guid GUID { get; set; }
        public string Name { get; set; }

        public virtual ICollection<log_CaseLog> log_CaseLog { get; set; }
    }

    /// <summary>
    /// Lists the statuses of case events. Every tbl_CaseEvent has a non-nullable
    /// CaseEventStatusGUID, so every event needs one of these.
    /// </summary>
    public class nom_CaseEventStatus
    {
        public nom_CaseEventStatus()
        {
            this.tbl_CaseEvent = new HashSet<tbl_CaseEvent>();
        }

        public System.Guid GUID { get; set; }
        public string Name { get; set; }

        public virtual ICollection<tbl_CaseEvent> tbl_CaseEvent { get; set; }
    }

    /// <summary>
    /// Lists the kinds of case events, with the events of each kind.
    /// </summary>
    public class nom_CaseEventType
    {
        public nom_CaseEventType()
        {
            this.tbl_CaseEvent = new HashSet<tbl_CaseEvent>();
        }

        public System.Guid GUID { get; set; }
        public string Name { get; set; }

        public virtual ICollection<tbl_CaseEvent> tbl_CaseEvent { get; set; }
    }

    /// <summary>
    /// Lists the case statuses, with the tbl_Case records linked to each.
    /// </summary>
    public class nom_CaseStatus
    {
        public nom_CaseStatus()
        {
            this.tbl_Case = new HashSet<tbl_Case>();
        }

        public System.Guid GUID { get; set; }
        public string Name { get; set; }

        public virtual ICollection<tbl_Case> tbl_Case { get; set; }
    }

    /// <summary>
    /// Lists the citizenship values. Mediators reach them through tbl_MediatorCitizenship link
    /// records, so one mediator can hold several.
    /// </summary>
    public class nom_Citizenship
    {
        public nom_Citizenship()
        {
            this.tbl_MediatorCitizenship = new HashSet<tbl_MediatorCitizenship>();
        }

        public System.Guid GUID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<tbl_MediatorCitizenship> tbl_MediatorCitizenship { get; set; }
    }

    /// <summary>
    /// Sits at the top of the geographic chain: it owns the Nuts1 regions and can be referenced
    /// directly by addresses.
    /// </summary>
    public class nom_Country
    {
        public nom_Country()
        {
            this.nom_Nuts1 = new HashSet<nom_Nuts1>();
            this.tbl_Address = new HashSet<tbl_Address>();
        }

        public System.Guid GUID { get; set; }
        public string NutsCode { get; set; }
        public string Name { get; set; }

        public virtual ICollection<nom_Nuts1> nom_Nuts1 { get; set; }
        public virtual ICollection<tbl_Address> tbl_Address { get; set; }
    }

    /// <summary>
    /// Has no constructor and no collections, and none of the classes shown refer to it, so it
    /// stands alone as a list of names with an IsActive flag.
    /// </summary>
    public class nom_DisputeSubject
    {
        public Guid GUID { get; set; }
        public string Name { get; set; }

        public bool IsActive { get; set; }
    }


    /// <summary>
    /// A district belongs to exactly one Nuts2 region, because Nuts2GUID is not nullable. It owns
    /// the municipalities below it.
    /// </summary>
    public class nom_District
    {
        public nom_District()
        {
            this.nom_Municipality = new HashSet<nom_Municipality>();
            this.tbl_Address = new HashSet<tbl_Address>();
        }

        public System.Guid GUID { get; set; }
        public System.Guid Nuts2GUID { get; set; }
        public string NutsCode { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// FullPathName and FullPath are stored text. Nothing here builds them from the parent
        /// chain, so they must be updated by hand whenever a parent is renamed or moved.
        /// </summary>
        public string FullPathName { get; set; }
        public string FullPath { get; set; }

        public virtual nom_Nuts2 nom_Nuts2 { get; set; }
        public virtual ICollection<nom_Municipality> nom_Municipality { get; set; }
        public virtual ICollection<tbl_Address> tbl_Address { get; set; }
    }

    /// <summary>
    /// Lists the education degrees that mediator education records can point to.
    /// </summary>
    public class nom_EducationDegree
    {
        public nom_EducationDegree()
        {
            this.tbl_MediatorEducation = new HashSet<tbl_MediatorEducation>();
        }

        public Guid GUID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<tbl_MediatorEducation> tbl_MediatorEducation { get; set; }
    }

    /// <summary>
    /// An education field owns its professional directions, and mediator education records can
    /// point to it directly.
    /// </summary>
    public class nom_EducationField
    {
        public nom_EducationField()
        {
            this.nom_ProfessionalDirection = new HashSet<nom_ProfessionalDirection>();
            this.tbl_MediatorEducation = new HashSet<tbl_MediatorEducation>();
        }

        public Guid GUID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<nom_ProfessionalDirection> nom_ProfessionalDirection { get; set; }
        public virtual ICollection<tbl_MediatorEducation> tbl_MediatorEducation { get; set; }
    }

    /// <summary>
    /// Lists the foreign languages. Mediators reach them through tbl_MediatorForeignLanguage link
    /// records.
    /// </summary>
    public class nom_ForeignLanguage
    {
        public nom_ForeignLanguage()
        {
            this.tbl_MediatorForeignLanguage = new HashSet<tbl_MediatorForeignLanguage>();
        }

        public Guid GUID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<tbl_MediatorForeignLanguage> tbl_MediatorForeignLanguage { get; set; }
    }

    /// <summary>
    /// Lists the mediator statuses. The status is tied to tbl_MediatorRevision records rather than
    /// to the mediator itself.
    /// </summary>
    public class nom_MediatorStatus
    {
        public nom_MediatorStatus()
        {
            this.tbl_MediatorRevision = new HashSet<tbl_MediatorRevision>();
        }

        public System.Guid GUID { get; set; }
        public string Name { get; set; }

        public virtual ICollection<tbl_MediatorRevision> tbl_MediatorRevision { get; set; }
    }

    /// <summary>
    /// A municipality belongs to one district, through the non-nullable DistrictGUID, and owns its
    /// settlements. DisplayName is kept apart from Name.
    /// </summary>
    public class nom_Municipality
    {
        public nom_Municipality()
        {
            this.nom_Settlement = new HashSet<nom_Settlement>();
            this.tbl_Address = new HashSet<tbl_Address>();
        }

        public System.Guid GUID { get; set; }
        public System.Guid DistrictGUID { get; set; }
        public string LauCode { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string FullPathName { get; set; }
        public string FullPath { get; set; }

        public virtual nom_District nom_District { get; set; }
        public virtual ICollection<nom_Settlement> nom_Settlement { get; set; }
        public virtual ICollection<tbl_Address> tbl_Address { get; set; }
    }

    /// <summary>
    /// The first level below a country. Its parent key is spelled CounrtyGUID and pairs with the
    /// nom_Country reference.
    /// </summary>
    public class nom_Nuts1
    {
        public nom_Nuts1()
        {
            this.nom_Nuts2 = new HashSet<nom_Nuts2>();
        }

        public System.Guid GUID { get; set; }
        public System.Guid CounrtyGUID { get; set; }
        public string NutsCode { get; set; }
        public string Name { get; set; }
        public string FullPathName { get; set; }
        public string FullPath { get; set; }

        public virtual nom_Country nom_Country { get; set; }
        public virtual ICollection<nom_Nuts2> nom_Nuts2 { get; set; }
    }

    /// <summary>
    /// The second regional level. It belongs to one Nuts1 region through Nuts1GUID and owns the
    /// districts beneath it.
    /// </summary>
    public class nom_Nuts2
    {
        public nom_Nuts2()
        {
            this.nom_District = new HashSet<nom_District>();
        }
    
        public Guid GUID { get; set; }
        public Guid Nuts1GUID { get; set; }
        public string NutsCode { get; set; }
        public string Name { get; set; }
        public string FullPathName { get; set; }
        public string FullPath { get; set; }

        public virtual ICollection<nom_District> nom_District { get; set; }
        public virtual nom_Nuts1 nom_Nuts1 { get; set; }
    }

    /// <summary>
    /// Lists the professions that mediators can be linked to through tbl_MediatorProfession.
    /// </summary>
    public class nom_Profession
    {
        public nom_Profession()
        {
            this.tbl_MediatorProfession = new HashSet<tbl_MediatorProfession>();
        }
    
        public Guid GUID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<tbl_MediatorProfession> tbl_MediatorProfession { get; set; }
    }

    /// <summary>
    /// Every professional direction belongs to one education field, because EducationFieldGUID is
    /// not nullable. Mediator education records can point to it as well.
    /// </summary>
    public class nom_ProfessionalDirection
    {
        public nom_ProfessionalDirection()
        {
            this.tbl_MediatorEducation = new HashSet<tbl_MediatorEducation>();
        }

        public Guid GUID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public Guid EducationFieldGUID { get; set; }

        public virtual nom_EducationField nom_EducationField { get; set; }
        public virtual ICollection<tbl_MediatorEducation> tbl_MediatorEducation { get; set; }
    }
      
    /// <summary>
    /// Sections pair a name with a URL and group tbl_Information records.
    /// </summary>
    public class nom_Section
    {
        public nom_Section()
        {
            this.tbl_Information = new HashSet<tbl_Information>();
        }

        public Guid GUID { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<tbl_Information> tbl_Information { get; set; }
    }

    /// <summary>
    /// The lowest geographic level, holding one parent municipality each.
    /// </summary>
    public class nom_Settlement
    {
        public nom_Settlement()
        {
            this.tbl_Address = new HashSet<tbl_Address>();
        }

        public System.Guid GUID { get; set; }
        public System.Guid MunicipalityGUID { get; set; }
        public string LauCode { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string FullPathName { get; set; }
        public string FullPath { get; set; }
        /// <summary>
        /// Order is a decimal sort key rather than an integer, so a settlement can be placed
        /// between two others (for example 1.5 between 1 and 2) without renumbering.
        /// </summary>
        public decimal Order { get; set; }

        public virtual nom_Municipality nom_Municipality { get; set; }
        public virtual ICollection<tbl_Address> tbl_Address { get; set; }
    }

    /// <summary>
    /// Lists the specialization values, linked to mediators through tbl_MediatorSpecialization.
    /// </summary>
    public class nom_Specialization
    {
        public nom_Specialization()
        {
            this.tbl_MediatorSpecialization = new HashSet<tbl_MediatorSpecialization>();
        }

        public System.Guid GUID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<tbl_MediatorSpecialization> tbl_MediatorSpecialization { get; set; }
    }
    
    /// <summary>
    /// Lists the training organization statuses. Like mediator statuses, they attach to revision
    /// records.
    /// </summary>
    public class nom_TrainingOrganizationStatus
    {
        public nom_TrainingOrganizationStatus()
        {
            this.tbl_TrainingOrganizationRevision = new HashSet<tbl_TrainingOrganizationRevision>();
        }
    
        public System.Guid GUID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<tbl_TrainingOrganizationRevision> tbl_TrainingOrganizationRevision { get; set; }
    }

    /// <summary>
    /// The only lookup whose key is named Id rather than GUID. It carries no IsActive flag and no
    /// collections.
    /// </summary>
    public class nom_UINType
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Lists the user activity types, with the log_UserActivityLog entries of each.
    /// </summary>
    public class nom_UserActivityType
    {
        public nom_UserActivityType()
        {
            this.log_UserActivityLog = new HashSet<log_UserActivityLog>();
        }

        public System.Guid GUID { get; set; }
        public string Name { get; set; }

        public virtual ICollection<log_UserActivityLog> log_UserActivityLog { get; set; }
    }
}
