// Stand-in for Volo.Abp.ObjectMapping and Volo.Abp.AutoMapper, which no registry here serves,
// on the AutoMapper package.
using System.Reflection;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.ObjectMapping
{
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);
    }
}

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperOptions
    {
        public List<(Assembly Assembly, bool Validate)> Maps { get; } = new List<(Assembly, bool)>();

        /// <summary>
        /// Adds the profiles of the module's assembly; with validate, their maps are checked at start.
        /// </summary>
        public void AddMaps<TModule>(bool validate = false)
        {
            Maps.Add((typeof(TModule).Assembly, validate));
        }
    }

    public class AutoMapperObjectMapper : IObjectMapper
    {
        private readonly IMapper _mapper;

        public AutoMapperObjectMapper(IOptions<AbpAutoMapperOptions> options)
        {
            var maps = options.Value.Maps;
            foreach (var map in maps.Where(m => m.Validate))
            {
                new MapperConfiguration(c => c.AddMaps(map.Assembly)).AssertConfigurationIsValid();
            }
            _mapper = new MapperConfiguration(c => c.AddMaps(maps.Select(m => m.Assembly).Distinct())).CreateMapper();
        }

        public TDestination Map<TSource, TDestination>(TSource source) => _mapper.Map<TSource, TDestination>(source);
    }

    public static class AbpAutoMapperServiceCollectionExtensions
    {
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services)
        {
            services.TryAddSingleton<IObjectMapper, AutoMapperObjectMapper>();
            return services;
        }
    }

    /// <summary>
    /// Creates the object mapper at start, which checks the maps added with validate.
    /// </summary>
    public class AbpAutoMapperModule : AbpModule
    {
        public override void OnApplicationInitialization(ApplicationInitializationContext context)
        {
            context.ServiceProvider.GetService<IObjectMapper>();
        }
    }
}
