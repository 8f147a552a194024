using Volo.Abp.Modularity;

namespace Jalrinix.WorkOrder
{
    /// <summary>
    /// Module of the types shared with other layers: enums, event types and error descriptions.
    /// </summary>
    public class WorkOrderDomainSharedModule : AbpModule
    {
    }
}
