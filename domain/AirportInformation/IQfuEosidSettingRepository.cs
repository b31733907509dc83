/*
 * Repository contract for Qfu Eosid settings, returning each setting with its airport and a list
 * of Qfus rather than a single one. Filters cover the enabled and specify-aircraft-types flags
 * plus airport, aircraft type and Qfu ids; the count method repeats them without sorting or paging
 * so a page and its total match.
 */
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IQfuEosidSettingRepository : IRepository<QfuEosidSetting, Guid>
{
    Task<QfuEosidSettingWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<QfuEosidSettingWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        bool? isEnabled = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        Guid? qfuId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        bool? isEnabled = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        Guid? qfuId = null,
        CancellationToken cancellationToken = default);
}
