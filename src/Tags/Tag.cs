/*
 * A free-text tag belonging to a tenant, stored as an audited aggregate root whose text and tenant
 * have public setters.
 */
using System;

using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.WorkOrder.Tags
{
    public class Tag : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public Guid? TenantId { get; set; }
        public string Text { get; set; }

        protected Tag()
        {

        }

        public Tag(Guid id, string text, Guid? tenantId = null)
        {
            Text = text;
            Id = id;
            TenantId = tenantId;
        }
    }
}
