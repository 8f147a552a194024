/*
 * Reads order logs from in-memory data: either every log of an order sorted by OperationTime, or
 * one log found by order, operator and exact text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderLogRepository : InMemoryRepository<OrderLog, Guid>, IOrderLogRepository
    {
        public OrderLogRepository(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Logs of other orders are excluded. Entries with equal OperationTime keep the order the
        /// queryable yields them in.
        /// </summary>
        public Task<List<OrderLog>> GetListAllAsync(Guid orderId)
            => Task.FromResult(GetQueryable().Where(x => x.OrderId == orderId).OrderBy(x => x.OperationTime).ToList());

        /// <summary>
        /// The text must match exactly, case-sensitively. With several matches the first one the
        /// query yields is returned, and null when there is none.
        /// </summary>
        public Task<OrderLog> FindByInfomationAsync(Guid orderId, Guid operatorUserId, string information)
            => Task.FromResult(GetQueryable().FirstOrDefault(x => x.OrderId == orderId && x.Operator == operatorUserId && x.LogInfomation == information));
    }
}
