/*
 * Exercises the order manager and the order log manager on a fresh application: code generation,
 * logs and events on create and update, deletion, and the child collections an order keeps (copy
 * recipients, duty users, attachments, tags). Most tests start from CreateAsync, which adds a user
 * and creates an order while signed in as that user, so the creator's name appears in the launch
 * log. Events are read from the collector in publish order. Repositories return the same instances
 * the tests hold, so assertions on held orders see the manager's changes.
 */
using Jalrinix.WorkOrder.Orders;
using Jalrinix.WorkOrder.Processing;
using Jalrinix.WorkOrder.Tags;
using Jalrinix.WorkOrder.Users;
using Xunit;

namespace Jalrinix.WorkOrder.Tests.Services
{
    public class OrderManagerTests : WorkOrderTestBase
    {
        private IOrderManager Manager => Get<IOrderManager>();

        /// <summary>
        /// The creator is signed in only for the Create call, because the using block ends before
        /// the order is returned.
        /// </summary>
        private async Task<Order> CreateAsync(string title = "pump leak")
        {
            var creator = await AddUserAsync("li", "Li", "Lei");
            using (SignIn(creator.Id))
            {
                return await Manager.CreateAsync(new Order(Guid.NewGuid(), null, title));
            }
        }

        [Fact]
        public async Task Create_codes_by_day_and_sequence_logs_the_launch_and_publishes_the_change()
        {
            // Codes are the date the clock gives at creation followed by a four-digit sequence, as
            // the expected values show.
            Clock.Fixed = new DateTime(2026, 3, 6, 23, 0, 0);
            var yesterday = await CreateAsync();
            Clock.Fixed = new DateTime(2026, 3, 7, 8, 0, 0);
            // TestClock hands out this queued reading on its next read before falling back to the
            // fixed time. The next creation therefore reads a time just before midnight of the
            // previous day.
            Clock.Next.Enqueue(new DateTime(2026, 3, 6, 23, 59, 59));
            // Unlike the helper, this creation runs with no user signed in.
            var acrossMidnight = await Manager.CreateAsync(new Order(Guid.NewGuid(), null, "valve"));
            var order = await CreateAsync();

            Assert.Equal(("202603060001", "202603060002"), (yesterday.Code, acrossMidnight.Code));
            Assert.Equal("202603070002", order.Code);
            // The repository must return the very instance the manager created, not just one with
            // the same id.
            Assert.Same(order, await Get<IOrderRepository>().FindAsync(order.Id));
            var log = Assert.Single(await Get<IOrderLogRepository>().GetListAllAsync(order.Id));
            // The log text embeds the surname and name joined together, the type is Launched, and
            // the operator is the creator.
            Assert.Equal(("【LiLei】发起了工单！", OrderLogTypes.Launched, order.CreatorId.Value), (log.LogInfomation, log.OrderLogType, log.Operator));
            var eto = Events.OfType<OrderChangedEto>().Last();
            Assert.Equal((order.Id, "202603070002", "pump leak", order.CreatorId), (eto.Id, eto.Code, eto.Title, eto.CreatorId));
            // A new order has no process yet, so its change event lists no current handlers.
            Assert.Empty(eto.CurrentHandlers);
            // A thousand creations run on the thread pool at once and every code must still be
            // distinct, so the sequence has to hold under concurrency.
            var parallel = await Task.WhenAll(Enumerable.Range(0, 1000).Select(_ => Task.Run(() => Manager.CreateAsync(new Order(Guid.NewGuid(), null, "valve")))));
            Assert.Equal(1000, parallel.Select(x => x.Code).Distinct().Count());
        }

