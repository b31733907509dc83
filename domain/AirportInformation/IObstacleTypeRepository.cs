/*
 * Repository contract for obstacle types; they have no navigation properties, so list reads return
 * the entities themselves, filtered by free text, name or abbreviation, with a count that takes
 * the same filters.
 */
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IObstacleTypeRepository : IRepository<ObstacleType, Guid>
{
    Task<List<ObstacleType>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? abbreviation = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? abbreviation = null,
        CancellationToken cancellationToken = default);
}
