namespace MediationPortal.Services.Models
{
    /// <summary>
    /// Base of the records exchanged with the document-management system.
    /// </summary>
    public abstract class Entity
    {
    }
}
