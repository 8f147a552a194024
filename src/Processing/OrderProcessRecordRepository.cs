/*
 * Reads an order's processing records, for one process or for the whole order, oldest first by
 * CreationTime. The paged list and the count share Query, which can also filter by record type and
 * applies a tag condition through ProcessRecordTagFilterSpecification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.WorkOrder.Processing
{
    public class OrderProcessRecordRepository : InMemoryRepository<OrderProcessRecord, Guid>, IOrderProcessRecordRepository
    {
        public OrderProcessRecordRepository(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Paging happens after the CreationTime sort. For example, skipCount 10 with
        /// maxResultCount 5 gives the 11th to 15th oldest records.
        /// </summary>
        public Task<IList<OrderProcessRecord>> GetListAsync(Guid orderId, Guid processId, OrderProcessRecordType[] types, List<string> tags = null,
            int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<OrderProcessRecord>>(Query(orderId, processId, types, tags).Skip(skipCount).Take(maxResultCount).ToList());

        /// <summary>
        /// Counts with the same type and tag conditions as the list, before paging.
        /// </summary>
        public Task<long> GetCountAsync(Guid orderId, Guid processId, OrderProcessRecordType[] types, List<string> tags = null, CancellationToken cancellationToken = default)
            => Task.FromResult(Query(orderId, processId, types, tags).LongCount());

        /// <summary>
        /// The user's earliest record in the process, or null.
        /// </summary>
        public Task<OrderProcessRecord> FirstAsync(Guid processId, Guid userId, CancellationToken cancellationToken = default)
            => Task.FromResult(GetQueryable().Where(x => x.ProcessId == processId && x.UserId == userId).OrderBy(x => x.CreationTime).FirstOrDefault());

        /// <summary>
        /// Returns every record of the order across its processes, oldest first, with no type or
        /// tag filter.
        /// </summary>
        public Task<IList<OrderProcessRecord>> GetListbyOrderAsync(Guid orderId, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<OrderProcessRecord>>(GetQueryable().Where(x => x.OrderId == orderId).OrderBy(x => x.CreationTime).ToList());

        private IQueryable<OrderProcessRecord> Query(Guid orderId, Guid processId, OrderProcessRecordType[] types, List<string> tags)
        {
            // A null or empty types array keeps every record type. The tag condition is always
            // added, even when tags is null, and what it keeps then is decided by
            // ProcessRecordTagFilterSpecification.
            return GetQueryable()
                .Where(x => x.OrderId == orderId && x.ProcessId == processId)
                .WhereIf(types != null && types.Length > 0, x => types.Contains(x.RecordType))
                .Where(new ProcessRecordTagFilterSpecification(tags).ToExpression())
                .OrderBy(x => x.CreationTime);
        }
    }
}
