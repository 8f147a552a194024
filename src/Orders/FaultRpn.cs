using System;
using System.ComponentModel.DataAnnotations;

using Volo.Abp.Auditing;

namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// Fault risk scores. Each of the three factors is meant to be 1 to 10, although nothing here
    /// enforces that. Their product gives the risk number, for example 4 × 7 × 3 = 84, with a
    /// maximum of 1000.
    /// </summary>
    public class FaultRpn
    {
        /// <summary>
        /// 频度: 范围: 1-10
        /// </summary>
        public virtual int Probability { get; set; }
        /// <summary>
        /// 频度评分理由凭据
        /// </summary>
        public virtual string ProbabilityVoucher { get; set; }
        /// <summary>
        /// 严重度 : 范围: 1-10
        /// </summary>
        public virtual int Severity { get; set; }
        /// <summary>
        /// 严重度评分理由凭据
        /// </summary>
        public virtual string SeverityVoucher { get; set; }
        /// <summary>
        /// 可检测度 范围: 1-10
        /// </summary>
        public virtual int Detection { get; set; }

        /// <summary>
        /// 可检测度评分理由凭据
        /// </summary>
        public virtual string DetectionVoucher { get; set; }

        /// <summary> /// FMEA时间范围: [CreateTime,CurrentTime] /// </summary>
        public DateTime CreationTime { get; set; }
    }

}
