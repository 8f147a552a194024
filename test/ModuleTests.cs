/*
 * Integration test on the application started by WorkOrderTestBase. An Order is mapped to its
 * OrderChangedEto with IObjectMapper, every listed domain service and repository interface must
 * resolve, and the background worker must be registered with the worker manager.
 */
using Jalrinix.WorkOrder.Categories;
using Jalrinix.WorkOrder.Orders;
using Jalrinix.WorkOrder.Processing;
using Jalrinix.WorkOrder.Tags;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.BackgroundWorkers;
using Volo.Abp.ObjectMapping;
using Xunit;

namespace Jalrinix.WorkOrder.Tests
{
    public class ModuleTests : WorkOrderTestBase
    {
        [Fact]
        public void Module_starts_maps_an_order_to_its_changed_event_resolves_its_services_and_starts_the_worker()
        {
            var order = new Order(Guid.NewGuid(), null, "Printer jammed").SetCode("202601010001");
            order.SetStatus(OrderStatus.Reviewing);

            var eto = Get<IObjectMapper>().Map<Order, OrderChangedEto>(order);

            Assert.Equal(order.Id, eto.Id);
            Assert.Equal("202601010001", eto.Code);
            Assert.Equal("Printer jammed", eto.Title);
            Assert.Equal(OrderStatus.Reviewing, eto.Status);
            // The mapping is expected to leave CurrentHandlers null for a bare order.
            Assert.Null(eto.CurrentHandlers);
            foreach (var service in new[]
            {
                typeof(IOrderManager), typeof(IOrderLogManager), typeof(IOrderProcessManager), typeof(IOrderRepository),
                typeof(IOrderReadOnlyRepository), typeof(IOrderLogRepository), typeof(ICategoryRepository), typeof(ICategoryReadOnlyRepository),
                typeof(IOrderPauseRecordRepository), typeof(IOrderProcessRecordRepository), typeof(IOrderProcessRepository),
                typeof(IOrderTransformationRepository), typeof(ITagRepository)
            })
            {
                // GetRequiredService throws when a type isn't registered, so each interface fails
                // the test on its own if it has no registration.
                Assert.IsAssignableFrom(service, Application.ServiceProvider.GetRequiredService(service));
            }
            // Contains compares the resolved worker with the manager's list, so the container must
            // give back a worker equal to one the manager holds.
            Assert.Contains(Get<OrderBackgroundWorker>(), Get<IBackgroundWorkerManager>().Workers);
        }
    }
}
