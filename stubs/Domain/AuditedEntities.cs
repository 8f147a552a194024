// Stand-in for the auditing interfaces and audited base classes of Volo.Abp.Auditing and
// Volo.Abp.Ddd.Domain, which no registry here serves. The in-memory repository fills the fields.
using Volo.Abp;
using Volo.Abp.Auditing;

namespace Volo.Abp.Auditing
{
    public interface IHasCreationTime
    {
        DateTime CreationTime { get; }
    }

    public interface IMustHaveCreator
    {
        Guid CreatorId { get; }
    }
}

namespace Volo.Abp.Domain.Entities.Auditing
{
    public abstract class CreationAuditedEntity : Entity, IHasCreationTime
    {
        public virtual DateTime CreationTime { get; protected set; }
        public virtual Guid? CreatorId { get; protected set; }
    }

    /// <summary>
    /// This class implements only IHasCreationTime and ISoftDelete. Volo.Abp's class also carries
    /// the creator, modification and deletion auditing interfaces.
    /// </summary>
    public abstract class FullAuditedEntity<TKey> : Entity<TKey>, IHasCreationTime, ISoftDelete
    {
        protected FullAuditedEntity()
        {
        }

        protected FullAuditedEntity(TKey id) : base(id)
        {
        }

        public virtual DateTime CreationTime { get; protected set; }
        public virtual Guid? CreatorId { get; protected set; }
        public virtual DateTime? LastModificationTime { get; protected set; }
        public virtual Guid? LastModifierId { get; protected set; }
        public virtual bool IsDeleted { get; protected set; }
        public virtual Guid? DeleterId { get; protected set; }
        public virtual DateTime? DeletionTime { get; protected set; }
    }

    public abstract class FullAuditedAggregateRoot<TKey> : AggregateRoot<TKey>, IHasCreationTime, ISoftDelete
    {
        protected FullAuditedAggregateRoot()
        {
        }

        protected FullAuditedAggregateRoot(TKey id) : base(id)
        {
        }

        public virtual DateTime CreationTime { get; protected set; }
        public virtual Guid? CreatorId { get; protected set; }
        public virtual DateTime? LastModificationTime { get; protected set; }
        public virtual Guid? LastModifierId { get; protected set; }
        public virtual bool IsDeleted { get; protected set; }
        public virtual Guid? DeleterId { get; protected set; }
        public virtual DateTime? DeletionTime { get; protected set; }
    }
}
