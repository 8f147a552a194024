/*
 * Repository tests over the order store. AddAsync inserts each order signed in as its creator, and
 * Clock.Fixed sets the time that the creation-time queries see. Each test seeds a few orders, then
 * checks status lists, per-user lists, lookups and the read-only time window.
 */
using Jalrinix.WorkOrder.Orders;
using Jalrinix.WorkOrder.Processing;
using Xunit;

namespace Jalrinix.WorkOrder.Tests.Repositories
{
    public class OrderRepositoryTests : WorkOrderTestBase
    {
        private IOrderRepository Repository => Get<IOrderRepository>();

        /// <summary>
        /// Code, unit and the optional change are applied before the insert, so the store receives
        /// the finished order.
        /// </summary>
        private async Task<Order> AddAsync(Guid creator, string code, string title = null, Guid? unit = null, Action<Order> change = null)
        {
            var order = new Order(Guid.NewGuid(), null, title).SetCode(code);
            order.OrganizationUnitId = unit;
            change?.Invoke(order);
            // Creator-based queries below depend on the insert running inside this sign-in.
            using (SignIn(creator))
            {
                return await Repository.InsertAsync(order);
            }
        }

        private static string[] Codes(IEnumerable<Order> orders) => orders.Select(x => x.Code).ToArray();

        [Fact]
        public async Task Status_lists_apply_their_rule_the_filter_the_unit_and_paging()
        {
            var creator = Guid.NewGuid();
            var auditor = Guid.NewGuid();
            var unit = Guid.NewGuid();
            // Seed: C1 to C3 are completed (C3 outside the unit), R1 resolved, R2 cancelled, A1
            // has a submitted form needing audit, A2 an unsubmitted one, and S1 is stopped.
            var audited = await AddAsync(creator, "C1", "pump leak", unit, o => o.SetStatus(OrderStatus.Completed));
            await AddAsync(creator, "C2", "door", unit, o => o.SetStatus(OrderStatus.Completed));
            await AddAsync(creator, "C3", "pump", null, o => o.SetStatus(OrderStatus.Completed));
            await AddAsync(creator, "R1", "pump", null, o => o.SetStatus(OrderStatus.RESOLVED));
            await AddAsync(Guid.NewGuid(), "R2", "pump", null, o => o.SetStatus(OrderStatus.CANCELED));
            await AddAsync(creator, "A1", null, unit, o => o.AddExtraForm(Guid.NewGuid(), "check", needAudit: true).ExtraForms.First().Submitted = true);
            await AddAsync(creator, "A2", null, unit, o => o.AddExtraForm(Guid.NewGuid(), "check", needAudit: true));
            await AddAsync(creator, "S1", null, null, o => o.Stop());
            // The audit record is saved through an update signed in as the auditor; the auditor
            // filter then expects only C1.
            audited.AuditRecords.Add(new OrderAuditRecord(Guid.NewGuid(), audited.Id, default));
            using (SignIn(auditor))
            {
                await Repository.UpdateAsync(audited);
            }

            Assert.Equal(new[] { "C1", "C2" }, Codes(await Repository.GetListOfCompletedAsync(unit, sorting: "Code")));
            // A null unit means every unit; "pump" matches the titles of C1 ("pump leak") and C3,
            // not R1, which isn't completed.
            Assert.Equal(2, await Repository.GetCountOfCompletedAsync(null, "pump"));
            Assert.Equal(new[] { "C1" }, Codes(await Repository.GetListOfCompletedAsync(null, auditor: auditor)));
            // Sorted by code the list is C1, C2, C3; skipping one and taking one gives C2.
            Assert.Equal(new[] { "C2" }, Codes(await Repository.GetListOfCompletedAsync(null, sorting: "Code", maxResultCount: 1, skipCount: 1)));
            // Processed covers both resolved and cancelled orders, two in all; the creator filter
            // drops R2, made by another user.
            Assert.Equal(new[] { "R1" }, Codes(await Repository.GetListOfProcessedAsync(creator: creator)));
            Assert.Equal(2, await Repository.GetCountOfProcessedAsync());
            // Auditing wants a form that needs audit and was submitted, so A2 is left out.
            Assert.Equal(new[] { "A1" }, Codes(await Repository.GetListOfAuditingAsync(unit, creator: creator)));
            Assert.Equal(0, await Repository.GetCountOfAuditingAsync(Guid.NewGuid()));
            Assert.Equal(new[] { "S1" }, Codes(await Repository.GetListOfStopedAsync()));
        }

