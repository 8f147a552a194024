/*
 * Writes order log entries. Each public method looks up the operator's user record, builds a
 * message containing the operator's full name, and passes it to LogAsync under a fixed log type.
 * LogAsync inserts a new entry only when the repository finds none for the same order, operator
 * and message. As a result, the same user repeating the same action on an order produces a single
 * entry.
 */
using System;
using System.Threading.Tasks;
using Jalrinix.AbpExtensions.Users;
using Jalrinix.WorkOrder.Users;
using Volo.Abp.Domain.Services;
using Volo.Abp.Users;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderLogManager : DomainService, IOrderLogManager
    {
        private readonly IJalrizoUserLookupService _userLookupService;
        protected IOrderLogRepository Repository { get; }

        public OrderLogManager(
             IOrderLogRepository orderLogRepository, IJalrizoUserLookupService jalrizoUserLookupService)
        {
            Repository = orderLogRepository;
            _userLookupService = jalrizoUserLookupService;
        }
      
        /// <summary>
        /// Duplicates are checked on order, operator and message only, without logType or entityId.
        /// Two calls that differ only in entityId therefore store just the first one. With autoSave
        /// set to true, the row is written immediately rather than at the end of the unit of work.
        /// </summary>
        public async Task LogAsync(Guid orderId, Guid operatorUserId, OrderLogTypes logType, string logInfomation, string entityId = null)
        {
            var orderLog = await Repository.FindByInfomationAsync(orderId, operatorUserId, logInfomation);
            if (orderLog == null)
            {
                await Repository.InsertAsync(new OrderLog(GuidGenerator.Create(), orderId, logInfomation, operatorUserId,
                  Clock.Now, logType, entityId), autoSave: true);
            }
        }
        public async Task CreateOrderLogAsync(Guid orderId, Guid operatorUserId)
        {
            var jalrizoUser = await _userLookupService.FindByIdAsync(operatorUserId);
            await LogAsync(orderId, operatorUserId, OrderLogTypes.Launched, $"【{jalrizoUser.GetFullName()}】发起了工单！");
        }
        public async Task ReassignOrderLogAsync(Guid orderId, Guid operatorUserId)
        {
            var jalrizoUser = await _userLookupService.FindByIdAsync(operatorUserId);
            await LogAsync(orderId, operatorUserId, OrderLogTypes.Reassigned, $"【{jalrizoUser.GetFullName()}】重新指派了工单处理人！");
        }

        public async Task ReviewOrderLogAsync(Guid orderId, Guid operatorUserId)
        {
            var jalrizoUser = await _userLookupService.FindByIdAsync(operatorUserId);
            await LogAsync(orderId, operatorUserId, OrderLogTypes.Reviewed, $"【{jalrizoUser.GetFullName()}】回访了工单！");
        }
        public async Task CompletOrderLogAsync(Guid orderId, Guid operatorUserId, string entityId = null)
        {
            var jalrizoUser = await _userLookupService.FindByIdAsync(operatorUserId);
            await LogAsync(orderId, operatorUserId, OrderLogTypes.Completed, $"【{jalrizoUser.GetFullName()}】完成了工单！", entityId);
        }
        public async Task DoneOrderLogAsync(Guid orderId, Guid operatorUserId, string entityId = null)
        {
            var jalrizoUser = await _userLookupService.FindByIdAsync(operatorUserId);
            await LogAsync(orderId, operatorUserId, OrderLogTypes.Done, $"【{jalrizoUser.GetFullName()}】关闭了工单！", entityId);
        }

        public async Task RejectOrderLogAsync(Guid orderId, Guid operatorUserId, string entityId = null)
        {
            var jalrizoUser = await _userLookupService.FindByIdAsync(operatorUserId);
            // Here the lookup result is used with ?., so a user that isn't found gives an empty
            // name between the brackets.
            await LogAsync(orderId, operatorUserId, OrderLogTypes.Rejected, $"【{jalrizoUser?.GetFullName()}】驳回了工单！", entityId);
        }
    }
}
