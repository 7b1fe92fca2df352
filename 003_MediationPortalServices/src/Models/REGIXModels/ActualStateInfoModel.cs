/*
 * Groups a company name with lists of representatives and owners, each entry a full name and EGN
 * pair. The constructor creates both lists empty, so they are never null on a new instance.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.REGIXModels
{
    public class ActualStateInfoModel
    {
        public ActualStateInfoModel()
        {
            Representatives = new List<ActualStateRepresentative>();
            Owners = new List<ActualStateRepresentative>();
        }

        public string CompanyName { get; set; }
        public List<ActualStateRepresentative> Representatives { get; set; }
        public List<ActualStateRepresentative> Owners { get; set; }
    }
}
