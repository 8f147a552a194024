/*
 * Reads order handovers, with every query built on Query's CreationTime sort. Handovers can be
 * listed per process or per order, and the latest can be picked either for a process or for the
 * handover to a given user. Initial handovers are those whose LastTransformationId is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.WorkOrder.Processing
{
    /// <summary>
    /// Handovers in the order they were made: by creation time, then by insertion.
    /// </summary>
    public class OrderTransformationRepository : InMemoryRepository<OrderTransformation, Guid>, IOrderTransformationRepository
    {
        public OrderTransformationRepository(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// The parameter named order holds the order's id.
        /// </summary>
        public Task<IList<OrderTransformation>> GetListAsync(Guid order, Guid processId, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<OrderTransformation>>(Query().Where(x => x.OrderId == order && x.ProcessId == processId).ToList());

        /// <summary>
        /// The latest handover of the process to the user, or null.
        /// </summary>
        public Task<OrderTransformation> FindAsync(Guid order, Guid processId, Guid currentProcessor, CancellationToken cancellationToken = default)
            => Task.FromResult(Query().LastOrDefault(x => x.OrderId == order && x.ProcessId == processId && x.NextProcessor == currentProcessor));

        /// <summary>
        /// Returns the latest handover of the process to anyone, or null when there is none. For
        /// example, with handovers at 9:00 and 10:00, the 10:00 one is returned.
        /// </summary>
        public Task<OrderTransformation> GetLastAsync(Guid processId, CancellationToken cancellation = default)
            => Task.FromResult(Query().LastOrDefault(x => x.ProcessId == processId));

        /// <summary>
        /// Returns every handover of the order with a null LastTransformationId, oldest first.
        /// </summary>
        public Task<IList<OrderTransformation>> GetInitialsAsync(Guid orderId, CancellationToken cancellation = default)
            => Task.FromResult<IList<OrderTransformation>>(Query().Where(x => x.OrderId == orderId && x.LastTransformationId == null).ToList());

        /// <summary>
        /// Covers all processes of the order, oldest first.
        /// </summary>
        public Task<IList<OrderTransformation>> GetListbyOrderAsync(Guid orderId, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<OrderTransformation>>(Query().Where(x => x.OrderId == orderId).ToList());

        /// <summary>
        /// LastOrDefault in the lookups above depends on this sort to mean the most recent.
        /// </summary>
        private IQueryable<OrderTransformation> Query() => GetQueryable().OrderBy(x => x.CreationTime);
    }
}
