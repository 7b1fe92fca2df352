/*
 * Declares two lookups keyed by an EIK string, each wrapping its own model type in an
 * OperationResult.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.REGIXModels;

namespace MediationPortal.Services.REGIXServices.Interfaces
{
    public interface IREGIXService
    {
        OperationResult<StateOfPayInfoModel> SendStateOfPlayRequest(string EIK);
        OperationResult<ActualStateInfoModel> SendActualStateRequest(string EIK);
    }
}
