/*
 * Lists the GUIDs of the documents required for one form type, which is given by GUID and name.
 * The constructor makes the list empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace MediationPortal.Services.Models
{
    public class RequiredFormDocumentsModel
    {
        public RequiredFormDocumentsModel()
        {
            RequiredDocuments = new List<Guid>();
        }
        
        public Guid FormTypeGuid { get; set; }
        public string FormTypeName { get; set; }
        public List<Guid> RequiredDocuments { get; set; }
    }
}
