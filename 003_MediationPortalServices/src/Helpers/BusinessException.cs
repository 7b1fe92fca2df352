/*
 * Exception type with two constructors, each passing its message, and an inner exception if one is
 * given, to the base Exception.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public class BusinessException : Exception
    {
        public BusinessException(string message) : base(message)
        {

        }

        public BusinessException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
