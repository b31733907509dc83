/*
 * Lists and counts authorized airports held in memory, filtered by authorization type, by whether
 * aircraft types are specified, by airport and by a contained aircraft type, then sorted, paged
 * and joined to their airport. List and count share ApplyFilter. The airport join runs over a
 * snapshot of all airports, taken once per call after paging.
 */
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.OperatingNorms;
using Volo.Abp.MemoryDb;

namespace IxbeRio.AirportManagement.MemoryDb;

public class AuthorizedAirportRepository(IMemoryDatabase database)
    : AirportManagementMemoryDbRepository<AuthorizedAirport>(database), IAuthorizedAirportRepository
{
    public virtual async Task<AuthorizedAirportWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Only one entity goes into the batch join, so Single returns its only row.
        return WithNavigationProperties([await GetAsync(id, cancellationToken: cancellationToken)]).Single();
    }

    public virtual async Task<List<AuthorizedAirportWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        AuthorizedAirportType? authorizedAirportType = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), authorizedAirportType, specifyAircraftTypes, airportId, aircraftTypeId);
        // Without an explicit sort, rows come back ordered by CreationTime, oldest first.
        return WithNavigationProperties(SortAndPage(query, sorting, nameof(AuthorizedAirport.CreationTime), maxResultCount, skipCount));
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null,
        AuthorizedAirportType? authorizedAirportType = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        CancellationToken cancellationToken = default)
    {
        return ApplyFilter(await GetQueryableAsync(), authorizedAirportType, specifyAircraftTypes, airportId, aircraftTypeId).LongCount();
    }

    protected virtual List<AuthorizedAirportWithNavigationProperties> WithNavigationProperties(List<AuthorizedAirport> authorizedAirports)
    {
        // A null airport id, or an airport that is no longer stored, leaves Airport null.
        var airports = Lookup<Airport>();
        return authorizedAirports.Select(x => new AuthorizedAirportWithNavigationProperties
        {
            AuthorizedAirport = x,
            Airport = Find(airports, x.AirportId)
        }).ToList();
    }

    protected virtual IQueryable<AuthorizedAirport> ApplyFilter(
        IQueryable<AuthorizedAirport> query,
        AuthorizedAirportType? authorizedAirportType,
        bool? specifyAircraftTypes,
        Guid? airportId,
        Guid? aircraftTypeId)
    {
        // An aircraftTypeId matches when any entry of the AircraftTypes collection carries it, so
        // an authorization listing several types is returned for each of them; the other
        // conditions apply only when their arguments are non-null.
        return query
            .WhereIf(authorizedAirportType != null, x => x.AuthorizedAirportType == authorizedAirportType)
            .WhereIf(specifyAircraftTypes != null, x => x.SpecifyAircraftTypes == specifyAircraftTypes)
            .WhereIf(airportId != null, x => x.AirportId == airportId)
            .WhereIf(aircraftTypeId != null, x => x.AircraftTypes.Any(e => e.AircraftTypeId == aircraftTypeId));
    }
}