        [Fact]
        public async Task Update_publishes_status_and_change_with_current_handlers_and_logs_the_status()
        {
            var order = await CreateAsync();
            var handler = Guid.NewGuid();
            // One process with this handler gives the order a current handler to report.
            await Get<IOrderProcessManager>().CreateAsync(order.Id, handler);
            Events.Clear();
            // Each UpdateAsync raises one status event and one change event, so the collected
            // events line up with this array by index.
            var statuses = new[] { OrderStatus.Reviewing, OrderStatus.Completed, OrderStatus.Archived, OrderStatus.RESOLVED, OrderStatus.CONFIRMED };

            using (SignIn(order.CreatorId.Value))
            {
                foreach (var status in statuses)
                {
                    await Manager.UpdateAsync(order.SetStatus(status));
                }
            }

            Assert.Equal(statuses, Events.OfType<OrderStatusChangedEventData>().Select(x => x.Data.Status));
            Assert.All(Events.OfType<OrderStatusChangedEventData>(), x => Assert.Equal((order.Id, order.Code), (x.Data.OrderId, x.Data.OrderCode)));
            var handlers = Events.OfType<OrderChangedEto>().Select(x => x.CurrentHandlers).ToList();
            // handlers[i] belongs to statuses[i]. Reviewing and Archived report the process
            // handler, RESOLVED reports the creator, and CONFIRMED reports none. The Completed
            // entry is not checked.
            Assert.Equal(new[] { handler }, handlers[0]);
            Assert.Equal(new[] { handler }, handlers[2]);
            Assert.Equal(new[] { order.CreatorId.Value }, handlers[3]);
            Assert.Empty(handlers[4]);
            // Only the Completed update raises the completed event, and it raises it once.
            var completed = Assert.Single(Events.OfType<OrderCompletedEventData>());
            Assert.Equal((order.Id, OrderStatus.Completed), (completed.Order.Id, completed.Order.Status));
            // Five updates add only three log lines after the launch line, so not every status
            // writes a log.
            Assert.Equal(new[] { "【LiLei】发起了工单！", "【LiLei】回访了工单！", "【LiLei】完成了工单！", "【LiLei】关闭了工单！" },
                (await Get<IOrderLogRepository>().GetListAllAsync(order.Id)).Select(x => x.LogInfomation));
        }

        [Fact]
        public async Task Delete_removes_the_order()
        {
            var order = await CreateAsync();

            await Manager.DeleteAsync(order.Id);

            Assert.Null(await Get<IOrderRepository>().FindAsync(order.Id));
        }

        [Fact]
        public async Task Copy_recipients_are_kept_once_per_user_and_unit()
        {
            var order = await CreateAsync();
            var user = Guid.NewGuid();
            var unitA = Guid.NewGuid();
            var unitB = Guid.NewGuid();

            // The same user is sent three times, twice with unitA. The key is the pair of user and
            // unit, so two entries remain, in first-seen order.
            await Manager.CopyToUsers(order, new List<WithUserId> { new(user, unitA), new(user, unitB), new(user, unitA) });
            Assert.Equal(new Guid?[] { unitA, unitB }, order.CopyToUsers.Select(x => x.OrganizationUnitId));
            // Removal is called on the order itself and also matches on both user and unit.
            order.UnCopyToUser(user, unitA);

            Assert.Equal(unitB, Assert.Single(order.CopyToUsers).OrganizationUnitId);
        }

        [Fact]
        public async Task Duty_users_get_a_named_process_and_an_initial_handover_each()
        {
            var order = await CreateAsync();
            var li = new WithUserId(Guid.NewGuid(), Guid.NewGuid()) { UserName = "Li", OrganizationUnitDisplay = "Ops" };
            // A whitespace unit display counts as absent, so this process is named by the user
            // name alone instead of unit and name.
            var wang = new WithUserId(Guid.NewGuid()) { UserName = "Wang", OrganizationUnitDisplay = " " };

            await Manager.AddDutyUsers(order, new List<WithUserId> { li, wang });

            Assert.Equal(new[] { li.UserId, wang.UserId }, order.DutyUsers.Select(x => x.UserId));
            var processes = await Get<IOrderProcessRepository>().GetListAsync(order.Id);
            Assert.Equal(new[] { "Ops:Li", "Wang" }, processes.Select(x => x.Name));
            Assert.Equal((li.UserId, li.OrganizationUnitId, ProcessStatus.Todo),
                (processes[0].CurrentProcessor.Value, processes[0].CurrentProcessorOrganizationUnitId, processes[0].ProcessStatus));
            var initials = await Get<IOrderTransformationRepository>().GetInitialsAsync(order.Id);
            // There is one initial handover per process, in the same order, each naming its duty
            // user as next processor.
            Assert.Equal(processes.Select(x => x.Id), initials.Select(x => x.ProcessId));
            Assert.Equal(new Guid?[] { li.UserId, wang.UserId }, initials.Select(x => x.NextProcessor));
        }

