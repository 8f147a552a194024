/*
 * Declares the work-order domain module. DependsOn loads the listed modules first.
 * ConfigureServices registers AutoMapper as the object mapper, with this assembly's profiles
 * validated. Application startup adds a background worker.
 */
using Jalrinix.AbpExtensions.Users;
using Jalrinix.DynamicForm;
using Jalrinix.Todo;
using Jalrinix.WorkOrder.Orders;

using Microsoft.Extensions.DependencyInjection;

using Volo.Abp;
using Volo.Abp.AutoMapper;
using Volo.Abp.BackgroundWorkers;
using Volo.Abp.Modularity;
using Volo.Abp.Specifications;

namespace Jalrinix.WorkOrder
{
    [DependsOn(
        typeof(WorkOrderDomainSharedModule),
        typeof(HdAbpExtensionsUsersModule),
        typeof(DynamicFormDomainModule),
        typeof(AbpAutoMapperModule),
        typeof(AbpSpecificationsModule),
        typeof(TodoDomainSharedModule),
        typeof(AbpBackgroundWorkersModule)
        )]
    public class WorkOrderDomainModule : AbpModule
    {

        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddAutoMapperObjectMapper<WorkOrderDomainModule>();
            Configure<AbpAutoMapperOptions>(options =>
            {
                // With validate true, AutoMapper checks each map in this assembly's profiles
                // during configuration, and any unmapped destination member fails. This is why the
                // profile marks CurrentHandlers as ignored.
                options.AddMaps<WorkOrderDomainModule>(validate: true);
            });
        }

        public override async Task OnApplicationInitializationAsync(ApplicationInitializationContext context)
        {
            // Starts the hourly restart of paused orders.
            await context.AddBackgroundWorkerAsync<OrderBackgroundWorker>();
        }
    }
}
