/*
 * Contracts for airports: a read DTO with audit data, separate create and update inputs, a filter
 * input, and a service. The service offers paged listing, CRUD, a hierarchical save, and lookups
 * for administrative divisions, timezone and flight information region. The lookups cascade, each
 * later one narrowed by ids chosen in an earlier one, from country down to district.
 */
using IxbeRio.AdministrativeDivision.Shared;
using IxbeRio.AirportManagement.AirportInformation.Dtos;

namespace IxbeRio.AirportManagement.AirportInformation;

public class AirportDto : FullAuditedEntityDto<Guid>
{
    /// <summary>
    /// AirportCode appears only on this read DTO, never on the create or update inputs.
    /// </summary>
    public int AirportCode { get; set; }
    public string Name { get; set; }
    public string IcaoIdentifier { get; set; }
    public string? IataCode { get; set; }
    /// <summary>
    /// Elevation is in feet, while the MS Access airport row stores ElevationInMeters.
    /// </summary>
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

/// <summary>
/// Carries no IcaoIdentifier or IataCode, so plain updates cannot change them.
/// AirportRunwaysSaveDto adds both back for the hierarchical save.
/// </summary>
public class AirportUpdateDto
{
    public Guid? FlightInformationRegionId { get; set; }
    public string Name { get; set; }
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
}

/// <summary>
/// Unlike the update DTO, this has no DistrictId, so a district cannot be given at creation through
/// this input.
/// </summary>
public class AirportCreateDto
{
    public Guid? FlightInformationRegionId { get; set; }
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
    public Guid? TimezoneId { get; set; }
}

/// <summary>
/// Each filter is nullable, letting callers set only the ones they need.
/// </summary>
public class GetAirportsInput : PagedAndSortedResultRequestDto
{
    public string? FilterText { get; set; }
    public string? Name { get; set; }
    public string? IcaoIdentifier { get; set; }
    public string? IataCode { get; set; }
    public TrafficPermittedType? TrafficPermittedTypes { get; set; }
    public MilitaryOrCivilType? MilitaryOrCivilTypes { get; set; }
    public AerodromeReferenceNumericCode? AerodromeReferenceNumericCode { get; set; }
    public AerodromeReferenceLetterCode? AerodromeReferenceLetterCode { get; set; }
    public FireFightingCategory? FireFightingCategory { get; set; }
    public Guid? CountryId { get; set; }
    public Guid? ProvinceId { get; set; }
    public Guid? CityId { get; set; }
    public Guid? DistrictId { get; set; }
    public Guid? TimezoneId { get; set; }
    public Guid? FlightInformationRegionId { get; set; }
}

public interface IAirportsAppService : IApplicationService
{
    Task<PagedResultDto<AirportWithNavigationPropertiesDto>> GetListAsync(GetAirportsInput input);
    /// <summary>
    /// Unlike the other services here, GetAsync returns the navigation-properties shape, which
    /// includes runways and aerodrome obstacles.
    /// </summary>
    Task<AirportWithNavigationPropertiesDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetCountryLookupAsync(LookupRequestDto input);
    /// <summary>
    /// The province lookup takes a country id, the city lookup takes country and province, and the
    /// district lookup takes country and city. A client therefore fills these in that order.
    /// </summary>
    Task<PagedResultDto<LookupDto<Guid>>> GetProvinceLookupAsync(LookupRequestWithCountryIdDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetCityLookupAsync(LookupRequestWithCountryIdAndProvinceIdDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetDistrictLookupAsync(LookupRequestWithCountryIdAndCityIdDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetTimezoneLookupAsync(LookupRequestWithCountryIdDto input);
    /// <summary>
    /// Returns nullable Guid keys, matching the optional FlightInformationRegionId.
    /// </summary>
    Task<PagedResultDto<LookupDto<Guid?>>> GetFlightInformationRegionLookupAsync(LookupRequestWithCountryIdDto input);
    Task DeleteAsync(Guid id);
    Task<AirportDto> CreateAsync(AirportCreateDto input);
    /// <summary>
    /// Saves an airport together with its runways, QFUs and aerodrome obstacles in one call. It
    /// returns the same tree shape that GetAsync reads.
    /// </summary>
    Task<AirportWithNavigationPropertiesDto> SaveWithHierarchicalDataAsync(AirportRunwaysSaveDto input);
    /// <summary>
    /// Update takes the id separately, since AirportUpdateDto has no Id field.
    /// </summary>
    Task<AirportDto> UpdateAsync(Guid id, AirportUpdateDto input);
}
