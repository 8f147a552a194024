/*
 * Answers category and form queries over in-memory data. Category queries filter by code or text
 * through WhereText, then pass Code to SortAndPage along with the caller's sorting and paging.
 * Form queries take two steps: form ids are first collected from the matching categories' Forms
 * links, and the Form entities with those ids are then read. Each count runs the same query as its
 * list, so a count equals the size of the unpaged list for the same arguments. Results are
 * computed synchronously and wrapped in completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalrinix.DynamicForm.Forms;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.WorkOrder.Categories
{
    public class CategoryReadOnlyRepository : InMemoryRepository<Category, Guid>, ICategoryReadOnlyRepository
    {
        public CategoryReadOnlyRepository(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// A null or empty filter counts every category.
        /// </summary>
        public Task<long> GetCountAsync(string filter = null, CancellationToken cancellationToken = default)
            => Task.FromResult(GetQueryable().WhereText(filter).LongCount());

        public Task<List<Category>> GetListAsync(string filter = null, string sorting = null, int skipCount = 0, int maxResultCount = int.MaxValue,
            CancellationToken cancellationToken = default)
            => Task.FromResult(GetQueryable().WhereText(filter).SortAndPage(sorting, nameof(Category.Code), skipCount, maxResultCount).ToList());

        /// <summary>
        /// onlyEnabled checks the category's Enabled flag, not any flag on the form itself.
        /// </summary>
        public Task<long> GetFormCountAsync(Guid? categoryId = null, string filter = null, bool onlyEnabled = false, CancellationToken cancellationToken = default)
            => Task.FromResult(QueryForms(categoryId, filter, onlyEnabled).LongCount());

        /// <summary>
        /// Form lists pass Name to SortAndPage along with the caller's sorting.
        /// </summary>
        public Task<List<Form>> GetFormListAsync(Guid? categoryId = null, string filter = null, bool onlyEnabled = false, string sorting = null,
            int skipCount = 0, int maxResultCount = int.MaxValue, CancellationToken cancellationToken = default)
            => Task.FromResult(QueryForms(categoryId, filter, onlyEnabled).SortAndPage(sorting, nameof(Form.Name), skipCount, maxResultCount).ToList());

        /// <summary>
        /// The form of the category's default link, or null.
        /// </summary>
        public Task<Form> GetDefaultFormAsync(Guid categoryId, CancellationToken cancellationToken = default)
        {
            // The first link flagged IsDefault among the category's links is taken. If the
            // category is missing or has no default link, formId ends up null.
            var formId = GetQueryable().Where(x => x.Id == categoryId).SelectMany(x => x.Forms).FirstOrDefault(x => x.IsDefault)?.FormId;
            // A null formId equals no Guid id, so nothing matches and null is returned.
            return Task.FromResult(GetQueryable<Form>().FirstOrDefault(x => x.Id == formId));
        }

        /// <summary>
        /// The distinct forms linked to the category, or to any category when none is given.
        /// </summary>
        private IQueryable<Form> QueryForms(Guid? categoryId, string filter, bool onlyEnabled)
        {
            // The ids are materialized into a list first, and the form query below tests each form
            // against it. A form linked from two categories appears twice in formIds, but each
            // Form is tested once, so it is returned only once.
            var formIds = GetQueryable()
                .WhereIf(categoryId.HasValue, x => x.Id == categoryId)
                .WhereIf(onlyEnabled, x => x.Enabled)
                .SelectMany(x => x.Forms)
                .Select(x => x.FormId)
                .ToList();
            // The filter matches the form's Name only, case-sensitively. A null or empty filter
            // keeps every linked form.
            return GetQueryable<Form>()
                .Where(x => formIds.Contains(x.Id))
                .WhereIf(!filter.IsNullOrEmpty(), x => (x.Name ?? "").Contains(filter));
        }
    }
}
