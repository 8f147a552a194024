// Stand-ins for Volo.Abp.MultiTenancy, Volo.Abp.Users (the sign-in stand-in), Volo.Abp.Data,
// Volo.Abp.Timing, Volo.Abp.Guids, Volo.Abp.Threading and Volo.Abp.Uow, which no registry here
// serves. Each scoped value is held per application instance and per async flow.
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp
{
    /// <summary>
    /// A value that Change sets for the current async flow until the returned scope is disposed.
    /// </summary>
    public class AmbientValue<T>
    {
        private readonly AsyncLocal<Tuple<T>> _value = new AsyncLocal<Tuple<T>>();
        private readonly T _default;

        public AmbientValue(T defaultValue = default)
        {
            _default = defaultValue;
        }

        public T Value => _value.Value == null ? _default : _value.Value.Item1;

        public IDisposable Change(T value)
        {
            var previous = _value.Value;
            _value.Value = Tuple.Create(value);
            return new DisposeAction(() => _value.Value = previous);
        }
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant
    {
        Guid? TenantId { get; }
    }

    public interface ICurrentTenant
    {
        Guid? Id { get; }

        IDisposable Change(Guid? id);
    }

    public class CurrentTenant : ICurrentTenant, ISingletonDependency
    {
        private readonly AmbientValue<Guid?> _id = new AmbientValue<Guid?>();

        public Guid? Id => _id.Value;

        public IDisposable Change(Guid? id) => _id.Change(id);
    }
}

namespace Volo.Abp.Users
{
    /// <summary>
    /// The signed-in user. Change signs a user in for a scope; there is no sign-in service here.
    /// </summary>
    public interface ICurrentUser
    {
        Guid? Id { get; }

        IDisposable Change(Guid? userId);
    }

    public class CurrentUser : ICurrentUser, ISingletonDependency
    {
        private readonly AmbientValue<Guid?> _id = new AmbientValue<Guid?>();

        public Guid? Id => _id.Value;

        public IDisposable Change(Guid? userId) => _id.Change(userId);
    }
}

namespace Volo.Abp.Data
{
    public interface IDataFilter<TFilter>
    {
        bool IsEnabled { get; }

        IDisposable Disable();
    }

    /// <summary>
    /// Enabled unless disabled for a scope. Registered as an open generic singleton.
    /// </summary>
    public class DataFilter<TFilter> : IDataFilter<TFilter>
    {
        private readonly AmbientValue<bool> _enabled = new AmbientValue<bool>(true);

        public bool IsEnabled => _enabled.Value;

        public IDisposable Disable() => _enabled.Change(false);
    }
}

namespace Volo.Abp.Timing
{
    public interface IClock
    {
        DateTime Now { get; }
    }

    public class Clock : IClock, ISingletonDependency
    {
        public DateTime Now => DateTime.Now;
    }
}

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator
    {
        Guid Create();
    }

    public class RandomGuidGenerator : IGuidGenerator, ISingletonDependency
    {
        public Guid Create() => Guid.NewGuid();
    }
}

namespace Volo.Abp.Threading
{
    public interface ICancellationTokenProvider
    {
        CancellationToken Token { get; }
    }

    public class NullCancellationTokenProvider : ICancellationTokenProvider, ISingletonDependency
    {
        public CancellationToken Token => CancellationToken.None;
    }
}

namespace Volo.Abp.Uow
{
    /// <summary>
    /// A marker: the in-memory store keeps each write at once, so there is no unit of work to open.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface)]
    public class UnitOfWorkAttribute : Attribute
    {
    }
}
