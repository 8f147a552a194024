namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// Distributed event published when an order is updated in the Completed status.
    /// </summary>
    public class OrderCompletedEventData
    {
        public OrderChangedEto Order { get; set; }
    }
}
