/*
 * Creates, updates, deletes and reads airports. Creation assigns the next AirportCode, checks the
 * ICAO identifier and fixes it along with the IATA code. Create and update then pass the remaining
 * fields through one Set method, which also checks the name. Deletion removes the airport's
 * runways, QFUs, obstacles and aerodrome obstacles before the airport itself. Reads find an
 * airport by ICAO identifier as of a point in time and copy it into an AirportCacheItem.
 */
using IxbeRio.AirportManagement.AirportInformation.Caching;
using Volo.Abp;
using Volo.Abp.Domain.Entities;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IAirportManager
{
    Task<Airport> CreateAsync(Guid? flightInformationRegionId, string name, string icaoIdentifier, string? iataCode, double elevationInFeet,
        TrafficPermittedType? trafficPermittedTypes, MilitaryOrCivilType? militaryOrCivilTypes, AerodromeReferenceNumericCode? aerodromeReferenceNumericCode,
        AerodromeReferenceLetterCode? aerodromeReferenceLetterCode, FireFightingCategory? fireFightingCategory, double? latitude, double? longitude,
        double? magneticVariation, Guid? countryId, Guid? provinceId, Guid? cityId, Guid? timezoneId);

    Task<Airport> CreateAsync(Guid? flightInformationRegionId, string name, string icaoIdentifier, string? iataCode, double elevationInFeet,
        TrafficPermittedType? trafficPermittedTypes, MilitaryOrCivilType? militaryOrCivilTypes, AerodromeReferenceNumericCode? aerodromeReferenceNumericCode,
        AerodromeReferenceLetterCode? aerodromeReferenceLetterCode, FireFightingCategory? fireFightingCategory, double? latitude, double? longitude,
        double? magneticVariation, Guid? countryId, Guid? provinceId, Guid? cityId, Guid? districtId, Guid? timezoneId);

    Task<Airport> UpdateAsync(Guid id, Guid? flightInformationRegionId, string name, double elevationInFeet,
        TrafficPermittedType? trafficPermittedTypes, MilitaryOrCivilType? militaryOrCivilTypes, AerodromeReferenceNumericCode? aerodromeReferenceNumericCode,
        AerodromeReferenceLetterCode? aerodromeReferenceLetterCode, FireFightingCategory? fireFightingCategory, double? latitude, double? longitude,
        double? magneticVariation, Guid? countryId, Guid? provinceId, Guid? cityId, Guid? districtId, Guid? timezoneId);

    Task DeleteAsync(Guid id);

    Task<AirportCacheItem> GetAirportAsync(string airportIcaoIdentifier, DateTime? retrieveTime);
}

public class AirportManager : AirportManagementDomainService, IAirportManager
{
    /// <summary>
    /// Overload without a district; it forwards to the full version with districtId null.
    /// </summary>
    public virtual Task<Airport> CreateAsync(Guid? flightInformationRegionId, string name, string icaoIdentifier, string? iataCode, double elevationInFeet,
        TrafficPermittedType? trafficPermittedTypes, MilitaryOrCivilType? militaryOrCivilTypes, AerodromeReferenceNumericCode? aerodromeReferenceNumericCode,
        AerodromeReferenceLetterCode? aerodromeReferenceLetterCode, FireFightingCategory? fireFightingCategory, double? latitude, double? longitude,
        double? magneticVariation, Guid? countryId, Guid? provinceId, Guid? cityId, Guid? timezoneId)
        => CreateAsync(flightInformationRegionId, name, icaoIdentifier, iataCode, elevationInFeet, trafficPermittedTypes, militaryOrCivilTypes,
            aerodromeReferenceNumericCode, aerodromeReferenceLetterCode, fireFightingCategory, latitude, longitude, magneticVariation,
            countryId, provinceId, cityId, null, timezoneId);

    public virtual async Task<Airport> CreateAsync(Guid? flightInformationRegionId, string name, string icaoIdentifier, string? iataCode, double elevationInFeet,
        TrafficPermittedType? trafficPermittedTypes, MilitaryOrCivilType? militaryOrCivilTypes, AerodromeReferenceNumericCode? aerodromeReferenceNumericCode,
        AerodromeReferenceLetterCode? aerodromeReferenceLetterCode, FireFightingCategory? fireFightingCategory, double? latitude, double? longitude,
        double? magneticVariation, Guid? countryId, Guid? provinceId, Guid? cityId, Guid? districtId, Guid? timezoneId)
    {
        // AirportCode comes from NextCodeAsync over existing AirportCode values. The ICAO
        // identifier then passes Check.NotNullOrWhiteSpace, which throws an ArgumentException for
        // null, empty or whitespace input before anything is inserted.
        var airport = new Airport(GuidGenerator.Create())
        {
            AirportCode = await NextCodeAsync<Airport>(x => x.AirportCode),
            IcaoIdentifier = Check.NotNullOrWhiteSpace(icaoIdentifier, nameof(icaoIdentifier)),
            IataCode = iataCode
        };
        Set(airport, flightInformationRegionId, name, elevationInFeet, trafficPermittedTypes, militaryOrCivilTypes, aerodromeReferenceNumericCode,
            aerodromeReferenceLetterCode, fireFightingCategory, latitude, longitude, magneticVariation, countryId, provinceId, cityId, districtId, timezoneId);
        return await Repo<Airport>().InsertAsync(airport);
    }

