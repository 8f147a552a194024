/*
 * Extra form attached to an order, tracked by submission, audit and completion flags. It is keyed
 * by order and form instance, which matches Order.AddExtraForm. Completed is recomputed only when
 * SetCompleted is called.
 */
using System;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderExtraForm : Entity
    {
        public virtual Guid OrderId { get; private set; }
        public virtual Guid FormInstanceId { get; private set; }
        public virtual string Name { get; set; }
        /// <summary>
        /// 已提交
        /// </summary>
        public virtual bool Submitted { get; set; }
        /// <summary>
        /// 已审核
        /// </summary>
        public virtual bool Audited { get; set; }
        /// <summary>
        /// 需要审核
        /// </summary>
        public virtual bool NeedAudit { get; private set; }
        /// <summary>
        /// 表单是否已完成
        /// </summary>
        public virtual bool Completed { get; set; }

        /// <summary>
        /// Checks three cases in turn: a necessary form that is neither submitted nor audited is
        /// incomplete, a submitted and audited form is complete, and a submitted form that needs no
        /// audit is complete. Any other combination leaves Completed as it was. For example,
        /// NeedAudit true, Submitted true and Audited false keeps the previous value, and so does a
        /// form that is neither necessary nor submitted.
        /// </summary>
        public virtual OrderExtraForm SetCompleted()
        {
            if (Necessary && !Submitted && !Audited)
            {
                Completed = false;
            }
            else if (Submitted && Audited)
            {
                Completed = true;
            }
            else if (!NeedAudit && Submitted)
            {
                Completed = true;
            }
            return this;
        }
        /// <summary>
        /// 表单是否必填
        /// </summary>
        public virtual bool Necessary { get; private set; }

        protected OrderExtraForm()
        {

        }
        public OrderExtraForm(Guid orderId, Guid formInstanceId, string name, bool needAudit = false, bool necessary = false)
        {
            OrderId = orderId;
            FormInstanceId = formInstanceId;
            Name = name;
            NeedAudit = needAudit;
            Necessary = necessary;

        }

        /// <summary>
        /// Composite key of order and form instance, so one instance appears once per order.
        /// </summary>
        public override object[] GetKeys()
        {
            return new object[] { OrderId, FormInstanceId };
        }
    }
}
