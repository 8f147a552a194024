using System.Linq;
using System.Linq.Dynamic.Core;

namespace Jalrinix.WorkOrder
{
    internal static class WorkOrderQueryableExtensions
    {
        /// <summary>
        /// Sorts by the dynamic LINQ sorting, or by the default one when it is empty, then skips and takes.
        /// </summary>
        public static IQueryable<T> SortAndPage<T>(this IQueryable<T> query, string sorting, string defaultSorting, int skipCount, int maxResultCount)
        {
            return query.OrderBy(sorting.IsNullOrWhiteSpace() ? defaultSorting : sorting).Skip(skipCount).Take(maxResultCount);
        }
    }
}
