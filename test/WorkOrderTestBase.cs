/*
 * Test infrastructure: a module that loads the work-order domain, a settable clock, a collector of
 * distributed order events, and a base class that builds a whole ABP application for each test.
 * xUnit makes a new test class instance per test and calls InitializeAsync and DisposeAsync around
 * it. As a result, the singleton clock and event list start fresh in every test.
 */
using Jalrinix.AbpExtensions.Users;
using Jalrinix.WorkOrder.Orders;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Modularity;
using Volo.Abp.Timing;
using Volo.Abp.Users;
using Xunit;

namespace Jalrinix.WorkOrder.Tests
{
    [DependsOn(typeof(WorkOrderDomainModule))]
    public class WorkOrderTestModule : AbpModule
    {
    }

    /// <summary>
    /// The application's clock: the real time unless a test fixes it, after the queued readings.
    /// </summary>
    public class TestClock : IClock, ISingletonDependency
    {
        /// <summary>
        /// Used when the queue is empty; when null, the machine's local time is used.
        /// </summary>
        public DateTime? Fixed { get; set; }

        /// <summary>
        /// Each read of Now consumes one queued value, so a queued value affects exactly one
        /// reading, in enqueue order.
        /// </summary>
        public Queue<DateTime> Next { get; } = new Queue<DateTime>();

        public DateTime Now => Next.TryDequeue(out var next) ? next : Fixed ?? DateTime.Now;
    }

    /// <summary>
    /// Keeps every order event that reaches the distributed bus.
    /// </summary>
    public class DistributedEventCollector : IDistributedEventHandler<OrderChangedEto>,
        IDistributedEventHandler<OrderStatusChangedEventData>,
        IDistributedEventHandler<OrderCompletedEventData>,
        ISingletonDependency
    {
        /// <summary>
        /// Events are stored in the order they are handled, and tests clear the list to drop events
        /// from setup.
        /// </summary>
        public List<object> Events { get; } = new List<object>();

        public Task HandleEventAsync(OrderChangedEto eventData) => Add(eventData);
        public Task HandleEventAsync(OrderStatusChangedEventData eventData) => Add(eventData);
        public Task HandleEventAsync(OrderCompletedEventData eventData) => Add(eventData);

        private Task Add(object eventData)
        {
            Events.Add(eventData);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Starts a new application with the module for each test and stops it afterwards.
    /// </summary>
    public abstract class WorkOrderTestBase : IAsyncLifetime
    {
        protected IAbpApplicationWithInternalServiceProvider Application { get; private set; }

        /// <summary>
        /// Services are resolved from the application's root service provider.
        /// </summary>
        protected T Get<T>() => Application.ServiceProvider.GetRequiredService<T>();

        protected List<object> Events => Get<DistributedEventCollector>().Events;

        protected TestClock Clock => Get<TestClock>();

        public async Task InitializeAsync()
        {
            // The base path points configuration loading at the test output folder.
            Application = await AbpApplicationFactory.CreateAsync<WorkOrderTestModule>(options =>
                options.Configuration.BasePath = AppContext.BaseDirectory);
            await Application.InitializeAsync();
        }

        public async Task DisposeAsync()
        {
            await Application.ShutdownAsync();
            // Shutdown runs module shutdown before the container is disposed.
            Application.Dispose();
        }

        protected async Task<JalrizoUser> AddUserAsync(string userName, string surname = null, string name = null)
        {
            var user = new JalrizoUser(Guid.NewGuid(), userName) { Surname = surname, Name = name };
            return await Get<IJalrizoUserRepository>().InsertAsync(user);
        }

        /// <summary>
        /// The tests wrap the returned handle in using blocks to limit how long the sign-in lasts.
        /// </summary>
        protected IDisposable SignIn(Guid userId) => Get<ICurrentUser>().Change(userId);
    }
}
