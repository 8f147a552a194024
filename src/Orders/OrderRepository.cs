/*
 * Serves the work-order lists and counters from in-memory orders. Each list and its counter are
 * built on the same private query helper, so the counter equals the size of the unpaged list. Most
 * helpers start from Query, which applies the code-or-title filter and, when given, the
 * organization unit. Lists then go through SortAndPage, which receives the caller's sorting
 * together with Order.DefaultSorting. The per-user lists (pending, processing and processed) take
 * two steps: the matching OrderProcess rows are read first, and their order ids then select the
 * orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalrinix.WorkOrder.Processing;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// Order queries over the stored orders, with the soft-delete and tenant filters in force.
    /// </summary>
    public class OrderRepository : InMemoryRepository<Order, Guid>, IOrderRepository
    {
        public OrderRepository(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Counts the same orders that GetListOfCompletedAsync pages through.
        /// </summary>
        public Task<int> GetCountOfCompletedAsync(Guid? organizationUnitId, string filter = null, Guid? auditor = null, CancellationToken cancellationToken = default)
            => Task.FromResult(QueryCompleted(organizationUnitId, filter, auditor).Count());

        /// <summary>
        /// maxResultCount comes before skipCount in this signature, but SortAndPage takes the skip
        /// first, so positional callers must mind the order.
        /// </summary>
        public Task<List<Order>> GetListOfCompletedAsync(Guid? organizationUnitId, string filter = null, Guid? auditor = null, string sorting = null,
            int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
            => Task.FromResult(QueryCompleted(organizationUnitId, filter, auditor).SortAndPage(sorting, Order.DefaultSorting, skipCount, maxResultCount).ToList());

        /// <summary>
        /// Processed means IsProcessCompleted holds for the order. No organization unit is taken
        /// here.
        /// </summary>
        public Task<int> GetCountOfProcessedAsync(string filter = null, Guid? creator = null, CancellationToken cancellationToken = default)
            => Task.FromResult(QueryProcessed(filter, creator).Count());

        public Task<List<Order>> GetListOfProcessedAsync(string filter = null, Guid? creator = null, string sorting = null,
            int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
            => Task.FromResult(QueryProcessed(filter, creator).SortAndPage(sorting, Order.DefaultSorting, skipCount, maxResultCount).ToList());

        /// <summary>
        /// Counts the orders that GetListOfAuditingAsync pages through.
        /// </summary>
        public Task<int> GetCountOfAuditingAsync(Guid? organizationUnitId, string filter = null, Guid? creator = null, CancellationToken cancellationToken = default)
            => Task.FromResult(QueryAuditing(organizationUnitId, filter, creator).Count());

        public Task<List<Order>> GetListOfAuditingAsync(Guid? organizationUnitId, string filter = null, Guid? creator = null, string sorting = null,
            int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
            => Task.FromResult(QueryAuditing(organizationUnitId, filter, creator).SortAndPage(sorting, Order.DefaultSorting, skipCount, maxResultCount).ToList());

        /// <summary>
        /// Returns orders whose Started flag is false, with no filter, sorting or paging.
        /// </summary>
        public Task<List<Order>> GetListOfStopedAsync(CancellationToken cancellationToken = default)
            => Task.FromResult(GetQueryable().Where(x => !x.Started).ToList());

        /// <summary>
        /// Matches the code exactly and case-sensitively. Returns null when there is no match, and
        /// the first order the query yields if codes repeat.
        /// </summary>
        public Task<Order> FindByCodeAsync(string code, bool includeDetails = true, CancellationToken cancellationToken = default)
            => Task.FromResult(GetQueryable().FirstOrDefault(x => x.Code == code));

        /// <summary>
        /// Looks an order up by id and returns null, rather than throwing, when it is absent.
        /// </summary>
        public Task<Order> FindDetailsAsync(Guid id, bool detail = false, CancellationToken cancellationToken = default)
            => Task.FromResult(GetQueryable().FirstOrDefault(x => x.Id == id));

        /// <summary>
        /// Returns orders that list the user among their CopyToUsers, sorted and paged.
        /// </summary>
        public Task<List<Order>> GetCopyToUsersAsync(Guid userId, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
            => Task.FromResult(QueryCopyTo(userId).SortAndPage(sorting, Order.DefaultSorting, skipCount, maxResultCount).ToList());

        public Task<long> GetCopyToUsersCountAsync(Guid userId)
            => Task.FromResult(QueryCopyTo(userId).LongCount());

        /// <summary>
        /// Counts the orders created on the calendar day of the date.
        /// </summary>
        public Task<long> GetCountAsync(DateTime date, CancellationToken cancellationToken = default)
            => Task.FromResult(GetQueryable().LongCount(x => x.CreationTime.Date == date.Date));

        /// <summary>
        /// The filter applies to code or title. No organization unit is passed, so the category's
        /// orders in every unit are counted.
        /// </summary>
        public Task<long> GetCountByCategoryAsync(Guid categoryId, string filter = "", CancellationToken cancellationToken = default)
            => Task.FromResult(Query(filter).LongCount(x => x.CategoryId == categoryId));

        /// <summary>
        /// The default "CreationTime" is passed to SortAndPage as the caller's sorting. deviceId
        /// narrows the result to one device when given.
        /// </summary>
        public Task<IList<Order>> GetListAsync(string sorting = "CreationTime", string filter = "", Guid? deviceId = null, bool includeDetails = false,
            int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<Order>>(QueryDevice(filter, deviceId).SortAndPage(sorting, Order.DefaultSorting, skipCount, maxResultCount).ToList());

        public Task<long> GetCountAsync(string filter = "", Guid? deviceId = null, CancellationToken cancellationToken = default)
            => Task.FromResult(QueryDevice(filter, deviceId).LongCount());

        /// <summary>
        /// Returns orders the user created, optionally only within one unit, with the text filter
        /// applied.
        /// </summary>
        public Task<IList<Order>> GetListByCreatorAsync(Guid creator, Guid? organizationUnitId, string sorting = "CreationTime", string filter = "",
            bool includeDetails = false, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<Order>>(QueryCreator(creator, organizationUnitId, filter).SortAndPage(sorting, Order.DefaultSorting, skipCount, maxResultCount).ToList());

        public Task<long> GetCountByCreatorAsync(Guid creator, Guid? organizationUnitId, string filter = "", CancellationToken cancellationToken = default)
            => Task.FromResult(QueryCreator(creator, organizationUnitId, filter).LongCount());

        public Task<IList<Order>> GetPendingListAsync(Guid userId, Guid? organizationUnitId, string sorting = "", string filter = "",
            bool includeDetails = false, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<Order>>(QueryProcess(userId, organizationUnitId, filter, ProcessStatus.Todo).SortAndPage(sorting, Order.DefaultSorting, skipCount, maxResultCount).ToList());

        public Task<long> GetPendingCountAsync(Guid userId, Guid? organizationUnitId, string filter = "", CancellationToken cancellationToken = default)
            => Task.FromResult(QueryProcess(userId, organizationUnitId, filter, ProcessStatus.Todo).LongCount());

        /// <summary>
        /// Processing means the user holds a process of the order in InProgress status.
        /// </summary>
        public Task<IList<Order>> GetProcessingListAsync(Guid userId, Guid? organizationUnitId, string sorting = "CreationTime", string filter = "",
            bool includeDetails = false, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<Order>>(QueryProcess(userId, organizationUnitId, filter, ProcessStatus.InProgress).SortAndPage(sorting, Order.DefaultSorting, skipCount, maxResultCount).ToList());

        public Task<long> GetProcessingCountAsync(Guid userId, Guid? organizationUnitId, string filter = "", CancellationToken cancellationToken = default)
            => Task.FromResult(QueryProcess(userId, organizationUnitId, filter, ProcessStatus.InProgress).LongCount());

        /// <summary>
        /// Processed covers both Completed and Closed. An order qualifies when any process the user
        /// holds is in either status.
        /// </summary>
        public Task<IList<Order>> GetProcessedListAsync(Guid userId, Guid? organizationUnitId, string sorting = "CreationTime", string filter = "",
            bool includeDetails = false, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<Order>>(QueryProcess(userId, organizationUnitId, filter, ProcessStatus.Completed, ProcessStatus.Closed).SortAndPage(sorting, Order.DefaultSorting, skipCount, maxResultCount).ToList());

        public Task<long> GetProcessedCountAsync(Guid userId, Guid? organizationUnitId, string filter = "", CancellationToken cancellationToken = default)
            => Task.FromResult(QueryProcess(userId, organizationUnitId, filter, ProcessStatus.Completed, ProcessStatus.Closed).LongCount());

        /// <summary>
        /// When both organizationUnitId and filter are null, every order is included before paging.
        /// </summary>
        public Task<List<Order>> GetListAsync(Guid? organizationUnitId = null, string filter = null, int maxResultCount = int.MaxValue, int skipCount = 0,
            string sorting = "CreationTime", bool includeDetails = false, CancellationToken cancellationToken = default)
            => Task.FromResult(Query(filter, organizationUnitId).SortAndPage(sorting, Order.DefaultSorting, skipCount, maxResultCount).ToList());

        public Task<int> GetCountAsync(Guid? organizationUnitId = null, string filter = null, CancellationToken cancellationToken = default)
            => Task.FromResult(Query(filter, organizationUnitId).Count());

        /// <summary>
        /// creatorOrHandler matches either the order's creator or one of its active duty users.
        /// </summary>
        public Task<IList<Order>> GetMyListAsync(Guid creatorOrHandler, Guid? organizationUnitId = null, string sorting = "CreationTime", string filter = "",
            bool includeDetails = false, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<Order>>(QueryMy(creatorOrHandler, organizationUnitId, filter).SortAndPage(sorting, Order.DefaultSorting, skipCount, maxResultCount).ToList());

        public Task<long> GetMyCountAsync(Guid creatorOrHandler, Guid? organizationUnitId = null, string filter = "", CancellationToken cancellationToken = default)
            => Task.FromResult(QueryMy(creatorOrHandler, organizationUnitId, filter).LongCount());

        /// <summary>
        /// Returns orders whose Source equals the given id, without any ordering.
        /// </summary>
        public Task<IList<Order>> GetSourceAsync(Guid source, CancellationToken cancellationToken = default)
            => Task.FromResult<IList<Order>>(GetQueryable().Where(x => x.Source == source).ToList());

        /// <summary>
        /// ids is a params array that follows detail. An empty array matches no order and gives an
        /// empty list.
        /// </summary>
        public Task<IList<Order>> GetListbyIdsAsync(bool detail = false, params Guid[] ids)
            => Task.FromResult<IList<Order>>(GetQueryable().Where(x => ids.Contains(x.Id)).ToList());

        /// <summary>
        /// Orders whose code or title contains the filter, in the organization unit when one is given.
        /// </summary>
        private IQueryable<Order> Query(string filter, Guid? organizationUnitId = null)
        {
            // A null or empty filter keeps every order. The ?? "" keeps Contains from running on a
            // null Code or Title. Matching is case-sensitive: filter "jam" matches the title
            // "Printer jammed", but "Jam" does not.
            return GetQueryable()
                .WhereIf(!filter.IsNullOrEmpty(), x => (x.Code ?? "").Contains(filter) || (x.Title ?? "").Contains(filter))
                .WhereIf(organizationUnitId.HasValue, x => x.OrganizationUnitId == organizationUnitId);
        }

        /// <summary>
        /// Only orders in Completed status are kept. With an auditor, an order also needs at least
        /// one AuditRecord whose CreatorId is that user.
        /// </summary>
        private IQueryable<Order> QueryCompleted(Guid? organizationUnitId, string filter, Guid? auditor)
        {
            return Query(filter, organizationUnitId)
                .Where(x => x.Status == OrderStatus.Completed)
                .WhereIf(auditor.HasValue, x => x.AuditRecords.Any(r => r.CreatorId == auditor));
        }

        private IQueryable<Order> QueryProcessed(string filter, Guid? creator)
        {
            // Query gets the filter only, so orders of every unit are included.
            return Query(filter).Where(x => x.IsProcessCompleted()).WhereIf(creator.HasValue, x => x.CreatorId == creator);
        }

        /// <summary>
        /// An order awaits audit when at least one extra form needs audit, has been submitted and
        /// is not yet audited. For example, a form with NeedAudit and Submitted true but Audited
        /// false qualifies.
        /// </summary>
        private IQueryable<Order> QueryAuditing(Guid? organizationUnitId, string filter, Guid? creator)
        {
            return Query(filter, organizationUnitId)
                .Where(x => x.ExtraForms.Any(f => f.NeedAudit && f.Submitted && !f.Audited))
                .WhereIf(creator.HasValue, x => x.CreatorId == creator);
        }

        /// <summary>
        /// This helper does not go through Query, so neither the text filter nor a unit applies.
        /// </summary>
        private IQueryable<Order> QueryCopyTo(Guid userId)
        {
            return GetQueryable().Where(x => x.CopyToUsers.Any(c => c.UserId == userId));
        }

        private IQueryable<Order> QueryDevice(string filter, Guid? deviceId)
        {
            // A null deviceId keeps orders of every device.
            return Query(filter).WhereIf(deviceId.HasValue, x => x.DeviceId == deviceId);
        }

        private IQueryable<Order> QueryCreator(Guid creator, Guid? organizationUnitId, string filter)
        {
            // The creator is compared with CreatorId only. Duty users do not count here.
            return Query(filter, organizationUnitId).Where(x => x.CreatorId == creator);
        }

        private IQueryable<Order> QueryMy(Guid creatorOrHandler, Guid? organizationUnitId, string filter)
        {
            // A duty entry counts only while its IsDeleted flag is false. The creator matches
            // whatever the duty entries say, and an order meeting both conditions still appears
            // once.
            return Query(filter, organizationUnitId)
                .Where(x => x.CreatorId == creatorOrHandler || x.DutyUsers.Any(d => d.UserId == creatorOrHandler && !d.IsDeleted));
        }

        /// <summary>
        /// Orders with a process that the user holds in one of the statuses, under the unit when one is given.
        /// </summary>
        private IQueryable<Order> QueryProcess(Guid userId, Guid? organizationUnitId, string filter, params ProcessStatus[] statuses)
        {
            var orderIds = GetQueryable<OrderProcess>()
                .Where(p => p.CurrentProcessor == userId && statuses.Contains(p.ProcessStatus))
                .WhereIf(organizationUnitId.HasValue, p => p.CurrentProcessorOrganizationUnitId == organizationUnitId)
                .Select(p => p.OrderId)
                .ToList();
            // The ids are materialized first. Each order is tested against the list once, so an
            // order with two matching processes still appears once. The unit was already applied
            // to the processes, so Query gets only the filter.
            return Query(filter).Where(x => orderIds.Contains(x.Id));
        }
    }
}
