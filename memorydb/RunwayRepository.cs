/*
 * Answers runway queries from the in-memory database and pairs each runway with its airport. The
 * list and count methods pass the same arguments through ApplyFilter, so a page and its total
 * always describe the same set of matching runways. The list then goes through SortAndPage and
 * WithNavigationProperties. The single-item method reuses WithNavigationProperties with a
 * one-element list.
 */
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp.MemoryDb;

namespace IxbeRio.AirportManagement.MemoryDb;

public class RunwayRepository(IMemoryDatabase database)
    : AirportManagementMemoryDbRepository<Runway>(database), IRunwayRepository
{
    public virtual async Task<RunwayWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The runway from GetAsync is wrapped in a one-element list only so it can reuse the
        // pairing step, and Single takes it back out.
        return WithNavigationProperties([await GetAsync(id, cancellationToken: cancellationToken)]).Single();
    }

    public virtual async Task<List<RunwayWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? runwayIdentification = null,
        RunwayPavement? runwayPavement = null,
        Guid? airportId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, runwayIdentification, runwayPavement, airportId);
        // Filtering happens before SortAndPage, so skipCount and maxResultCount count only the
        // matching runways. RunwayIdentification is passed to SortAndPage by name along with
        // sorting.
        return WithNavigationProperties(SortAndPage(query, sorting, nameof(Runway.RunwayIdentification), maxResultCount, skipCount));
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null,
        string? runwayIdentification = null,
        RunwayPavement? runwayPavement = null,
        Guid? airportId = null,
        CancellationToken cancellationToken = default)
    {
        return ApplyFilter(await GetQueryableAsync(), filterText, runwayIdentification, runwayPavement, airportId).LongCount();
    }

    protected virtual List<RunwayWithNavigationProperties> WithNavigationProperties(List<Runway> runways)
    {
        // Airports are read once per call, not once per runway, and Find matches each runway's
        // AirportId against that one result.
        var airports = Lookup<Airport>();
        return runways.Select(x => new RunwayWithNavigationProperties { Runway = x, Airport = Find(airports, x.AirportId) }).ToList();
    }

    protected virtual IQueryable<Runway> ApplyFilter(
        IQueryable<Runway> query,
        string? filterText,
        string? runwayIdentification,
        RunwayPavement? runwayPavement,
        Guid? airportId)
    {
        // Each WhereIf adds its condition only when that argument is given, and blank or
        // whitespace text counts as not given. All given conditions must hold together. filterText
        // is tested through Matches against RunwayIdentification and Strength, while
        // runwayIdentification needs exact equality.
        return query
            .WhereIf(!filterText.IsNullOrWhiteSpace(), x => Matches(filterText, x.RunwayIdentification, x.Strength))
            .WhereIf(!runwayIdentification.IsNullOrWhiteSpace(), x => x.RunwayIdentification == runwayIdentification)
            .WhereIf(runwayPavement != null, x => x.RunwayPavement == runwayPavement)
            .WhereIf(airportId != null, x => x.AirportId == airportId);
    }
}