        [Fact]
        public async Task Cancelling_a_duty_user_flags_it_and_drops_the_initial_handovers_until_it_is_added_again()
        {
            var order = await CreateAsync();
            var li = new WithUserId(Guid.NewGuid(), Guid.NewGuid()) { UserName = "Li" };
            await Manager.AddDutyUsers(order, new List<WithUserId> { li });

            await Manager.CancelDutyUser(order, li.UserId, li.OrganizationUnitId);

            // The cancelled duty user stays in the collection, flagged deleted, rather than being
            // removed.
            Assert.True(Assert.Single(order.DutyUsers).IsDeleted);
            Assert.Empty(await Get<IOrderTransformationRepository>().GetInitialsAsync(order.Id));
            // Re-adding the same user and unit clears the flag on the existing entry instead of
            // adding a second one.
            await Manager.AddDutyUsers(order, new List<WithUserId> { li });
            Assert.False(Assert.Single(order.DutyUsers).IsDeleted);
        }

        [Fact]
        public async Task Attachments_are_kept_once_per_token_and_an_empty_token_is_refused()
        {
            var order = await CreateAsync();

            // t1 appears twice but is stored once, so removing it once leaves only t2.
            await Manager.AddAttachments(order, new[] { "t1", "t2", "t1" });
            Manager.RemoveAttachment(order, "t1");

            Assert.Equal("t2", Assert.Single(order.Attachments).FileToken);
            await Assert.ThrowsAsync<ArgumentException>(() => Manager.AddAttachments(order, new[] { "" }));
        }

        [Fact]
        public async Task Tags_are_created_on_first_use_reused_after_and_unknown_ones_ignored_on_removal()
        {
            var first = await CreateAsync();
            var second = await CreateAsync();

            // leak is created on first use, and the second order's call reuses the same tag, which
            // is then looked up by name.
            await Manager.SetTagsAsync(first, new[] { "leak", "pump" });
            await Manager.SetTagsAsync(second, new[] { "leak" });
            var leak = await Get<ITagRepository>().FindAsync("leak");
            // Removing leak from the first order must not affect the second. Removing dust, which
            // was never set, is expected to pass without error.
            await Manager.RemoveTagAsync(first, "leak");
            await Manager.RemoveTagAsync(first, "dust");

            Assert.Equal(leak.Id, Assert.Single(second.Tags).TagId);
            Assert.Equal((await Get<ITagRepository>().FindAsync("pump")).Id, Assert.Single(first.Tags).TagId);
        }

        [Fact]
        public async Task Logs_carry_the_full_name_and_type_and_an_identical_entry_is_written_once()
        {
            var user = await AddUserAsync("li", "Li", "Lei");
            var orderId = Guid.NewGuid();
            var logs = Get<IOrderLogManager>();

            // The same order, user, type and text sent twice is written only once.
            await logs.LogAsync(orderId, user.Id, OrderLogTypes.Launched, "called in");
            await logs.LogAsync(orderId, user.Id, OrderLogTypes.Launched, "called in");
            await logs.CreateOrderLogAsync(orderId, user.Id);
            await logs.ReassignOrderLogAsync(orderId, user.Id);
            await logs.ReviewOrderLogAsync(orderId, user.Id);
            // The extra argument ends up as the entry's EntityId, which is checked at index 4.
            await logs.CompletOrderLogAsync(orderId, user.Id, "r1");
            await logs.DoneOrderLogAsync(orderId, user.Id);
            await logs.RejectOrderLogAsync(orderId, user.Id);
            // An operator with no stored user still gets a log line, with an empty name between
            // the brackets.
            await logs.RejectOrderLogAsync(orderId, Guid.NewGuid());

            var list = await Get<IOrderLogRepository>().GetListAllAsync(orderId);
            // Entries come back in write order. LogAsync's free text is kept as given, and the
            // other texts are built from the user's surname and name.
            Assert.Equal(new[] { "called in", "【LiLei】发起了工单！", "【LiLei】重新指派了工单处理人！", "【LiLei】回访了工单！", "【LiLei】完成了工单！",
                "【LiLei】关闭了工单！", "【LiLei】驳回了工单！", "【】驳回了工单！" }, list.Select(x => x.LogInfomation));
            Assert.Equal(new[] { OrderLogTypes.Launched, OrderLogTypes.Launched, OrderLogTypes.Reassigned, OrderLogTypes.Reviewed, OrderLogTypes.Completed,
                OrderLogTypes.Done, OrderLogTypes.Rejected, OrderLogTypes.Rejected }, list.Select(x => x.OrderLogType));
            Assert.Equal("r1", list[4].EntityId);
        }
    }
}
