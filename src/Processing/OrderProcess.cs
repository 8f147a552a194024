using System;
using System.Collections.Generic;
using System.Linq;

using Jalrinix.WorkOrder.Users;

using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.WorkOrder.Processing
{

    public class OrderProcess : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        /// <summary>
        /// 租户Id
        /// </summary>
        public virtual Guid? TenantId { get; private set; }

        /// <summary>
        /// 名称
        /// </summary>
        public virtual string Name { get; protected set; }
        public virtual void SetName(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The collection is created here as well, so AddExtraForm and RemoveExtraForm find a
        /// non-null collection when an object is built through this constructor.
        /// </summary>
        protected OrderProcess()
        {
            ExtraForms = new System.Collections.ObjectModel.Collection<OrderProcessExtraForm>();
        }

        public OrderProcess(Guid id, Guid orderId, Guid currentProcessor, Guid? currentProcessorOrganizationUnitId = null, Guid? tenantId = null)
        {
            Id = id;
            TenantId = tenantId;
            OrderId = orderId;
            CurrentProcessor = currentProcessor;
            ProcessStatus = ProcessStatus.Todo;
            ExtraForms = new System.Collections.ObjectModel.Collection<OrderProcessExtraForm>();
            CurrentProcessorOrganizationUnitId = currentProcessorOrganizationUnitId;
        }

        /// <summary>
        /// 工单流程是作为工单的子属性
        /// </summary>
        public virtual Guid OrderId { get; private set; }

        /// <summary>
        /// 当前流程的用户处理人
        /// </summary>
        public virtual Guid? CurrentProcessor { get; private set; }


        /// <summary>
        /// 当前流程的用户的组织结构
        /// </summary>
        public virtual Guid? CurrentProcessorOrganizationUnitId { get; private set; }


        /// <summary>
        /// 流程的状态
        /// </summary>
        public virtual ProcessStatus ProcessStatus { get; private set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public virtual DateTime? StartTime { get; private set; }

        public virtual OrderProcess SetStatus(ProcessStatus status)
        {
            ProcessStatus = status;
            return this;
        }

        /// <summary>
        /// Both arguments default to null, so a call with none clears the processor and its
        /// organization unit together.
        /// </summary>
        public virtual OrderProcess SetProcessor(Guid? currentProcessor = null, Guid? currentProcessorOrganizationUnitId = null)
        {
            CurrentProcessor = currentProcessor;
            CurrentProcessorOrganizationUnitId = currentProcessorOrganizationUnitId;
            return this;
        }
        public virtual void SetStartTime(DateTime? time)
        {
            // A null time is ignored, so this method can replace StartTime once it is set but can
            // never clear it.
            if (time != null)
            {
                StartTime = time;
            }
        }

        /// <summary>
        /// 更多的表单
        /// </summary>
        public virtual ICollection<OrderProcessExtraForm> ExtraForms { get; private set; }

        public virtual OrderProcess AddExtraForm(Guid formInstanceId, string name, bool needAudit = false, bool necessary = false)
        {
            // A second form with the same instance id is skipped silently; the new form copies
            // OrderId and Id, so Id must already be assigned.
            if (!ExtraForms.Any(x => x.FormInstanceId == formInstanceId))
            {
                ExtraForms.Add(new OrderProcessExtraForm(OrderId, Id, formInstanceId, name, needAudit, necessary));
            }
            return this;
        }
        public virtual OrderProcess RemoveExtraForm(Guid formInstanceId)
        {
            // Removes every form with that instance id; if none match, the collection is
            // unchanged.
            ExtraForms.RemoveAll(x => x.FormInstanceId == formInstanceId);
            return this;
        }




    }
}
