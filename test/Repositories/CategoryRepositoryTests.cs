/*
 * Repository tests over the test application's store. Helpers insert forms through the generic
 * repository, and categories with an enabled flag and linked forms; then text, form, paging,
 * sorting and default-form queries are checked.
 */
using Jalrinix.DynamicForm.Forms;
using Jalrinix.WorkOrder.Categories;
using Volo.Abp.Domain.Repositories;
using Xunit;

namespace Jalrinix.WorkOrder.Tests.Repositories
{
    public class CategoryRepositoryTests : WorkOrderTestBase
    {
        /// <summary>
        /// Links the forms in the given order before the single insert.
        /// </summary>
        private async Task<Category> AddAsync(string code, string text, bool enabled, params Form[] forms)
        {
            var category = new Category(Guid.NewGuid(), code, text).SetEnabled(enabled);
            foreach (var form in forms)
            {
                category.AddForm(form.Id);
            }
            return await Get<ICategoryRepository>().InsertAsync(category);
        }

        private async Task<Form> AddFormAsync(string name) => await Get<IRepository<Form, Guid>>().InsertAsync(new Form(Guid.NewGuid(), name));

        [Fact]
        public async Task Categories_are_found_by_text_and_form_and_listed_by_code_or_text()
        {
            var form = await AddFormAsync("repair");
            await AddAsync("B", "Water", true, form);
            var power = await AddAsync("A", "Power", false);
            await AddAsync("C", "Power supply", true, form);
            var repository = Get<ICategoryRepository>();

            // FindAsync matches the whole text, so "Pow" finds nothing; Assert.Same requires the
            // very instance that was inserted.
            Assert.Same(power, await repository.FindAsync("Power"));
            Assert.Null(await repository.FindAsync("Pow"));
            Assert.Equal(new[] { "B", "C" }, (await repository.GetListByFormAsync(form.Id)).Select(x => x.Code));
            // Filters by part of the text and keeps A, even though it is disabled.
            Assert.Equal(new[] { "A", "C" }, (await repository.GetListAsync("Power")).Select(x => x.Code));
            // By Text desc the order is Water (B), Power supply (C), Power (A); skipping one and
            // taking one leaves C.
            Assert.Equal(new[] { "C" }, (await repository.GetListAsync(null, "Text desc", skiptCount: 1, maxResultCount: 1)).Select(x => x.Code));
            // No text contains "B", so the count of 1 comes from the code.
            Assert.Equal(1, await repository.GetCountAsync("B"));
            Assert.Equal(new[] { "A", "B", "C" }, (await repository.GetListAllAsync("")).Select(x => x.Code));
            var readOnly = Get<ICategoryReadOnlyRepository>();
            Assert.Equal(new[] { "B" }, (await readOnly.GetListAsync("Wat")).Select(x => x.Code));
            Assert.Equal(3, await readOnly.GetCountAsync());
        }

        [Fact]
        public async Task Forms_are_listed_once_by_category_enabling_and_name_with_the_default_form()
        {
            var repair = await AddFormAsync("repair");
            var survey = await AddFormAsync("survey");
            var visit = await AddFormAsync("visit");
            var water = await AddAsync("W", "Water", true, repair, survey);
            await AddAsync("P", "Power", false, repair, visit);
            var readOnly = Get<ICategoryReadOnlyRepository>();

            // repair is linked by two categories yet listed once.
            Assert.Equal(new[] { "repair", "survey", "visit" }, (await readOnly.GetFormListAsync()).Select(x => x.Name));
            // Only forms of enabled categories are listed: Water's repair and survey, not visit.
            Assert.Equal(new[] { "repair", "survey" }, (await readOnly.GetFormListAsync(onlyEnabled: true)).Select(x => x.Name));
            // Water's forms by Name desc are survey, then repair; taking one gives survey.
            Assert.Equal(new[] { "survey" }, (await readOnly.GetFormListAsync(water.Id, sorting: "Name desc", maxResultCount: 1)).Select(x => x.Name));
            Assert.Equal(1, await readOnly.GetFormCountAsync(water.Id, "sur"));
            Assert.Equal(3, await readOnly.GetFormCountAsync());
            Assert.Null(await readOnly.GetDefaultFormAsync(water.Id));

            // UpdateAsync stores the changed category before the default is read back.
            water.SetDefaultForm(survey.Id);
            await Get<ICategoryRepository>().UpdateAsync(water);

            Assert.Same(survey, await readOnly.GetDefaultFormAsync(water.Id));
        }
    }
}
