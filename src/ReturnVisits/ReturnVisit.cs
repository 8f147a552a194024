/*
 * Stores the result of a follow-up visit for an order, scoped to a tenant: whether the issue was
 * resolved, a remark and a satisfaction score. The constructor defaults to resolved, an empty
 * remark and a score of 5. These three have private setters.
 */
using System;

using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.WorkOrder.ReturnVisits
{
    public class ReturnVisit : FullAuditedEntity<Guid>, IMultiTenant
    {
        public Guid? TenantId { get; set; }

        protected ReturnVisit()
        {

        }
        public ReturnVisit(Guid id, Guid orderId, bool resolve = true, string remark = "", decimal stars = 5, Guid? tenantId = null)
        {
            Id = id;
            TenantId = tenantId;
            OrderId = orderId;
            Resolve = resolve;
            Remark = remark;
            ResultStars = stars;
        }

        public virtual Guid OrderId { get; private set; }

        /// <summary>
        /// 是否已解决
        /// </summary>
        public bool Resolve { get; private set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; private set; }

        /// <summary>
        /// 满意度评分
        /// </summary>
        public decimal ResultStars { get; private set; }
    }
}
