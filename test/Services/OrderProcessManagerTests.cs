/*
 * Tests the order process manager through one order with one duty user: receiving and recording
 * work, handing the process to another processor and back, and completing and closing it.
 * AssignAsync must run first in every test, because it fills the _order and _handler fields that
 * the calls and assertions use. Handovers are read back with GetTranformationsAsync in creation
 * order. Repository reads return the same process instance the tests hold.
 */
using Jalrinix.AbpExtensions.Users;
using Jalrinix.WorkOrder.Orders;
using Jalrinix.WorkOrder.Processing;
using Jalrinix.WorkOrder.Users;
using Volo.Abp.Domain.Entities;
using Xunit;

namespace Jalrinix.WorkOrder.Tests.Services
{
    public class OrderProcessManagerTests : WorkOrderTestBase
    {
        /// <summary>
        /// One unit is shared by the duty user and by the process lookup in the completing test.
        /// </summary>
        private readonly Guid _unit = Guid.NewGuid();
        private Order _order;
        private JalrizoUser _handler;

        private IOrderProcessManager Manager => Get<IOrderProcessManager>();

        /// <summary>
        /// An order with one duty user, whose process is returned.
        /// </summary>
        private async Task<OrderProcess> AssignAsync()
        {
            _handler = await AddUserAsync("wang");
            _order = await Get<IOrderManager>().CreateAsync(new Order(Guid.NewGuid(), null, "pump"));
            await Get<IOrderManager>().AddDutyUsers(_order, new List<WithUserId> { new(_handler.Id, _unit) { UserName = "wang" } });
            return Assert.Single(await Get<IOrderProcessRepository>().GetListAsync(_order.Id));
        }

        [Fact]
        public async Task Receiving_and_processing_write_records_with_default_texts_and_start_the_process()
        {
            var process = await AssignAsync();

            // Receiving writes a Receive record with a default text naming the user. It also marks
            // the initial handover viewed and moves the process to InProgress.
            var received = await Manager.ReceiveOrderAsync(_order.Id, process.Id, _handler.Id);
            // With no recordType or processInfo, a process call writes an Operation record with a
            // default text, storing the remark and file token as given.
            var record = await Manager.ProcessOrderAsync(_order.Id, process.Id, _handler.Id, remark: "checked", fileToken: "f1");
            // A given processInfo replaces the default text.
            var written = await Manager.ProcessOrderAsync(_order.Id, process.Id, _handler.Id, recordType: OrderProcessRecordType.Normal, processInfo: "valve replaced");

            Assert.Equal(("【wang】接收了工单！", OrderProcessRecordType.Receive), (received.ProcessInfo, received.RecordType));
            Assert.True(Assert.Single(await Manager.GetTranformationsAsync(_order.Id, process.Id)).Viewed);
            Assert.Equal(ProcessStatus.InProgress, (await Get<IOrderProcessRepository>().GetAsync(_order.Id, process.Id)).ProcessStatus);
            Assert.Equal(("【wang】添加了处理记录信息！", "checked", "f1", OrderProcessRecordType.Operation),
                (record.ProcessInfo, record.Remark, record.FileToken, record.RecordType));
            Assert.Equal("valve replaced", written.ProcessInfo);
            // There are three records: one receive and two process calls.
            Assert.Equal(3, (await Get<IOrderProcessRecordRepository>().GetListbyOrderAsync(_order.Id)).Count);
            // A process id that is not on the order throws EntityNotFoundException.
            await Assert.ThrowsAsync<EntityNotFoundException>(() => Manager.ProcessOrderAsync(_order.Id, Guid.NewGuid(), _handler.Id));
        }

        [Fact]
        public async Task Handing_over_ends_the_last_handover_links_the_new_one_and_sets_the_processor()
        {
            var process = await AssignAsync();
            await Manager.ReceiveOrderAsync(_order.Id, process.Id, _handler.Id);
            var next = Guid.NewGuid();
            var nextUnit = Guid.NewGuid();

            // Handing over ends the current handover, which stays viewed. It adds a new handover
            // linked to it, from the current processor to next, that is neither ended nor viewed.
            var handover = await Manager.TransformAsync(process, next, nextUnit);

            var list = await Manager.GetTranformationsAsync(_order.Id, process.Id);
            Assert.Equal(2, list.Count);
            Assert.True(list[0].Ended && list[0].Viewed);
            Assert.Equal((list[0].Id, _handler.Id, next, false, false),
                (handover.LastTransformationId, handover.PreviousProcessor, handover.NextProcessor.Value, handover.Ended, handover.Viewed));
            Assert.Equal((ProcessStatus.Todo, next, nextUnit), (process.ProcessStatus, process.CurrentProcessor.Value, process.CurrentProcessorOrganizationUnitId));

            // Called without a unit, this hands the process back and clears the current unit.
            var back = await Manager.UpdateCurrentProcessorAsync(process, _handler.Id);

            Assert.Equal((handover.Id, next, _handler.Id), (back.LastTransformationId.Value, back.PreviousProcessor, back.NextProcessor.Value));
            // The handover it replaces is now ended and viewed, like the first one.
            Assert.True(handover.Ended && handover.Viewed);
            Assert.Null(process.CurrentProcessorOrganizationUnitId);
        }

        [Fact]
        public async Task Completing_adds_a_closing_handover_and_closing_sets_the_status()
        {
            var process = await AssignAsync();

            // Lookup by user and unit returns the held process, while an unknown user gives null
            // rather than an exception.
            Assert.Same(process, await Manager.GetProcessAsync(_order.Id, _handler.Id, _unit));
            Assert.Null(await Manager.GetProcessAsync(_order.Id, Guid.NewGuid()));
            // Completing ends the open handover and adds a closing one linked to it, with no next
            // processor, already ended and viewed.
            await Manager.CompleteOrderProcessAsync(process);

            var list = await Manager.GetTranformationsAsync(_order.Id, process.Id);
            Assert.True(list[0].Ended);
            Assert.Equal((list[0].Id, (Guid?)null, true, true), (list[1].LastTransformationId.Value, list[1].NextProcessor, list[1].Ended, list[1].Viewed));
            Assert.Equal(ProcessStatus.Completed, (await Get<IOrderProcessRepository>().GetAsync(_order.Id, process.Id)).ProcessStatus);
            await Manager.CloseOrderProcessAsync(process);
            Assert.Equal(ProcessStatus.Closed, (await Get<IOrderProcessRepository>().GetAsync(_order.Id, process.Id)).ProcessStatus);
        }
    }
}
