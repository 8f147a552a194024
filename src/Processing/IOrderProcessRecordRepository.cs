using System;
using System.Collections.Generic;

using System.Linq; using System.Linq.Expressions;
using Volo.Abp.Domain.Repositories;
using System.Threading.Tasks;

using System.Threading;

namespace Jalrinix.WorkOrder.Processing
{
    /// <summary>
    /// Processing records for order processes.
    /// </summary>
    public interface IOrderProcessRecordRepository : IRepository<OrderProcessRecord, Guid>
    {
        /// <summary>
        /// 根据订单和处理过程查询处理记录
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="processId"></param>
        /// <param name="types"></param>
        /// <param name="tags"></param>
        /// <param name="maxResultCount"></param>
        /// <param name="skipCount"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IList<OrderProcessRecord>> GetListAsync(
            Guid orderId,
            Guid processId,
            OrderProcessRecordType[] types,
            List<string> tags = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// 查找订单指定处理记录
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="processId"></param>
        /// <param name="types"></param>
        /// <param name="tags"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<long> GetCountAsync(
            Guid orderId,
            Guid processId,
            OrderProcessRecordType[] types,
            List<string> tags = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// 查找订单处理人的第一步处理记录
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="userId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<OrderProcessRecord> FirstAsync(Guid processId, Guid userId, CancellationToken cancellationToken = default);

        /// <summary>
        /// 获取指定工单的处理记录
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        Task<IList<OrderProcessRecord>> GetListbyOrderAsync(Guid orderId, CancellationToken cancellationToken = default);
    }
}
