using System;
using System.Runtime.Remoting.Messaging;
using System.Web;

namespace MediationPortal.Services.Helpers
{
    /// <summary>
    /// Per-request user context, kept in HttpContext.Items so it lives only for the current
    /// request.
    /// </summary>
    public class CustomAppContext
    {
        private const string CUSTOM_APP_CONTEXT = "CustomAppContext";

        /// <summary>
        /// It returns null if nothing has been stored yet for this request. Mono goes on after an await
        /// without HttpContext.Current, so a copy of the values (of mscorlib types, which may cross to the
        /// server's domain) flows with the request's logical call context and answers there.
        /// </summary>
        public static CustomAppContext Current {
            get
            {
                if (HttpContext.Current == null)
                {
                    var copy = CallContext.LogicalGetData(CUSTOM_APP_CONTEXT) as Tuple<Boolean, string, string, Boolean>;
                    return copy == null ? null : new CustomAppContext(copy.Item1, copy.Item2, copy.Item3, copy.Item4);
                }
                return (CustomAppContext)HttpContext.Current.Items[CUSTOM_APP_CONTEXT];
            }
            set {
                HttpContext.Current.Items[CUSTOM_APP_CONTEXT] = value;
                CallContext.LogicalSetData(CUSTOM_APP_CONTEXT, value == null ? null : Tuple.Create(value.IsAuthenticated, value.UserId, value.Name, value.IsSignatureLogin));
            }
        }
        public Boolean IsAuthenticated {
            get; private set;
        }
        public string UserId
        {
            get; private set;
        }
        public string Name
        {
            get; private set;
        }

        public Boolean IsSignatureLogin
        {
            get; private set;
        }

        public CustomAppContext(Boolean isAuthenticated, string userId, string name, Boolean isSignatureLogin)
        {
            IsAuthenticated = isAuthenticated;
            UserId = userId;
            Name = name;
            IsSignatureLogin = isSignatureLogin;
        }
    }
}
