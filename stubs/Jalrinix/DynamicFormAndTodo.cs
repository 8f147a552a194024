// Stand-ins for the maker's libraries Jalrinix.DynamicForm and Jalrinix.Todo, which cannot be had:
// the form entity and module, and the to-do item's event type and module.
using Volo.Abp.Domain;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Modularity;

namespace Jalrinix.DynamicForm
{
    [DependsOn(typeof(AbpDddDomainModule))]
    public class DynamicFormDomainModule : AbpModule
    {
    }
}

namespace Jalrinix.DynamicForm.Forms
{
    public class Form : AggregateRoot<Guid>
    {
        public Form(Guid id, string name) : base(id)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}

namespace Jalrinix.Todo
{
    public class TodoDomainSharedModule : AbpModule
    {
    }
}

namespace Jalrinix.Todo.Items
{
    public enum TodoItemState
    {
        None,
        Ing,
        Done
    }

    public class TodoItemEto
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string SourceData { get; set; }
        public TodoItemState State { get; set; }
    }
}
