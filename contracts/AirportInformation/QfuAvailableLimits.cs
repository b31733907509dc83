/*
 * Contracts for per-QFU availability limits. Each limit is tied to one QFU, an optional airport, a
 * runway stage and, optionally, a set of aircraft types. The update and read DTOs carry a
 * concurrency stamp, so a client edits by sending back the stamp it last read.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class QfuAvailableLimitCreateDto
{
    /// <summary>
    /// Aircraft type ids travel as a flat list next to SpecifyAircraftTypes. The read DTO carries
    /// no ids; the navigation DTO returns full AircraftTypeDto entries instead.
    /// </summary>
    public List<Guid> AircraftTypeIds { get; set; } = new();
    public Guid? AirportId { get; set; }
    public Guid QfuId { get; set; }
    public RunwayAvailableStage RunwayAvailableStage { get; set; }
    public bool IsEnabled { get; set; }
    public bool SpecifyAircraftTypes { get; set; }
}

/// <summary>
/// Has no QfuId or AirportId, so an update cannot move a limit to another QFU or airport.
/// </summary>
public class QfuAvailableLimitUpdateDto : IHasConcurrencyStamp
{
    public List<Guid> AircraftTypeIds { get; set; } = new();
    public RunwayAvailableStage RunwayAvailableStage { get; set; }
    public bool IsEnabled { get; set; }
    public bool SpecifyAircraftTypes { get; set; }
    /// <summary>
    /// Through IHasConcurrencyStamp, the ABP concurrency check compares this value with the stored
    /// stamp.
    /// </summary>
    public string ConcurrencyStamp { get; set; }
}

public class QfuAvailableLimitDto : FullAuditedEntityDto<Guid>, IHasConcurrencyStamp
{
    public Guid? AirportId { get; set; }
    public Guid QfuId { get; set; }
    public RunwayAvailableStage RunwayAvailableStage { get; set; }
    public bool IsEnabled { get; set; }
    public bool SpecifyAircraftTypes { get; set; }
    public string ConcurrencyStamp { get; set; }
}

public class QfuAvailableLimitWithNavigationPropertiesDto
{
    public QfuAvailableLimitDto QfuAvailableLimit { get; set; }
    public AirportDto? Airport { get; set; }
    public QfuDto? Qfu { get; set; }
    public List<AircraftTypeDto> AircraftTypes { get; set; }
}

public class GetQfuAvailableLimitsInput : PagedAndSortedResultRequestDto
{
    public string? FilterText { get; set; }
    public RunwayAvailableStage? RunwayAvailableStage { get; set; }
    public bool? IsEnabled { get; set; }
    public bool? SpecifyAircraftTypes { get; set; }
    public Guid? AirportId { get; set; }
    public Guid? QfuId { get; set; }
    /// <summary>
    /// A single aircraft type id filters the limits, while each limit itself holds a list of them.
    /// </summary>
    public Guid? AircraftTypeId { get; set; }
}

public interface IQfuAvailableLimitsAppService : IApplicationService
{
    Task<PagedResultDto<QfuAvailableLimitWithNavigationPropertiesDto>> GetListAsync(GetQfuAvailableLimitsInput input);
    Task<QfuAvailableLimitWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<QfuAvailableLimitDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid?>>> GetAirportLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetQfuLookupAsync(LookupRequestWithAirportIdDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetAircraftTypeLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<QfuAvailableLimitDto> CreateAsync(QfuAvailableLimitCreateDto input);
    Task<QfuAvailableLimitDto> UpdateAsync(Guid id, QfuAvailableLimitUpdateDto input);
}
