[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
public class DeedType
{
    private DeedStatusType deedStatusField;

    private string companyNameField;

    private string gUIDField;

    private string uICField;

    private LegalFormType legalFormField;

    private string caseNoField;

    private string caseYearField;

    private string courtNoField;

    private LiquidationOrInsolvency liquidationOrInsolvencyField;

    private bool liquidationOrInsolvencyFieldSpecified;

    private Subdeeds subdeedsField;

    /// <remarks/>
    public DeedStatusType DeedStatus
    {
        get
        {
            return this.deedStatusField;
        }
        set
        {
            this.deedStatusField = value;
        }
    }

    /// <remarks/>
    public string CompanyName
    {
        get
        {
            return this.companyNameField;
        }
        set
        {
            this.companyNameField = value;
        }
    }

    /// <remarks/>
    public string GUID
    {
        get
        {
            return this.gUIDField;
        }
        set
        {
            this.gUIDField = value;
        }
    }

    /// <remarks/>
    public string UIC
    {
        get
        {
            return this.uICField;
        }
        set
        {
            this.uICField = value;
        }
    }

    /// <remarks/>
    public LegalFormType LegalForm
    {
        get
        {
            return this.legalFormField;
        }
        set
        {
            this.legalFormField = value;
        }
    }

    /// <remarks/>
    public string CaseNo
    {
        get
        {
            return this.caseNoField;
        }
        set
        {
            this.caseNoField = value;
        }
    }

    /// <remarks/>
    public string CaseYear
    {
        get
        {
            return this.caseYearField;
        }
        set
        {
            this.caseYearField = value;
        }
    }

    /// <remarks/>
    public string CourtNo
    {
        get
        {
            return this.courtNoField;
        }
        set
        {
            this.courtNoField = value;
        }
    }

    /// <remarks/>
    public LiquidationOrInsolvency LiquidationOrInsolvency
    {
        get
        {
            return this.liquidationOrInsolvencyField;
        }
        set
        {
            this.liquidationOrInsolvencyField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool LiquidationOrInsolvencySpecified
    {
        get
        {
            return this.liquidationOrInsolvencyFieldSpecified;
        }
        set
        {
            this.liquidationOrInsolvencyFieldSpecified = value;
        }
    }

    /// <remarks/>
    public Subdeeds Subdeeds
    {
        get
        {
            return this.subdeedsField;
        }
        set
        {
            this.subdeedsField = value;
        }
    }
}

/// <remarks/>
[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
public class Subdeeds
{
    private Subdeed[] subdeedField;

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Subdeed")]
    public Subdeed[] Subdeed
    {
        get
        {
            return this.subdeedField;
        }
        set
        {
            this.subdeedField = value;
        }
    }
}

/// <remarks/>
[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
public class Subdeed
{
    private Record[] recordsField;

    private string subUICField;

    private SubUICType subUICTypeField;

    private bool subUICTypeFieldSpecified;

    private SubdeedStatusType subdeedStatusField;

    private bool subdeedStatusFieldSpecified;

    private string subUICNameField;

    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
    public Record[] Records
    {
        get
        {
            return this.recordsField;
        }
        set
        {
            this.recordsField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string SubUIC
    {
        get
        {
            return this.subUICField;
        }
        set
        {
            this.subUICField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public SubUICType SubUICType
    {
        get
        {
            return this.subUICTypeField;
        }
        set
        {
            this.subUICTypeField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool SubUICTypeSpecified
    {
        get
        {
            return this.subUICTypeFieldSpecified;
        }
        set
        {
            this.subUICTypeFieldSpecified = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public SubdeedStatusType SubdeedStatus
    {
        get
        {
            return this.subdeedStatusField;
        }
        set
        {
            this.subdeedStatusField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool SubdeedStatusSpecified
    {
        get
        {
            return this.subdeedStatusFieldSpecified;
        }
        set
        {
            this.subdeedStatusFieldSpecified = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string SubUICName
    {
        get
        {
            return this.subUICNameField;
        }
        set
        {
            this.subUICNameField = value;
        }
    }
}

/// <remarks/>
[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
public class Record
{
    private object recordDataField;

    private int recordIdField;

    private int incomingIdField;

    private string fieldIdentField;

    private Field mainFieldField;

    private string fieldEntryNumberField;

    private System.DateTime fieldActionDateField;

    /// <remarks/>
    public object RecordData
    {
        get
        {
            return this.recordDataField;
        }
        set
        {
            this.recordDataField = value;
        }
    }

    /// <remarks/>
    public int RecordId
    {
        get
        {
            return this.recordIdField;
        }
        set
        {
            this.recordIdField = value;
        }
    }

    /// <remarks/>
    public int IncomingId
    {
        get
        {
            return this.incomingIdField;
        }
        set
        {
            this.incomingIdField = value;
        }
    }

    /// <remarks/>
    public string FieldIdent
    {
        get
        {
            return this.fieldIdentField;
        }
        set
        {
            this.fieldIdentField = value;
        }
    }

    /// <remarks/>
    public Field MainField
    {
        get
        {
            return this.mainFieldField;
        }
        set
        {
            this.mainFieldField = value;
        }
    }

    /// <remarks/>
    public string FieldEntryNumber
    {
        get
        {
            return this.fieldEntryNumberField;
        }
        set
        {
            this.fieldEntryNumberField = value;
        }
    }

    /// <remarks/>
    public System.DateTime FieldActionDate
    {
        get
        {
            return this.fieldActionDateField;
        }
        set
        {
            this.fieldActionDateField = value;
        }
    }
}

/// <remarks/>
[System.Serializable()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://egov.bg/RegiX/AV/TR/SubdeedsCommon")]
public class Field
{
    private int groupIdField;

    private bool groupIdFieldSpecified;

    private string groupNameField;

    private int sectionIdField;

    private bool sectionIdFieldSpecified;

    private string sectionNameField;

    private string mainFieldIdentField;

    private string mainFieldCodeField;

    private string mainFieldNameField;

    /// <remarks/>
    public int GroupId
    {
        get
        {
            return this.groupIdField;
        }
        set
        {
            this.groupIdField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool GroupIdSpecified
    {
        get
        {
            return this.groupIdFieldSpecified;
        }
        set
        {
            this.groupIdFieldSpecified = value;
        }
    }

    /// <remarks/>
    public string GroupName
    {
        get
        {
            return this.groupNameField;
        }
        set
        {
            this.groupNameField = value;
        }
    }

    /// <remarks/>
    public int SectionId
    {
        get
        {
            return this.sectionIdField;
        }
        set
        {
            this.sectionIdField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool SectionIdSpecified
    {
        get
        {
            return this.sectionIdFieldSpecified;
        }
        set
        {
            this.sectionIdFieldSpecified = value;
        }
    }

    /// <remarks/>
    public string SectionName
    {
        get
        {
            return this.sectionNameField;
        }
        set
        {
            this.sectionNameField = value;
        }
    }

    /// <remarks/>
    public string MainFieldIdent
    {
        get
        {
            return this.mainFieldIdentField;
        }
        set
        {
            this.mainFieldIdentField = value;
        }
    }

    /// <remarks/>
    public string MainFieldCode
    {
        get
        {
            return this.mainFieldCodeField;
        }
        set
        {
            this.mainFieldCodeField = value;
        }
    }

    /// <remarks/>
    public string MainFieldName
    {
        get
        {
            return this.mainFieldNameField;
        }
        set
        {
            this.mainFieldNameField = value;
        }
    }
}
