/*
 * Repository contract for runways, returning each with its airport and filtering by free text,
 * identification, pavement and airport. The count method takes the same filters but no sorting or
 * paging, so passing identical filter values to both gives a page and the total it was cut from.
 */
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IRunwayRepository : IRepository<Runway, Guid>
{
    Task<RunwayWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<RunwayWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? runwayIdentification = null,
        RunwayPavement? runwayPavement = null,
        Guid? airportId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        string? runwayIdentification = null,
        RunwayPavement? runwayPavement = null,
        Guid? airportId = null,
        CancellationToken cancellationToken = default);
}
