/*
 * Join entity between an order and a tag. GetKeys identifies it by the two ids, and it has
 * navigation properties to both ends.
 */
using System;
using Jalrinix.WorkOrder.Tags;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderTag : Entity
    {
        public Guid OrderId { get; set; }
        public Order Order { get; set; }

        public Guid TagId { get; set; }
        public Tag Tag { get; set; }

        protected OrderTag()
        {
        }

        public OrderTag(Guid orderId, Guid tagId)
        {
            OrderId = orderId;
            TagId = tagId;
        }

        public override object[] GetKeys()
        {
            return new object[] { OrderId, TagId };
        }
    }
}
