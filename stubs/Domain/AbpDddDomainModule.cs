// Stand-in for the module of Volo.Abp.Ddd.Domain, which no registry here serves: it brings the
// in-memory repositories, the data filters, the event buses and the domain-service registrar.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using Volo.Abp.EventBus;
using Volo.Abp.Modularity;

namespace Volo.Abp.Domain
{
    public class AbpDddDomainModule : AbpModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context)
        {
            var registrars = context.Services.GetConventionalRegistrars();
            var index = registrars.FindIndex(r => r.GetType() == typeof(DefaultConventionalRegistrar));
            registrars[index] = new DomainServiceConventionalRegistrar();
        }

        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton(typeof(IDataFilter<>), typeof(DataFilter<>));
            // Every entity gets the in-memory repository here. In Volo.Abp, a database provider
            // module registers the repositories, not this module.
            context.Services.AddTransient(typeof(IReadOnlyBasicRepository<,>), typeof(InMemoryRepository<,>));
            context.Services.AddTransient(typeof(IBasicRepository<,>), typeof(InMemoryRepository<,>));
            context.Services.AddTransient(typeof(IRepository<,>), typeof(InMemoryRepository<,>));
        }

        public override void PostConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton(EventHandlerTypes.FindIn(context.Services));
        }
    }
}
