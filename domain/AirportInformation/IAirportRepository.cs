/*
 * Repository contract for airports, layered on the standard ABP repository, whose extra reads
 * return each airport together with its flight information region. The list and count methods
 * share one set of optional filters: free text, name and codes, the classification enums, and the
 * ids of country, province, city, district, timezone and region. Count leaves out sorting and
 * paging, so a caller can pass identical filter values to both and get a page plus its total.
 */
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IAirportRepository : IRepository<Airport, Guid>
{
    Task<AirportWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<AirportWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? name = null,
        string? icaoIdentifier = null,
        string? iataCode = null,
        TrafficPermittedType? trafficPermittedTypes = null,
        MilitaryOrCivilType? militaryOrCivilTypes = null,
        AerodromeReferenceNumericCode? aerodromeReferenceNumericCode = null,
        AerodromeReferenceLetterCode? aerodromeReferenceLetterCode = null,
        FireFightingCategory? fireFightingCategory = null,
        Guid? countryId = null,
        Guid? provinceId = null,
        Guid? cityId = null,
        Guid? districtId = null,
        Guid? timezoneId = null,
        Guid? flightInformationRegionId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? icaoIdentifier = null,
        string? iataCode = null,
        TrafficPermittedType? trafficPermittedTypes = null,
        MilitaryOrCivilType? militaryOrCivilTypes = null,
        AerodromeReferenceNumericCode? aerodromeReferenceNumericCode = null,
        AerodromeReferenceLetterCode? aerodromeReferenceLetterCode = null,
        FireFightingCategory? fireFightingCategory = null,
        Guid? countryId = null,
        Guid? provinceId = null,
        Guid? cityId = null,
        Guid? districtId = null,
        Guid? timezoneId = null,
        Guid? flightInformationRegionId = null,
        CancellationToken cancellationToken = default);
}
