/*
 * Describes a new document to create: its parent, type and subject, registration data,
 * correspondents and attached files.
 */
using MediationPortal.Services.Models.Enums;

using System.Collections.Generic;



namespace MediationPortal.Services.Models
{
    public class DocCreation
    {
        public int? Parentdocid { get; set; }

        public ReceivedOriginalState Receivedoriginalstate { get; set; }

        /// <summary>
        /// These three members are public fields, not properties; direction starts as incoming, and
        /// both flags below start as true unless set.
        /// </summary>
        public DocDirection Docdirection = DocDirection.Incoming;

        public int Docsourcetypeid { get; set; }

        public int Doctypeid { get; set; }

        public string Docsubject { get; set; }

        public bool Fromexternalapi = true;

        public RegistrationDTO Registration { get; set; }

        public List<DocCorrespondents> Correspondents { get; set; }

        public List<Attachments> Incomingemailattachments { get; set; }


        public bool Docstatusprocessed = true;

    }
}
