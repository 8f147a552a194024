/*
 * Repository tests for processes, process records, handovers, pause records, order logs and tags.
 * Each is seeded in the store and queried by order, process or user, and the expected lists check
 * both the filter and the order of results.
 */
using Jalrinix.WorkOrder.Orders;
using Jalrinix.WorkOrder.Processing;
using Jalrinix.WorkOrder.Tags;
using Volo.Abp.Domain.Entities;
using Xunit;

namespace Jalrinix.WorkOrder.Tests.Repositories
{
    public class ProcessingRepositoryTests : WorkOrderTestBase
    {
        private readonly Guid _orderId = Guid.NewGuid();
        private readonly Guid _user = Guid.NewGuid();

        [Fact]
        public async Task Processes_are_found_by_current_user_and_unit_and_got_within_their_order()
        {
            var unit = Guid.NewGuid();
            var repository = Get<IOrderProcessRepository>();
            var first = await repository.InsertAsync(new OrderProcess(Guid.NewGuid(), _orderId, _user, unit));
            var second = await repository.InsertAsync(new OrderProcess(Guid.NewGuid(), _orderId, Guid.NewGuid()));
            // Seed: first is the user's process in the unit, second is another user's process in
            // the same order, and elsewhere belongs to another order.
            var elsewhere = await repository.InsertAsync(new OrderProcess(Guid.NewGuid(), Guid.NewGuid(), _user));

            // Order, user and unit must all match; the same user under another unit finds nothing.
            Assert.Same(first, await repository.FindByCurrentUserAsync(_orderId, _user, unit));
            Assert.Null(await repository.FindByCurrentUserAsync(_orderId, _user, Guid.NewGuid()));
            Assert.Equal(new[] { first, second }, await repository.GetListAsync(_orderId));
            Assert.Equal(new[] { second }, await repository.GetOthersAsync(_orderId, first.Id));
            Assert.Same(second, await repository.GetAsync(_orderId, second.Id));
            // GetAsync needs the process to belong to the given order, else it throws
            // EntityNotFoundException.
            await Assert.ThrowsAsync<EntityNotFoundException>(() => repository.GetAsync(_orderId, elsewhere.Id));
        }

        [Fact]
        public async Task Records_are_listed_by_type_and_any_tag_and_first_is_the_users_earliest()
        {
            var processId = Guid.NewGuid();
            var repository = Get<IOrderProcessRecordRepository>();
            async Task<OrderProcessRecord> AddAsync(OrderProcessRecordType type, Guid user, Guid process, params string[] tags)
            {
                var record = new OrderProcessRecord(Guid.NewGuid(), _orderId, user, type, process);
                foreach (var tag in tags)
                {
                    record.AddTag(tag);
                }
                return await repository.InsertAsync(record);
            }
            var received = await AddAsync(OrderProcessRecordType.Receive, _user, processId);
            var leak = await AddAsync(OrderProcessRecordType.Normal, _user, processId, "leak");
            var noise = await AddAsync(OrderProcessRecordType.Operation, Guid.NewGuid(), processId, "noise", "urgent");
            var other = await AddAsync(OrderProcessRecordType.Normal, _user, Guid.NewGuid(), "leak");
            var all = new[] { OrderProcessRecordType.Normal, OrderProcessRecordType.Operation };

            // Null types means no type filter; other belongs to another process and is left out of
            // process-scoped lists.
            Assert.Equal(new[] { received, leak, noise }, await repository.GetListAsync(_orderId, processId, null));
            // The types drop the Receive record, and the tags match leak or noise on any of a
            // record's tags.
            Assert.Equal(new[] { leak, noise }, await repository.GetListAsync(_orderId, processId, all, new List<string> { "leak", "noise" }));
            // With an empty type array and the paging values 1 and 2, only noise, the last of the
            // three, is expected.
            Assert.Equal(new[] { noise }, await repository.GetListAsync(_orderId, processId, Array.Empty<OrderProcessRecordType>(), null, 1, 2));
            Assert.Equal(1, await repository.GetCountAsync(_orderId, processId, new[] { OrderProcessRecordType.Normal }));
            Assert.Equal(0, await repository.GetCountAsync(_orderId, processId, all, new List<string> { "dust" }));
            // FirstAsync gives the user's earliest record in the process, which is received; an
            // unknown user gives null.
            Assert.Same(received, await repository.FirstAsync(processId, _user));
            Assert.Null(await repository.FirstAsync(processId, Guid.NewGuid()));
            // Listing by order ignores the process, so other is included, four records in all.
            Assert.Equal(4, (await repository.GetListbyOrderAsync(_orderId)).Count);
            Assert.Contains(other, await repository.GetListbyOrderAsync(_orderId));
        }

