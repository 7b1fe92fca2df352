/*
 * A named list of CreditTransferOrder items from the R_10034 models, marked Serializable.
 * EditorBrowsable Advanced keeps it out of default IntelliSense lists.
 */
using MediationPortal.Services.Models.Payments.R_10034;

namespace MediationPortal.Services.Models.Payments.R_10049
{
    using System.Diagnostics.CodeAnalysis;

    [System.SerializableAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class CreditTransferOrderCollection : System.Collections.Generic.List<CreditTransferOrder>
    {
    }
}
