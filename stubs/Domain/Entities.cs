// Stand-in for the entity base classes of Volo.Abp.Ddd.Domain, which no registry here serves.
using Volo.Abp;

namespace Volo.Abp.Domain.Entities
{
    public abstract class Entity
    {
        public abstract object[] GetKeys();
    }

    public abstract class Entity<TKey> : Entity
    {
        public virtual TKey Id { get; protected set; }

        protected Entity()
        {
        }

        protected Entity(TKey id)
        {
            Id = id;
        }

        public override object[] GetKeys()
        {
            return new object[] { Id };
        }
    }

    /// <summary>
    /// Queues distributed events until the repository that saves the aggregate takes and publishes them.
    /// </summary>
    public abstract class AggregateRoot<TKey> : Entity<TKey>
    {
        private readonly List<object> _distributedEvents = new List<object>();

        protected AggregateRoot()
        {
        }

        protected AggregateRoot(TKey id) : base(id)
        {
        }

        protected virtual void AddDistributedEvent(object eventData)
        {
            _distributedEvents.Add(eventData);
        }

        /// <summary>
        /// Returns the queued events and empties the queue.
        /// </summary>
        public virtual IReadOnlyList<object> TakeDistributedEvents()
        {
            var events = _distributedEvents.ToArray();
            _distributedEvents.Clear();
            return events;
        }
    }

    public class EntityNotFoundException : AbpException
    {
        public EntityNotFoundException(Type entityType, object id)
            : base($"There is no entity {entityType.FullName} with id {id}.")
        {
        }
    }
}