        [Fact]
        public async Task User_lists_follow_copies_creators_processes_and_duty_users()
        {
            var user = Guid.NewGuid();
            var unit = Guid.NewGuid();
            var mine = await AddAsync(user, "M1", null, unit);
            var copied = await AddAsync(Guid.NewGuid(), "K1", null, null, o => o.CopyToUser(user));
            var duty = await AddAsync(Guid.NewGuid(), "D1", null, unit, o => o.AddDutyUser(user));
            var cancelled = await AddAsync(Guid.NewGuid(), "D2", null, unit, o => { o.AddDutyUser(user); o.CancelDutyUser(user); });
            // Seed: M1 is created by the user, K1 copied to them, D1 has them on duty, and D2 has
            // their duty cancelled. The user's processes stay in their initial status on K1, are
            // in progress on D1, closed on D2 and completed on M1.
            var processes = Get<IOrderProcessRepository>();
            await processes.InsertAsync(new OrderProcess(Guid.NewGuid(), copied.Id, user, unit));
            await processes.InsertAsync(new OrderProcess(Guid.NewGuid(), duty.Id, user, unit).SetStatus(ProcessStatus.InProgress));
            await processes.InsertAsync(new OrderProcess(Guid.NewGuid(), cancelled.Id, user).SetStatus(ProcessStatus.Closed));
            await processes.InsertAsync(new OrderProcess(Guid.NewGuid(), mine.Id, user).SetStatus(ProcessStatus.Completed));
            await processes.InsertAsync(new OrderProcess(Guid.NewGuid(), mine.Id, Guid.NewGuid()));

            Assert.Equal(new[] { "K1" }, Codes(await Repository.GetCopyToUsersAsync(user)));
            Assert.Equal(1, await Repository.GetCopyToUsersCountAsync(user));
            Assert.Equal(new[] { "M1" }, Codes(await Repository.GetListByCreatorAsync(user, unit)));
            Assert.Equal(0, await Repository.GetCountByCreatorAsync(user, Guid.NewGuid()));
            // Pending expects K1, whose process for the user is still in its initial status.
            Assert.Equal(new[] { "K1" }, Codes(await Repository.GetPendingListAsync(user, unit)));
            Assert.Equal(0, await Repository.GetPendingCountAsync(user, Guid.NewGuid()));
            // Processing expects D1, with its in-progress process; a null unit filters nothing.
            Assert.Equal(new[] { "D1" }, Codes(await Repository.GetProcessingListAsync(user, null)));
            Assert.Equal(1, await Repository.GetProcessingCountAsync(user, unit));
            Assert.Equal(new[] { "D2", "M1" }, Codes(await Repository.GetProcessedListAsync(user, null, sorting: "Code")));
            // D2 and M1 are both in the unit, yet the expected count is 0: the unit expected to
            // count here is the process's, and neither process has one.
            Assert.Equal(0, await Repository.GetProcessedCountAsync(user, unit));
            // My list expects D1 and M1, but not K1 (only copied and pending) nor D2 (duty
            // cancelled).
            Assert.Equal(new[] { "D1", "M1" }, Codes(await Repository.GetMyListAsync(user, sorting: "Code")));
            // Within the unit, "D" in the code leaves D1.
            Assert.Equal(1, await Repository.GetMyCountAsync(user, unit, "D"));
        }

