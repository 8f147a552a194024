/*
 * Sits between the manager and IOrderRepository. The persistence methods check for cancellation
 * first, then pass AutoSaveChanges to the repository as its autoSave flag. The collection methods
 * check their arguments with Check and then call the Order's own methods.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;

namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// 操作工单的基本语义
    /// </summary>
    public class OrderStore :  ITransientDependency
    {

        /// <summary>
        /// Registered as transient, so each resolved OrderStore has its own flag. While it is true,
        /// inserts, updates and deletes are saved immediately.
        /// </summary>
        public bool AutoSaveChanges { get; set; } = true;

        private readonly IGuidGenerator _guidGenerator;
        private readonly ILogger<OrderStore> _logger;
        private readonly IOrderRepository _orderRepository;
        protected WorkOrderBusinessErrorDescriber BusinessErrorDescriber;

        public OrderStore(WorkOrderBusinessErrorDescriber businessErrorDescriber,
            IOrderRepository orderRepository, IGuidGenerator guidGenerator
            , ILogger<OrderStore> logger)
        {
            _orderRepository = orderRepository;
            _guidGenerator = guidGenerator;
            _logger = logger;
            // Falls back to a new describer when none is injected.
            BusinessErrorDescriber = businessErrorDescriber ?? new WorkOrderBusinessErrorDescriber();
        }

        public virtual async Task<Order> CreateAsync(Order order, CancellationToken cancellationToken = default)
        {
            // Throws before any repository work if the token is already cancelled.
            cancellationToken.ThrowIfCancellationRequested();
            Check.NotNull(order, nameof(order));
            return await _orderRepository.InsertAsync(order, AutoSaveChanges, cancellationToken);
        }

        public async Task DeleteAsync(Guid id, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            await _orderRepository.DeleteAsync(id, AutoSaveChanges, cancellationToken);
        }

        public async Task UpdateAsync(Order order, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            await _orderRepository.UpdateAsync(order, AutoSaveChanges, cancellationToken);
        }

        public void CopyToUser(Order order, Guid userId, Guid? organizationUnitId = null)
        {
            Check.NotNull(order, nameof(order));
            order.CopyToUser(userId, organizationUnitId);
        }

        public void AddDutyUser(Order order, Guid userId, Guid? organizationUnitId = null)
        {
            Check.NotNull(order, nameof(order));
            order.AddDutyUser(userId, organizationUnitId);
        }

        public void AddAttachment(Order order, string fileToken, string fileName = null, string fileType = null, int fileSize = 0)
        {
            Check.NotNull(order, nameof(order));
            // An empty or null token is rejected before the Order is touched.
            Check.NotNullOrEmpty(fileToken, nameof(fileToken));
            order.AddAttachment(fileToken, fileName, fileType, fileSize);
        }

        public void SetTag(Order order, Guid tagId)
        {
            Check.NotNull(order, nameof(order));
            order.SetTag(tagId);
        }
    }
}
