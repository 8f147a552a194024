/*
 * Tracks one extra form attached to an order's process step, identified by the composite key of
 * order id, form instance id and process id. Callers set Submitted and Audited directly.
 * SetCompleted derives Completed from those two together with NeedAudit and Necessary.
 */
using System;

using Volo.Abp.Domain.Entities;

namespace Jalrinix.WorkOrder.Processing
{
    /// <summary>
    /// 工单流程中的额外表单
    /// </summary>
    public class OrderProcessExtraForm : Entity
    {
        public OrderProcessExtraForm()
        {
        }
        public OrderProcessExtraForm(Guid orderId, Guid processId, Guid formInstanceId, string name, bool needAudit = false, bool necessary = false)
        {
            ProcessId = processId;
            OrderId = orderId;
            FormInstanceId = formInstanceId;
            Name = name;
            NeedAudit = needAudit;
            Necessary = necessary;
        }

        /// <summary>
        /// 工单orderId是额外表单的子对象
        /// </summary>
        public virtual Guid OrderId { get; private set; }

        /// <summary>
        /// 关联的额外表单实例
        /// </summary>
        public virtual Guid FormInstanceId { get; private set; }
        /// <summary>
        /// 名称，标记
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// 提交
        /// </summary>
        public virtual bool Submitted { get; set; }
        /// <summary>
        /// 审核
        /// </summary>
        public virtual bool Audited { get; set; }

        /// <summary>
        /// 是否需要审核
        /// </summary>
        public virtual bool NeedAudit { get; private set; }

        /// <summary>
        /// 是否已完成
        /// </summary>
        public virtual bool Completed { get; set; }
        /// <summary>
        /// Completed changes only in the three matched cases and otherwise keeps its old value. For
        /// example, NeedAudit true, Submitted true and Audited false match none, so Completed stays
        /// as it was; NeedAudit false with Submitted true gives true; Necessary true with nothing
        /// submitted or audited gives false.
        /// </summary>
        public virtual OrderProcessExtraForm SetCompleted()
        {
            if (Necessary && !Submitted && Audited == false)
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
        /// 是否必要
        /// </summary>
        public virtual bool Necessary { get; private set; }

        /// <summary>
        /// 工单流程Id是额外表单的子对象
        /// </summary>
        public virtual Guid ProcessId { get; private set; }

        /// <summary>
        /// Overrides the entity key so identity is the triple of OrderId, FormInstanceId and
        /// ProcessId.
        /// </summary>
        public override object[] GetKeys()
        {
            return new object[] { OrderId, FormInstanceId, ProcessId };
        }
    }
}
