/*
 * Duty user of an order with its own IsDeleted flag. Order.CancelDutyUser sets the flag and
 * Order.AddDutyUser clears it, so the row survives cancellation and can be restored. The key is
 * order plus user.
 */
using System;
using Jalrinix.WorkOrder.Users;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// 当前工单责任人
    /// </summary>
    public class OrderDutyUser : CreationAuditedEntity, IMultiTenant, IWithUserId
    {
        public Guid? TenantId { get; set; }

        public Guid OrderId { get; private set; }
        /// <summary>
        /// 责任人
        /// </summary>
        public Guid UserId { get; private set; }
        public Guid? OrganizationUnitId { get; private set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Delete(true) cancels and Delete(false) restores. The flag is a plain property, separate
        /// from the soft delete of the order itself.
        /// </summary>
        public void Delete(bool value) => IsDeleted = value;
        protected OrderDutyUser()
        {

        }

        public OrderDutyUser(
             Guid orderId, Guid userId,
            Guid? organizationUnitId = null,
             Guid? tenantId = null)
        {
            OrderId = orderId;
            UserId = userId;
            TenantId = tenantId;
            OrganizationUnitId = organizationUnitId;
        }
        public override object[] GetKeys()
        {
            return new object[] { OrderId, UserId };
        }
    }
}
