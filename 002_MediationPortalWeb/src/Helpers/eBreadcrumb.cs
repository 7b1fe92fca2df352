namespace MediationPortal.Web.Helpers
{
    /// <summary>
    /// The pages a breadcrumb trail can name; Breadcrumb.Set has a case for each.
    /// </summary>
    public enum eBreadcrumb
    {
        example,
        ReceiveWaste,
        ReceiptProtocol,
        ReceiptProtocolSearch,
        ExpediteWaste,
        ExpediteProtocol,
        ExpediteProtocolSearch,
        Reporting,
        ReportBook,
        Administration,
        Nomenclature,
        Users,
        CollectionCenter,
        MobileUnits,
        CollectionCenterMap,
        Inspection,
        AllInspections,
        RoleManagement,
        MyCollectionCenter,
        AvailableWasteQuantities,
        AttachedDocuments,
        Control
    }
}
