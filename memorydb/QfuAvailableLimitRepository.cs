/*
 * Provides QFU availability limits from memory, filtered by runway stage, enabled state,
 * aircraft-type specification, airport, QFU and a listed aircraft type, then sorted, paged and
 * joined to their airport and QFU. List and count share ApplyFilter, so counts agree with the
 * unpaged list. Both lookups snapshot their whole collection once per call, after paging.
 */
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp.MemoryDb;

namespace IxbeRio.AirportManagement.MemoryDb;

public class QfuAvailableLimitRepository(IMemoryDatabase database)
    : AirportManagementMemoryDbRepository<QfuAvailableLimit>(database), IQfuAvailableLimitRepository
{
    public virtual async Task<QfuAvailableLimitWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // One entity goes through the batch join, so Single returns its only row.
        return WithNavigationProperties([await GetAsync(id, cancellationToken: cancellationToken)]).Single();
    }

    public virtual async Task<List<QfuAvailableLimitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        RunwayAvailableStage? runwayAvailableStage = null,
        bool? isEnabled = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? qfuId = null,
        Guid? aircraftTypeId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), runwayAvailableStage, isEnabled, specifyAircraftTypes, airportId, qfuId, aircraftTypeId);
        // The default order is CreationTime ascending; for example, skipCount 10 with
        // maxResultCount 5 returns the 11th to 15th limit by age.
        return WithNavigationProperties(SortAndPage(query, sorting, nameof(QfuAvailableLimit.CreationTime), maxResultCount, skipCount));
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null,
        RunwayAvailableStage? runwayAvailableStage = null,
        bool? isEnabled = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? qfuId = null,
        Guid? aircraftTypeId = null,
        CancellationToken cancellationToken = default)
    {
        return ApplyFilter(await GetQueryableAsync(), runwayAvailableStage, isEnabled, specifyAircraftTypes, airportId, qfuId, aircraftTypeId).LongCount();
    }

    protected virtual List<QfuAvailableLimitWithNavigationProperties> WithNavigationProperties(List<QfuAvailableLimit> limits)
    {
        // Airport and Qfu each fall back to null independently when their id is null or no longer
        // stored.
        var airports = Lookup<Airport>();
        var qfus = Lookup<Qfu>();
        return limits.Select(x => new QfuAvailableLimitWithNavigationProperties
        {
            QfuAvailableLimit = x,
            Airport = Find(airports, x.AirportId),
            Qfu = Find(qfus, x.QfuId)
        }).ToList();
    }

    protected virtual IQueryable<QfuAvailableLimit> ApplyFilter(
        IQueryable<QfuAvailableLimit> query,
        RunwayAvailableStage? runwayAvailableStage,
        bool? isEnabled,
        bool? specifyAircraftTypes,
        Guid? airportId,
        Guid? qfuId,
        Guid? aircraftTypeId)
    {
        // The boolean filters distinguish null (no filter) from false, so isEnabled false returns
        // only disabled limits; aircraftTypeId matches any limit whose AircraftTypes collection
        // contains it.
        return query
            .WhereIf(runwayAvailableStage != null, x => x.RunwayAvailableStage == runwayAvailableStage)
            .WhereIf(isEnabled != null, x => x.IsEnabled == isEnabled)
            .WhereIf(specifyAircraftTypes != null, x => x.SpecifyAircraftTypes == specifyAircraftTypes)
            .WhereIf(airportId != null, x => x.AirportId == airportId)
            .WhereIf(qfuId != null, x => x.QfuId == qfuId)
            .WhereIf(aircraftTypeId != null, x => x.AircraftTypes.Any(e => e.AircraftTypeId == aircraftTypeId));
    }
}
