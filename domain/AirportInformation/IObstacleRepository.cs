/*
 * Repository contract for Qfu obstacles, returning each with its Qfu, runway, airport, source
 * aerodrome obstacle and obstacle type. Filters cover the Qfu, runway and airport ids that
 * Obstacle stores itself, so obstacles can be listed per Qfu, per runway or per airport; the count
 * method repeats the filters without sorting or paging.
 */
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IObstacleRepository : IRepository<Obstacle, Guid>
{
    Task<ObstacleWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<ObstacleWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        Guid? qfuId = null,
        Guid? runwayId = null,
        Guid? airportId = null,
        Guid? aerodromeObstacleId = null,
        Guid? obstacleTypeId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        Guid? qfuId = null,
        Guid? runwayId = null,
        Guid? airportId = null,
        Guid? aerodromeObstacleId = null,
        Guid? obstacleTypeId = null,
        CancellationToken cancellationToken = default);
}
