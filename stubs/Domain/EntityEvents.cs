// Stand-in for the entity event types of Volo.Abp.Ddd.Domain, which no registry here serves.
namespace Volo.Abp.Domain.Entities.Events
{
    public abstract class EntityEventData<TEntity>
    {
        protected EntityEventData(TEntity entity)
        {
            Entity = entity;
        }

        public TEntity Entity { get; }
    }

    /// <summary>
    /// This class derives straight from EntityEventData. In Volo.Abp it derives from
    /// EntityChangedEventData.
    /// </summary>
    public class EntityCreatedEventData<TEntity> : EntityEventData<TEntity>
    {
        public EntityCreatedEventData(TEntity entity) : base(entity)
        {
        }
    }

    public class EntityUpdatedEventData<TEntity> : EntityEventData<TEntity>
    {
        public EntityUpdatedEventData(TEntity entity) : base(entity)
        {
        }
    }

    public class EntityDeletingEventData<TEntity> : EntityEventData<TEntity>
    {
        public EntityDeletingEventData(TEntity entity) : base(entity)
        {
        }
    }
}

namespace Volo.Abp.Domain.Entities.Events.Distributed
{
    public class EntityUpdatedEto<TEntity>
    {
        public EntityUpdatedEto(TEntity entity)
        {
            Entity = entity;
        }

        public TEntity Entity { get; }
    }
}
