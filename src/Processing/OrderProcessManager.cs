using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Jalrinix.AbpExtensions.Users;

using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;
using Volo.Abp.Threading;

namespace Jalrinix.WorkOrder.Processing
{
    /// <summary>
    /// 订单流程管理
    /// </summary>
    public class OrderProcessManager : DomainService, IOrderProcessManager
    {

        private readonly ICancellationTokenProvider _cancellationTokenProvider;

        /// <summary>
        /// Read from the provider on each access, so every repository call gets the token current
        /// at that moment.
        /// </summary>
        protected CancellationToken CancellationToken => _cancellationTokenProvider.Token;

        private readonly IOrderProcessRepository _orderProcessRepository;
        private readonly IOrderTransformationRepository _orderTransformationRepository;
        private readonly IOrderProcessRecordRepository _orderProcessRecordRepository;
        private readonly IJalrizoUserRepository _jalrizoUserRepository;
        public WorkOrderBusinessErrorDescriber WorkOrderBusinessErrorDescriber { get; set; }

        public OrderProcessManager(IJalrizoUserRepository jalrizoUserRepository,
            ICancellationTokenProvider cancellationTokenProvider,
            IOrderProcessRepository orderProcessRepository,
            IOrderTransformationRepository orderTransformationRepository, 
            IOrderProcessRecordRepository orderProcessRecordRepository,
            WorkOrderBusinessErrorDescriber workOrderBusinessErrorDescriber)
        {

            _cancellationTokenProvider = cancellationTokenProvider;
            _orderProcessRepository = orderProcessRepository;
            _orderTransformationRepository = orderTransformationRepository;
            _orderProcessRecordRepository = orderProcessRecordRepository;
            _jalrizoUserRepository = jalrizoUserRepository;
            // A null describer is replaced by a new default instance, so the property is never
            // null after construction unless its public setter resets it.
            WorkOrderBusinessErrorDescriber = workOrderBusinessErrorDescriber ?? new WorkOrderBusinessErrorDescriber();
        }

        /// <summary>
        /// 关闭工单
        /// </summary>
        /// <param name="process"></param>
        /// <returns></returns>
        public async Task CloseOrderProcessAsync(OrderProcess process)
        {
            // Only the status changes; transformations and records stay as they are.
            process.SetStatus(ProcessStatus.Closed);
            await _orderProcessRepository.UpdateAsync(process, true, CancellationToken);
        }

        /// <summary>
        /// 完成流程
        /// </summary>
        /// <param name="process"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public async Task CompleteOrderProcessAsync(OrderProcess process, DateTime? start = null, DateTime? end = null)
        {
            // End defaults to the current clock time, while start stays as passed and may be null.
            end = end ?? Clock.Now;
            // Runs before the new transformation is inserted, so the lookup ends and views the
            // previous hand-off rather than this one.
            var lastTransformation = await EndLastTransformation(process.Id);
            // The completing transformation has no next processor and needs CurrentProcessor to
            // hold a value, because .Value throws when it is null.
            var transformation = new OrderTransformation(GuidGenerator.Create(), process.OrderId, process.Id, process.CurrentProcessor.Value, null, start, end, process.TenantId);
            // Stored already viewed and ended, which closes the chain for this step.
            transformation.View();
            transformation.End();
            transformation.SetLastTransformationId(lastTransformation.Id);

            await _orderTransformationRepository.InsertAsync(transformation, true, CancellationToken);
            // The status is saved only after the insert, so a failing insert leaves the step in
            // its previous status.
            process.SetStatus(ProcessStatus.Completed);
            await _orderProcessRepository.UpdateAsync(process, true, CancellationToken);
        }
        /// <summary>
        /// 创建工单处理流程
        /// </summary>
        /// <param name="op"></param>
        /// <returns></returns>
        public async Task<OrderProcess> CreateAsync(OrderProcess op)
        {
            Check.NotNull(op, nameof(op));
            var processResult = await _orderProcessRepository.InsertAsync(op, autoSave: true, CancellationToken);

            // The first transformation names the current processor as both previous and next
            // processor and carries no times; later EndLastTransformation calls end this entry and
            // link to it.
            OrderTransformation transformation
                = new OrderTransformation(GuidGenerator.Create(), op.OrderId, processResult.Id, processResult.CurrentProcessor.Value, processResult.CurrentProcessor, null, null, processResult.TenantId);
            await _orderTransformationRepository.InsertAsync(transformation, true, CancellationToken);

            return processResult;
        }

