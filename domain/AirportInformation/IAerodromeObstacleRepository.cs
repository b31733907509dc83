/*
 * Repository contract for aerodrome obstacles that adds, on top of the standard ABP repository,
 * reads returning each obstacle with its type and airport, filtered by free text, lighting,
 * obstacle type and airport. The count method takes the same filters without sorting or paging, so
 * the same filter values give one page and the total it was cut from.
 */
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IAerodromeObstacleRepository : IRepository<AerodromeObstacle, Guid>
{
    Task<AerodromeObstacleWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<AerodromeObstacleWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        bool? lighted = null,
        Guid? obstacleTypeId = null,
        Guid? airportId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        bool? lighted = null,
        Guid? obstacleTypeId = null,
        Guid? airportId = null,
        CancellationToken cancellationToken = default);
}
