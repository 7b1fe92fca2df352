/*
 * Static extension helpers. They flatten an exception chain into one message, cut a string to a
 * maximum length, and read an Entity Framework DbContext's disposed flag through reflection.
 */
using System;
using System.Data.Entity.Infrastructure;
using System.Reflection;

namespace MediationPortal.Services.Helpers
{
    public static class Extensions
    {
        /// <summary>
        /// Recurses through every inner exception. For example, outer "A" with inner "B", whose own
        /// inner is "C", gives "A. Inner Msg: B. Inner Msg: C".
        /// </summary>
        public static string GetFullExceptionMessage(this Exception ex)
        {
            string msg = ex.Message;

            if (ex.InnerException != null)
                msg += ". Inner Msg: " + ex.InnerException.GetFullExceptionMessage();

            return msg;
        }

        /// <summary>
        /// Null or empty strings come back unchanged, and "abcdef" with maxLength 3 gives "abc". A
        /// negative maxLength makes Substring throw.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;

            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// Reads the private _internalContext field and the IsDisposed property of
        /// EntityFramework's internal context by name, so it relies on those internal members. When
        /// the field holds null, the context counts as disposed.
        /// </summary>
        public static bool IsDisposed(this System.Data.Entity.DbContext context)
        {
            var isDisposed = true;

            var objectContextField = typeof(System.Data.Entity.DbContext).GetField("_internalContext", BindingFlags.Instance | BindingFlags.NonPublic);
            var internalContextPropertyInfo = typeof(System.Data.Entity.DbContext).Assembly.GetType("System.Data.Entity.Internal.InternalContext").GetProperty("IsDisposed");
            var internalContext = objectContextField.GetValue(context);

            if (internalContext != null)
            {
                isDisposed = (bool)internalContextPropertyInfo.GetValue(internalContext);
            }

            return isDisposed;
        }
    }
}
