/*
 * Declares the order store's queries, mostly in pairs of a sorted, paged list and a count with the
 * same filters: completed, processed and auditing orders, orders by creator, a user's pending,
 * processing and processed orders, copy-to orders and orders by source. Optional
 * organizationUnitId and filter arguments narrow results. Several GetListAsync and GetCountAsync
 * overloads take only optional parameters, so named arguments keep a call on the intended
 * overload.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

using System.Threading;

namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// Main order repository. List queries default to a maxResultCount of int.MaxValue, which is
    /// int.MaxValue and in practice means no limit.
    /// </summary>
    public interface IOrderRepository : IRepository<Order, Guid>
    {
        /// <summary>
        /// Pass the same organizationUnitId, filter and auditor as GetListOfCompletedAsync so the
        /// total matches its pages; it returns int, not long.
        /// </summary>
        Task<int> GetCountOfCompletedAsync(
            Guid? organizationUnitId,
            string filter = null,
            Guid? auditor = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Paging arguments come maxResultCount first and skipCount second, the reverse of
        /// ICategoryReadOnlyRepository and IOrderReadOnlyRepository, so positional calls must
        /// follow this order.
        /// </summary>
        Task<List<Order>> GetListOfCompletedAsync(
            Guid? organizationUnitId,
            string filter = null,
            Guid? auditor = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike the completed and auditing pairs, the processed pair has no organizationUnitId
        /// and filters by creator instead.
        /// </summary>
        Task<int> GetCountOfProcessedAsync(
            string filter = null,
            Guid? creator = null,
            CancellationToken cancellationToken = default);

        Task<List<Order>> GetListOfProcessedAsync(
            string filter = null,
            Guid? creator = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// organizationUnitId has no default here, so it must be passed, even as null.
        /// </summary>
        Task<int> GetCountOfAuditingAsync(
            Guid? organizationUnitId,
            string filter = null,
            Guid? creator = null,
            CancellationToken cancellationToken = default);

        Task<List<Order>> GetListOfAuditingAsync(
            Guid? organizationUnitId,
            string filter = null,
            Guid? creator = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes no filter or paging and returns the whole matching set in one list.
        /// </summary>
        Task<List<Order>> GetListOfStopedAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Here includeDetails defaults to true, while most list methods default it to false.
        /// </summary>
        Task<Order> FindByCodeAsync(string code, bool includeDetails = true, CancellationToken cancellationToken = default);

        Task<Order> FindDetailsAsync(Guid id, bool detail = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// 查找用户收到的抄送工单
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="sorting"></param>
        /// <param name="maxResultCount"></param>
        /// <param name="skipCount"></param>
        /// <returns></returns>
        Task<List<Order>> GetCopyToUsersAsync(Guid userId, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        Task<long> GetCopyToUsersCountAsync(Guid userId);

        /// <summary>
        /// Counts by a single DateTime argument; it is a separate overload from the filter-based
        /// GetCountAsync overloads below.
        /// </summary>
        Task<long> GetCountAsync(DateTime date, CancellationToken cancellationToken = default);

        Task<long> GetCountByCategoryAsync(Guid categoryId, string filter = "", CancellationToken cancellationToken = default);

        /// <summary>
        /// 用户所有工单列表
        /// </summary>
        /// <param name="sorting"></param>
        /// <param name="filter"></param>
        /// <param name="deviceId"></param>
        /// <param name="includeDetails"></param>
        /// <param name="maxResultCount"></param>
        /// <param name="skipCount"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IList<Order>> GetListAsync(
    string sorting = "CreationTime",
    string filter = "",
            Guid? deviceId = null,
            bool includeDetails = false,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Matches the filter and deviceId of the GetListAsync above it, which sorts by
        /// CreationTime unless told otherwise.
        /// </summary>
        Task<long> GetCountAsync(
            string filter = "",
            Guid? deviceId = null,
            CancellationToken cancellationToken = default);

        Task<IList<Order>> GetListByCreatorAsync(Guid creator, Guid? organizationUnitId, string sorting = "CreationTime", string filter = "",
            bool includeDetails = false, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

        Task<long> GetCountByCreatorAsync(Guid creator, Guid? organizationUnitId, string filter = "", CancellationToken cancellationToken = default);

        /// <summary>
        /// Sorting defaults to an empty string here, while the processing and processed lists
        /// default to CreationTime.
        /// </summary>
        Task<IList<Order>> GetPendingListAsync(Guid userId, Guid? organizationUnitId, string sorting = "", string filter = "",
            bool includeDetails = false, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

        Task<long> GetPendingCountAsync(Guid userId, Guid? organizationUnitId, string filter = "", CancellationToken cancellationToken = default);

        Task<IList<Order>> GetProcessingListAsync(Guid userId, Guid? organizationUnitId, string sorting = "CreationTime", string filter = "",
            bool includeDetails = false, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

        Task<long> GetProcessingCountAsync(Guid userId, Guid? organizationUnitId, string filter = "", CancellationToken cancellationToken = default);

        Task<IList<Order>> GetProcessedListAsync(Guid userId, Guid? organizationUnitId, string sorting = "CreationTime", string filter = "",
            bool includeDetails = false, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

        Task<long> GetProcessedCountAsync(Guid userId, Guid? organizationUnitId, string filter = "", CancellationToken cancellationToken = default);

        /// <summary>
        /// Parameters run organizationUnitId, filter, maxResultCount, skipCount, then sorting, an
        /// order unlike the user-based GetListAsync above, so positional calls do not carry over.
        /// </summary>
        Task<List<Order>> GetListAsync(Guid? organizationUnitId = null, string filter = null, int maxResultCount = int.MaxValue, int skipCount = 0, string sorting = "CreationTime", bool includeDetails = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns int and uses null defaults, while the other GetCountAsync overloads return long.
        /// </summary>
        Task<int> GetCountAsync(Guid? organizationUnitId = null, string filter = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes one user id, creatorOrHandler, and pairs with GetMyCountAsync for totals.
        /// </summary>
        Task<IList<Order>> GetMyListAsync(Guid creatorOrHandler, Guid? organizationUnitId = null, string sorting = "CreationTime", string filter = "",
            bool includeDetails = false, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

        Task<long> GetMyCountAsync(Guid creatorOrHandler, Guid? organizationUnitId = null, string filter = "", CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns every match for one source id in a single list, with no paging.
        /// </summary>
        Task<IList<Order>> GetSourceAsync(Guid source, CancellationToken cancellationToken = default);

        /// <summary>
        /// 根据指定的编号列表查询工单
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        Task<IList<Order>> GetListbyIdsAsync(bool detail = false, params Guid[] ids);
    }
}
