/*
 * Kinds of processing records, matched by the type filter.
 */
namespace Jalrinix.WorkOrder.Processing
{
    /// <summary>
    /// 处理记录类型
    /// </summary>
    public enum OrderProcessRecordType
    {
        Normal,
        Operation,
        Receive
    }
}