        /// <summary>
        ///正常处理工单
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="processId"></param>
        /// <param name="userId"></param>
        /// <param name="remark"></param>
        /// <param name="processInfo"></param>
        /// <param name="fileToken"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public async Task<OrderProcessRecord> ProcessOrderAsync(
            Guid orderId,
            Guid processId,
            Guid userId,
            Guid? organizationUnitId = null,
            OrderProcessRecordType recordType = OrderProcessRecordType.Normal,
            string remark = "",
            string processInfo = "",
            string fileToken = "",
            DateTime? start = null,
            DateTime? end = null,
            Guid? nextProcessor = null,
            Guid? nextProcessorOrganizationUnitId = null)
        {
            // Loads the step by order and process id for its tenant and status.
            var process = await _orderProcessRepository.GetAsync(orderId, processId, CancellationToken);
            var record = new OrderProcessRecord(GuidGenerator.Create(),
                orderId, userId,
                recordType, processId,
                start, end, organizationUnitId,
                nextProcessor,
                nextProcessorOrganizationUnitId,
                process.TenantId);

            // IsNullOrEmpty is the null-safe string extension, so a null token is skipped as well
            // as an empty one.
            if (!fileToken.IsNullOrEmpty())
            {
                record.SetFile(fileToken);
            }
            if (process.ProcessStatus == ProcessStatus.Todo)
            {
                process.SetStatus(ProcessStatus.InProgress);
                await _orderProcessRepository.UpdateAsync(process, true, CancellationToken);
            }
            if (processInfo.IsNullOrEmpty())
            {
                // Without processInfo, a default message naming the user is stored; if the user is
                // not found, the null-conditional access leaves the name empty in the message.
                var user = await _jalrizoUserRepository.FindAsync(userId);
                record.SetProcessInfo($"【{user?.UserName}】添加了处理记录信息！");
            }
            else
            {
                record.SetProcessInfo(processInfo);
            }
            if (!string.IsNullOrEmpty(remark))
            {
                record.SetRemark(remark);
            }

            // For Receive records, the received message replaces whatever info was set above. For
            // example, ReceiveOrderAsync passes no processInfo, so the default message is written
            // first, then overwritten here, and the user is looked up twice.
            if (recordType == OrderProcessRecordType.Receive)
            {
                var user = await _jalrizoUserRepository.FindAsync(userId);
                record.SetProcessInfo($"【{user?.UserName}】接收了工单！");
            }
            return await _orderProcessRecordRepository.InsertAsync(record, true, CancellationToken);
        }

        /// <summary>
        /// 工单流转,会创建流转记录
        /// </summary>
        /// <param name="process"></param>
        /// <param name="nextProcessor"></param>
        /// <param name="nextProcessorOrganizationUnitId"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public async Task<OrderTransformation> TransformAsync(
            OrderProcess process,
            Guid nextProcessor,
            Guid? nextProcessorOrganizationUnitId = null,
            DateTime? start = null,
            DateTime? end = null)
        {

            //创建流转记录
            var transform = new OrderTransformation(GuidGenerator.Create(),
                process.OrderId, process.Id, process.CurrentProcessor.Value,
                nextProcessor, start, end, process.TenantId);

            process.SetStatus(ProcessStatus.Todo);
            process.SetProcessor(nextProcessor, nextProcessorOrganizationUnitId);
            await _orderProcessRepository.UpdateAsync(process, true, CancellationToken);

            // Runs before the new transformation is inserted, so GetLastAsync returns the prior
            // hand-off, which is ended, viewed and recorded as this one's predecessor.
            var lastTransformation = await EndLastTransformation(process.Id);
            transform.SetLastTransformationId(lastTransformation.Id);
            return await _orderTransformationRepository.InsertAsync(transform, true, CancellationToken);
        }
        /// <summary>
        /// 修改最后的上一次的流转为已查看
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        async Task<OrderTransformation> EndLastTransformation(Guid processId)
        {
            // Takes the step's latest transformation, marks it ended and viewed, and saves it;
            // FinishTime is left unchanged.
            var lastTransformation = await _orderTransformationRepository.GetLastAsync(processId, CancellationToken);
            lastTransformation.End();
            lastTransformation.View();
            return await _orderTransformationRepository.UpdateAsync(lastTransformation, true, CancellationToken);
        }

        public async Task<OrderProcess> CreateAsync(Guid orderId,
            Guid userId,
            Guid? organizationUnitId = null,
            string name = "")
        {
            // The tenant comes from the current tenant context, not from a parameter.
            var op = new OrderProcess(GuidGenerator.Create(), orderId, userId, organizationUnitId, tenantId: CurrentTenant.Id);
            if (name.IsNullOrWhiteSpace())
            {
                // A blank or whitespace name becomes the unit id and the user id joined by a
                // colon; with no unit, the name is ":" followed by the user id.
                name = $"{organizationUnitId}:{userId}";
            }
            op.SetName(name);

            // Delegates to the overload above, which also inserts the starting transformation.
            return await CreateAsync(op);
        }

        public async Task<OrderProcessRecord> ReceiveOrderAsync(Guid orderId, Guid processId, Guid userId, Guid? organizationUnitId = null)
        {
            // Finds this user's transformation for the step with a default token. When one is
            // found, it is marked viewed but not ended, and the update is written without the
            // autoSave flag the other calls pass.
            var transformation = await _orderTransformationRepository.FindAsync(orderId, processId, userId, default);

            if (transformation != null)
            {
                transformation.View();
                await _orderTransformationRepository.UpdateAsync(transformation);
            }
            return await ProcessOrderAsync(orderId, processId, userId, organizationUnitId, OrderProcessRecordType.Receive);
        }

        public async Task<IList<OrderTransformation>> GetTranformationsAsync(Guid orderId, Guid processId)
        {
            return await _orderTransformationRepository.GetListAsync(orderId, processId);
        }

        public async Task<OrderTransformation> UpdateCurrentProcessorAsync(OrderProcess process, Guid nextProcessor, Guid? nextProcessorOrganizationUnitId = null)
        {
            // Same as TransformAsync with no start or end time, so every call creates a new
            // transformation.
            return await TransformAsync(process, nextProcessor, nextProcessorOrganizationUnitId);
        }

        public async Task<OrderProcess> GetProcessAsync(Guid orderId, Guid userId, Guid? organizationUnitId = null)
        {
            return await _orderProcessRepository.FindByCurrentUserAsync(orderId, userId, organizationUnitId);
        }
    }

}
