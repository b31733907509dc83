// Stand-in for IxbeRio.ObjectsComparer (in-house package over the ObjectsComparer package): compares an entity's own data.
using System.Reflection;
using IxbeRio.ObjectsComparer;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.Modularity;
using OC = ObjectsComparer;

namespace IxbeRio.ObjectsComparer
{
    public class ObjectsComparerModule : AbpModule
    {
    }

    public interface IObjectsComparerFactory
    {
        bool IsEqual<T>(T a, T b);
    }

    public class ObjectsComparerFactory : IObjectsComparerFactory
    {
        private static readonly HashSet<string> IgnoredNames = new()
        {
            "Id", "CreationTime", "CreatorId", "LastModificationTime", "LastModifierId", "IsDeleted",
            "DeleterId", "DeletionTime", "ConcurrencyStamp", "ExtraProperties", "TenantId"
        };

        public bool IsEqual<T>(T a, T b)
        {
            var comparer = new OC.Comparer<T>();
            comparer.IgnoreMember(m => IgnoredNames.Contains(m.Name) || m is PropertyInfo p && p.SetMethod?.IsPublic != true);
            return comparer.Compare(a, b);
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ObjectsComparerServiceCollectionExtensions
    {
        public static IServiceCollection AddObjectsComparer<TModule>(this IServiceCollection services) where TModule : IAbpModule
        {
            services.TryAddSingleton<IObjectsComparerFactory, ObjectsComparerFactory>();
            return services;
        }
    }
}
