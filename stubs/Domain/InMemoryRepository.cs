// Stand-in for a database behind the repositories of Volo.Abp.Ddd.Domain: an in-memory store, one
// per application instance, and the repository base that fills audit fields, honours the
// soft-delete and tenant filters and publishes the entity and aggregate events.
using System.Collections;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Auditing;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Timing;
using Volo.Abp.Users;

namespace Volo.Abp.Domain.Repositories
{
    /// <summary>
    /// Every stored entity by its entity type, in the order of insertion.
    /// </summary>
    public class InMemoryStore : ISingletonDependency
    {
        private readonly Dictionary<Type, List<object>> _sets = new Dictionary<Type, List<object>>();

        public List<T> Snapshot<T>()
        {
            lock (_sets)
            {
                return _sets.TryGetValue(typeof(T), out var set) ? set.Cast<T>().ToList() : new List<T>();
            }
        }

        public void Add<T>(T entity)
        {
            lock (_sets)
            {
                _sets.GetOrAdd(typeof(T), () => new List<object>()).Add(entity);
            }
        }

        public bool Replace<T>(Func<T, bool> match, T entity)
        {
            lock (_sets)
            {
                var set = _sets.GetOrAdd(typeof(T), () => new List<object>());
                var index = set.FindIndex(x => match((T)x));
                if (index >= 0)
                {
                    set[index] = entity;
                }
                return index >= 0;
            }
        }

        public void Remove<T>(T entity)
        {
            lock (_sets)
            {
                if (_sets.TryGetValue(typeof(T), out var set))
                {
                    set.Remove(entity);
                }
            }
        }
    }

    public class InMemoryRepository<TEntity, TKey> : IRepository<TEntity, TKey>, ITransientDependency
        where TEntity : Entity<TKey>
    {
        protected IServiceProvider ServiceProvider { get; }
        protected InMemoryStore Store => ServiceProvider.GetRequiredService<InMemoryStore>();

        public InMemoryRepository(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// The stored entities of this repository that pass the enabled data filters.
        /// </summary>
        protected IQueryable<TEntity> GetQueryable() => GetQueryable<TEntity>();

        /// <summary>
        /// The stored entities of another type, under the same filters.
        /// </summary>
        protected IQueryable<T> GetQueryable<T>()
        {
            var softDelete = ServiceProvider.GetRequiredService<IDataFilter<ISoftDelete>>();
            var multiTenant = ServiceProvider.GetRequiredService<IDataFilter<IMultiTenant>>();
            var tenantId = ServiceProvider.GetRequiredService<ICurrentTenant>().Id;
            // The list is copied now, so a later insert or delete does not show in the returned
            // query. A database query would run only when it is enumerated.
            return Store.Snapshot<T>()
                .Where(e => !(softDelete.IsEnabled && e is ISoftDelete { IsDeleted: true }))
                .Where(e => !(multiTenant.IsEnabled && e is IMultiTenant m && m.TenantId != tenantId))
                .AsQueryable();
        }

        /// <summary>
        /// includeDetails and the token are ignored, and the stored object is returned with
        /// whatever collections it holds in memory.
        /// </summary>
        public virtual Task<TEntity> FindAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(GetQueryable().FirstOrDefault(e => e.Id.Equals(id)));
        }

        /// <summary>
        /// autoSave and the token are ignored, and each write lands in the store at once.
        /// Volo.Abp's repositories pass the token on and save only with autoSave or when the unit
        /// of work ends.
        /// </summary>
        public virtual async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            SetCreation(entity);
            Store.Add(entity);
            await PublishAsync(new EntityCreatedEventData<TEntity>(entity), entity);
            return entity;
        }

        public virtual async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            SetCreation(entity);
            SetProperty(entity, "LastModificationTime", Now, always: true);
            SetProperty(entity, "LastModifierId", CurrentUserId, always: true);
            if (!Store.Replace(e => e.Id.Equals(entity.Id), entity))
            {
                throw new EntityNotFoundException(typeof(TEntity), entity.Id);
            }
            await PublishAsync(new EntityUpdatedEventData<TEntity>(entity), entity);
            return entity;
        }

        public virtual async Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            await ServiceProvider.GetRequiredService<ILocalEventBus>().PublishAsync(new EntityDeletingEventData<TEntity>(entity));
            if (entity is ISoftDelete)
            {
                SetProperty(entity, "IsDeleted", true, always: true);
                SetProperty(entity, "DeletionTime", Now, always: true);
                SetProperty(entity, "DeleterId", CurrentUserId, always: true);
            }
            else
            {
                Store.Remove(entity);
            }
            await PublishDistributedEventsAsync(entity);
        }

        public virtual async Task DeleteAsync(TKey id, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var entity = await FindAsync(id, cancellationToken: cancellationToken);
            if (entity != null)
            {
                await DeleteAsync(entity, autoSave, cancellationToken);
            }
        }

        private DateTime Now => ServiceProvider.GetRequiredService<IClock>().Now;

        private Guid? CurrentUserId => ServiceProvider.GetRequiredService<ICurrentUser>().Id;

        private async Task PublishAsync(object localEvent, TEntity entity)
        {
            await ServiceProvider.GetRequiredService<ILocalEventBus>().PublishAsync(localEvent);
            await PublishDistributedEventsAsync(entity);
        }

        /// <summary>
        /// Each queued aggregate event is published right away, one at a time. Volo.Abp holds them
        /// until the unit of work completes.
        /// </summary>
        private async Task PublishDistributedEventsAsync(TEntity entity)
        {
            if (entity is AggregateRoot<TKey> aggregateRoot)
            {
                var bus = ServiceProvider.GetRequiredService<IDistributedEventBus>();
                foreach (var eventData in aggregateRoot.TakeDistributedEvents())
                {
                    await bus.PublishAsync(eventData);
                }
            }
        }

        /// <summary>
        /// Fills the unset creation fields and tenant of the entity and of the entities in its collections.
        /// </summary>
        private void SetCreation(TEntity entity)
        {
            var children = entity.GetType().GetProperties()
                .Where(p => p.GetIndexParameters().Length == 0 && p.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(p.PropertyType))
                .SelectMany(p => (p.GetValue(entity) as IEnumerable)?.OfType<Entity>() ?? Enumerable.Empty<Entity>());
            foreach (var target in children.Prepend(entity))
            {
                if (target is IHasCreationTime)
                {
                    SetProperty(target, "CreationTime", Now);
                }
                SetProperty(target, "CreatorId", CurrentUserId);
                if (target is IMultiTenant)
                {
                    SetProperty(target, "TenantId", ServiceProvider.GetRequiredService<ICurrentTenant>().Id);
                }
            }
        }

        private static void SetProperty(object target, string name, object value, bool always = false)
        {
            var property = target.GetType().GetProperty(name);
            if (property?.SetMethod == null || (value == null && !always))
            {
                return;
            }
            var current = property.GetValue(target);
            var unset = current == null || current.Equals(Activator.CreateInstance(Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
            if (always || unset)
            {
                property.SetValue(target, value);
            }
        }
    }
}
