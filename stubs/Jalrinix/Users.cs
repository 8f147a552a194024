// Stand-in for the maker's library Jalrinix.AbpExtensions (users and shared enums), which cannot
// be had: users are kept in the in-memory store.
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Modularity;

namespace Jalrinix.AbpExtensions.Users
{
    [DependsOn(typeof(AbpDddDomainModule))]
    public class HdAbpExtensionsUsersModule : AbpModule
    {
    }

    public class JalrizoUser : AggregateRoot<Guid>
    {
        public JalrizoUser(Guid id, string userName) : base(id)
        {
            UserName = userName;
        }

        public string UserName { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
    }

    public interface IJalrizoUserRepository : IBasicRepository<JalrizoUser, Guid>
    {
    }

    public class JalrizoUserRepository : InMemoryRepository<JalrizoUser, Guid>, IJalrizoUserRepository
    {
        public JalrizoUserRepository(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }

    public interface IJalrizoUserLookupService
    {
        Task<JalrizoUser> FindByIdAsync(Guid id, CancellationToken cancellationToken = default);
    }

    public class JalrizoUserLookupService : IJalrizoUserLookupService, ITransientDependency
    {
        private readonly IJalrizoUserRepository _userRepository;

        public JalrizoUserLookupService(IJalrizoUserRepository userRepository)
        {
            _userRepository = userRepository;
        }

        public Task<JalrizoUser> FindByIdAsync(Guid id, CancellationToken cancellationToken = default)
        {
            return _userRepository.FindAsync(id, cancellationToken: cancellationToken);
        }
    }
}

namespace Jalrinix.AbpExtensions.Enums
{
    public enum ContactType
    {
        Inner
    }
}
