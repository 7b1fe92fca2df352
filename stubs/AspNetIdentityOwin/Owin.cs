// Stand-in for OWIN and its System.Web host (Owin, Microsoft.Owin, Microsoft.Owin.Security,
// Microsoft.Owin.Host.SystemWeb): a per-request context that hands out what the start-up
// registered, and a sign-in cookie protected with the machine key that sets the request's
// ClaimsPrincipal on every later request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Web;
using System.Web.Security;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }
    }

    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Registers a factory; each request gets its own instance, disposed at the end of it.
        /// </summary>
        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<IOwinContext, T> createCallback) where T : class
        {
            // The instance is created on the first Get in a request, not at the start of each
            // request as in Microsoft.Owin's identity middleware, and the factories are
            // process-wide statics.
            OwinHost.Factories[typeof(T)] = ctx => createCallback(ctx);
            return app;
        }

        public static IAppBuilder UseCookieAuthentication(this IAppBuilder app, CookieAuthenticationOptions options)
        {
            OwinHost.Cookie = options;
            return app;
        }
    }
}

namespace Microsoft.Owin
{
    /// <summary>
    /// Names the class whose Configuration(IAppBuilder) sets the application up.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class OwinStartupAttribute : Attribute
    {
        public OwinStartupAttribute(Type startupType)
        {
            StartupType = startupType;
        }

        public Type StartupType { get; private set; }
    }

    public interface IOwinContext
    {
        T Get<T>();
        IOwinContext Set<T>(T value);
        IAuthenticationManager Authentication { get; }
    }

    internal class OwinContext : IOwinContext, IAuthenticationManager
    {
        private readonly Dictionary<Type, object> values = new Dictionary<Type, object>();
        private readonly HttpContextBase http;

        public OwinContext(HttpContextBase http)
        {
            this.http = http;
        }

        public IAuthenticationManager Authentication { get { return this; } }

        public T Get<T>()
        {
            object value;
            if (!values.TryGetValue(typeof(T), out value))
            {
                Func<IOwinContext, object> factory;
                if (!OwinHost.Factories.TryGetValue(typeof(T), out factory))
                {
                    return default(T);
                }
                value = factory(this);
                values[typeof(T)] = value;
            }
            return (T)value;
        }

        public IOwinContext Set<T>(T value)
        {
            values[typeof(T)] = value;
            return this;
        }

        public void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities)
        {
            var identity = identities.First();
            var text = string.Join("\u001e", identity.Claims.Select(c => c.Type + "\u001f" + c.Value));
            var cookie = new HttpCookie(OwinHost.Cookie.CookieName, Convert.ToBase64String(MachineKey.Protect(Encoding.UTF8.GetBytes(text), OwinHost.Purpose)))
            {
                HttpOnly = true,
                Path = "/"
            };
            if (properties != null && properties.IsPersistent)
            {
                cookie.Expires = DateTime.Now.Add(OwinHost.Cookie.ExpireTimeSpan);
            }
            http.Response.Cookies.Set(cookie);
            // The principal is set for the current request at once, where Microsoft.Owin's SignIn
            // only changes the response and leaves the request's user as it was.
            http.User = new ClaimsPrincipal(identity);
        }

        public void SignOut(params string[] authenticationTypes)
        {
            // authenticationTypes is ignored here, where Microsoft.Owin revokes only the named
            // types, and the current request's user stays set.
            http.Response.Cookies.Set(new HttpCookie(OwinHost.Cookie.CookieName, string.Empty) { Expires = DateTime.Now.AddDays(-1), Path = "/" });
        }

        public void Dispose()
        {
            foreach (var disposable in values.Values.OfType<IDisposable>())
            {
                disposable.Dispose();
            }
        }
    }

    /// <summary>
    /// The System.Web host: runs the OwinStartup class once, reads the sign-in cookie on each
    /// request and disposes what the request's context created.
    /// </summary>
    public class OwinHost : IHttpModule, global::Owin.IAppBuilder
    {
        internal const string Purpose = "Microsoft.Owin.Security.Cookies";
        internal static readonly Dictionary<Type, Func<IOwinContext, object>> Factories = new Dictionary<Type, Func<IOwinContext, object>>();
        internal static CookieAuthenticationOptions Cookie = new CookieAuthenticationOptions();
        private static readonly object Gate = new object();
        private static bool started;

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public void Init(HttpApplication context)
        {
            lock (Gate)
            {
                if (!started)
                {
                    started = true;
                    // Only the OwinStartup attribute is searched, and the first one found is used;
                    // Microsoft.Owin's host also honours the owin:AppStartup setting and the
                    // Startup class naming convention.
                    var startup = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(a => a.GetCustomAttributes(typeof(OwinStartupAttribute), false).Cast<OwinStartupAttribute>())
                        .FirstOrDefault();
                    if (startup != null)
                    {
                        startup.StartupType.GetMethod("Configuration")
                            .Invoke(Activator.CreateInstance(startup.StartupType), new object[] { this });
                    }
                }
            }
            context.AuthenticateRequest += (sender, e) => Authenticate(new HttpContextWrapper(((HttpApplication)sender).Context));
            context.EndRequest += (sender, e) =>
            {
                var owin = ((HttpApplication)sender).Context.Items[typeof(OwinContext)] as OwinContext;
                if (owin != null)
                {
                    owin.Dispose();
                }
            };
        }

        private static void Authenticate(HttpContextBase http)
        {
            var cookie = http.Request.Cookies[Cookie.CookieName];
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
            {
                return;
            }
            try
            {
                var text = Encoding.UTF8.GetString(MachineKey.Unprotect(Convert.FromBase64String(cookie.Value), Purpose));
                var claims = text.Split('\u001e').Select(c => c.Split('\u001f')).Select(p => new Claim(p[0], p[1]));
                http.User = new ClaimsPrincipal(new ClaimsIdentity(claims, Cookie.AuthenticationType));
            }
            catch (Exception)
            {
                // A cookie that was not protected with this machine key signs nobody in.
            }
        }

        internal static OwinContext For(HttpContextBase http)
        {
            var owin = http.Items[typeof(OwinContext)] as OwinContext;
            if (owin == null)
            {
                owin = new OwinContext(http);
                http.Items[typeof(OwinContext)] = owin;
            }
            return owin;
        }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.Owin.Security
{
    public class AuthenticationProperties
    {
        public bool IsPersistent { get; set; }
    }

    public interface IAuthenticationManager
    {
        void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities);
        void SignOut(params string[] authenticationTypes);
    }
}

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationOptions
    {
        /// <summary>
        /// Microsoft.Owin's default AuthenticationType is "Cookies", and its cookie name follows
        /// the type as ".AspNet." plus the type; here both are fixed defaults.
        /// </summary>
        public string AuthenticationType { get; set; } = "ApplicationCookie";
        public string CookieName { get; set; } = ".AspNet.ApplicationCookie";
        public TimeSpan ExpireTimeSpan { get; set; } = TimeSpan.FromDays(14);
    }
}

namespace System.Web
{
    public static class HttpContextBaseExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContextBase context)
        {
            return OwinHost.For(context);
        }
    }
}
