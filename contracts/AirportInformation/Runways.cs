/*
 * Carries runway data between the application layer and its callers. RunwayUpdateDto holds the
 * editable measurements, and RunwayCreateDto adds the airport and the identification, which are
 * given only at creation. RunwayDto returns the stored runway with its codes and audit fields, and
 * GetRunwaysInput pages, sorts and filters the list. IRunwaysAppService ties these together and
 * offers an airport lookup for choosing the parent airport.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class RunwayUpdateDto
{
    public int WidthInMeters { get; set; }
    public int LengthInMeters { get; set; }
    public string? Strength { get; set; }
    public short MagneticBearing { get; set; }
    public RunwayPavement RunwayPavement { get; set; }
    public double? StabilizedShoulderInMeters { get; set; }
}

/// <summary>
/// The update DTO lacks AirportId and RunwayIdentification, so those two values can be given only
/// when a runway is created.
/// </summary>
public class RunwayCreateDto : RunwayUpdateDto
{
    public Guid AirportId { get; set; }
    public string RunwayIdentification { get; set; }
}

public class RunwayDto : FullAuditedEntityDto<Guid>
{
    public Guid AirportId { get; set; }
    public int AirportCode { get; set; }
    public int RunwayCode { get; set; }
    public string RunwayIdentification { get; set; }
    public int WidthInMeters { get; set; }
    public int LengthInMeters { get; set; }
    public string? Strength { get; set; }
    public short MagneticBearing { get; set; }
    public RunwayPavement RunwayPavement { get; set; }
    public double? StabilizedShoulderInMeters { get; set; }
}

public class RunwayWithNavigationPropertiesDto
{
    public RunwayDto Runway { get; set; }
    /// <summary>
    /// The type is nullable, so a runway can come back with its airport left empty.
    /// </summary>
    public AirportDto? Airport { get; set; }
}

public class GetRunwaysInput : PagedAndSortedResultRequestDto
{
    public string? FilterText { get; set; }
    public string? RunwayIdentification { get; set; }
    public RunwayPavement? RunwayPavement { get; set; }
    public Guid? AirportId { get; set; }
}

public interface IRunwaysAppService : IApplicationService
{
    Task<PagedResultDto<RunwayWithNavigationPropertiesDto>> GetListAsync(GetRunwaysInput input);
    Task<RunwayWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<RunwayDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetAirportLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<RunwayDto> CreateAsync(RunwayCreateDto input);
    Task<RunwayDto> UpdateAsync(Guid id, RunwayUpdateDto input);
}
