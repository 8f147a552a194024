using System;
using System.Collections.Generic;

namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// Distributed event published whenever an order is created or updated.
    /// </summary>
    public class OrderChangedEto
    {
        public Guid Id { get; set; }
        public Guid? TenantId { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public OrderStatus Status { get; set; }
        public Guid? CreatorId { get; set; }

        /// <summary>
        /// The users who hold the order now, filled by the publisher.
        /// </summary>
        public List<Guid> CurrentHandlers { get; set; }
    }
}
