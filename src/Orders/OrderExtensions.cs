/*
 * Classifies an order by status. IsProcessCompleted is true for RESOLVED, CLOSED, CANCELED and
 * CONFIRMED, while IsCompleted is true only for CANCELED and CONFIRMED, so a RESOLVED order counts
 * as processed but not completed.
 */
namespace Jalrinix.WorkOrder.Orders
{
    public static class OrderExtensions
    {
        public static bool IsProcessCompleted(this Order order) => order.Status == OrderStatus.RESOLVED
                                                                 || order.Status == OrderStatus.CLOSED
                                                                 || order.Status == OrderStatus.CANCELED
                                                                 || order.Status == OrderStatus.CONFIRMED;
        public static bool IsCompleted(this Order order) => order.Status == OrderStatus.CANCELED
                                                          || order.Status == OrderStatus.CONFIRMED;
    }
}