        [Fact]
        public async Task Lookups_day_counts_and_the_other_lists_match_their_arguments()
        {
            var category = Guid.NewGuid();
            var device = Guid.NewGuid();
            var source = Guid.NewGuid();
            // The fixed clock sets each creation time: Y1 a minute before midnight, and T1 and T2
            // at either end of 7 March.
            Clock.Fixed = new DateTime(2026, 3, 6, 23, 59, 0);
            var yesterday = await AddAsync(Guid.NewGuid(), "Y1", "valve");
            Clock.Fixed = new DateTime(2026, 3, 7, 0, 1, 0);
            var first = await AddAsync(Guid.NewGuid(), "T1", "valve", Guid.NewGuid(), o => { o.SetCategoryId(category); o.SetDevice(device, "pump"); });
            Clock.Fixed = new DateTime(2026, 3, 7, 23, 59, 0);
            var second = await AddAsync(Guid.NewGuid(), "T2", "door", null, o => { o.SetCategoryId(category); o.SetSource(source, "web"); });

            // Counting by a date takes its whole calendar day: noon on 7 March counts T1 and T2,
            // and 6 March counts only Y1.
            Assert.Equal(2, await Repository.GetCountAsync(new DateTime(2026, 3, 7, 12, 0, 0)));
            Assert.Equal(1, await Repository.GetCountAsync(new DateTime(2026, 3, 6)));
            Assert.Equal(2, await Repository.GetCountByCategoryAsync(category));
            Assert.Equal(1, await Repository.GetCountByCategoryAsync(category, "T1"));
            Assert.Equal(new[] { "T1" }, Codes(await Repository.GetListAsync(filter: "valve", deviceId: device)));
            Assert.Equal(2, await Repository.GetCountAsync(filter: "valve", deviceId: null));
            Assert.Equal(new[] { "T2", "T1", "Y1" }, Codes(await Repository.GetListAsync(organizationUnitId: null, sorting: null)));
            Assert.Equal(1, await Repository.GetCountAsync(organizationUnitId: first.OrganizationUnitId));
            Assert.Same(second, await Repository.FindByCodeAsync("T2"));
            Assert.Null(await Repository.FindByCodeAsync("T3"));
            Assert.Same(yesterday, await Repository.FindDetailsAsync(yesterday.Id));
            Assert.Null(await Repository.FindDetailsAsync(Guid.NewGuid()));
            Assert.Equal(new[] { "T2" }, Codes(await Repository.GetSourceAsync(source)));
            Assert.Empty(await Repository.GetSourceAsync(Guid.NewGuid()));
            // With false, the two ids come back as Y1 then T2; with true, an unknown id gives an
            // empty list.
            Assert.Equal(new[] { "Y1", "T2" }, Codes(await Repository.GetListbyIdsAsync(false, yesterday.Id, second.Id)));
            Assert.Empty(await Repository.GetListbyIdsAsync(true, Guid.NewGuid()));
        }

        [Fact]
        public async Task Read_only_list_takes_the_time_window_status_and_device_newest_first()
        {
            var device = Guid.NewGuid();
            // One order per day, 1 to 4 May, with O3 the only one without the device.
            foreach (var (code, day) in new[] { ("O1", 1), ("O2", 2), ("O3", 3), ("O4", 4) })
            {
                Clock.Fixed = new DateTime(2026, 5, day);
                await AddAsync(Guid.NewGuid(), code, null, null, o => { if (code != "O3") o.SetDevice(device, "pump"); });
            }
            var readOnly = Get<IOrderReadOnlyRepository>();

            // Both ends of the window count, O2 at 2 May and O3 at exactly 3 May 00:00, newest
            // first.
            Assert.Equal(new[] { "O3", "O2" }, Codes(await readOnly.GetListAsync(new DateTime(2026, 5, 2), new DateTime(2026, 5, 3))));
            // INIT and the device leave O4 and O2, newest first; the trailing 1 and 1 page past O4
            // to O2.
            Assert.Equal(new[] { "O2" }, Codes(await readOnly.GetListAsync(new DateTime(2026, 5, 2), new DateTime(2026, 5, 4), OrderStatus.INIT, device, 1, 1)));
            Assert.Equal(3, await readOnly.GetCountAsync(new DateTime(2026, 5, 1), new DateTime(2026, 5, 4), deviceId: device));
            Assert.Equal(0, await readOnly.GetCountAsync(new DateTime(2026, 5, 1), new DateTime(2026, 5, 4), OrderStatus.Completed));
        }
    }
}
