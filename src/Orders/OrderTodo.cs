/*
 * Links an order to a to-do item by id and keeps a copy of the item's title and a display state
 * string. The state starts as "待办" and is replaced only through SetState. GetKeys identifies each
 * link by the order and to-do item pair.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// 工单和todo集成
    /// </summary>
    public class OrderTodo: Entity
    {
        private OrderTodo()
        {
        }
        public OrderTodo(Guid orderid,Guid todoItemId,string title)
        {
            OrderId = orderid;
            TodoItemId = todoItemId;
            State = "待办";
            Title = title;
        }
        public override object[] GetKeys()
        {
            return new object[] { OrderId, TodoItemId };
        }

        public virtual Guid OrderId { get; private set; }
        public virtual Guid TodoItemId { get; private set; }
        public virtual string Title { get; set; }
        public virtual string State { get; private set; }

        public OrderTodo SetState(string state)
        {
            State = state;
            return this;
        }
    }
}
