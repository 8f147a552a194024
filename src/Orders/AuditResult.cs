namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// Outcome of an order review.
    /// </summary>
    public enum AuditResult
    {
    }
}
