/*
 * Shared helpers for the in-memory repositories: related-entity snapshots keyed by id,
 * null-tolerant lookup, dynamic string sorting with paging, and case-insensitive text matching
 * across several fields.
 */
using System.Linq.Dynamic.Core;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories.MemoryDb;
using Volo.Abp.MemoryDb;

namespace IxbeRio.AirportManagement.MemoryDb;

public abstract class AirportManagementMemoryDbRepository<TEntity>(IMemoryDatabase database)
    : MemoryDbRepository<TEntity, Guid>(database)
    where TEntity : class, IEntity<Guid>
{
    /// <summary>
    /// Copies of the stored entities of another type, by id, for the navigation properties.
    /// </summary>
    protected Dictionary<Guid, T> Lookup<T>() where T : class, IEntity<Guid>
    {
        // The lock on SyncRoot keeps the collection from changing while it is enumerated into the
        // dictionary.
        lock (Database.SyncRoot)
        {
            return Database.Collection<T>().ToDictionary(x => x.Id, DeepCopier.Copy);
        }
    }

    protected static T? Find<T>(Dictionary<Guid, T> lookup, Guid? id) where T : class
    {
        // Returns null for a null id or for an id with no stored entity, so callers never throw on
        // dangling references.
        return id != null && lookup.TryGetValue(id.Value, out var entity) ? entity : null;
    }

    protected static List<TEntity> SortAndPage(IQueryable<TEntity> query, string? sorting, string defaultSorting, int maxResultCount, int skipCount)
    {
        // Dynamic LINQ parses the sort string, for example "Name desc", and a blank sorting falls
        // back to the default property; PageBy then skips skipCount rows and takes maxResultCount.
        return query.OrderBy(sorting.IsNullOrWhiteSpace() ? defaultSorting : sorting).PageBy(skipCount, maxResultCount).ToList();
    }

    protected static bool Matches(string? filterText, params string?[] texts)
    {
        // Callers only invoke this when filterText is not blank, which the null-forgiving operator
        // relies on; null fields never match.
        return texts.Any(x => x != null && x.Contains(filterText!, StringComparison.OrdinalIgnoreCase));
    }
}
