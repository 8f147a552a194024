/*
 * Declares the writable category store with lookups by name, by linked form and by filter;
 * FormDeletingLocalEventHandler uses GetListByFormAsync to find the categories to update.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;
using System.Threading.Tasks;

using System.Threading;

namespace Jalrinix.WorkOrder.Categories
{
    public interface ICategoryRepository : IBasicRepository<Category, Guid>
    {
        Task<Category> FindAsync(string name);

        Task<List<Category>> GetListByFormAsync(Guid formId);

        Task<List<Category>> GetListAsync(string filter, string sorting = null,
            bool includeDetails = false, int skiptCount = 0, int maxResultCount = int.MaxValue, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns int, whereas the read-only category count returns long.
        /// </summary>
        Task<int> GetCountAsync(string filter, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<Category>> GetListAllAsync(string filter, CancellationToken cancellationToken = default(CancellationToken));
    }
}
