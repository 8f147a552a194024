/*
 * Declares read-only order queries over a time window from begin to end, optionally narrowed by
 * status and device; the count takes the same filters as the list so the two agree for paging.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;
using System.Threading.Tasks;

namespace Jalrinix.WorkOrder.Orders
{
    public interface IOrderReadOnlyRepository : IReadOnlyBasicRepository<Order, Guid>
    {
        Task<List<Order>> GetListAsync(
            DateTime begin,
            DateTime end,
            OrderStatus? status = null,
            Guid? deviceId = null,
            int skipCount = 0,
            int maxResultCount = int.MaxValue);

        Task<long> GetCountAsync(
            DateTime begin,
            DateTime end,
            OrderStatus? status = null,
            Guid? deviceId = null);
    }
}
