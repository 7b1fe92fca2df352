/*
 * Bundles an identifier with per-stage notification titles and bodies. eNotification holds one
 * Guid, one eNotificationTitle and one eNotificationBody. The two text structs have the same ten
 * string properties, one for each stage from PendingPayment to Execution, so the title and body
 * for a stage are read from the same-named property of each.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public struct eNotification
    {
        /// <summary>
        /// The : this() call zero-initializes the struct first, which older C# versions require
        /// before a struct constructor may assign its auto-properties.
        /// </summary>
        public eNotification(Guid guid, eNotificationBody body, eNotificationTitle title) :this(){
            this.Id = guid;
            this.Body = body;
            this.Title = title;
        }
        /// <summary>
        /// Id, Title and Body are get-only, and Title and Body are structs, so reading them returns
        /// a copy. Writing n.Title.Registered = x on an eNotification is a compile error, and
        /// changing a copy leaves the original untouched. To change the text, build a new
        /// eNotification.
        /// </summary>
        public Guid Id { get; }
        public eNotificationTitle Title { get; }
        public eNotificationBody Body { get; }
    }

    public struct eNotificationTitle
    {
        public string PendingPayment { get; set; }
        public string Registered { get; set; }
        public string RequestCorrectingForm { get; set; }
        public string CreateCorrectingForm { get; set; }
        public string EmployeeApproval { get; set; }
        public string MinisterApproval { get; set; }
        public string MinisterRejection { get; set; }
        public string Execution { get; set; }
        public string EmployeeApprovalWithModification { get; set; }
        public string RequestCorrectingFormWithModification { get; set; }

        /// <summary>
        /// Argument order differs from property order. RequestCorrectingFormWithModification is the
        /// fourth argument and EmployeeApprovalWithModification the seventh, each placed right
        /// after its base stage, so positional calls must follow this list and not the declarations
        /// above.
        /// </summary>
        public eNotificationTitle(string _PendingPayment, string _Registered, string _RequestCorrectingForm, string _RequestCorrectingFormWithModification, string _CreateCorrectingForm, string _EmployeeApproval, string _EmployeeApprovalWithModification, string _MinisterApproval, string _MinisterRejection, string _Execution) : this()
        {
            this.PendingPayment = _PendingPayment;
            this.Registered = _Registered;
            this.RequestCorrectingForm = _RequestCorrectingForm;
            this.RequestCorrectingFormWithModification = _RequestCorrectingFormWithModification;
            this.CreateCorrectingForm = _CreateCorrectingForm;
            this.EmployeeApproval = _EmployeeApproval;
            this.EmployeeApprovalWithModification = _EmployeeApprovalWithModification;
            this.MinisterApproval = _MinisterApproval;
            this.MinisterRejection = _MinisterRejection;
            this.Execution = _Execution;
        }
    }

    public struct eNotificationBody
    {
        public string PendingPayment { get; set; }
        public string Registered { get; set; }
        public string RequestCorrectingForm { get; set; }
        public string CreateCorrectingForm { get; set; }
        public string EmployeeApproval { get; set; }
        public string MinisterApproval { get; set; }
        public string MinisterRejection { get; set; }
        public string Execution { get; set; }
        public string EmployeeApprovalWithModification { get; set; }
        public string RequestCorrectingFormWithModification { get; set; }

        /// <summary>
        /// Takes its arguments in the same order as the eNotificationTitle constructor, so a title
        /// and a body built from parallel argument lists line up stage by stage.
        /// </summary>
        public eNotificationBody(string _PendingPayment, string _Registered, string _RequestCorrectingForm, string _RequestCorrectingFormWithModification, string _CreateCorrectingForm, string _EmployeeApproval, string _EmployeeApprovalWithModification, string _MinisterApproval, string _MinisterRejection, string _Execution) : this()
        {
            this.PendingPayment = _PendingPayment;
            this.Registered = _Registered;
            this.RequestCorrectingForm = _RequestCorrectingForm;
            this.RequestCorrectingFormWithModification = _RequestCorrectingFormWithModification;
            this.CreateCorrectingForm = _CreateCorrectingForm;
            this.EmployeeApproval = _EmployeeApproval;
            this.EmployeeApprovalWithModification = _EmployeeApprovalWithModification;
            this.MinisterApproval = _MinisterApproval;
            this.MinisterRejection = _MinisterRejection;
            this.Execution = _Execution;
        }
    }
}
}
