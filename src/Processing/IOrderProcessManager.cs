/*
 * Declares the domain service that moves an order through its processes: creating a process for a
 * user, handing it to a next processor, recording processing and receive steps, and closing or
 * completing it. Optional organization unit ids travel with each user id, and optional start and
 * end times bound transfers and completion.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Services;
using System.Threading.Tasks;

namespace Jalrinix.WorkOrder.Processing
{
    public interface IOrderProcessManager : IDomainService
    {
        Task<OrderProcess> CreateAsync(OrderProcess op);

        Task<OrderProcess> CreateAsync(Guid orderId, Guid userId, Guid? organizationUnitId = null, string name = "");

        Task<OrderProcess> GetProcessAsync(Guid orderId, Guid userId, Guid? organizationUnitId = null);

        Task<OrderTransformation> TransformAsync(OrderProcess process, Guid nextProcessor,
            Guid? nextProcessorOrganizationUnitId = null, DateTime? start = null, DateTime? end = null);

        Task<OrderTransformation> UpdateCurrentProcessorAsync(OrderProcess process, Guid nextProcessor, Guid? nextProcessorOrganizationUnitId = null);

        /// <summary>
        /// Every argument after userId is optional; recordType defaults to Operation and the text
        /// arguments to empty strings.
        /// </summary>
        Task<OrderProcessRecord> ProcessOrderAsync(Guid orderId, Guid processId, Guid userId, Guid? organizationUnitId = null,
            OrderProcessRecordType recordType = OrderProcessRecordType.Operation, string remark = "", string processInfo = "", string fileToken = "",
            DateTime? start = null, DateTime? end = null, Guid? nextProcessor = null, Guid? nextProcessorOrganizationUnitId = null);

        Task<OrderProcessRecord> ReceiveOrderAsync(Guid orderId, Guid processId, Guid userId, Guid? organizationUnitId = null);

        /// <summary>
        /// Close takes only the process, while Complete also accepts optional start and end times.
        /// </summary>
        Task CloseOrderProcessAsync(OrderProcess process);

        Task CompleteOrderProcessAsync(OrderProcess process, DateTime? start = null, DateTime? end = null);

        Task<IList<OrderTransformation>> GetTranformationsAsync(Guid orderId, Guid processId);
    }
}
