/*
 * Snapshot of an order's identity, source and new status, carried as the Data of
 * OrderStatusChangedEventData.
 */
using System;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderStatusChangedEto
    {
        public Guid OrderId { get; set; }
        public string OrderCode { get; set; }
        public string OrderTitle { get; set; }
        public OrderStatus Status { get; set; }
        public Guid? Source { get; set; }
        public string SourceName { get; set; }
    }
}
