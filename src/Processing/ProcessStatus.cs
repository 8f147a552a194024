/*
 * The four states a process can take, numbered 0 to 3 in the order listed.
 */
namespace Jalrinix.WorkOrder.Processing
{
    /// <summary>
    /// 流程状态
    /// </summary>
    public enum ProcessStatus
    {
        Todo,
        InProgress,
        Closed,
        Completed
    }
}
