// Stand-in for Volo.Abp.Caching (ABP): typed distributed cache over Microsoft's memory distributed cache, JSON-serialized, keeping the entry options.
using System.Text.Json;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Caching;

public interface IDistributedCache<TCacheItem, TCacheKey> where TCacheItem : class
{
    Task<TCacheItem?> GetAsync(TCacheKey key, bool? hideErrors = null, bool considerUow = false, CancellationToken token = default);
    Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions? options = null, bool? hideErrors = null, bool considerUow = false, CancellationToken token = default);
}

public class DistributedCache<TCacheItem, TCacheKey>(IDistributedCache cache) : IDistributedCache<TCacheItem, TCacheKey> where TCacheItem : class
{
    protected virtual string NormalizeKey(TCacheKey key) => $"c:{typeof(TCacheItem).FullName},k:{key}";

    /// <summary>
    /// hideErrors and considerUow are ignored, so a cache or JSON error always throws and a write
    /// is never held back for a unit of work; ABP by default logs such an error and returns null.
    /// </summary>
    public virtual async Task<TCacheItem?> GetAsync(TCacheKey key, bool? hideErrors = null, bool considerUow = false, CancellationToken token = default)
        => await cache.GetAsync(NormalizeKey(key), token) is { } bytes ? JsonSerializer.Deserialize<TCacheItem>(bytes) : null;

    // Without options an entry slides for 20 minutes, as ABP's global default.
    public virtual Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions? options = null, bool? hideErrors = null, bool considerUow = false, CancellationToken token = default)
        => cache.SetAsync(NormalizeKey(key), JsonSerializer.SerializeToUtf8Bytes(value), options ?? new DistributedCacheEntryOptions { SlidingExpiration = TimeSpan.FromMinutes(20) }, token);
}

public class AbpCachingModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddDistributedMemoryCache();
        context.Services.AddSingleton(typeof(IDistributedCache<,>), typeof(DistributedCache<,>));
    }
}
