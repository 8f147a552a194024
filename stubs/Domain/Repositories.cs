// Stand-in for the repository interfaces of Volo.Abp.Ddd.Domain, which no registry here serves.
using System.Linq.Expressions;
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Domain.Repositories
{
    public interface IReadOnlyBasicRepository<TEntity, TKey> where TEntity : Entity<TKey>
    {
        Task<TEntity> FindAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default);
    }

    public interface IBasicRepository<TEntity, TKey> : IReadOnlyBasicRepository<TEntity, TKey> where TEntity : Entity<TKey>
    {
        Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

        Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

        Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

        Task DeleteAsync(TKey id, bool autoSave = false, CancellationToken cancellationToken = default);
    }

    public interface IRepository<TEntity, TKey> : IBasicRepository<TEntity, TKey> where TEntity : Entity<TKey>
    {
    }
}

namespace Volo.Abp
{
    using Volo.Abp.Domain.Repositories;

    public static class RepositoryExtensions
    {
        /// <summary>
        /// Entities in memory always carry their collections, so there is nothing to load.
        /// </summary>
        public static Task EnsureCollectionLoadedAsync<TEntity, TKey, TProperty>(
            this IBasicRepository<TEntity, TKey> repository,
            TEntity entity,
            Expression<Func<TEntity, IEnumerable<TProperty>>> propertyExpression,
            CancellationToken cancellationToken = default)
            where TEntity : Entity<TKey>
            where TProperty : class
        {
            // This does nothing. Volo.Abp's version loads the collection through a repository that
            // supports explicit loading.
            return Task.CompletedTask;
        }
    }
}
