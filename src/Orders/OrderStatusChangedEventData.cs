namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// Distributed event queued by Order.SetStatus.
    /// </summary>
    public class OrderStatusChangedEventData
    {
        public OrderStatusChangedEto Data { get; set; }
    }
}
