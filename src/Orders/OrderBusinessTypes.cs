namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// The kind of business an order is raised for, paired with its business key.
    /// </summary>
    public enum OrderBusinessTypes
    {
    }
}
