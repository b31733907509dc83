/*
 * Serializable snapshot of an airport's reference data: identifiers, elevation, classification
 * enums, reference-point coordinates and magnetic variation, plus the ids of its country,
 * province, city, district, timezone and flight information region. It holds no logic, and every
 * coordinate and location link is nullable, so a reader must handle an airport that has none of
 * them.
 */
namespace IxbeRio.AirportManagement.AirportInformation.Caching;

[Serializable]
public class AirportCacheItem
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    public string IcaoIdentifier { get; set; }

    public string? IataCode { get; set; }

    public double ElevationInFeet { get; set; }

    public TrafficPermittedType? TrafficPermittedTypes { get; set; }

    public MilitaryOrCivilType? MilitaryOrCivilTypes { get; set; }

    public AerodromeReferenceNumericCode? AerodromeReferenceNumericCode { get; set; }

    public AerodromeReferenceLetterCode? AerodromeReferenceLetterCode { get; set; }

    public FireFightingCategory? FireFightingCategory { get; set; }

    public double? Latitude { get; set; }

    public double? Longitude { get; set; }

    public double? MagneticVariation { get; set; }

    public Guid? CountryId { get; set; }

    public Guid? ProvinceId { get; set; }

    public Guid? CityId { get; set; }

    public Guid? DistrictId { get; set; }

    public Guid? TimezoneId { get; set; }

    public Guid? FlightInformationRegionId { get; set; }
}
