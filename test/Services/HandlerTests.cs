using System.Reflection;
using Jalrinix.DynamicForm.Forms;
using Jalrinix.Todo.Items;
using Jalrinix.WorkOrder.Categories;
using Jalrinix.WorkOrder.Orders;
using Volo.Abp.BackgroundWorkers;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Xunit;

namespace Jalrinix.WorkOrder.Tests.Services
{
    public class HandlerTests : WorkOrderTestBase
    {
        [Fact]
        public async Task Worker_restarts_due_paused_orders_in_every_tenant()
        {
            var repository = Get<IOrderRepository>();
            async Task<Order> AddPausedAsync(Guid? tenantId, int? startInMinutes)
            {
                // Each order is stopped first. A plan start time is set only when minutes are
                // given, so the unplanned order has none. Minutes count from the test clock, and a
                // negative value means the order is already due.
                var order = new Order(Guid.NewGuid(), null, "paused", tenantId: tenantId).Stop();
                if (startInMinutes.HasValue)
                {
                    order.SetPlanStartTime(Clock.Now.AddMinutes(startInMinutes.Value), "parts");
                }
                return await repository.InsertAsync(order);
            }
            var dueInTenant = await AddPausedAsync(Guid.NewGuid(), -1);
            var dueInHost = await AddPausedAsync(null, -60);
            var future = await AddPausedAsync(Guid.NewGuid(), 60);
            var unplanned = await AddPausedAsync(null, null);
            // Clearing drops the events raised while seeding, so the final assertion sees only
            // those from the worker run.
            Events.Clear();
            var worker = Get<OrderBackgroundWorker>();

            // DoWorkAsync is not public, so it is found by reflection and its returned Task is
            // awaited. The context carries the application's root provider.
            await (Task)typeof(OrderBackgroundWorker).GetMethod("DoWorkAsync", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(worker, new object[] { new PeriodicBackgroundWorkerContext(Application.ServiceProvider) });

            // The seeded instances are checked directly, which relies on the repository handing
            // back the same objects it stored.
            Assert.True(dueInTenant.Started && dueInHost.Started);
            Assert.False(future.Started || unplanned.Started);
            // Exactly one change event is expected per restarted order, the tenant order before
            // the host order, and none for the future or unplanned ones.
            Assert.Equal(new[] { dueInTenant.Id, dueInHost.Id }, Events.OfType<OrderChangedEto>().Select(x => x.Id));
        }

        [Fact]
        public async Task Todo_updates_on_the_distributed_bus_set_the_linked_todo_title_and_state_text()
        {
            var todoId = Guid.NewGuid();
            var order = await Get<IOrderRepository>().InsertAsync(new Order(Guid.NewGuid(), null, "pump").AddTodo(todoId, "call back"));
            var texts = new List<string>();

            // Each state is read back right after it is published, so the list records the state
            // text after every update in turn.
            foreach (var state in new[] { TodoItemState.Ing, TodoItemState.Done, TodoItemState.None })
            {
                await Get<IDistributedEventBus>().PublishAsync(new EntityUpdatedEto<TodoItemEto>(
                    new TodoItemEto { Id = todoId, Title = "call back " + state, SourceData = order.Id.ToString(), State = state }));
                texts.Add(Assert.Single(order.Todos).State);
            }

            await Get<IDistributedEventBus>().PublishAsync(new EntityUpdatedEto<TodoItemEto>(
                new TodoItemEto { Id = Guid.NewGuid(), Title = "unlinked", SourceData = order.Id.ToString(), State = TodoItemState.Done }));

            Assert.Equal(new[] { "处理中", "处理完成", "待办" }, texts);
            Assert.Equal("call back None", order.Todos.Single().Title);
        }

        [Fact]
        public async Task Deleting_a_form_removes_its_links_from_the_categories()
        {
            var forms = Get<IRepository<Form, Guid>>();
            var form = await forms.InsertAsync(new Form(Guid.NewGuid(), "repair"));
            var kept = await forms.InsertAsync(new Form(Guid.NewGuid(), "survey"));
            var categories = Get<ICategoryRepository>();
            var water = await categories.InsertAsync(new Category(Guid.NewGuid(), "W", "Water").AddForm(form.Id).AddForm(kept.Id));
            var power = await categories.InsertAsync(new Category(Guid.NewGuid(), "P", "Power").AddForm(form.Id));

            // Only the repository delete is called, so the categories losing the link must come
            // from a reaction to that deletion.
            await forms.DeleteAsync(form);

            // Water keeps its other form link. Power, linked only to the deleted form, ends up
            // with none, and no category is found by the deleted id.
            Assert.Equal(new[] { kept.Id }, (await categories.FindAsync(water.Id)).Forms.Select(x => x.FormId));
            Assert.Empty((await categories.FindAsync(power.Id)).Forms);
            Assert.Empty(await categories.GetListByFormAsync(form.Id));
        }
    }
}
