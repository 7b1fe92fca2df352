/*
 * Pairs a company name with separate representative and owner lists of the same
 * StateOfPayRepresentative type. Both lists are created empty in the constructor, so callers can
 * add to them directly.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.REGIXModels
{
    public class StateOfPayInfoModel
    {
        public StateOfPayInfoModel()
        {
            Representatives = new List<StateOfPayRepresentative>();
            Owners = new List<StateOfPayRepresentative>();
        }

        public string CompanyName { get; set; }
        public List<StateOfPayRepresentative> Representatives { get; set; }
        public List<StateOfPayRepresentative> Owners { get; set; }
    }
}
