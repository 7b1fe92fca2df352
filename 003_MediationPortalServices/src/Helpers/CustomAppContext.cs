using System;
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
        /// Throws when there is no HttpContext, for example on a background thread. It returns null
        /// if nothing has been stored yet for this request.
        /// </summary>
        public static CustomAppContext Current {
            get
            {
                return (CustomAppContext)HttpContext.Current.Items[CUSTOM_APP_CONTEXT];
            }
            set {
                HttpContext.Current.Items[CUSTOM_APP_CONTEXT] = value;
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
