/*
 * Declares the store for order processes, finding one by order and current user, listing all of an
 * order, and getting one process or all other processes of the same order.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;
using System.Threading.Tasks;

using System.Threading;

namespace Jalrinix.WorkOrder.Processing
{
    public interface IOrderProcessRepository : IBasicRepository<OrderProcess, Guid>
    {
        Task<OrderProcess> FindByCurrentUserAsync(Guid orderId, Guid userId, Guid? organizationUnitId = null, CancellationToken cancellationToken = default);

        Task<IList<OrderProcess>> GetListAsync(
                Guid orderId,
                CancellationToken cancellationToken = default);

        Task<OrderProcess> GetAsync(Guid orderId, Guid processId, CancellationToken cancellationToken = default);

        Task<IList<OrderProcess>> GetOthersAsync(Guid orderId, Guid processId, CancellationToken cancellationToken = default);
    }
}
