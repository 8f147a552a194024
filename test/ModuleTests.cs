using Jalrinix.WorkOrder.Orders;
using Volo.Abp.ObjectMapping;
using Xunit;

namespace Jalrinix.WorkOrder.Tests
{
    public class ModuleTests : WorkOrderTestBase
    {
        [Fact]
        public void Module_starts_and_maps_an_order_to_its_changed_event()
        {
            var order = new Order(Guid.NewGuid(), null, "Printer jammed").SetCode("202601010001");
            order.SetStatus(OrderStatus.Reviewing);

            var eto = Get<IObjectMapper>().Map<Order, OrderChangedEto>(order);

            Assert.Equal(order.Id, eto.Id);
            Assert.Equal("202601010001", eto.Code);
            Assert.Equal("Printer jammed", eto.Title);
            Assert.Equal(OrderStatus.Reviewing, eto.Status);
            Assert.Null(eto.CurrentHandlers);
        }
    }
}
