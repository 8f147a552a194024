/*
 * Declares read-only queries over categories and the forms attached to them. Each list query has a
 * count twin that takes the same filter arguments, so a caller can show a total beside a page cut
 * by skipCount and maxResultCount; by default a list starts at the first row with no upper bound.
 * GetDefaultFormAsync returns the default form of one category.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;
using System.Threading.Tasks;
using Jalrinix.DynamicForm.Forms;

using System.Threading;

namespace Jalrinix.WorkOrder.Categories
{
    public interface ICategoryReadOnlyRepository : IReadOnlyBasicRepository<Category, Guid>
    {
        /// <summary>
        /// 根据关键词查询分类数量
        /// </summary>
        /// <param name="filter">FilterText</param>
        /// <param name="cancellationToken"></param>
        /// <returns>分类数量</returns>
        Task<long> GetCountAsync(
                string filter = null,
                CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// 根据关键词查询分类列表
        /// </summary>
        /// <param name="filter">FilterText</param>
        /// <param name="sorting">Sort</param>
        /// <param name="skipCount">SkipCount</param>
        /// <param name="maxResultCount">MaxResultCount</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<List<Category>> GetListAsync(
                string filter = null,
                string sorting = null,
                int skipCount = 0,
                int maxResultCount = int.MaxValue,
                CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// categoryId defaults to null and onlyEnabled to false; pass the same three filter values
        /// as GetFormListAsync so the count matches its pages.
        /// </summary>
        Task<long> GetFormCountAsync(
            Guid? categoryId = null,
            string filter = null,
            bool onlyEnabled = false,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Same filters as GetFormCountAsync plus sorting and paging; sorting is a string, null by
        /// default.
        /// </summary>
        Task<List<Form>> GetFormListAsync(
            Guid? categoryId = null,
            string filter = null,
            bool onlyEnabled = false,
            string sorting = null,
            int skipCount = 0,
            int maxResultCount = int.MaxValue,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// 获取指定工单分类的默认表单
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<Form> GetDefaultFormAsync(
            Guid categoryId,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
