using Volo.Abp.DependencyInjection;

namespace Jalrinix.WorkOrder
{
    /// <summary>
    /// Describes the module's business errors; injected into the order store and the process manager.
    /// </summary>
    public class WorkOrderBusinessErrorDescriber : ITransientDependency
    {
    }
}
