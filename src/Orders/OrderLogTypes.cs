/*
 * Kinds of entries recorded in an order's log.
 */
namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// 工单日志类型
    /// </summary>
    public enum OrderLogTypes
    {
        Launched,
        Reassigned,
        Reviewed,
        Completed,
        Done,
        Rejected
    }
}
