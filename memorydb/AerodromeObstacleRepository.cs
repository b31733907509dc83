/*
 * Serves aerodrome obstacles from the in-memory database, optionally filtered by lit state,
 * obstacle type and airport, then sorted, paged and paired with their obstacle type and airport.
 * List and count queries share ApplyFilter, so a count always agrees with the unpaged list.
 * Navigation data is attached only after paging, from snapshots taken by the base class.
 */
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp.MemoryDb;

namespace IxbeRio.AirportManagement.MemoryDb;

public class AerodromeObstacleRepository(IMemoryDatabase database)
    : AirportManagementMemoryDbRepository<AerodromeObstacle>(database), IAerodromeObstacleRepository
{
    public virtual async Task<AerodromeObstacleWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Wraps the one entity in a one-element list so the batch join can be reused; Single holds
        // because exactly one row comes out.
        return WithNavigationProperties([await GetAsync(id, cancellationToken: cancellationToken)]).Single();
    }

    public virtual async Task<List<AerodromeObstacleWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        bool? lighted = null,
        Guid? obstacleTypeId = null,
        Guid? airportId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, lighted, obstacleTypeId, airportId);
        // Sorting falls back to SerialNumber when none is given; for example, skipCount 20 with
        // maxResultCount 10 returns the 21st to 30th obstacle.
        return WithNavigationProperties(SortAndPage(query, sorting, nameof(AerodromeObstacle.SerialNumber), maxResultCount, skipCount));
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null,
        bool? lighted = null,
        Guid? obstacleTypeId = null,
        Guid? airportId = null,
        CancellationToken cancellationToken = default)
    {
        return ApplyFilter(await GetQueryableAsync(), filterText, lighted, obstacleTypeId, airportId).LongCount();
    }

    protected virtual List<AerodromeObstacleWithNavigationProperties> WithNavigationProperties(List<AerodromeObstacle> aerodromeObstacles)
    {
        // Both lookups are built once per call, not once per obstacle, so each row needs only a
        // dictionary hit; a null or dangling id leaves that property null.
        var obstacleTypes = Lookup<ObstacleType>();
        var airports = Lookup<Airport>();
        return aerodromeObstacles.Select(x => new AerodromeObstacleWithNavigationProperties
        {
            AerodromeObstacle = x,
            ObstacleType = Find(obstacleTypes, x.ObstacleTypeId),
            Airport = Find(airports, x.AirportId)
        }).ToList();
    }

    protected virtual IQueryable<AerodromeObstacle> ApplyFilter(
        IQueryable<AerodromeObstacle> query,
        string? filterText,
        bool? lighted,
        Guid? obstacleTypeId,
        Guid? airportId)
    {
        // Each condition applies only when its argument is non-null, so passing all nulls returns
        // every obstacle.
        return query
            .WhereIf(lighted != null, x => x.Lighted == lighted)
            .WhereIf(obstacleTypeId != null, x => x.ObstacleTypeId == obstacleTypeId)
            .WhereIf(airportId != null, x => x.AirportId == airportId);
    }
}
