// Stand-in for Volo.Abp.Data (ABP): extra properties, the concurrency exception and data seeding (contributors found through OnRegistered).
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Data;

public interface IHasExtraProperties { ExtraPropertyDictionary ExtraProperties { get; } }

[Serializable]
public class ExtraPropertyDictionary : Dictionary<string, object?>
{
    public ExtraPropertyDictionary() { }
    public ExtraPropertyDictionary(IDictionary<string, object?> dictionary) : base(dictionary) { }
}

public class AbpDbConcurrencyException(string message = "The record was changed by another user since it was read.") : AbpException(message);

public class DataSeedContext(Guid? tenantId = null)
{
    public Guid? TenantId { get; set; } = tenantId;
    public Dictionary<string, object?> Properties { get; } = new();
}

public interface IDataSeedContributor { Task SeedAsync(DataSeedContext context); }

public interface IDataSeeder { Task SeedAsync(DataSeedContext context); }

public static class DataSeederExtensions
{
    public static Task SeedAsync(this IDataSeeder seeder, Guid? tenantId = null) => seeder.SeedAsync(new DataSeedContext(tenantId));
}

public class AbpDataSeedOptions { public List<Type> Contributors { get; } = new(); }

public class DataSeeder(IServiceScopeFactory scopeFactory, IOptions<AbpDataSeedOptions> options) : IDataSeeder, ITransientDependency
{
    /// <summary>
    /// Unlike ABP's DataSeeder, whose SeedAsync is marked as a unit of work, this stub opens no
    /// unit of work: it resolves each registered contributor from one new scope and awaits them one
    /// after another, in registration order.
    /// </summary>
    public virtual async Task SeedAsync(DataSeedContext context)
    {
        using var scope = scopeFactory.CreateScope();
        foreach (var type in options.Value.Contributors)
            await ((IDataSeedContributor)scope.ServiceProvider.GetRequiredService(type)).SeedAsync(context);
    }
}

public class AbpDataModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        var contributors = new List<Type>();
        context.Services.OnRegistered(c =>
        {
            if (typeof(IDataSeedContributor).IsAssignableFrom(c.ImplementationType) && !c.ImplementationType.IsGenericTypeDefinition)
                contributors.AddIfNotContains(c.ImplementationType);
        });
        Configure<AbpDataSeedOptions>(o => o.Contributors.AddIfNotContains(contributors));
    }
}
