/*
 * A fully audited record of one action on an order: who acted, when, what kind of action and a
 * readable message, plus an optional string id of a related business entity. Every property except
 * EntityId has a protected setter, so from outside only EntityId can change after construction.
 */
using System;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// 工单日志
    /// </summary>
    public class OrderLog : FullAuditedEntity<Guid>
    {
        /// <summary>
        /// 工单
        /// </summary>
        public virtual Guid OrderId { get; protected set; }

        /// <summary>
        /// 信息
        /// </summary>
        public virtual string LogInfomation { get; protected set; }

        /// <summary>
        /// 记录人
        /// </summary>
        public virtual Guid Operator { get; protected set; }

        /// <summary>
        /// 记录时间
        /// </summary>
        public virtual DateTime OperationTime { get; protected set; }

        public virtual OrderLogTypes OrderLogType { get; protected set; }

        /// <summary>
        /// 业务实体标识
        /// </summary>
        public virtual string EntityId { get; set; }

        protected OrderLog()
        {
        }
        
        /// <summary>
        /// The caller supplies the id; OrderLogManager.LogAsync passes one from GuidGenerator
        /// together with Clock.Now.
        /// </summary>
        public OrderLog(Guid id,
            Guid orderId,
            string logInfomation ,
            Guid operatorUserId,
            DateTime operationTime,
            OrderLogTypes logType,
            string entityId = null)
        {
            Id = id;
            OrderId = orderId;
            LogInfomation = logInfomation;
            Operator = operatorUserId;
            OperationTime = operationTime;
            OrderLogType = logType;
            EntityId = entityId;
        }
    }
}
