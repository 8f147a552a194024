using System.Linq;

namespace Jalrinix.WorkOrder.Categories
{
    internal static class CategoryQueryableExtensions
    {
        /// <summary>
        /// Categories whose code or text contains the filter; all of them when it is null or empty.
        /// </summary>
        public static IQueryable<Category> WhereText(this IQueryable<Category> query, string filter)
        {
            return query.WhereIf(!filter.IsNullOrEmpty(), x => (x.Code ?? "").Contains(filter) || (x.Text ?? "").Contains(filter));
        }
    }
}
