using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AutoMapper;
using MediationPortal.Services.Configuration;
using MediationPortal.Services.Helpers;

namespace MediationPortal.Web.App_Start
{
    /// <summary>
    /// Creates controllers with their service constructor and each service interface of the
    /// services part with its implementation, one of each and one MediationPortalEntitiesLoggable
    /// per request; the IMapper is built once from AutoMapperProfile.
    /// </summary>
    public class DependencyConfig : IDependencyResolver
    {
        private static readonly IMapper Mapper = new MapperConfiguration(cfg => cfg.AddProfile<AutoMapperProfile>()).CreateMapper();
        private static readonly Type[] Implementations = typeof(AutoMapperProfile).Assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && t.IsPublic).ToArray();

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IMapper))
            {
                return Mapper;
            }
            var items = HttpContext.Current != null ? HttpContext.Current.Items : null;
            var key = typeof(DependencyConfig).FullName + serviceType.FullName;
            if (items != null && items.Contains(key))
            {
                return items[key];
            }
            Type concrete = null;
            if (serviceType.IsInterface)
            {
                concrete = Implementations.FirstOrDefault(t => serviceType.IsAssignableFrom(t));
            }
            else if (serviceType == typeof(MediationPortalEntitiesLoggable) || typeof(IController).IsAssignableFrom(serviceType))
            {
                concrete = serviceType;
            }
            if (concrete == null)
            {
                return null;
            }
            var perRequest = items != null && !typeof(IController).IsAssignableFrom(concrete);
            if (perRequest)
            {
                // Marks the service as under construction, so a cycle gets null rather than recursing.
                items[key] = null;
            }
            var constructor = concrete.GetConstructors()
                .Where(c => c.GetParameters().All(p => p.ParameterType.IsInterface || p.ParameterType == typeof(MediationPortalEntitiesLoggable)))
                .OrderByDescending(c => c.GetParameters().Length)
                .First();
            var instance = constructor.Invoke(constructor.GetParameters().Select(p => GetService(p.ParameterType)).ToArray());
            if (perRequest)
            {
                items[key] = instance;
            }
            return instance;
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            return Enumerable.Empty<object>();
        }
    }
}
