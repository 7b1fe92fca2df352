/*
 * Carries one service entry with an archive flag and the keys of its attached files. Files starts
 * as an empty list, so a new instance can collect file Guids at once.
 */
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.ContentManagement
{
    public class ServicesViewModel
    {
        public Guid GUID { get; set; }
        public string Name { get; set; }
        public string HTMLContent { get; set; }
        public bool IsArchived { get; set; }
        public List<Guid> Files { get; set; }

        public ServicesViewModel()
        {
            Files = new List<Guid>();
        }
    }
}
