/*
 * Declares a domain service that records order log entries for an order and the user who acted.
 * LogAsync takes the log type and text directly, while the other methods cover creating,
 * reassigning, reviewing, completing, rejecting and finishing an order.
 */
using System;
using Volo.Abp.Domain.Services;
using System.Threading.Tasks;

namespace Jalrinix.WorkOrder.Orders
{
    public interface IOrderLogManager : IDomainService
    {
        Task LogAsync(Guid orderId, Guid operatorUserId, OrderLogTypes logType, string logInfomation, string entityId = null);

        Task CreateOrderLogAsync(
                Guid orderId,
                Guid operatorUserId);
        
        Task ReassignOrderLogAsync(
                Guid orderId,
                Guid operatorUserId);

        Task ReviewOrderLogAsync(
                Guid orderId,
                Guid operatorUserId);

        /// <summary>
        /// Only the completion, rejection and done entries accept an optional entityId string.
        /// </summary>
        Task CompletOrderLogAsync(
                Guid orderId,
                Guid operatorUserId,
                string entityId = null);

        Task RejectOrderLogAsync(
                Guid orderId,
                Guid operatorUserId,
                string entityId = null);
        
        Task DoneOrderLogAsync(
                Guid orderId,
                Guid operatorUserId,
                string entityId = null);
    }
}
