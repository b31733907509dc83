/*
 * Serves QFU EOSID settings from memory, filtered by enabled state, aircraft-type specification,
 * airport, a listed aircraft type and a listed QFU, then sorted, paged and joined to their airport
 * and all of their QFUs. List and count share ApplyFilter. The airport and QFU lookups are each
 * snapshotted once per call, after paging.
 */
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp.MemoryDb;

namespace IxbeRio.AirportManagement.MemoryDb;

public class QfuEosidSettingRepository(IMemoryDatabase database)
    : AirportManagementMemoryDbRepository<QfuEosidSetting>(database), IQfuEosidSettingRepository
{
    public virtual async Task<QfuEosidSettingWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Single returns the only row that the join builds from the one entity.
        return WithNavigationProperties([await GetAsync(id, cancellationToken: cancellationToken)]).Single();
    }

    public virtual async Task<List<QfuEosidSettingWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        bool? isEnabled = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        Guid? qfuId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), isEnabled, specifyAircraftTypes, airportId, aircraftTypeId, qfuId);
        // Without sorting, rows come back by CreationTime, oldest first.
        return WithNavigationProperties(SortAndPage(query, sorting, nameof(QfuEosidSetting.CreationTime), maxResultCount, skipCount));
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null,
        bool? isEnabled = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        Guid? qfuId = null,
        CancellationToken cancellationToken = default)
    {
        return ApplyFilter(await GetQueryableAsync(), isEnabled, specifyAircraftTypes, airportId, aircraftTypeId, qfuId).LongCount();
    }

    protected virtual List<QfuEosidSettingWithNavigationProperties> WithNavigationProperties(List<QfuEosidSetting> settings)
    {
        var airports = Lookup<Airport>();
        var qfus = Lookup<Qfu>();
        // Qfus keeps the order of the setting's Qfus entries, and OfType drops entries whose QFU
        // is no longer stored, so three links with one dangling yield a two-item list rather than
        // a list containing a null.
        return settings.Select(x => new QfuEosidSettingWithNavigationProperties
        {
            QfuEosidSetting = x,
            Airport = Find(airports, x.AirportId),
            Qfus = x.Qfus.Select(e => Find(qfus, e.QfuId)).OfType<Qfu>().ToList()
        }).ToList();
    }

    protected virtual IQueryable<QfuEosidSetting> ApplyFilter(
        IQueryable<QfuEosidSetting> query,
        bool? isEnabled,
        bool? specifyAircraftTypes,
        Guid? airportId,
        Guid? aircraftTypeId,
        Guid? qfuId)
    {
        // aircraftTypeId and qfuId each match when any entry of the respective collection carries
        // the id; when both are given, a setting must list both.
        return query
            .WhereIf(isEnabled != null, x => x.IsEnabled == isEnabled)
            .WhereIf(specifyAircraftTypes != null, x => x.SpecifyAircraftTypes == specifyAircraftTypes)
            .WhereIf(airportId != null, x => x.AirportId == airportId)
            .WhereIf(aircraftTypeId != null, x => x.AircraftTypes.Any(e => e.AircraftTypeId == aircraftTypeId))
            .WhereIf(qfuId != null, x => x.Qfus.Any(e => e.QfuId == qfuId));
    }
}
