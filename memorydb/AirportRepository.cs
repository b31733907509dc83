/*
 * Queries airports in the in-memory database by free text, exact names and codes, classification
 * enums and location or region ids, then sorts, pages and attaches each airport's flight
 * information region. List and count go through the same ApplyFilter, so a count matches the list
 * before paging. Region data comes from a snapshot of all regions taken once per call, after
 * paging, so only the returned page is joined.
 */
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Airspace;
using Volo.Abp.MemoryDb;

namespace IxbeRio.AirportManagement.MemoryDb;

public class AirportRepository(IMemoryDatabase database)
    : AirportManagementMemoryDbRepository<Airport>(database), IAirportRepository
{
    public virtual async Task<AirportWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // GetAsync supplies the single airport, which then goes through the same join used for
        // lists; Single always finds exactly one row.
        return WithNavigationProperties([await GetAsync(id, cancellationToken: cancellationToken)]).Single();
    }

    public virtual async Task<List<AirportWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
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
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, icaoIdentifier, iataCode, trafficPermittedTypes, militaryOrCivilTypes,
            aerodromeReferenceNumericCode, aerodromeReferenceLetterCode, fireFightingCategory, countryId, provinceId, cityId, districtId, timezoneId,
            flightInformationRegionId);
        // The default order is by ICAO identifier, and sorting may name any property, for example
        // "Name desc"; a maxResultCount of int.MaxValue with skipCount 0 returns every match.
        return WithNavigationProperties(SortAndPage(query, sorting, nameof(Airport.IcaoIdentifier), maxResultCount, skipCount));
    }

    public virtual async Task<long> GetCountAsync(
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
        CancellationToken cancellationToken = default)
    {
        // Takes the same filter arguments as the list, without sorting and paging, and counts the
        // matches with LongCount.
        return ApplyFilter(await GetQueryableAsync(), filterText, name, icaoIdentifier, iataCode, trafficPermittedTypes, militaryOrCivilTypes,
            aerodromeReferenceNumericCode, aerodromeReferenceLetterCode, fireFightingCategory, countryId, provinceId, cityId, districtId, timezoneId,
            flightInformationRegionId).LongCount();
    }

    protected virtual List<AirportWithNavigationProperties> WithNavigationProperties(List<Airport> airports)
    {
        // An airport without a region id, or whose region is no longer stored, gets a null
        // FlightInformationRegion rather than an error.
        var regions = Lookup<FlightInformationRegion>();
        return airports.Select(x => new AirportWithNavigationProperties
        {
            Airport = x,
            FlightInformationRegion = Find(regions, x.FlightInformationRegionId)
        }).ToList();
    }

    protected virtual IQueryable<Airport> ApplyFilter(
        IQueryable<Airport> query,
        string? filterText,
        string? name,
        string? icaoIdentifier,
        string? iataCode,
        TrafficPermittedType? trafficPermittedTypes,
        MilitaryOrCivilType? militaryOrCivilTypes,
        AerodromeReferenceNumericCode? aerodromeReferenceNumericCode,
        AerodromeReferenceLetterCode? aerodromeReferenceLetterCode,
        FireFightingCategory? fireFightingCategory,
        Guid? countryId,
        Guid? provinceId,
        Guid? cityId,
        Guid? districtId,
        Guid? timezoneId,
        Guid? flightInformationRegionId)
    {
        // Every condition is skipped when its argument is null (or blank, for strings), and the
        // active ones combine with AND. Free text is a case-insensitive substring test over name,
        // ICAO and IATA, so "lfp" matches "LFPG". The separate name and code arguments need an
        // exact, case-sensitive match. Enums and ids are compared with ==, so only an identical
        // value matches.
        return query
            .WhereIf(!filterText.IsNullOrWhiteSpace(), x => Matches(filterText, x.Name, x.IcaoIdentifier, x.IataCode))
            .WhereIf(!name.IsNullOrWhiteSpace(), x => x.Name == name)
            .WhereIf(!icaoIdentifier.IsNullOrWhiteSpace(), x => x.IcaoIdentifier == icaoIdentifier)
            .WhereIf(!iataCode.IsNullOrWhiteSpace(), x => x.IataCode == iataCode)
            .WhereIf(trafficPermittedTypes != null, x => x.TrafficPermittedTypes == trafficPermittedTypes)
            .WhereIf(militaryOrCivilTypes != null, x => x.MilitaryOrCivilTypes == militaryOrCivilTypes)
            .WhereIf(aerodromeReferenceNumericCode != null, x => x.AerodromeReferenceNumericCode == aerodromeReferenceNumericCode)
            .WhereIf(aerodromeReferenceLetterCode != null, x => x.AerodromeReferenceLetterCode == aerodromeReferenceLetterCode)
            .WhereIf(fireFightingCategory != null, x => x.FireFightingCategory == fireFightingCategory)
            .WhereIf(countryId != null, x => x.CountryId == countryId)
            .WhereIf(provinceId != null, x => x.ProvinceId == provinceId)
            .WhereIf(cityId != null, x => x.CityId == cityId)
            .WhereIf(districtId != null, x => x.DistrictId == districtId)
            .WhereIf(timezoneId != null, x => x.TimezoneId == timezoneId)
            .WhereIf(flightInformationRegionId != null, x => x.FlightInformationRegionId == flightInformationRegionId);
    }
}
