// The host's part: starts an ABP application with the work-order module and runs one order.
using Jalrinix.WorkOrder;
using Jalrinix.WorkOrder.Orders;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

using var application = await AbpApplicationFactory.CreateAsync<ExampleModule>(options =>
{
    options.Configuration.BasePath = AppContext.BaseDirectory;
    options.Configuration.CommandLineArgs = args;
});
await application.InitializeAsync();

var order = new Order(Guid.NewGuid(), null, "Printer jammed").SetCode("EXAMPLE");
var eto = application.ServiceProvider.GetRequiredService<IObjectMapper>().Map<Order, OrderChangedEto>(order);
Console.WriteLine($"Order {eto.Code}: {eto.Title} ({eto.Status})");

await application.ShutdownAsync();

[DependsOn(typeof(WorkOrderDomainModule))]
public class ExampleModule : AbpModule
{
}
