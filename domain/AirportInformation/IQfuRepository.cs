/*
 * Repository contract for Qfus, returning each with its runway and airport, filtered by free text,
 * runway identifier, ident, type, entry angle and runway or airport id, with a count that takes
 * the same filters but no sorting or paging.
 */
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IQfuRepository : IRepository<Qfu, Guid>
{
    Task<QfuWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<QfuWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? runwayIdentifier = null,
        string? ident = null,
        QfuType? qfuType = null,
        EntryAngle? entryAngle = null,
        Guid? runwayId = null,
        Guid? airportId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        string? runwayIdentifier = null,
        string? ident = null,
        QfuType? qfuType = null,
        EntryAngle? entryAngle = null,
        Guid? runwayId = null,
        Guid? airportId = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Keyed by one runway rather than by filters: each entry pairs a Qfu of that runway with its
    /// Airbus and Bombardier records, either of which may be null.
    /// </summary>
    Task<List<ManufacturerQfuNavigationProperties>> GetManufacturerQfuListAsync(Guid runwayId, CancellationToken cancellationToken = default);
}
