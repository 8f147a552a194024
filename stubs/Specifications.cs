// Stand-ins for Volo.Abp.Specifications and Volo.Abp.Settings, which no registry here serves.
// Or on expressions comes from Volo.Abp.Core (System.Linq.PredicateBuilder).
using System.Linq.Expressions;
using Volo.Abp.Modularity;

namespace Volo.Abp.Specifications
{
    public class AbpSpecificationsModule : AbpModule
    {
    }

    public abstract class Specification<T>
    {
        public abstract Expression<Func<T, bool>> ToExpression();
    }
}

namespace Volo.Abp.Settings
{
    public interface ISettingDefinitionContext
    {
    }

    public abstract class SettingDefinitionProvider
    {
        public abstract void Define(ISettingDefinitionContext context);
    }
}
