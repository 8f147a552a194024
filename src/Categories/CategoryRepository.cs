/*
 * Looks up categories by text, by linked form and by a code-or-text filter. The list and count
 * methods share WhereText, so a null or empty filter covers every category. GetListAllAsync orders
 * by Code without paging, while GetListAsync hands sorting and paging to SortAndPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.WorkOrder.Categories
{
    public class CategoryRepository : InMemoryRepository<Category, Guid>, ICategoryRepository
    {
        public CategoryRepository(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// The name is matched against the category's Text.
        /// </summary>
        public Task<Category> FindAsync(string name)
            => Task.FromResult(GetQueryable().FirstOrDefault(x => x.Text == name));

        /// <summary>
        /// A category matches when any of its form links points at the form, so a category linking
        /// the form twice is still returned once.
        /// </summary>
        public Task<List<Category>> GetListByFormAsync(Guid formId)
            => Task.FromResult(GetQueryable().Where(x => x.Forms.Any(f => f.FormId == formId)).ToList());

        /// <summary>
        /// skiptCount is passed to SortAndPage as the skip count.
        /// </summary>
        public Task<List<Category>> GetListAsync(string filter, string sorting = null, bool includeDetails = false, int skiptCount = 0,
            int maxResultCount = int.MaxValue, CancellationToken cancellationToken = default)
            => Task.FromResult(GetQueryable().WhereText(filter).SortAndPage(sorting, nameof(Category.Code), skiptCount, maxResultCount).ToList());

        public Task<int> GetCountAsync(string filter, CancellationToken cancellationToken = default)
            => Task.FromResult(GetQueryable().WhereText(filter).Count());

        /// <summary>
        /// Unpaged, ordered by Code only, whatever sorting callers might want.
        /// </summary>
        public Task<List<Category>> GetListAllAsync(string filter, CancellationToken cancellationToken = default)
            => Task.FromResult(GetQueryable().WhereText(filter).OrderBy(x => x.Code).ToList());
    }
}
