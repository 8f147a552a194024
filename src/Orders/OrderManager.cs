/*
 * Domain service for orders. CreateAsync gives each new order a date-based sequential code under a
 * lock shared across the process, then stores it through OrderStore. The collection methods first
 * load the relevant Order navigation collection, then change it through OrderStore or the Order
 * itself. AddDutyUsers also creates a process record for each user. CancelDutyUser deletes the
 * order's initial transformations. Tags are looked up by text and created when missing.
 */
using Jalrinix.WorkOrder.Categories;
using Jalrinix.WorkOrder.Processing;
using Jalrinix.WorkOrder.Tags;
using Jalrinix.WorkOrder.Users;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Domain.Services;
using Volo.Abp.Threading;
using Volo.Abp.Uow;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderManager : DomainService, IOrderManager
    {
        /// <summary>
        /// Static, so every OrderManager instance in the process waits on this one semaphore. With
        /// a count of 1, only one CreateAsync runs the count-and-insert steps at a time.
        /// </summary>
        private static readonly SemaphoreSlim CodeLock = new SemaphoreSlim(1, 1);
        private readonly ICancellationTokenProvider _cancellationTokenProvider;
        private readonly IOrderRepository _orderRepository;
        private readonly ICategoryRepository _categoryRepository;
        private readonly ITagRepository _tagRepository;
        private readonly IOrderProcessManager _orderProcessManager;
        private readonly OrderStore _orderStore;
        private readonly IOrderTransformationRepository _orderTransformationRepository;
        protected CancellationToken CancellationToken => _cancellationTokenProvider.Token;

        public OrderManager(OrderStore orderStore
            , IOrderRepository orderRepository,
            ITagRepository tagRepository,
            IOrderProcessManager orderProcessManager,
            ICancellationTokenProvider cancellationTokenProvider,
            IOrderTransformationRepository orderTransformationRepository,
            ICategoryRepository categoryRepository)
        {

            _orderStore = orderStore;
            _orderRepository = orderRepository;
            _tagRepository = tagRepository;
            _categoryRepository = categoryRepository;
            _orderProcessManager = orderProcessManager;
            _cancellationTokenProvider = cancellationTokenProvider;
            _orderTransformationRepository = orderTransformationRepository;
        }

        public async Task<Order> CreateAsync(Order order)
        {
            // The sequence number comes from how many orders exist for the date read once here.
            // Creates take turns, so that no two read the same count before either is stored.
            await CodeLock.WaitAsync(CancellationToken);
            // The lock is released in finally, so a failed count or insert doesn't block later
            // creates.
            try
            {
                var now = Clock.Now;
                var currentCount = await _orderRepository.GetCountAsync(now, CancellationToken);
                // Uses a four-digit sequence, not the default of five. A count of 41 gives the
                // suffix 0042 after the eight-digit yyyyMMdd date. PadLeft never truncates, so a
                // count of 9999 gives a five-digit 10000.
                string code = GenerateCode(now, 4, currentCount);
                order.SetCode(code);
                // OrderStore saves immediately while its AutoSaveChanges is true. In that case the
                // insert is saved before the lock is released, and the next creator's count
                // includes it.
                return await _orderStore.CreateAsync(order);
            }
            finally
            {
                CodeLock.Release();
            }
        }

        public async Task DeleteAsync(Guid id) => await _orderStore.DeleteAsync(id, CancellationToken);

        public async Task UpdateAsync(Order order) => await _orderStore.UpdateAsync(order, CancellationToken);
        /// <summary>
        /// 生成工单编号
        /// </summary>
        private string GenerateCode(DateTime now, int step = 5, long currentCount = 0)
        {
            // In a custom format string "-" is a literal, so removing it leaves the plain yyyyMMdd
            // digits.
            return now.ToString("yyyy-MM-dd").Replace("-", "")
                + (currentCount + 1).ToString().PadLeft(step, '0');
        }

        [UnitOfWork]
        public async Task CopyToUsers(Order order, IList<WithUserId> users)
        {
            // Loads the existing CopyToUsers entries before the Order adds to them.
            await _orderRepository.EnsureCollectionLoadedAsync(order, x => x.CopyToUsers);
            foreach (var user in users)
            {
                _orderStore.CopyToUser(order, user.UserId, user.OrganizationUnitId);
            }
        }
        [UnitOfWork]
        public async Task AddDutyUsers(Order order, IList<WithUserId> users)
        {
            await _orderRepository.EnsureCollectionLoadedAsync(order, x => x.DutyUsers);
            foreach (var user in users)
            {
                // The process name is the organisation unit display and the user name joined by a
                // colon, or just the user name when the display is blank. For example, "Ops" and
                // "user1" give "Ops:user1".
                var processName = GenerateProcessName(user.UserName, user.OrganizationUnitDisplay);

                _orderStore.AddDutyUser(order, user.UserId, user.OrganizationUnitId);
                // Creates one process record for each added duty user, in addition to the duty
                // entry on the order.
                await _orderProcessManager.CreateAsync(order.Id, user.UserId, user.OrganizationUnitId, processName);
            }
        }

        /// <summary>
        /// Removes the duty user through the Order, then deletes every transformation that
        /// GetInitialsAsync returns for this order. Only the order id is passed, so the deletion
        /// doesn't depend on which user was cancelled.
        /// </summary>
        public async Task CancelDutyUser(Order order, Guid userId, Guid? organizationUnitId = null)
        {
            order.CancelDutyUser(userId, organizationUnitId);
            var initials = await _orderTransformationRepository.GetInitialsAsync(order.Id);
            foreach (var initial in initials)
            {
                await _orderTransformationRepository.DeleteAsync(initial);

            }
        }

        public async Task AddAttachments(Order order, IList<string> fileTokens)
        {
            // Only the file token is passed on, so each attachment gets a null name and type and a
            // size of 0.
            await _orderRepository.EnsureCollectionLoadedAsync(order, x => x.Attachments);
            foreach (var fileToken in fileTokens)
            {
                _orderStore.AddAttachment(order, fileToken);
            }
        }
        public void RemoveAttachment(Order order, string fileToken)
        {
            order.RemoveAttachment(fileToken);
        }

        public async Task SetTagsAsync(Order order, IList<string> tags)
        {
            await _orderRepository.EnsureCollectionLoadedAsync(order, x => x.Tags);
            // An empty list changes nothing. Because a new tag is saved at once, a repeated text
            // in the same list finds the tag just created: ["a","a"] inserts one tag and calls
            // SetTag twice with its id.
            foreach (var tagText in tags)
            {
                var tag = await _tagRepository.FindAsync(tagText, CancellationToken);
                if (tag == null)
                {
                    tag = await _tagRepository.InsertAsync(
                        new Tag(GuidGenerator.Create(), tagText, order.TenantId), autoSave: true, cancellationToken: CancellationToken
                    );
                }
                _orderStore.SetTag(order, tag.Id);
            }
        }
        public async Task RemoveTagAsync(Order order, string tag)
        {
            // Text that matches no tag is ignored.
            var tagEntity = await _tagRepository.FindAsync(tag, CancellationToken);
            if (tagEntity != null)
            {
                order.RemoveTag(tagEntity.Id);
            }
        }

        private string GenerateProcessName(string userName, string organizationUnitDisplay)
        {
            return (organizationUnitDisplay.IsNullOrWhiteSpace() ? "" : organizationUnitDisplay + ":") + userName;
        }
    }
}
