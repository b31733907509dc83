// Stand-in for Volo.Abp.ObjectMapping and Volo.Abp.AutoMapper (ABP): IObjectMapper over one AutoMapper configuration, validated per profile at start.
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.Internal;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.AutoMapper;
using Volo.Abp.Collections;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.ObjectMapping
{
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);
        TDestination Map<TSource, TDestination>(TSource source, TDestination destination);
    }

    public interface IObjectMapper<TContext> : IObjectMapper;
}

namespace Volo.Abp.AutoMapper
{
    public interface IAbpAutoMapperConfigurationContext
    {
        IMapperConfigurationExpression MapperConfiguration { get; }
        IServiceProvider ServiceProvider { get; }
    }

    public class AbpAutoMapperConfigurationContext(IMapperConfigurationExpression mapperConfiguration, IServiceProvider serviceProvider) : IAbpAutoMapperConfigurationContext
    {
        public IMapperConfigurationExpression MapperConfiguration { get; } = mapperConfiguration;
        public IServiceProvider ServiceProvider { get; } = serviceProvider;
    }

    public class AbpAutoMapperOptions
    {
        public List<Action<IAbpAutoMapperConfigurationContext>> Configurators { get; } = new();
        public ITypeList<Profile> ValidatingProfiles { get; set; } = new TypeList<Profile>();

        public void AddMaps<TModule>(bool validate = false)
        {
            var assembly = typeof(TModule).Assembly;
            Configurators.Add(c => c.MapperConfiguration.AddMaps(assembly));
            if (validate)
                foreach (var t in assembly.GetTypes().Where(t => typeof(Profile).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition))
                    ValidatingProfiles.AddIfNotContains(t);
        }
    }

    public interface IMapperAccessor { IMapper Mapper { get; } }

    public class MapperAccessor(IMapper mapper) : IMapperAccessor
    {
        public IMapper Mapper { get; } = mapper;
    }

    public class AutoMapperObjectMapper(IMapperAccessor accessor) : IObjectMapper
    {
        /// <summary>
        /// This goes straight to AutoMapper, while ABP's default object mapper first looks for a
        /// registered IObjectMapper&lt;TSource, TDestination&gt; and for an IMapTo or IMapFrom
        /// implementation.
        /// </summary>
        public virtual TDestination Map<TSource, TDestination>(TSource source)
            => source == null ? default! : accessor.Mapper.Map<TSource, TDestination>(source);

        public virtual TDestination Map<TSource, TDestination>(TSource source, TDestination destination)
            => source == null ? default! : accessor.Mapper.Map(source, destination);
    }

    public class AutoMapperObjectMapper<TContext>(IMapperAccessor accessor) : AutoMapperObjectMapper(accessor), IObjectMapper<TContext>;

    public class AbpAutoMapperModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton<IMapperAccessor>(sp => new MapperAccessor(CreateMapper(sp)));
            context.Services.AddTransient<IObjectMapper, AutoMapperObjectMapper>();
        }

        // Builds the mapper at start, so an unmapped member of a validated profile stops the start.
        public override void OnPreApplicationInitialization(ApplicationInitializationContext context)
            => context.ServiceProvider.GetRequiredService<IMapperAccessor>();

        private static IMapper CreateMapper(IServiceProvider serviceProvider)
        {
            var options = serviceProvider.GetRequiredService<IOptions<AbpAutoMapperOptions>>().Value;
            var expression = new MapperConfigurationExpression();
            var context = new AbpAutoMapperConfigurationContext(expression, serviceProvider);
            foreach (var configurator in options.Configurators) configurator(context);
            var configuration = new MapperConfiguration(expression);
            foreach (var profileType in options.ValidatingProfiles)
                configuration.Internal().AssertConfigurationIsValid(((Profile)Activator.CreateInstance(profileType)!).ProfileName);
            return configuration.CreateMapper(serviceProvider.GetService);
        }
    }

    public static class AutoMapperExpressionExtensions
    {
        private static readonly string[] FullAuditedProperties =
            ["CreationTime", "CreatorId", "LastModificationTime", "LastModifierId", "IsDeleted", "DeleterId", "DeletionTime"];

        public static IMappingExpression<TSource, TDestination> Ignore<TSource, TDestination, TMember>(
            this IMappingExpression<TSource, TDestination> mappingExpression, Expression<Func<TDestination, TMember>> destinationMember)
            => mappingExpression.ForMember(destinationMember, o => o.Ignore());

        /// <summary>
        /// Any destination type is accepted here, and only those listed properties the destination
        /// has are ignored; ABP's version requires the destination to implement IFullAuditedObject.
        /// </summary>
        public static IMappingExpression<TSource, TDestination> IgnoreFullAuditedObjectProperties<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> mappingExpression)
        {
            foreach (var name in FullAuditedProperties.Where(n => typeof(TDestination).GetProperty(n) != null))
                mappingExpression.ForMember(name, o => o.Ignore());
            return mappingExpression;
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpAutoMapperServiceCollectionExtensions
    {
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services)
            => services.AddTransient<IObjectMapper<TContext>, AutoMapperObjectMapper<TContext>>();
    }
}
