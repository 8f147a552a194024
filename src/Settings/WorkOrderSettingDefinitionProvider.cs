/*
 * Registers setting definitions for the module; Define adds none, so no settings are declared
 * here.
 */
using Volo.Abp.Settings;

namespace Jalrinix.WorkOrder.Settings
{
    public class WorkOrderSettingDefinitionProvider : SettingDefinitionProvider
    {
        public override void Define(ISettingDefinitionContext context)
        {
        }
    }
}
