using System;

using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.WorkOrder.Processing
{
    public class OrderTransformation : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        /// <summary>
        /// IMultiTenant:租户层级:目的：方便以这个聚合根为顶级过滤器
        /// </summary>
        public virtual Guid? TenantId { get; private set; }
        /// <summary>
        /// 处理步骤Id与本对象一对一
        /// </summary>
        public virtual Guid OrderId { get; private set; }
        public virtual Guid ProcessId { get; private set; }

        /// <summary>
        /// 前一个处理人 ： 组织结构就是处理时的上下文信息
        /// </summary>
        public virtual Guid PreviousProcessor { get; private set; }
        /// <summary>
        /// 下一个处理人
        /// </summary>
        public virtual Guid? NextProcessor { get; private set; }
        /// <summary>
        /// 是否已查看： ：一般更新为标记：目的：   防止暂停的影响统计
        /// </summary>
        public virtual bool Viewed { get; private set; }

        /// <summary>
        /// 开始时间:可以为空：一般是处理者看到流转时更新：目的： 防止暂停的影响统计
        /// </summary>
        public virtual DateTime? StartTime { get; private set; }
        /// <summary>
        /// 结束时间 ： 处理者点击结束时更新
        /// </summary>
        public virtual DateTime? FinishTime { get; private set; }

        /// <summary>
        /// 是否已处理完成
        /// </summary>
        public virtual bool Ended { get; protected set; }
        /// <summary>
        /// Sets only the flag; FinishTime changes only through the constructor or SetFinishTime.
        /// </summary>
        public virtual void End()
        {
            Ended = true;
        }

        /// <summary>
        /// 上一次的流转记录Id
        /// </summary>
        public virtual Guid? LastTransformationId { get; protected set; }
        public virtual void SetLastTransformationId(Guid lastTransformationId)
        {
            LastTransformationId = lastTransformationId;
        }

        protected OrderTransformation()
        {
            Viewed = false;
        }

        /// <summary>
        /// Start and end are stored as given. The manager passes none when a step is created and
        /// the caller's values on transfer or completion.
        /// </summary>
        public OrderTransformation(Guid id,
            Guid orderId,
            Guid processId,
            Guid previousProcessor,
            Guid? nextProcessor = null,
            DateTime? start = null,
            DateTime? end = null,
            Guid? tenantId = null)
        {
            TenantId = tenantId;
            Id = id;
            OrderId = orderId;
            ProcessId = processId;
            PreviousProcessor = previousProcessor;
            NextProcessor = nextProcessor;
            StartTime = start;
            FinishTime = end;
            Viewed = false;
        }

        /// <summary>
        /// Nothing sets Viewed back to false, so viewing is one-way, and repeated calls have no
        /// further effect.
        /// </summary>
        public virtual void View()
        {
            Viewed = true;
        }

        /// <summary>
        /// Overwrites any earlier finish time without checking it against StartTime.
        /// </summary>
        public virtual void SetFinishTime(DateTime time)
        {
            FinishTime = time;
        }
    }
}
