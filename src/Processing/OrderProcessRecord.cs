/*
 * Records one handling action on an order as a tenant-scoped aggregate root: who acted and in
 * which organization unit, the record type, a message, an optional file token and remark, optional
 * start and finish times, and the next processor. Most values are fixed by the constructor. Only
 * ProcessInfo, FileToken and Remark change afterwards, through chainable setters, and tags are
 * kept unique by text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalrinix.WorkOrder.Users;

using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.WorkOrder.Processing
{

    /// <summary>
    /// 工单处理记录
    /// </summary>
    public class OrderProcessRecord : FullAuditedAggregateRoot<Guid>, IMultiTenant, IWithUserId
    {
        public virtual Guid? TenantId { get; private set; }
        public virtual Guid OrderId { get; private set; }
        public virtual Guid? ProcessId { get; private set; }

        /// <summary>
        /// 用户Id  Handler
        /// </summary>
        public virtual Guid UserId { get; private set; }


        /// <summary>
        /// 当前流程的用户的组织结构
        /// </summary>
        public virtual Guid? OrganizationUnitId { get; private set; }



        /// <summary>
        /// 处理记录的类型
        /// </summary>
        public virtual OrderProcessRecordType RecordType { get; private set; }

        /// <summary>
        /// 处理信息： 一般初始化就有
        /// </summary>
        public virtual string ProcessInfo { get; private set; }
        /// <summary>
        /// 文件token
        /// </summary>
        public virtual string FileToken { get; private set; }

        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; private set; }

        /// <summary>
        /// 开始时间，一般初始化就有
        /// </summary>
        public virtual DateTime? StartTime { get; private set; }
      
        /// <summary>
        /// 完成时间： 如果由前端处理，一般初始化就有
        /// </summary>
        public virtual DateTime? FinishTime { get; private set; }


        /// <summary>
        /// 下一个处理人
        /// </summary>
        public virtual Guid? NextProcessor { get; private set; }
        /// <summary>
        /// 下一个处理人的组织结构Id
        /// </summary>
        public virtual Guid? NextOrganizationUnitId { get; private set; }

        /// <summary>
        /// Both constructors create this collection, so AddTag and RemoveTag never see null.
        /// </summary>
        public virtual ICollection<OrderProcessRecordTag> Tags { get; private set; }
        public virtual OrderProcessRecord AddTag(string tag)
        {
            // The duplicate check is an exact, case-sensitive string comparison, so "Urgent" and
            // "urgent" become two separate tags.
            if (!Tags.Any(x => x.Tag == tag))
            {
                // The tag takes this record's Id as its ProcessRecordId, so Id must be set before
                // tags are added.
                Tags.Add(new OrderProcessRecordTag(Id, tag));
            }
            return this;
        }
        public virtual OrderProcessRecord RemoveTag(string tag)
        {
            // Removes every tag with that text; if none match, nothing changes.
            Tags.RemoveAll(x => x.Tag == tag);
            return this;
        }
        protected OrderProcessRecord()
        {
            Tags = new System.Collections.ObjectModel.Collection<OrderProcessRecordTag>();
        }
        /// <summary>
        /// Start and end are stored as passed, with no defaults, so both may stay null; ProcessId
        /// is optional as well.
        /// </summary>
        public OrderProcessRecord(Guid id, Guid orderId, Guid userId,
            OrderProcessRecordType recordType = OrderProcessRecordType.Normal,
            Guid? processId = null,
            DateTime? start = null,
            DateTime? end = null,
            Guid? organizationUnitId = null,
            Guid? nextProcessor = null,
            Guid? nextOrgan = null,
            Guid? tenantId = null)
        {
            Id = id;
            TenantId = tenantId;
            OrderId = orderId;
            ProcessId = processId;
            RecordType = recordType;
            UserId = userId;
            OrganizationUnitId = organizationUnitId;
            StartTime = start;
            FinishTime = end;
            NextProcessor = nextProcessor;
            NextOrganizationUnitId = nextOrgan;

            Tags = new System.Collections.ObjectModel.Collection<OrderProcessRecordTag>();
        }

        /// <summary>
        /// Overwrites any earlier message and returns this for chaining, as the other two setters
        /// do.
        /// </summary>
        public virtual OrderProcessRecord SetProcessInfo(string info)
        {
            ProcessInfo = info;
            return this;
        }

        public virtual OrderProcessRecord SetFile(string fileToken)
        {
            FileToken = fileToken;
            return this;
        }

        public virtual OrderProcessRecord SetRemark(string remark)
        {
            Remark = remark;
            return this;
        }
    }
}
