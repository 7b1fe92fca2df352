using MediationPortal.Web.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;

namespace MediationPortal.Web.App_Start
{
    public class ApplicationUserManager : UserManager<ApplicationUser>
    {
        public ApplicationUserManager(MembershipProviderDbContext context) : base(context)
        {
        }

        public static ApplicationUserManager Create(IOwinContext context)
        {
            return new ApplicationUserManager(new MembershipProviderDbContext());
        }
    }

    public class ApplicationSignInManager : SignInManager<ApplicationUser, string>
    {
        public ApplicationSignInManager(ApplicationUserManager userManager, Microsoft.Owin.Security.IAuthenticationManager authenticationManager)
            : base(userManager, authenticationManager)
        {
        }

        public static ApplicationSignInManager Create(IOwinContext context)
        {
            return new ApplicationSignInManager(context.GetUserManager<ApplicationUserManager>(), context.Authentication);
        }
    }

    public class ApplicationRoleManager : RoleManager<IdentityRole>
    {
        public ApplicationRoleManager(MembershipProviderDbContext context) : base(context)
        {
        }

        public static ApplicationRoleManager Create(IOwinContext context)
        {
            return new ApplicationRoleManager(new MembershipProviderDbContext());
        }
    }
}