    public virtual async Task<Airport> UpdateAsync(Guid id, Guid? flightInformationRegionId, string name, double elevationInFeet,
        TrafficPermittedType? trafficPermittedTypes, MilitaryOrCivilType? militaryOrCivilTypes, AerodromeReferenceNumericCode? aerodromeReferenceNumericCode,
        AerodromeReferenceLetterCode? aerodromeReferenceLetterCode, FireFightingCategory? fireFightingCategory, double? latitude, double? longitude,
        double? magneticVariation, Guid? countryId, Guid? provinceId, Guid? cityId, Guid? districtId, Guid? timezoneId)
    {
        // IcaoIdentifier and IataCode are not parameters here, so an update cannot change them. An
        // unknown id fails with the repository's not-found error.
        var airport = await Repo<Airport>().GetAsync(id);
        Set(airport, flightInformationRegionId, name, elevationInFeet, trafficPermittedTypes, militaryOrCivilTypes, aerodromeReferenceNumericCode,
            aerodromeReferenceLetterCode, fireFightingCategory, latitude, longitude, magneticVariation, countryId, provinceId, cityId, districtId, timezoneId);
        return await Repo<Airport>().UpdateAsync(airport);
    }

    /// <summary>
    /// Shared by create and update so both write the same set of fields; adding a field means
    /// adding it here and to both signatures.
    /// </summary>
    private static void Set(Airport a, Guid? flightInformationRegionId, string name, double elevationInFeet,
        TrafficPermittedType? trafficPermittedTypes, MilitaryOrCivilType? militaryOrCivilTypes, AerodromeReferenceNumericCode? aerodromeReferenceNumericCode,
        AerodromeReferenceLetterCode? aerodromeReferenceLetterCode, FireFightingCategory? fireFightingCategory, double? latitude, double? longitude,
        double? magneticVariation, Guid? countryId, Guid? provinceId, Guid? cityId, Guid? districtId, Guid? timezoneId)
    {
        a.FlightInformationRegionId = flightInformationRegionId;
        // Checking the name inside Set makes both create and update reject a null, empty or
        // whitespace name with an ArgumentException.
        a.Name = Check.NotNullOrWhiteSpace(name, nameof(name));
        a.ElevationInFeet = elevationInFeet;
        a.TrafficPermittedTypes = trafficPermittedTypes;
        a.MilitaryOrCivilTypes = militaryOrCivilTypes;
        a.AerodromeReferenceNumericCode = aerodromeReferenceNumericCode;
        a.AerodromeReferenceLetterCode = aerodromeReferenceLetterCode;
        a.FireFightingCategory = fireFightingCategory;
        a.Latitude = latitude;
        a.Longitude = longitude;
        a.MagneticVariation = magneticVariation;
        a.CountryId = countryId;
        a.ProvinceId = provinceId;
        a.CityId = cityId;
        // All location links are overwritten, so passing null clears a link the airport had.
        a.DistrictId = districtId;
        a.TimezoneId = timezoneId;
    }

    /// <summary>
    /// Removes dependents first and the airport last. Runways and QFUs go through helper methods,
    /// obstacles and aerodrome obstacles are deleted by AirportId, and only then is the airport row
    /// itself deleted. Each step is awaited in turn, so the steps run one after another, not in
    /// parallel.
    /// </summary>
    public virtual async Task DeleteAsync(Guid id)
    {
        await DeleteRunwaysAsync(x => x.AirportId == id);
        await DeleteQfusAsync(x => x.AirportId == id);
        // Obstacle rows carry their own AirportId, so they are found without going through runways
        // or QFUs.
        await Repo<Obstacle>().DeleteAsync(x => x.AirportId == id);
        await Repo<AerodromeObstacle>().DeleteAsync(x => x.AirportId == id);
        await Repo<Airport>().DeleteAsync(id);
    }

    /// <summary>
    /// Converts the airport found by FindByIcaoAsync into a cache item with Copy, so callers get
    /// the cache shape instead of the entity.
    /// </summary>
    public virtual async Task<AirportCacheItem> GetAirportAsync(string airportIcaoIdentifier, DateTime? retrieveTime)
        => Copy<AirportCacheItem>(await FindByIcaoAsync(airportIcaoIdentifier, retrieveTime));

    /// <summary>The airport with that ICAO identifier created by retrieveTime; EntityNotFoundException where none.</summary>
    public virtual async Task<Airport> FindByIcaoAsync(string airportIcaoIdentifier, DateTime? retrieveTime)
    {
        // The identifier is compared ignoring case, and only airports created at or before the
        // cutoff that At derives from retrieveTime qualify. Example: "ABCD" and "abcd" match the
        // same airport, and an airport created after retrieveTime is not found. When several
        // qualify, the first in the returned list is used.
        var time = At(retrieveTime);
        return (await Repo<Airport>().GetListAsync(x => string.Equals(x.IcaoIdentifier, airportIcaoIdentifier, StringComparison.OrdinalIgnoreCase) && x.CreationTime <= time)).FirstOrDefault()
               ?? throw new EntityNotFoundException(typeof(Airport), airportIcaoIdentifier);
    }
}
