using MediationPortal.RegisterData.Models;

namespace MediationPortal.Services.Models
{
    /// <summary>
    /// One entry of a reference list, as the service hands it on.
    /// </summary>
    public class NomenclatureModel : NomenclatureServiceModel
    {
    }
}
