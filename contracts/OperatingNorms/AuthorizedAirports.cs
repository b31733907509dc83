/*
 * Contracts for authorized airport records, optionally tied to specific aircraft types. Create
 * takes the airport and a list of aircraft type ids. Update can change the type list, the
 * authorization type and the flag, but not the airport. Reads return the record with its airport
 * and aircraft types resolved, and the update and read DTOs carry a ConcurrencyStamp for
 * optimistic concurrency.
 */
using IxbeRio.AirportManagement.AirportInformation;

namespace IxbeRio.AirportManagement.OperatingNorms;

public class AuthorizedAirportCreateDto
{
    /// <summary>
    /// Starts as an empty list, so a caller that omits aircraft types sends an empty list rather
    /// than null.
    /// </summary>
    public List<Guid> AircraftTypeIds { get; set; } = new();
    public Guid AirportId { get; set; }
    public AuthorizedAirportType AuthorizedAirportType { get; set; }
    public bool SpecifyAircraftTypes { get; set; }
}

public class AuthorizedAirportUpdateDto : IHasConcurrencyStamp
{
    public List<Guid> AircraftTypeIds { get; set; } = new();
    public AuthorizedAirportType AuthorizedAirportType { get; set; }
    public bool SpecifyAircraftTypes { get; set; }
    public string ConcurrencyStamp { get; set; }
}

public class AuthorizedAirportDto : FullAuditedEntityDto<Guid>, IHasConcurrencyStamp
{
    public Guid AirportId { get; set; }
    public AuthorizedAirportType AuthorizedAirportType { get; set; }
    public bool SpecifyAircraftTypes { get; set; }
    public string ConcurrencyStamp { get; set; }
}

public class AuthorizedAirportWithNavigationPropertiesDto
{
    public AuthorizedAirportDto AuthorizedAirport { get; set; }
    public AirportDto? Airport { get; set; }
    /// <summary>
    /// Unlike the create and update lists, AircraftTypes has no initializer and may be null.
    /// </summary>
    public List<AircraftTypeDto> AircraftTypes { get; set; }
}

public class GetAuthorizedAirportsInput : PagedAndSortedResultRequestDto
{
    public string? FilterText { get; set; }
    public AuthorizedAirportType? AuthorizedAirportType { get; set; }
    public bool? SpecifyAircraftTypes { get; set; }
    public Guid? AirportId { get; set; }
    /// <summary>
    /// Filters on a single aircraft type, while the create and update DTOs take a list.
    /// </summary>
    public Guid? AircraftTypeId { get; set; }
}

public interface IAuthorizedAirportsAppService : IApplicationService
{
    Task<PagedResultDto<AuthorizedAirportWithNavigationPropertiesDto>> GetListAsync(GetAuthorizedAirportsInput input);
    Task<AuthorizedAirportWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<AuthorizedAirportDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetAirportLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetAircraftTypeLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<AuthorizedAirportDto> CreateAsync(AuthorizedAirportCreateDto input);
    Task<AuthorizedAirportDto> UpdateAsync(Guid id, AuthorizedAirportUpdateDto input);
}
