using System.Linq.Expressions;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Bombardier;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace IxbeRio.AirportManagement;

/// <summary>Shared helpers of the module's managers: repositories, legacy codes, cascading deletes, cache item copies.</summary>
public abstract class AirportManagementDomainService : DomainService
{
    protected IRepository<T, Guid> Repo<T>() where T : class, IEntity<Guid>
        => LazyServiceProvider.LazyGetRequiredService<IRepository<T, Guid>>();

    /// <summary>One more than the largest stored legacy code (1 for the first).</summary>
    protected async Task<int> NextCodeAsync<T>(Expression<Func<T, int>> code) where T : class, IEntity<Guid>
        => (await Repo<T>().GetQueryableAsync()).Select(code).DefaultIfEmpty(0).Max() + 1;

    protected static DateTime At(DateTime? retrieveTime) => retrieveTime ?? DateTime.Now;

    /// <summary>Copies the same-named properties of source onto a new T.</summary>
    protected static T Copy<T>(object source) where T : new()
    {
        var item = new T();
        foreach (var p in typeof(T).GetProperties().Where(p => p.CanWrite))
        {
            var s = source.GetType().GetProperty(p.Name);
            if (s != null) p.SetValue(item, s.GetValue(source));
        }
        return item;
    }

    /// <summary>Deletes the matching directions with their Airbus and Bombardier settings and obstacles.</summary>
    protected async Task DeleteQfusAsync(Expression<Func<Qfu, bool>> predicate)
    {
        var ids = (await Repo<Qfu>().GetListAsync(predicate)).Select(x => x.Id).ToList();
        await Repo<AirbusQfu>().DeleteAsync(x => ids.Contains(x.QfuId));
        await Repo<BombardierQfu>().DeleteAsync(x => ids.Contains(x.QfuId));
        await Repo<Obstacle>().DeleteAsync(x => ids.Contains(x.QfuId));
        await Repo<Qfu>().DeleteAsync(x => ids.Contains(x.Id));
    }

    /// <summary>Deletes the matching runways with their directions, settings and obstacles.</summary>
    protected async Task DeleteRunwaysAsync(Expression<Func<Runway, bool>> predicate)
    {
        var ids = (await Repo<Runway>().GetListAsync(predicate)).Select(x => x.Id).ToList();
        await DeleteQfusAsync(x => ids.Contains(x.RunwayId));
        await Repo<Runway>().DeleteAsync(x => ids.Contains(x.Id));
    }

    protected static List<TChild> Children<TChild>(IEnumerable<Guid>? ids, Func<Guid, TChild> create)
        => (ids ?? []).Distinct().Select(create).ToList();
}
