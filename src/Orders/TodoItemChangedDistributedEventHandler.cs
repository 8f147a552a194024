using Jalrinix.Todo.Items;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;

namespace Jalrinix.WorkOrder.Orders
{
    public class TodoItemChangedDistributedEventHandler : IDistributedEventHandler<Volo.Abp.Domain.Entities.Events.Distributed.EntityUpdatedEto<TodoItemEto>>, ITransientDependency
    {
        private readonly IOrderRepository _orderRepository;
        public TodoItemChangedDistributedEventHandler(IOrderRepository orderRepository)
        {
            _orderRepository = orderRepository;
        }

        /// <summary>
        /// 触发待办和工单同步变更
        /// </summary>
        [UnitOfWork]
        public async Task HandleEventAsync(Volo.Abp.Domain.Entities.Events.Distributed.EntityUpdatedEto<TodoItemEto> eventData)
        {
            // For example, a SourceData value that doesn't parse as a Guid makes the handler
            // return without any repository call.
            if (eventData.Entity.SourceData.IsNullOrEmpty() == false && Guid.TryParse(eventData.Entity.SourceData, out Guid orderId))
            {
                var order = await _orderRepository.FindAsync(orderId);
                if (order != null)
                {
                    // The collection has to be loaded before the search below, or the matching
                    // entry could not be found.
                    await _orderRepository.EnsureCollectionLoadedAsync(order, x => x.Todos);
                    var todo = order.Todos.FirstOrDefault(x => x.TodoItemId == eventData.Entity.Id);
                    // An order that holds no link to this to-do item has nothing to update.
                    if (todo == null)
                    {
                        return;
                    }
                    todo.Title = eventData.Entity.Title;
                    var state = "待办";
                    // Maps None to "待办", Ing to "处理中" and Done to "处理完成". Any other value falls
                    // back to "待办".
                    switch (eventData.Entity.State)
                    {
                        case TodoItemState.None:
                            state = "待办";
                            break;
                        case TodoItemState.Ing:
                            state = "处理中";
                            break;
                        case TodoItemState.Done:
                            state = "处理完成";
                            break;
                        default:
                            state = "待办";
                            break;
                    }
                    todo.SetState(state);
                    // The changed entry is saved through the order's repository as part of the
                    // order.
                    await _orderRepository.UpdateAsync(order);
                }
            }

        }
    }
}
