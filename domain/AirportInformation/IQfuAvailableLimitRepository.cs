/*
 * Repository contract for Qfu available limits, returning each limit with its airport and Qfu.
 * Besides the stage, the enabled and specify-aircraft-types flags and the airport and Qfu ids, the
 * filters take an aircraftTypeId, which QfuAvailableLimit holds only in its AircraftTypes child
 * rows, not as a column of its own. The count method repeats these filters without sorting or
 * paging.
 */
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IQfuAvailableLimitRepository : IRepository<QfuAvailableLimit, Guid>
{
    Task<QfuAvailableLimitWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<QfuAvailableLimitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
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
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        RunwayAvailableStage? runwayAvailableStage = null,
        bool? isEnabled = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? qfuId = null,
        Guid? aircraftTypeId = null,
        CancellationToken cancellationToken = default);
}
