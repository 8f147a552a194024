/*
 * Reads orders created within a time window, optionally narrowed by status and device. The list
 * and the count share Query, so the count equals the size of the unpaged list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderReadOnlyRepository : InMemoryRepository<Order, Guid>, IOrderReadOnlyRepository
    {
        public OrderReadOnlyRepository(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Newest first.
        /// </summary>
        public Task<List<Order>> GetListAsync(DateTime begin, DateTime end, OrderStatus? status = null, Guid? deviceId = null,
            int skipCount = 0, int maxResultCount = int.MaxValue)
            => Task.FromResult(Query(begin, end, status, deviceId).OrderByDescending(x => x.CreationTime).Skip(skipCount).Take(maxResultCount).ToList());

        /// <summary>
        /// Takes the same arguments as the list, without paging.
        /// </summary>
        public Task<long> GetCountAsync(DateTime begin, DateTime end, OrderStatus? status = null, Guid? deviceId = null)
            => Task.FromResult(Query(begin, end, status, deviceId).LongCount());

        /// <summary>
        /// Both bounds are inclusive. With begin at 08:00 and end at 17:00, an order created at
        /// exactly 17:00 is included. A null status or deviceId adds no condition.
        /// </summary>
        private IQueryable<Order> Query(DateTime begin, DateTime end, OrderStatus? status, Guid? deviceId)
        {
            return GetQueryable()
                .Where(x => begin <= x.CreationTime && x.CreationTime <= end)
                .WhereIf(status.HasValue, x => x.Status == status)
                .WhereIf(deviceId.HasValue, x => x.DeviceId == deviceId);
        }
    }
}
