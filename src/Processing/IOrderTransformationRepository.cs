/*
 * Declares the store for order transfer records, queried by order and process, by current
 * processor, by process alone for the last one, or by order for initial records and the full list.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;
using System.Threading.Tasks;

using System.Threading;

namespace Jalrinix.WorkOrder.Processing
{
    public interface IOrderTransformationRepository : IBasicRepository<OrderTransformation, Guid>
    {
        /// <summary>
        /// 获取指定工单和处理过程的工单转交记录
        /// </summary>
        /// <param name="order"></param>
        /// <param name="processId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IList<OrderTransformation>> GetListAsync(
                Guid order,
                Guid processId,
                CancellationToken cancellationToken = default);

        /// <summary>
        /// The order parameter is an order id Guid; a process and its current processor narrow the
        /// match to one record.
        /// </summary>
        Task<OrderTransformation> FindAsync(Guid order, Guid processId, Guid currentProcessor, CancellationToken cancellationToken = default);

        /// <summary>
        /// Looks up by processId alone, and its token parameter is named cancellation.
        /// </summary>
        Task<OrderTransformation> GetLastAsync(Guid processId, CancellationToken cancellation = default);

        /// <summary>
        /// 查找工单初始转交记录
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="cancellation"></param>
        /// <returns></returns>
        Task<IList<OrderTransformation>> GetInitialsAsync(Guid orderId, CancellationToken cancellation = default);

        /// <summary>
        /// 获取指定工单的转交记录
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IList<OrderTransformation>> GetListbyOrderAsync(Guid orderId, CancellationToken cancellationToken = default);
    }
}
