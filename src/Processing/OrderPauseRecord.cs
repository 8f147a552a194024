/*
 * Stores one pause of an order's process step as an aggregate root holding the order id, process
 * id, start time, an optional end time and a remark. A pause stays open while EndTime is null.
 * SetEndTime closes it and overwrites any earlier value without comparing it to StartTime.
 */
using System;

using Volo.Abp.Domain.Entities;

namespace Jalrinix.WorkOrder.Processing
{
    public class OrderPauseRecord : AggregateRoot<Guid>
    {
        /// <summary>
        /// Parameterless constructor for loading from storage; it leaves every property at its
        /// default.
        /// </summary>
        private OrderPauseRecord()
        {

        }

        public OrderPauseRecord(
            Guid id,
            Guid orderId,
            Guid orderProcessId,
            DateTime startTime,
            DateTime? endTime = null,
            string remark = null
            )
        {
            Id = id;
            OrderId = orderId;
            OrderProcessId = orderProcessId;
            StartTime = startTime;
            EndTime = endTime;
            Remark = remark;
        }

        public virtual Guid OrderId { get; private set; }
        public virtual Guid OrderProcessId { get; private set; }
        /// <summary>
        /// 暂停开始时间
        /// </summary>
        public virtual DateTime StartTime { get; private set; }

        /// <summary>
        /// 暂停结束时间
        /// </summary>
        public virtual DateTime? EndTime { get; private set; }

        public virtual void SetEndTime(DateTime endTime)
        {
            EndTime = endTime;
        }

        public virtual string Remark { get; private set; }
    }
}
