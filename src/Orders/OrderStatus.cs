/*
 * States an order moves through, compared by the repositories and carried in events.
 */
namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// 工单状态
    /// </summary>
    public enum OrderStatus
    {
        INIT,
        Reviewing,
        Completed,
        Archived,
        RESOLVED,
        CLOSED,
        CANCELED,
        CONFIRMED
    }
}
