/*
 * Holds one person's fault assessment for an order: the device, the fault document, the reason and
 * time, and three integer ratings, each paired with a text justification. GetKeys returns OrderId
 * and UserId, so that pair identifies the entity and neither can change after construction. The
 * public constructor sets every field. Update rewrites only the descriptive fields, and only when
 * it is called with the same order and user.
 */
using JetBrains.Annotations;
using System;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// 工单的故障信息
    /// </summary>
    public class OrderFaultInfo : Entity,IHasCreationTime
    {
        /// <summary>
        /// ef core
        /// </summary>
        private OrderFaultInfo()
        {
        }

        /// <summary>
        /// Each rating defaults to 0 and is stored without any range check. CreationTime is
        /// assigned only when creationTime is given; otherwise it keeps its default value.
        /// </summary>
        public OrderFaultInfo(Guid orderId,
            Guid userId,
            Guid deviceId,
            Guid faultDocumentId,
            string faultReason,
            DateTime? faultTime = null,
            int probability = 0,
            string probabilityVoucher = null,
            int severity = 0,
            string severityVoucher = null,
            int detection = 0,
            string detectionVoucher = null,
            DateTime? creationTime = null)
        {
            OrderId = orderId;
            UserId = userId;
            DeviceId = deviceId;
            FaultDocumentId = faultDocumentId;
            FaultReason = faultReason;
            FaultTime = faultTime;
            Probability = probability;
            ProbabilityVoucher = probabilityVoucher;
            Severity = severity;
            SeverityVoucher = severityVoucher;
            Detection = detection;
            DetectionVoucher = detectionVoucher;
            if (creationTime != null)
            {
                CreationTime = creationTime.Value;
            }
        }

        /// <summary>
        /// Acts only when orderId and userId match the stored key pair. On a mismatch nothing
        /// changes, and the same instance is still returned, so the return value doesn't show which
        /// case ran. Any optional argument that isn't passed resets its field to null or 0; it does
        /// not keep the old value. The [NotNull] marks on Guid parameters are annotations only,
        /// because a Guid can't be null.
        /// </summary>
        public virtual OrderFaultInfo Update([NotNull] Guid orderId,
            [NotNull] Guid userId,
            Guid deviceId,
            Guid faultDocumentId,
            string faultReason,
            DateTime? faultTime = null,
            int probability = 0,
            string probabilityVoucher = null,
            int severity = 0,
            string severityVoucher = null,
            int detection = 0,
            string detectionVoucher = null)
        {
            if (OrderId == orderId && UserId == userId)
            {
                DeviceId = deviceId;
                FaultDocumentId = faultDocumentId;
                FaultReason = faultReason;
                FaultTime = faultTime;
                Probability = probability;
                ProbabilityVoucher = probabilityVoucher;
                Severity = severity;
                SeverityVoucher = severityVoucher;
                Detection = detection;
                DetectionVoucher = detectionVoucher;
            }
            return this;
        }

        public virtual Guid DeviceId { get; private set; }
        public virtual Guid OrderId { get; private set; }
        public virtual Guid UserId { get; private set; }
        public virtual Guid FaultDocumentId { get; private set; }
        /// <summary>
        /// 故障原因
        /// </summary>
        public virtual string FaultReason { get; private set; }
        /// <summary>
        /// 发生
        /// 时间
        /// </summary>
        public virtual DateTime? FaultTime { get; private set; }
        /// <summary>
        /// 发生概率
        /// 评级(1-10)
        /// </summary>
        public virtual int Probability { get; set; }
        /// <summary>
        /// 发生概率
        /// 理由
        /// </summary>
        public virtual string ProbabilityVoucher { get; set; }
        /// <summary>
        /// 故障严重度
        /// 评级(1-10)
        /// </summary>
        public virtual int Severity { get; set; }
        /// <summary>
        /// 故障严重度
        /// 理由
        /// </summary>
        public virtual string SeverityVoucher { get; set; }
        /// <summary>
        /// 监测度
        /// </summary>
        public virtual int Detection { get; set; }
        /// <summary>
        /// 监测度
        /// 理由
        /// </summary>
        public virtual string DetectionVoucher { get; set; }
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// The composite key is what Update compares against, so OrderId and UserId must never be
        /// reassigned.
        /// </summary>
        public override object[] GetKeys()
        {
            return new object[] { OrderId, UserId };
        }
    }
}
