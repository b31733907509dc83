/*
 * Lists and counts obstacle types stored in memory, filtered by free text, name or abbreviation,
 * then sorted by name unless told otherwise and paged; results are the stored entities, with no
 * joined data.
 */
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp.MemoryDb;

namespace IxbeRio.AirportManagement.MemoryDb;

public class ObstacleTypeRepository(IMemoryDatabase database)
    : AirportManagementMemoryDbRepository<ObstacleType>(database), IObstacleTypeRepository
{
    public virtual async Task<List<ObstacleType>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? abbreviation = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, abbreviation);
        // Name is the default sort key.
        return SortAndPage(query, sorting, nameof(ObstacleType.Name), maxResultCount, skipCount);
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? abbreviation = null,
        CancellationToken cancellationToken = default)
    {
        return ApplyFilter(await GetQueryableAsync(), filterText, name, abbreviation).LongCount();
    }

    protected virtual IQueryable<ObstacleType> ApplyFilter(IQueryable<ObstacleType> query, string? filterText, string? name, string? abbreviation)
    {
        // Free text is a case-insensitive substring search over name and abbreviation; the name
        // and abbreviation arguments require an exact, case-sensitive match and are ignored when
        // blank.
        return query
            .WhereIf(!filterText.IsNullOrWhiteSpace(), x => Matches(filterText, x.Name, x.Abbreviation))
            .WhereIf(!name.IsNullOrWhiteSpace(), x => x.Name == name)
            .WhereIf(!abbreviation.IsNullOrWhiteSpace(), x => x.Abbreviation == abbreviation);
    }
}
