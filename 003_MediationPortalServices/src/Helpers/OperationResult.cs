/*
 * Wraps an operation's outcome as a ResultType, a message, optional extra messages and typed data,
 * built through four static factories. Only the data-bearing Success overload sets ResultData. The
 * others leave it as default(T), which is null for reference types.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MediationPortal.Services.Helpers
{
    public class OperationResult<T>
    {
        public static OperationResult<T> Success(string message = null, List<string> additionalMessages = null)
        {
            return new OperationResult<T>()
            {
                Type = ResultType.Success,
                Message = message,
                AdditionalMessages = additionalMessages,
                ResultData = default(T)
            };
        }

        public static OperationResult<T> Success(T resultObject, string message = null, List<string> additionalMessages = null)
        {
            return new OperationResult<T>()
            {
                Type = ResultType.Success,
                Message = message,
                AdditionalMessages = additionalMessages,
                ResultData = resultObject
            };
        }

        public static OperationResult<T> Error(string errorMessage, List<string> additionalMessages = null)
        {
            return new OperationResult<T>()
            {
                Type = ResultType.Error,
                Message = errorMessage,
                AdditionalMessages = additionalMessages,
                ResultData = default(T)
            };
        }

        /// <summary>
        /// The message is copied only when the exception's exact type is BusinessException;
        /// subclasses and all other exceptions get a null Message. AdditionalMessages stays null,
        /// and a null ex throws NullReferenceException at GetType.
        /// </summary>
        public static OperationResult<T> Exception(Exception ex)
        {
            return new OperationResult<T>()
            {
                Type = ResultType.Exception,
                Message = ex.GetType() == typeof(BusinessException)? ex.Message : null,
                ResultData = default(T),
                exception = ex
            };
        }

        public ResultType Type { get; set; }
        public string Message { get; set; }
        public List<string> AdditionalMessages { get; set; }
        public T ResultData { get; set; }

        /// <summary>
        /// These attributes keep the exception out of data-contract and JavaScriptSerializer
        /// output, so serialized results carry the message but not the exception.
        /// </summary>
        [IgnoreDataMember]
        [System.Web.Script.Serialization.ScriptIgnore]
        public Exception exception { get; set; }
    }
}
