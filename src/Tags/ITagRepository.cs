/*
 * Declares the tag store, adding a lookup of one tag by its text.
 */
using System;
using Volo.Abp.Domain.Repositories;
using System.Threading.Tasks;

using System.Threading;

namespace Jalrinix.WorkOrder.Tags
{
    public interface ITagRepository : IBasicRepository<Tag, Guid>
    {
        Task<Tag> FindAsync(string text, CancellationToken cancellationToken = default);
    }
}
