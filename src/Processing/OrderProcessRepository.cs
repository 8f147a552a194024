/*
 * Looks up the processes of a single order, with every query starting from Query's OrderId filter.
 * A process can be fetched by id, found by its current processor (optionally within that
 * processor's unit), listed with the rest of the order's processes, or listed with one process
 * left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.WorkOrder.Processing
{
    public class OrderProcessRepository : InMemoryRepository<OrderProcess, Guid>, IOrderProcessRepository
    {
        public OrderProcessRepository(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Returns the first process of the order that the user currently holds, or null. No sort
        /// is applied, so when the user holds several, the one returned is whichever the queryable
        /// yields first.
        /// </summary>
        public Task<OrderProcess> FindByCurrentUserAsync(Guid orderId, Guid userId, Guid? organizationUnitId = null, CancellationToken cancellationToken = default)
            => Task.FromResult(Query(orderId)
                .WhereIf(organizationUnitId.HasValue, x => x.CurrentProcessorOrganizationUnitId == organizationUnitId)
                .FirstOrDefault(x => x.CurrentProcessor == userId));

        /// <summary>
        /// Returns every process of the order, unsorted.
        /// </summary>
        public Task<IList<OrderProcess>> GetListAsync(Guid orderId, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<OrderProcess>>(Query(orderId).ToList());

        /// <summary>
        /// Throws EntityNotFoundException when the order has no such process.
        /// </summary>
        public Task<OrderProcess> GetAsync(Guid orderId, Guid processId, CancellationToken cancellationToken = default)
            => Task.FromResult(Query(orderId).FirstOrDefault(x => x.Id == processId)
                ?? throw new EntityNotFoundException(typeof(OrderProcess), processId));

        /// <summary>
        /// Returns every process of the order except the given one. An unknown processId simply
        /// returns all of them.
        /// </summary>
        public Task<IList<OrderProcess>> GetOthersAsync(Guid orderId, Guid processId, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<OrderProcess>>(Query(orderId).Where(x => x.Id != processId).ToList());

        private IQueryable<OrderProcess> Query(Guid orderId) => GetQueryable().Where(x => x.OrderId == orderId);
    }
}
