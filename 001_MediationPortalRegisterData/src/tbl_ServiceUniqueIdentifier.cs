/*
 * Pairs a content service GUID with a NextGUID value.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_ServiceUniqueIdentifier
    {
        public System.Guid ContentServiceGUID { get; set; }

        public System.Guid NextGUID { get; set; }
    }
}
