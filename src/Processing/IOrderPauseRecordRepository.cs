/*
 * Declares the store for order pause records, listing them by order and optionally by process, and
 * fetching the last one for an order and process.
 */
using System;
using System.Collections.Generic;

using System.Linq; using System.Linq.Expressions;
using Volo.Abp.Domain.Repositories;
using System.Threading.Tasks;

using System.Threading;

namespace Jalrinix.WorkOrder.Processing
{
    public interface IOrderPauseRecordRepository : IBasicRepository<OrderPauseRecord, Guid>
    {
        Task<IList<OrderPauseRecord>> GetListAsync(Guid orderId, Guid? orderProcessId = null, CancellationToken cancellationToken = default);

        Task<OrderPauseRecord> GetLastPauseRecordAsync(Guid orderId, Guid orderProcessId, CancellationToken cancellationToken = default);
    }
}