        [Fact]
        public async Task Handovers_give_the_latest_to_a_user_the_last_and_the_initials()
        {
            var processId = Guid.NewGuid();
            var repository = Get<IOrderTransformationRepository>();
            // The first three handovers share 9:00; otherProcess, inserted last, is dated an hour
            // earlier.
            Clock.Fixed = new DateTime(2026, 1, 1, 9, 0, 0);
            var initial = await repository.InsertAsync(new OrderTransformation(Guid.NewGuid(), _orderId, processId, _user, _user));
            var toOther = new OrderTransformation(Guid.NewGuid(), _orderId, processId, _user, Guid.NewGuid());
            toOther.SetLastTransformationId(initial.Id);
            await repository.InsertAsync(toOther);
            var back = new OrderTransformation(Guid.NewGuid(), _orderId, processId, Guid.NewGuid(), _user);
            back.SetLastTransformationId(toOther.Id);
            await repository.InsertAsync(back);
            Clock.Fixed = new DateTime(2026, 1, 1, 8, 0, 0);
            var otherProcess = await repository.InsertAsync(new OrderTransformation(Guid.NewGuid(), _orderId, Guid.NewGuid(), _user, _user));

            // With equal times the test expects back, the last inserted, both as the latest
            // handover to the user and as the process's last; an unknown user gives null.
            Assert.Same(back, await repository.FindAsync(_orderId, processId, _user));
            Assert.Null(await repository.FindAsync(_orderId, processId, Guid.NewGuid()));
            Assert.Same(back, await repository.GetLastAsync(processId));
            Assert.Equal(new[] { initial, toOther, back }, await repository.GetListAsync(_orderId, processId));
            // These are the two handovers with no predecessor link, one per process, earliest
            // first: otherProcess at 8:00 before initial at 9:00.
            Assert.Equal(new[] { otherProcess, initial }, await repository.GetInitialsAsync(_orderId));
            // Across the order the list follows creation time, and the three 9:00 handovers keep
            // their insertion order.
            Assert.Equal(new[] { otherProcess, initial, toOther, back }, await repository.GetListbyOrderAsync(_orderId));
        }

        [Fact]
        public async Task Pauses_logs_and_tags_are_found_by_their_keys_in_time_order()
        {
            var processId = Guid.NewGuid();
            var pauses = Get<IOrderPauseRecordRepository>();
            var late = await pauses.InsertAsync(new OrderPauseRecord(Guid.NewGuid(), _orderId, processId, new DateTime(2026, 2, 3)));
            var early = await pauses.InsertAsync(new OrderPauseRecord(Guid.NewGuid(), _orderId, processId, new DateTime(2026, 2, 1)));
            var other = await pauses.InsertAsync(new OrderPauseRecord(Guid.NewGuid(), _orderId, Guid.NewGuid(), new DateTime(2026, 2, 2)));

            // Results go by start time, not by insertion: early, other, late order-wide, and the
            // same without other for the process.
            Assert.Equal(new[] { early, other, late }, await pauses.GetListAsync(_orderId));
            Assert.Equal(new[] { early, late }, await pauses.GetListAsync(_orderId, processId));
            // The last pause is the one with the latest start, late, even though early was
            // inserted after it.
            Assert.Same(late, await pauses.GetLastPauseRecordAsync(_orderId, processId));
            Assert.Null(await pauses.GetLastPauseRecordAsync(Guid.NewGuid(), processId));

            var logs = Get<IOrderLogRepository>();
            // Logs are inserted out of order; the list goes by their time.
            var second = await logs.InsertAsync(new OrderLog(Guid.NewGuid(), _orderId, "done", _user, new DateTime(2026, 2, 2), OrderLogTypes.Done));
            var first = await logs.InsertAsync(new OrderLog(Guid.NewGuid(), _orderId, "start", _user, new DateTime(2026, 2, 1), OrderLogTypes.Launched));
            Assert.Equal(new[] { first, second }, await logs.GetListAllAsync(_orderId));
            // Order, user and information text must all match.
            Assert.Same(second, await logs.FindByInfomationAsync(_orderId, _user, "done"));
            Assert.Null(await logs.FindByInfomationAsync(_orderId, Guid.NewGuid(), "done"));

            var tags = Get<ITagRepository>();
            var tag = await tags.InsertAsync(new Tag(Guid.NewGuid(), "Leak"));
            // Tag lookup is case-sensitive: "leak" misses "Leak".
            Assert.Same(tag, await tags.FindAsync("Leak"));
            Assert.Null(await tags.FindAsync("leak"));
        }
    }
}
