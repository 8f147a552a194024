/*
 * Exercises the category's form links in memory: a form id added twice stays linked once, in
 * first-added order; setting a default clears any earlier one; removing an unknown id changes
 * nothing; and SetEnabled with no argument turns a new, disabled category on.
 */
using Jalrinix.WorkOrder.Categories;
using Xunit;

namespace Jalrinix.WorkOrder.Tests.Domain
{
    public class CategoryTests
    {
        [Fact]
        public void Forms_are_linked_once_with_a_single_default_and_enabling_defaults_to_on()
        {
            var repair = Guid.NewGuid();
            var survey = Guid.NewGuid();
            var category = new Category(Guid.NewGuid(), "W", "Water").AddForm(repair).AddForm(survey).AddForm(repair);

            Assert.Equal(new[] { repair, survey }, category.Forms.Select(x => x.FormId));
            category.SetDefaultForm(repair).SetDefaultForm(survey);
            Assert.Equal(new[] { false, true }, category.Forms.Select(x => x.IsDefault));
            // An id that is not linked still clears the default, leaving no form marked.
            category.SetDefaultForm(Guid.NewGuid());
            Assert.DoesNotContain(category.Forms, x => x.IsDefault);
            Assert.Equal(survey, Assert.Single(category.RemoveForm(repair).RemoveForm(Guid.NewGuid()).Forms).FormId);
            Assert.False(category.Enabled);
            Assert.True(category.SetEnabled().Enabled);
            Assert.False(category.SetEnabled(false).Enabled);
        }
    }
}
