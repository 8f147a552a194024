// Stand-in for the domain-service base of Volo.Abp.Ddd.Domain, which no registry here serves.
// Without a container that injects properties, a conventional registrar hands each domain service
// the container when it is created, so the subclasses' constructors stay as they are.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Timing;

namespace Volo.Abp.Domain.Services
{
    public interface IDomainService : ITransientDependency
    {
    }

    public abstract class DomainService : IDomainService
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

        protected IClock Clock => LazyServiceProvider.LazyGetRequiredService<IClock>();
        protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetRequiredService<IGuidGenerator>();
        protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();
    }

    /// <summary>
    /// Registers services as the default registrar does, but creates domain services through a
    /// factory that sets their LazyServiceProvider.
    /// </summary>
    public class DomainServiceConventionalRegistrar : DefaultConventionalRegistrar
    {
        protected override ServiceDescriptor CreateServiceDescriptor(Type implementationType, object serviceKey,
            Type exposingServiceType, List<ServiceIdentifier> allExposingServiceTypes, ServiceLifetime lifeTime)
        {
            if (serviceKey != null || !typeof(DomainService).IsAssignableFrom(implementationType))
            {
                return base.CreateServiceDescriptor(implementationType, serviceKey, exposingServiceType, allExposingServiceTypes, lifeTime);
            }
            return ServiceDescriptor.Describe(exposingServiceType, serviceProvider =>
            {
                var service = (DomainService)ActivatorUtilities.CreateInstance(serviceProvider, implementationType);
                service.LazyServiceProvider = new AbpLazyServiceProvider(serviceProvider);
                return service;
            }, lifeTime);
        }
    }
}
