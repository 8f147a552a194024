using System;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderCompleteTodo : Entity, IHasCreationTime, IMustHaveCreator
    {
        /// <summary>
        /// Private parameterless constructor for the ORM.
        /// </summary>
        private OrderCompleteTodo()
        {

        }

        public OrderCompleteTodo(Guid orderId, Guid todoItemId, string title, Guid? orderProcessRecordId = null)
        {
            OrderId = orderId;
            TodoItemId = todoItemId;
            Title = title;
            OrderProcessRecordId = orderProcessRecordId;
        }

        public virtual Guid? OrderProcessRecordId { get; set; }
        public override object[] GetKeys()
        {
            return new object[]
            {
                OrderId,TodoItemId
            };
        }

        public virtual Guid OrderId { get; private set; }
        public virtual Guid TodoItemId { get; private set; }
        public virtual string Title { get; private set; }

        public virtual DateTime CreationTime { get; set; }
        public virtual Guid CreatorId { get; set; }
    }
}
