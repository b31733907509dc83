/*
 * Reads authorizations joined to their airport, singly by id or as a filtered, sorted, paged list.
 * The filters cover free text, type, the SpecifyAircraftTypes flag, airport and aircraft type.
 */
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.OperatingNorms;

public interface IAuthorizedAirportRepository : IRepository<AuthorizedAirport, Guid>
{
    Task<AuthorizedAirportWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<AuthorizedAirportWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        AuthorizedAirportType? authorizedAirportType = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Counts with the same filters as the list, without sorting or paging, so a page and its total
    /// match.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        AuthorizedAirportType? authorizedAirportType = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        CancellationToken cancellationToken = default);
}
