/*
 * Queries regions by free text, identifier, type, name or country, with sorting and paging for the
 * list.
 */
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.Airspace;

public interface IFlightInformationRegionRepository : IRepository<FlightInformationRegion, Guid>
{
    Task<List<FlightInformationRegion>> GetListAsync(
        string? filterText = null,
        string? icaoIdentifier = null,
        FlightInformationRegionType? type = null,
        string? name = null,
        Guid? countryId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters without sorting and paging, so a page and its total come from one
    /// filter set.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? icaoIdentifier = null,
        FlightInformationRegionType? type = null,
        string? name = null,
        Guid? countryId = null,
        CancellationToken cancellationToken = default);
}
