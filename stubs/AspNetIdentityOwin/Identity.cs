// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity, .Owin, .EntityFramework): users and
// roles kept through EF in the AspNet* tables, PBKDF2 password hashes, and sign-in through the
// OWIN stand-in's cookie.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Principal;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.Owin;
using Microsoft.Owin.Security;

namespace Microsoft.AspNet.Identity
{
    public interface IUser<out TKey>
    {
        TKey Id { get; }
        string UserName { get; set; }
    }

    public class IdentityResult
    {
        public IdentityResult(params string[] errors)
        {
            Errors = errors ?? new string[0];
            // Unlike ASP.NET Identity, where this constructor always gives a failed result and
            // null errors become a default message, here no errors make a success and null makes
            // an empty error list.
            Succeeded = Errors.Count() == 0;
        }

        public bool Succeeded { get; private set; }
        public IEnumerable<string> Errors { get; private set; }
        public static IdentityResult Success { get { return new IdentityResult(); } }
    }

    public static class DefaultAuthenticationTypes
    {
        public const string ApplicationCookie = "ApplicationCookie";
    }

    /// <summary>
    /// PBKDF2 with HMAC-SHA1, 1000 iterations, a 16-byte salt and a 32-byte subkey, stored as
    /// Base64 of 0x00, salt, subkey.
    /// </summary>
    public class PasswordHasher
    {
        public string HashPassword(string password)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, 16, 1000))
            {
                var output = new byte[49];
                Buffer.BlockCopy(pbkdf2.Salt, 0, output, 1, 16);
                Buffer.BlockCopy(pbkdf2.GetBytes(32), 0, output, 17, 32);
                return Convert.ToBase64String(output);
            }
        }

        public bool VerifyHashedPassword(string hashedPassword, string password)
        {
            var stored = Convert.FromBase64String(hashedPassword);
            if (stored.Length != 49 || stored[0] != 0)
            {
                return false;
            }
            var salt = new byte[16];
            Buffer.BlockCopy(stored, 1, salt, 0, 16);
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 1000))
            {
                var subkey = pbkdf2.GetBytes(32);
                return subkey.SequenceEqual(stored.Skip(17));
            }
        }
    }

    public class UserManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey>
    {
        public UserManager(IdentityDbContext<TUser> context)
        {
            Context = context;
            PasswordHasher = new PasswordHasher();
        }

        public IdentityDbContext<TUser> Context { get; private set; }
        public PasswordHasher PasswordHasher { get; set; }
        public IQueryable<TUser> Users { get { return Context.Users; } }

        public virtual TUser FindById(TKey userId)
        {
            return Context.Users.Find(userId);
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }

    public class UserManager<TUser> : UserManager<TUser, string> where TUser : class, IUser<string>
    {
        public UserManager(IdentityDbContext<TUser> context) : base(context)
        {
        }
    }

    public class RoleManager<TRole> : IDisposable where TRole : IdentityRole
    {
        private readonly DbContext context;

        public RoleManager(DbContext context)
        {
            this.context = context;
        }

        public IQueryable<TRole> Roles { get { return context.Set<TRole>(); } }

        public void Dispose()
        {
            context.Dispose();
        }
    }

    public static class UserManagerExtensions
    {
        /// <summary>
        /// Gives the user a new id when it has none, stores the password's hash and saves.
        /// </summary>
        public static IdentityResult Create<TUser, TKey>(this UserManager<TUser, TKey> manager, TUser user, string password) where TUser : class, IUser<TKey>
        {
            // Only an empty or taken name is refused here; ASP.NET Identity's Create also runs the
            // manager's user-name and password validators.
            if (string.IsNullOrWhiteSpace(user.UserName))
            {
                return new IdentityResult("Name cannot be null or empty.");
            }
            if (manager.Users.Any(u => u.UserName == user.UserName))
            {
                return new IdentityResult("Name " + user.UserName + " is already taken.");
            }
            var entry = manager.Context.Entry(user);
            var id = entry.Property("Id");
            if (id.CurrentValue == null)
            {
                id.CurrentValue = Guid.NewGuid().ToString();
            }
            entry.Property("PasswordHash").CurrentValue = manager.PasswordHasher.HashPassword(password);
            entry.Property("SecurityStamp").CurrentValue = Guid.NewGuid().ToString();
            manager.Context.Users.Add(user);
            manager.Context.SaveChanges();
            return IdentityResult.Success;
        }

        public static IList<string> GetRoles<TUser>(this UserManager<TUser, string> manager, string userId) where TUser : class, IUser<string>
        {
            var context = manager.Context;
            return context.UserRoles.Where(ur => ur.UserId == userId)
                .Join(context.Roles, ur => ur.RoleId, r => r.Id, (ur, r) => r.Name)
                .ToList();
        }

        public static IdentityResult AddToRole<TUser>(this UserManager<TUser, string> manager, string userId, string role) where TUser : class, IUser<string>
        {
            var context = manager.Context;
            // An unknown role gives a failed result here, where ASP.NET Identity's store throws; a
            // user already in the role gets success here, where ASP.NET Identity returns a
            // failure.
            var roleRow = context.Roles.FirstOrDefault(r => r.Name == role);
            if (roleRow == null)
            {
                return new IdentityResult("Role " + role + " does not exist.");
            }
            if (!context.UserRoles.Any(ur => ur.UserId == userId && ur.RoleId == roleRow.Id))
            {
                context.UserRoles.Add(new IdentityUserRole { UserId = userId, RoleId = roleRow.Id });
                context.SaveChanges();
            }
            return IdentityResult.Success;
        }

        public static IdentityResult RemoveFromRoles<TUser>(this UserManager<TUser, string> manager, string userId, params string[] roles) where TUser : class, IUser<string>
        {
            var context = manager.Context;
            // Unknown role names and roles the user lacks are skipped with success, where ASP.NET
            // Identity fails when the user is not in a given role.
            var roleIds = context.Roles.Where(r => roles.Contains(r.Name)).Select(r => r.Id).ToList();
            foreach (var userRole in context.UserRoles.Where(ur => ur.UserId == userId && roleIds.Contains(ur.RoleId)).ToList())
            {
                context.UserRoles.Remove(userRole);
            }
            context.SaveChanges();
            return IdentityResult.Success;
        }

        /// <summary>
        /// The identity a sign-in carries: the user's id and name, and one claim a role.
        /// </summary>
        public static ClaimsIdentity CreateIdentity<TUser>(this UserManager<TUser, string> manager, TUser user, string authenticationType) where TUser : class, IUser<string>
        {
            // Only id, name and role claims are added; ASP.NET Identity also adds an
            // identity-provider claim, the security stamp and the user's stored claims.
            var identity = new ClaimsIdentity(authenticationType);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, user.Id));
            identity.AddClaim(new Claim(ClaimTypes.Name, user.UserName));
            foreach (var role in manager.GetRoles(user.Id))
            {
                identity.AddClaim(new Claim(ClaimTypes.Role, role));
            }
            return identity;
        }
    }

    public static class IdentityExtensions
    {
        public static string GetUserId(this IIdentity identity)
        {
            var claim = ((ClaimsIdentity)identity).FindFirst(ClaimTypes.NameIdentifier);
            return claim == null ? null : claim.Value;
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public class IdentityFactoryOptions<T>
    {
    }

    public class SignInManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey>
    {
        public SignInManager(UserManager<TUser, TKey> userManager, IAuthenticationManager authenticationManager)
        {
            UserManager = userManager;
            AuthenticationManager = authenticationManager;
        }

        public UserManager<TUser, TKey> UserManager { get; private set; }
        public IAuthenticationManager AuthenticationManager { get; private set; }

        public void Dispose()
        {
        }
    }

    public static class SignInManagerExtensions
    {
        public static void SignIn<TUser>(this SignInManager<TUser, string> manager, TUser user, bool isPersistent, bool rememberBrowser) where TUser : class, IUser<string>
        {
            // rememberBrowser is ignored here, and the external and two-factor cookies are not
            // signed out first, as ASP.NET Identity's SignInManager does.
            var identity = ((UserManager<TUser, string>)manager.UserManager).CreateIdentity(user, DefaultAuthenticationTypes.ApplicationCookie);
            manager.AuthenticationManager.SignIn(new AuthenticationProperties { IsPersistent = isPersistent }, identity);
        }
    }

    public static class OwinContextExtensions
    {
        public static TManager GetUserManager<TManager>(this IOwinContext context)
        {
            return context.Get<TManager>();
        }
    }
}

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityRole
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class IdentityUserRole
    {
        public string UserId { get; set; }
        public string RoleId { get; set; }
    }

    /// <summary>
    /// Users, roles and their links in the AspNetUsers, AspNetRoles and AspNetUserRoles tables.
    /// </summary>
    public class IdentityDbContext<TUser> : DbContext where TUser : class
    {
        public IdentityDbContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        public virtual IDbSet<TUser> Users { get; set; }
        public virtual IDbSet<IdentityRole> Roles { get; set; }
        public virtual IDbSet<IdentityUserRole> UserRoles { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TUser>().ToTable("AspNetUsers");
            modelBuilder.Entity<IdentityRole>().ToTable("AspNetRoles").HasKey(r => r.Id);
            modelBuilder.Entity<IdentityUserRole>().ToTable("AspNetUserRoles").HasKey(ur => new { ur.UserId, ur.RoleId });
        }
    }
}
