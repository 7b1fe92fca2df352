/*
 * Names a list of PaymentRequestError items so that PaymentRequestErrors can hold them as one
 * typed collection.
 */
using System.Collections.Generic;
using MediationPortal.Services.Models.Payments.R_10036;
using System.ComponentModel;

namespace MediationPortal.Services.Models.Payments.R_10052
{
	[System.Serializable()]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class PaymentRequestErrorCollection : List<PaymentRequestError>
    {
    }
}
