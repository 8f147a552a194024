// The host's part: starts an ABP application with the work-order module, stores two users and runs
// one order from creation through assignment, receiving, a handover and completion.
using Jalrinix.AbpExtensions.Users;
using Jalrinix.WorkOrder;
using Jalrinix.WorkOrder.Orders;
using Jalrinix.WorkOrder.Processing;
using Jalrinix.WorkOrder.Users;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Modularity;
using Volo.Abp.Users;

// The factory builds the module graph from ExampleModule. The using declaration disposes the
// application after the last top-level statement.
using var application = await AbpApplicationFactory.CreateAsync<ExampleModule>(options =>
{
    // Configuration files are looked up beside the built binaries instead of in the working
    // directory.
    options.Configuration.BasePath = AppContext.BaseDirectory;
    options.Configuration.CommandLineArgs = args;
});
// The modules must be initialized before any service is resolved from the provider. ShutdownAsync
// at the end is the matching step.
await application.InitializeAsync();
var services = application.ServiceProvider;

// Both users are stored before any order work, so their ids and user names exist for the duty
// assignment and for the name lookup below.
var users = services.GetRequiredService<IJalrizoUserRepository>();
var li = await users.InsertAsync(new JalrizoUser(Guid.NewGuid(), "li") { Surname = "Li", Name = "Lei" });
var wang = await users.InsertAsync(new JalrizoUser(Guid.NewGuid(), "wang") { Surname = "Wang", Name = "Fang" });
var orderManager = services.GetRequiredService<IOrderManager>();
var processManager = services.GetRequiredService<IOrderProcessManager>();

// Every call in this block runs after Change has been given li's id, and the scope it returns is
// disposed when the block ends.
using (services.GetRequiredService<ICurrentUser>().Change(li.Id))
{
    // The created order is kept and passed to every later call.
    var order = await orderManager.CreateAsync(new Order(Guid.NewGuid(), null, "Printer jammed"));
    // wang becomes a duty user with a display name and a unit label. The next line looks up the
    // process by wang's id.
    await orderManager.AddDutyUsers(order, new List<WithUserId> { new(wang.Id) { UserName = wang.UserName, OrganizationUnitDisplay = "Ops" } });
    var process = await processManager.GetProcessAsync(order.Id, wang.Id);
    // These steps run in sequence on the same process: receive, record work with a note, hand over
    // with li's id, then complete.
    await processManager.ReceiveOrderAsync(order.Id, process.Id, wang.Id);
    await processManager.ProcessOrderAsync(order.Id, process.Id, wang.Id, processInfo: "Cleared the paper path");
    await processManager.TransformAsync(process, li.Id);
    await processManager.CompleteOrderProcessAsync(process);
    // The result of SetStatus is handed straight to UpdateAsync, so the Completed status is stored
    // by that update.
    await orderManager.UpdateAsync(order.SetStatus(OrderStatus.Completed));

    Console.WriteLine($"Order {order.Code}: {order.Title}, process {process.Name} {process.ProcessStatus}");
    // The log repository is resolved here and queried by the order's id.
    foreach (var log in await services.GetRequiredService<IOrderLogRepository>().GetListAllAsync(order.Id))
    {
        Console.WriteLine($"Log: {log.LogInfomation}");
    }
    // Maps the two known ids to user names and gives "-" for null or any other id. For example,
    // li.Id yields "li".
    string Name(Guid? id) => id == li.Id ? li.UserName : id == wang.Id ? wang.UserName : "-";
    // Each handover's two processors are printed through Name.
    foreach (var handover in await processManager.GetTranformationsAsync(order.Id, process.Id))
    {
        Console.WriteLine($"Handover: {Name(handover.PreviousProcessor)} -> {Name(handover.NextProcessor)}, viewed {handover.Viewed}, ended {handover.Ended}");
    }
}

// Shuts the modules down before the using declaration disposes the application.
await application.ShutdownAsync();

/// <summary>
/// Depending on WorkOrderDomainModule brings the work-order services into the container. The module
/// adds nothing of its own.
/// </summary>
[DependsOn(typeof(WorkOrderDomainModule))]
public class ExampleModule : AbpModule
{
}

/// <summary>
/// Prints each order event that reaches the distributed bus.
/// </summary>
public class OrderEventPrinter : IDistributedEventHandler<OrderChangedEto>,
    IDistributedEventHandler<OrderStatusChangedEventData>,
    IDistributedEventHandler<OrderCompletedEventData>,
    ITransientDependency
{
    /// <summary>
    /// Prints the code, the status and how many entries CurrentHandlers holds.
    /// </summary>
    public Task HandleEventAsync(OrderChangedEto eventData)
        => Print($"OrderChanged {eventData.Code} {eventData.Status}, current handlers: {eventData.CurrentHandlers.Count}");

    public Task HandleEventAsync(OrderStatusChangedEventData eventData)
        => Print($"OrderStatusChanged {eventData.Data.OrderCode} {eventData.Data.Status}");

    public Task HandleEventAsync(OrderCompletedEventData eventData)
        => Print($"OrderCompleted {eventData.Order.Code}");

    /// <summary>
    /// Shared by all three handlers. It writes synchronously and returns an already completed task.
    /// </summary>
    private static Task Print(string text)
    {
        Console.WriteLine($"Event: {text}");
        return Task.CompletedTask;
    }
}
