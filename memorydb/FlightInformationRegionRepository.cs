/*
 * Searches flight information regions in memory by free text, ICAO identifier, type, name and
 * served country, then sorts and pages them. There are no navigation properties, so the stored
 * entities are returned as the query yields them. GetCountAsync reuses ApplyFilter, so it agrees
 * with the unpaged list.
 */
using IxbeRio.AirportManagement.Airspace;
using Volo.Abp.MemoryDb;

namespace IxbeRio.AirportManagement.MemoryDb;

public class FlightInformationRegionRepository(IMemoryDatabase database)
    : AirportManagementMemoryDbRepository<FlightInformationRegion>(database), IFlightInformationRegionRepository
{
    public virtual async Task<List<FlightInformationRegion>> GetListAsync(
        string? filterText = null,
        string? icaoIdentifier = null,
        FlightInformationRegionType? type = null,
        string? name = null,
        Guid? countryId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, icaoIdentifier, type, name, countryId);
        // The default order is by ICAO identifier.
        return SortAndPage(query, sorting, nameof(FlightInformationRegion.IcaoIdentifier), maxResultCount, skipCount);
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null,
        string? icaoIdentifier = null,
        FlightInformationRegionType? type = null,
        string? name = null,
        Guid? countryId = null,
        CancellationToken cancellationToken = default)
    {
        return ApplyFilter(await GetQueryableAsync(), filterText, icaoIdentifier, type, name, countryId).LongCount();
    }

    protected virtual IQueryable<FlightInformationRegion> ApplyFilter(
        IQueryable<FlightInformationRegion> query,
        string? filterText,
        string? icaoIdentifier,
        FlightInformationRegionType? type,
        string? name,
        Guid? countryId)
    {
        // Free text matches the ICAO identifier, name or frequency case-insensitively, so "118"
        // finds a region whose frequency contains it; countryId matches when any linked country
        // has that id.
        return query
            .WhereIf(!filterText.IsNullOrWhiteSpace(), x => Matches(filterText, x.IcaoIdentifier, x.Name, x.Frequency))
            .WhereIf(!icaoIdentifier.IsNullOrWhiteSpace(), x => x.IcaoIdentifier == icaoIdentifier)
            .WhereIf(type != null, x => x.Type == type)
            .WhereIf(!name.IsNullOrWhiteSpace(), x => x.Name == name)
            .WhereIf(countryId != null, x => x.Countries.Any(e => e.CountryId == countryId));
    }
}
