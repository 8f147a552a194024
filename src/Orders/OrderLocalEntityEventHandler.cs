/*
 * Responds to local Order create and update events. In both cases it publishes a distributed
 * OrderChangedEto whose CurrentHandlers list is recomputed from the order's state and its process
 * records. It also writes an order log entry for certain transitions. On create, the launch log is
 * written first, and only when CreatorId is set; the change event follows. On update, the change
 * event goes out first. Then, if LastModifierId is set, the order's status selects a review,
 * completion or archive log. Completion also publishes OrderCompletedEventData before its log
 * entry.
 */
using Jalrinix.WorkOrder.Processing;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Uow;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderLocalEntityEventHandler : ILocalEventHandler<EntityCreatedEventData<Order>>,
        ILocalEventHandler<EntityUpdatedEventData<Order>>,
        ITransientDependency
    {

        private readonly IDistributedEventBus _distributedEventBus;
        private readonly IOrderLogManager _orderLogManager;
        private readonly IOrderProcessRepository _orderProcessRepository;


        protected IObjectMapper ObjectMapper { get; }

        public OrderLocalEntityEventHandler(IOrderLogManager orderLogManager,
            IDistributedEventBus distributedEventBus, IObjectMapper objectMapper,
            IOrderProcessRepository orderProcessRepository)
        {
            _orderLogManager = orderLogManager;
            _distributedEventBus = distributedEventBus;
            ObjectMapper = objectMapper;
            _orderProcessRepository = orderProcessRepository;
        }

        /// <summary>
        /// 新建工单时触发
        /// </summary>
        /// <param name="eventData"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task HandleEventAsync(EntityCreatedEventData<Order> eventData)
        {
            //记录日志
            if (eventData.Entity.CreatorId != null)
            {
                // When there is no creator, no launch log is written, but the change event below
                // is still published.
                await _orderLogManager.CreateOrderLogAsync(eventData.Entity.Id, eventData.Entity.CreatorId.Value);
            }
            await OrderChangedEventPublish(eventData.Entity);
        }

        /// <summary>
        /// CurrentHandlers is built in one of three ways. A completed order gets an empty list. A
        /// process-completed order gets its creator. Otherwise the list holds the CurrentProcessor
        /// of each process that has one. For example, processes with processors A, null and A give
        /// [A, A], because duplicates are not removed.
        /// </summary>
        private async Task OrderChangedEventPublish(Order order)
        {
            OrderChangedEto eto = ObjectMapper.Map<Order, OrderChangedEto>(order);
            // The processes are read for every order, but only the last branch uses them.
            var processes = await _orderProcessRepository.GetListAsync(order.Id);
            if (order.IsCompleted())//工单完成,清空处理人
            {
                eto.CurrentHandlers = new List<System.Guid>();
            }
            else if (order.IsProcessCompleted())
            {
                // An order with no creator has no one to hand back to.
                eto.CurrentHandlers = order.CreatorId == null ? new List<System.Guid>() : new List<System.Guid> { order.CreatorId.Value };
            }
            else
            {
                eto.CurrentHandlers = processes.Where(x => x.CurrentProcessor != null).Select(x => x.CurrentProcessor.Value).ToList();
            }
            await _distributedEventBus.PublishAsync(eto);
        }
        /// <summary>
        /// 更新时触发
        /// </summary>
        /// <param name="eventData"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task HandleEventAsync(EntityUpdatedEventData<Order> eventData)
        {
            var order = eventData.Entity;
            // LastModifierId is taken as the acting user. When it is null, no status log is
            // written, although the change event is still published.
            var operatorUserId = order.LastModifierId;
            await OrderChangedEventPublish(eventData.Entity);
            if (operatorUserId != null)
            {
                if (order.Status == OrderStatus.Reviewing)
                {
                    await _orderLogManager.ReviewOrderLogAsync(eventData.Entity.Id, operatorUserId.Value);
                }
                else if (order.Status == OrderStatus.Completed)
                {
                    // The completed event carries the same mapped snapshot as the change event,
                    // but without the recomputed CurrentHandlers.
                    //触发完成事件
                    var orderCompletedEventData = new OrderCompletedEventData { Order = ObjectMapper.Map<Order, OrderChangedEto>(order) };
                    // The completion event is published before the completion log is written.
                    await _distributedEventBus.PublishAsync(orderCompletedEventData);

                    await _orderLogManager.CompletOrderLogAsync(eventData.Entity.Id, operatorUserId.Value);
                }
                else if (order.Status == OrderStatus.Archived)//工单归档
                {
                    await _orderLogManager.DoneOrderLogAsync(eventData.Entity.Id, operatorUserId.Value);
                }
            }
        }
    }

}
