/*
 * Hourly background job that restarts stopped orders whose planned start time has arrived. Each
 * run opens its own service scope and turns off the tenant filter so that orders of every tenant
 * are read. For each order returned by GetListOfStopedAsync, it calls Start and saves the order
 * once PlanStartTime is at or before the clock's current time. Orders without a planned start time
 * are left stopped.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using Volo.Abp.BackgroundWorkers;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Threading;
using Volo.Abp.Timing;
using Volo.Abp.Uow;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderBackgroundWorker: AsyncPeriodicBackgroundWorkerBase
    {
        public OrderBackgroundWorker(
            AbpAsyncTimer timer, 
            IServiceScopeFactory serviceScopeFactory)
          : base(timer, serviceScopeFactory)
        {
            // 60 * 60 * 1000 = 3,600,000 milliseconds, so a restart can come up to an hour after
            // the planned time.
            Timer.Period = 60 * 60 * 1000; //1小时
        }
        [UnitOfWork]
        protected override async Task DoWorkAsync(PeriodicBackgroundWorkerContext workerContext)
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var clock = scope.ServiceProvider.GetRequiredService<IClock>();
                var dataFilter = scope.ServiceProvider.GetRequiredService<IDataFilter<IMultiTenant>>();
                var orderRepository = scope.ServiceProvider.GetRequiredService<IOrderRepository>();
                using (dataFilter.Disable())
                {
                    var stopedOrderList = await orderRepository.GetListOfStopedAsync();
                    foreach (var order in stopedOrderList)
                    {
                        if (order.PlanStartTime.HasValue)
                        {
                            // clock.Now follows the configured clock kind, so PlanStartTime must
                            // be stored in the same kind for this comparison to hold.
                            if (order.PlanStartTime.Value <= clock.Now)
                            {
                                order.Start();
                                await orderRepository.UpdateAsync(order);
                            }
                        }
                    }
                }
            }
        }
    }
}
