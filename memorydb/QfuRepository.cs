/*
 * Provides QFUs from memory, filtered by text, runway identifier, ident, QFU type, entry angle,
 * runway and airport, then sorted, paged and joined to their runway and airport. It also lists a
 * runway's QFUs, each paired with its AirbusQfu and BombardierQfu records. List and count share
 * ApplyFilter, and every join snapshots the related collection once per call.
 */
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Bombardier;
using Volo.Abp.MemoryDb;

namespace IxbeRio.AirportManagement.MemoryDb;

public class QfuRepository(IMemoryDatabase database)
    : AirportManagementMemoryDbRepository<Qfu>(database), IQfuRepository
{
    public virtual async Task<QfuWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The one entity goes through the batch join, so Single returns its only row.
        return WithNavigationProperties([await GetAsync(id, cancellationToken: cancellationToken)]).Single();
    }

    public virtual async Task<List<QfuWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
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
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, runwayIdentifier, ident, qfuType, entryAngle, runwayId, airportId);
        // The default order is by runway identifier.
        return WithNavigationProperties(SortAndPage(query, sorting, nameof(Qfu.RunwayIdentifier), maxResultCount, skipCount));
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null,
        string? runwayIdentifier = null,
        string? ident = null,
        QfuType? qfuType = null,
        EntryAngle? entryAngle = null,
        Guid? runwayId = null,
        Guid? airportId = null,
        CancellationToken cancellationToken = default)
    {
        return ApplyFilter(await GetQueryableAsync(), filterText, runwayIdentifier, ident, qfuType, entryAngle, runwayId, airportId).LongCount();
    }

    public virtual async Task<List<ManufacturerQfuNavigationProperties>> GetManufacturerQfuListAsync(Guid runwayId, CancellationToken cancellationToken = default)
    {
        // ToLookup groups by QfuId, and indexing an ILookup with an absent key gives an empty
        // sequence, so a QFU without a manufacturer record gets null there; FirstOrDefault keeps
        // only the first record when several share one QfuId.
        var airbusQfus = Lookup<AirbusQfu>().Values.ToLookup(x => x.QfuId);
        var bombardierQfus = Lookup<BombardierQfu>().Values.ToLookup(x => x.QfuId);
        // All of the runway's QFUs are returned, not paged, ordered by runway identifier and then
        // ident, so 09L comes before 09R and 09R before 27L.
        return (await GetListAsync(x => x.RunwayId == runwayId, cancellationToken: cancellationToken))
            .OrderBy(x => x.RunwayIdentifier).ThenBy(x => x.Ident)
            .Select(x => new ManufacturerQfuNavigationProperties
            {
                Qfu = x,
                AirbusQfu = airbusQfus[x.Id].FirstOrDefault(),
                BombardierQfu = bombardierQfus[x.Id].FirstOrDefault()
            }).ToList();
    }

    protected virtual List<QfuWithNavigationProperties> WithNavigationProperties(List<Qfu> qfus)
    {
        // A null or dangling RunwayId or AirportId yields a null navigation property.
        var runways = Lookup<Runway>();
        var airports = Lookup<Airport>();
        return qfus.Select(x => new QfuWithNavigationProperties
        {
            Qfu = x,
            Runway = Find(runways, x.RunwayId),
            Airport = Find(airports, x.AirportId)
        }).ToList();
    }

    protected virtual IQueryable<Qfu> ApplyFilter(
        IQueryable<Qfu> query,
        string? filterText,
        string? runwayIdentifier,
        string? ident,
        QfuType? qfuType,
        EntryAngle? entryAngle,
        Guid? runwayId,
        Guid? airportId)
    {
        // Free text is a case-insensitive substring test on runway identifier and ident, so "27"
        // matches "27L"; the other arguments need exact equality and are skipped when null or
        // blank.
        return query
            .WhereIf(!filterText.IsNullOrWhiteSpace(), x => Matches(filterText, x.RunwayIdentifier, x.Ident))
            .WhereIf(!runwayIdentifier.IsNullOrWhiteSpace(), x => x.RunwayIdentifier == runwayIdentifier)
            .WhereIf(!ident.IsNullOrWhiteSpace(), x => x.Ident == ident)
            .WhereIf(qfuType != null, x => x.QfuType == qfuType)
            .WhereIf(entryAngle != null, x => x.EntryAngle == entryAngle)
            .WhereIf(runwayId != null, x => x.RunwayId == runwayId)
            .WhereIf(airportId != null, x => x.AirportId == airportId);
    }
}
