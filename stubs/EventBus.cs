// Stand-in for Volo.Abp.EventBus, which no registry here serves. Both buses dispatch in process to
// every registered handler of the event's type, as a distributed bus does with no broker configured.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.EventBus
{
    public interface ILocalEventHandler<in TEvent>
    {
        Task HandleEventAsync(TEvent eventData);
    }

    public interface ILocalEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class;
    }

    /// <summary>
    /// The handler classes found among the registered services once every module has configured them.
    /// </summary>
    public class EventHandlerTypes
    {
        public EventHandlerTypes(IEnumerable<Type> types)
        {
            Types = types.ToList();
        }

        public IReadOnlyList<Type> Types { get; }

        public static EventHandlerTypes FindIn(IServiceCollection services)
        {
            return new EventHandlerTypes(services
                .Where(d => !d.IsKeyedService && d.ImplementationType != null)
                .Select(d => d.ImplementationType)
                .Where(t => t.GetInterfaces().Any(i => i.IsGenericType &&
                    (i.GetGenericTypeDefinition() == typeof(ILocalEventHandler<>) ||
                     i.GetGenericTypeDefinition() == typeof(Distributed.IDistributedEventHandler<>))))
                .Distinct());
        }
    }

    /// <summary>
    /// Resolves each handler of the event's runtime type in a scope of its own and awaits it.
    /// </summary>
    public abstract class InProcessEventBus
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly EventHandlerTypes _handlerTypes;
        private readonly Type _handlerInterface;

        protected InProcessEventBus(IServiceScopeFactory serviceScopeFactory, EventHandlerTypes handlerTypes, Type handlerInterface)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _handlerTypes = handlerTypes;
            _handlerInterface = handlerInterface;
        }

        public virtual async Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class
        {
            var handlerType = _handlerInterface.MakeGenericType(eventData.GetType());
            var method = handlerType.GetMethod("HandleEventAsync");
            foreach (var type in _handlerTypes.Types.Where(handlerType.IsAssignableFrom))
            {
                using var scope = _serviceScopeFactory.CreateScope();
                var handler = scope.ServiceProvider.GetRequiredService(type);
                // Handlers run one after another, and the first one that throws stops the rest,
                // unlike ABP, which runs every handler and then rethrows the exceptions it
                // collected.
                await (Task)method.Invoke(handler, new object[] { eventData });
            }
        }
    }

    public class LocalEventBus : InProcessEventBus, ILocalEventBus, ISingletonDependency
    {
        public LocalEventBus(IServiceScopeFactory serviceScopeFactory, EventHandlerTypes handlerTypes)
            : base(serviceScopeFactory, handlerTypes, typeof(ILocalEventHandler<>))
        {
        }
    }
}

namespace Volo.Abp.EventBus.Distributed
{
    public interface IDistributedEventHandler<in TEvent>
    {
        Task HandleEventAsync(TEvent eventData);
    }

    public interface IDistributedEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class;
    }

    public class LocalDistributedEventBus : InProcessEventBus, IDistributedEventBus, ISingletonDependency
    {
        public LocalDistributedEventBus(IServiceScopeFactory serviceScopeFactory, EventHandlerTypes handlerTypes)
            : base(serviceScopeFactory, handlerTypes, typeof(IDistributedEventHandler<>))
        {
        }
    }
}
