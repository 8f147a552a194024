/*
 * Holds the settings group name constant, "WorkOrder", for this module.
 */
namespace Jalrinix.WorkOrder.Settings
{
    /// <summary>
    /// 设置参数
    /// </summary>
    public static class WorkOrderSettings
    {
        public const string GroupName = "WorkOrder";
    }
}
