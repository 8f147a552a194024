/*
 * Adds a lookup by exact text to the generic repository of tags.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.WorkOrder.Tags
{
    public class TagRepository : InMemoryRepository<Tag, Guid>, ITagRepository
    {
        public TagRepository(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// String equality is ordinal and case-sensitive. No match gives null, and if several tags
        /// match, the first in stored order is returned.
        /// </summary>
        public Task<Tag> FindAsync(string text, CancellationToken cancellationToken = default)
            => Task.FromResult(GetQueryable().FirstOrDefault(x => x.Text == text));
    }
}
