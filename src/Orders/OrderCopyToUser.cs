/*
 * Links a user to an order as a copy recipient, optionally within an organization unit. The row
 * carries creation auditing and the order's tenant id.
 */
using System;
using Jalrinix.WorkOrder.Users;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderCopyToUser : CreationAuditedEntity, IMultiTenant, IWithUserId
    {
        public virtual Guid? TenantId { get; set; }

        /// <summary>
        /// 所属工单
        /// </summary>
        public virtual Guid OrderId { get; private set; }
        /// <summary>
        /// 归属机构
        /// </summary>
        public virtual Guid? OrganizationUnitId { get; private set; }
        /// <summary>
        /// 抄送用户
        /// </summary>
        public virtual Guid UserId { get; private set; }

        protected OrderCopyToUser()
        {

        }

        public OrderCopyToUser(
             Guid orderId, Guid userId,
            Guid? organizationUnitId = null,
             Guid? tenantId = null)
        {
            OrderId = orderId;
            UserId = userId;
            OrganizationUnitId = organizationUnitId;
            TenantId = tenantId;
        }

        /// <summary>
        /// Composite key of order and user. The organization unit is not part of it, although
        /// Order.CopyToUser compares the unit when looking for an existing entry.
        /// </summary>
        public override object[] GetKeys()
        {
            return new object[] { OrderId, UserId };
        }
    }
}
