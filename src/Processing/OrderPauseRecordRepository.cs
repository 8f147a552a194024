/*
 * Reads an order's pause records sorted by StartTime, either for the whole order or for one of its
 * processes. Both methods go through Query, so they share the same filtering and order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.WorkOrder.Processing
{
    public class OrderPauseRecordRepository : InMemoryRepository<OrderPauseRecord, Guid>, IOrderPauseRecordRepository
    {
        public OrderPauseRecordRepository(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Leaving out orderProcessId returns the pauses of every process of the order.
        /// </summary>
        public Task<IList<OrderPauseRecord>> GetListAsync(Guid orderId, Guid? orderProcessId = null, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<OrderPauseRecord>>(Query(orderId, orderProcessId).ToList());

        /// <summary>
        /// Because Query sorts by StartTime, LastOrDefault gives the pause that started latest, or
        /// null when the process has none. When two pauses share a StartTime, the stable sort
        /// places the one that came later in the source last.
        /// </summary>
        public Task<OrderPauseRecord> GetLastPauseRecordAsync(Guid orderId, Guid orderProcessId, CancellationToken cancellationToken = default)
            => Task.FromResult(Query(orderId, orderProcessId).LastOrDefault());

        private IQueryable<OrderPauseRecord> Query(Guid orderId, Guid? orderProcessId)
        {
            // A null orderProcessId adds no process condition.
            return GetQueryable()
                .Where(x => x.OrderId == orderId)
                .WhereIf(orderProcessId.HasValue, x => x.OrderProcessId == orderProcessId)
                .OrderBy(x => x.StartTime);
        }
    }
}
