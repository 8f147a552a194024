// Stand-in for Volo.Abp.BackgroundWorkers and the timer of Volo.Abp.Threading, which no registry
// here serves. Workers added at application initialization start then and stop at shutdown.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.Threading;

namespace Volo.Abp.Threading
{
    /// <summary>
    /// Calls Elapsed every Period milliseconds after Start, each call after the previous one ends.
    /// </summary>
    public class AbpAsyncTimer : ITransientDependency, IDisposable
    {
        private readonly ILogger<AbpAsyncTimer> _logger;
        private readonly Timer _timer;
        private volatile bool _running;

        public AbpAsyncTimer(ILogger<AbpAsyncTimer> logger)
        {
            _logger = logger;
            _timer = new Timer(_ => TimerCallBack(), null, Timeout.Infinite, Timeout.Infinite);
        }

        public Func<AbpAsyncTimer, Task> Elapsed { get; set; } = _ => Task.CompletedTask;

        public int Period { get; set; }

        public void Start()
        {
            _running = true;
            _timer.Change(Period, Timeout.Infinite);
        }

        /// <summary>
        /// Stop returns at once, even while Elapsed is running. Volo.Abp's timer waits for that
        /// call to end, but here a running call can still finish after Stop.
        /// </summary>
        public void Stop()
        {
            _running = false;
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private async void TimerCallBack()
        {
            try
            {
                await Elapsed(this);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "A timed run failed.");
            }
            if (_running)
            {
                _timer.Change(Period, Timeout.Infinite);
            }
        }

        public void Dispose() => _timer.Dispose();
    }
}

namespace Volo.Abp.BackgroundWorkers
{
    public interface IBackgroundWorker : ISingletonDependency
    {
        Task StartAsync(CancellationToken cancellationToken = default);

        Task StopAsync(CancellationToken cancellationToken = default);
    }

    public class PeriodicBackgroundWorkerContext
    {
        public PeriodicBackgroundWorkerContext(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        public IServiceProvider ServiceProvider { get; }
    }

    public abstract class AsyncPeriodicBackgroundWorkerBase : IBackgroundWorker
    {
        protected AbpAsyncTimer Timer { get; }
        protected IServiceScopeFactory ServiceScopeFactory { get; }

        protected AsyncPeriodicBackgroundWorkerBase(AbpAsyncTimer timer, IServiceScopeFactory serviceScopeFactory)
        {
            Timer = timer;
            ServiceScopeFactory = serviceScopeFactory;
            Timer.Elapsed = Timer_Elapsed;
        }

        public virtual Task StartAsync(CancellationToken cancellationToken = default)
        {
            Timer.Start();
            return Task.CompletedTask;
        }

        public virtual Task StopAsync(CancellationToken cancellationToken = default)
        {
            Timer.Stop();
            return Task.CompletedTask;
        }

        private async Task Timer_Elapsed(AbpAsyncTimer timer)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            await DoWorkAsync(new PeriodicBackgroundWorkerContext(scope.ServiceProvider));
        }

        protected abstract Task DoWorkAsync(PeriodicBackgroundWorkerContext workerContext);
    }

    public interface IBackgroundWorkerManager
    {
        IReadOnlyList<IBackgroundWorker> Workers { get; }

        Task AddAsync(IBackgroundWorker worker);

        Task StopAsync();
    }

    /// <summary>
    /// Starts each worker as it is added; the workers in the list are the running ones.
    /// </summary>
    public class BackgroundWorkerManager : IBackgroundWorkerManager, ISingletonDependency
    {
        private readonly List<IBackgroundWorker> _workers = new List<IBackgroundWorker>();

        public IReadOnlyList<IBackgroundWorker> Workers => _workers;

        /// <summary>
        /// The worker starts as soon as it is added, and it joins the list only if starting
        /// succeeds. Volo.Abp's manager adds the worker first and starts it only when the manager
        /// itself is running.
        /// </summary>
        public async Task AddAsync(IBackgroundWorker worker)
        {
            await worker.StartAsync();
            _workers.Add(worker);
        }

        public async Task StopAsync()
        {
            foreach (var worker in _workers)
            {
                await worker.StopAsync();
            }
            _workers.Clear();
        }
    }

    public static class BackgroundWorkersApplicationInitializationContextExtensions
    {
        public static async Task AddBackgroundWorkerAsync<TWorker>(this ApplicationInitializationContext context)
            where TWorker : IBackgroundWorker
        {
            await context.ServiceProvider.GetRequiredService<IBackgroundWorkerManager>()
                .AddAsync(context.ServiceProvider.GetRequiredService<TWorker>());
        }
    }

    public class AbpBackgroundWorkersModule : AbpModule
    {
        public override async Task OnApplicationShutdownAsync(ApplicationShutdownContext context)
        {
            await context.ServiceProvider.GetRequiredService<IBackgroundWorkerManager>().StopAsync();
        }
    }
}
