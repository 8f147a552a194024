/*
 * Declares the order log store, with queries for all logs of one order and for one entry matched
 * by order, operator and information text.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;
using System.Threading.Tasks;

namespace Jalrinix.WorkOrder.Orders
{
    public interface IOrderLogRepository : IBasicRepository<OrderLog, Guid>
    {
        Task<List<OrderLog>> GetListAllAsync(Guid orderId);

        Task<OrderLog> FindByInfomationAsync(Guid orderId, Guid operatorUserId, string information);
    }
}
