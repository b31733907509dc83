// Stand-in for Volo.Abp.Ddd.Application and Volo.Abp.Localization (ABP): ApplicationService, AbpDddApplicationModule, a localizer that gives the key's own text.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain;
using Volo.Abp.Guids;
using Volo.Abp.Linq;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Uow;
using Volo.Abp.VirtualFileSystem;

namespace Volo.Abp.Application
{
    [DependsOn(typeof(AbpDddDomainModule), typeof(AbpLocalizationModule))]
    public class AbpDddApplicationModule : AbpModule;
}

namespace Volo.Abp.Application.Services
{
    public interface IApplicationService : IRemoteService;

    public abstract class ApplicationService : IApplicationService, IUnitOfWorkEnabled, ITransientDependency
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; } = default!;

        // When set, ObjectMapper is the IObjectMapper<ObjectMapperContext>.
        protected Type? ObjectMapperContext { get; set; }
        protected Type? LocalizationResource { get; set; }

        protected IObjectMapper ObjectMapper => LazyServiceProvider.LazyGetService<IObjectMapper>(sp => ObjectMapperContext == null
            ? sp.GetRequiredService<IObjectMapper>()
            : sp.GetRequiredService(typeof(IObjectMapper<>).MakeGenericType(ObjectMapperContext)));

        /// <summary>
        /// L ignores LocalizationResource and the current culture, while ABP's L uses the localizer
        /// of that resource.
        /// </summary>
        protected IStringLocalizer L => KeyStringLocalizer.Instance;
        protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();
        protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetService<IGuidGenerator>(SequentialGuidGenerator.Instance);
        protected IUnitOfWorkManager UnitOfWorkManager => LazyServiceProvider.LazyGetRequiredService<IUnitOfWorkManager>();
        protected IUnitOfWork? CurrentUnitOfWork => UnitOfWorkManager?.Current;
    }
}

namespace Volo.Abp.Localization
{
    [AttributeUsage(AttributeTargets.Class)]
    public class LocalizationResourceNameAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }

    [DependsOn(typeof(AbpVirtualFileSystemModule))]
    public class AbpLocalizationModule : AbpModule;

    // No resource files: a text is its key, with the arguments filled in.
    public class KeyStringLocalizer : IStringLocalizer
    {
        public static KeyStringLocalizer Instance { get; } = new();
        public LocalizedString this[string name] => new(name, name);
        public LocalizedString this[string name, params object[] arguments] => new(name, string.Format(name, arguments));
        /// <summary>
        /// This returns nothing, while a resource-backed localizer lists its texts.
        /// </summary>
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => [];
    }
}
