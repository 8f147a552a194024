/*
 * Audit decision recorded against an order, with a result and an optional remark.
 */
using System;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderAuditRecord : Entity<Guid>, IHasCreationTime, IMustHaveCreator
    {
        public OrderAuditRecord()
        {

        }
        public OrderAuditRecord(Guid id, Guid orderId, AuditResult result, string remark = null) : base(id)
        {
            OrderId = orderId;
            Remark = remark;
            Result = result;
        }

        public virtual Guid OrderId { get; private set; }

        public virtual string Remark { get; set; }

        public virtual AuditResult Result { get; set; }
        /// <summary>
        /// CreationTime and CreatorId have private setters. Through IHasCreationTime and
        /// IMustHaveCreator, ABP's auditing fills them when the record is saved.
        /// </summary>
        public virtual DateTime CreationTime { get; private set; }
        public virtual Guid CreatorId { get; private set; }
    }
}
