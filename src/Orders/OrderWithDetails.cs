/*
 * Groups an order with its process and transformation lists in one object, with no behaviour of
 * its own.
 */
using System.Collections.Generic;
using Jalrinix.WorkOrder.Processing;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderWithDetails
    {
        public Order Order { get; set; }
        public List<OrderProcess> OrderProcesses { get; set; }
        public List<OrderTransformation> OrderTransformations { get; set; }
    }
}
