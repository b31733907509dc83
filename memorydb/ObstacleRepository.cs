/*
 * Provides obstacles from memory, filtered by QFU, runway, airport, aerodrome obstacle and
 * obstacle type, then sorted, paged and joined to all five of those related records. Counting and
 * listing share ApplyFilter, so totals match the unpaged list. The five lookups each snapshot a
 * whole collection once per call, after paging, so the cost of a call grows with the related
 * collections rather than with the page.
 */
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp.MemoryDb;

namespace IxbeRio.AirportManagement.MemoryDb;

public class ObstacleRepository(IMemoryDatabase database)
    : AirportManagementMemoryDbRepository<Obstacle>(database), IObstacleRepository
{
    public virtual async Task<ObstacleWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Single returns the one joined row built from the entity that GetAsync found.
        return WithNavigationProperties([await GetAsync(id, cancellationToken: cancellationToken)]).Single();
    }

    public virtual async Task<List<ObstacleWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        Guid? qfuId = null,
        Guid? runwayId = null,
        Guid? airportId = null,
        Guid? aerodromeObstacleId = null,
        Guid? obstacleTypeId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, qfuId, runwayId, airportId, aerodromeObstacleId, obstacleTypeId);
        // Without explicit sorting, rows are ordered by ObstacleCode; for example, skipCount 0
        // with maxResultCount 50 returns the first fifty codes.
        return WithNavigationProperties(SortAndPage(query, sorting, nameof(Obstacle.ObstacleCode), maxResultCount, skipCount));
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null,
        Guid? qfuId = null,
        Guid? runwayId = null,
        Guid? airportId = null,
        Guid? aerodromeObstacleId = null,
        Guid? obstacleTypeId = null,
        CancellationToken cancellationToken = default)
    {
        return ApplyFilter(await GetQueryableAsync(), filterText, qfuId, runwayId, airportId, aerodromeObstacleId, obstacleTypeId).LongCount();
    }

    protected virtual List<ObstacleWithNavigationProperties> WithNavigationProperties(List<Obstacle> obstacles)
    {
        // Each reference resolves independently: a null or dangling id leaves just that property
        // null, so an obstacle tied only to an airport still comes back, with Qfu and Runway null.
        var qfus = Lookup<Qfu>();
        var runways = Lookup<Runway>();
        var airports = Lookup<Airport>();
        var aerodromeObstacles = Lookup<AerodromeObstacle>();
        var obstacleTypes = Lookup<ObstacleType>();
        return obstacles.Select(x => new ObstacleWithNavigationProperties
        {
            Obstacle = x,
            Qfu = Find(qfus, x.QfuId),
            Runway = Find(runways, x.RunwayId),
            Airport = Find(airports, x.AirportId),
            AerodromeObstacle = Find(aerodromeObstacles, x.AerodromeObstacleId),
            ObstacleType = Find(obstacleTypes, x.ObstacleTypeId)
        }).ToList();
    }

    protected virtual IQueryable<Obstacle> ApplyFilter(
        IQueryable<Obstacle> query,
        string? filterText,
        Guid? qfuId,
        Guid? runwayId,
        Guid? airportId,
        Guid? aerodromeObstacleId,
        Guid? obstacleTypeId)
    {
        // Each id condition is skipped when its argument is null, and the ids that are given
        // combine with AND.
        return query
            .WhereIf(qfuId != null, x => x.QfuId == qfuId)
            .WhereIf(runwayId != null, x => x.RunwayId == runwayId)
            .WhereIf(airportId != null, x => x.AirportId == airportId)
            .WhereIf(aerodromeObstacleId != null, x => x.AerodromeObstacleId == aerodromeObstacleId)
            .WhereIf(obstacleTypeId != null, x => x.ObstacleTypeId == obstacleTypeId);
    }
}
