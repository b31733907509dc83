/*
 * Contracts for obstacles recorded per airport. The update DTO carries the editable fields, the
 * create DTO adds the owning AirportId, and the read DTO adds audit data. The service pairs paged
 * filtering and CRUD with lookups for obstacle types, airports and QFUs.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class AerodromeObstacleUpdateDto
{
    public Guid? ObstacleTypeId { get; set; }
    public int SerialNumber { get; set; }
    public double MagneticBearing { get; set; }
    public double DistanceInMeters { get; set; }
    public double ElevationInFeet { get; set; }
    public bool Lighted { get; set; }
}

/// <summary>
/// AirportId exists only on the create DTO, so an obstacle's airport is set once and no update
/// request can move it.
/// </summary>
public class AerodromeObstacleCreateDto : AerodromeObstacleUpdateDto
{
    public Guid AirportId { get; set; }
}

public class AerodromeObstacleDto : FullAuditedEntityDto<Guid>
{
    public Guid? ObstacleTypeId { get; set; }
    public Guid AirportId { get; set; }
    public int SerialNumber { get; set; }
    public double MagneticBearing { get; set; }
    public double DistanceInMeters { get; set; }
    public double ElevationInFeet { get; set; }
    public bool Lighted { get; set; }
}

/// <summary>
/// Read model bundling the obstacle with its type and its airport, either of which may be null.
/// </summary>
public class AerodromeObstacleWithNavigationPropertiesDto
{
    public AerodromeObstacleDto AerodromeObstacle { get; set; }
    public ObstacleTypeDto? ObstacleType { get; set; }
    public AirportDto? Airport { get; set; }
}

public class GetAerodromeObstaclesInput : PagedAndSortedResultRequestDto
{
    public string? FilterText { get; set; }
    public bool? Lighted { get; set; }
    public Guid? ObstacleTypeId { get; set; }
    public Guid? AirportId { get; set; }
}

public interface IAerodromeObstaclesAppService : IApplicationService
{
    Task<PagedResultDto<AerodromeObstacleWithNavigationPropertiesDto>> GetListAsync(GetAerodromeObstaclesInput input);
    Task<AerodromeObstacleWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<AerodromeObstacleDto> GetAsync(Guid id);
    /// <summary>
    /// Obstacle-type keys are nullable Guids, matching the optional ObstacleTypeId, while airport
    /// keys are not.
    /// </summary>
    Task<PagedResultDto<LookupDto<Guid?>>> GetObstacleTypeLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetAirportLookupAsync(LookupRequestDto input);
    /// <summary>
    /// The QFU lookup is narrowed by an airport id.
    /// </summary>
    Task<PagedResultDto<LookupDto<Guid>>> GetQfuLookupAsync(LookupRequestWithAirportIdDto input);
    Task DeleteAsync(Guid id);
    Task<AerodromeObstacleDto> CreateAsync(AerodromeObstacleCreateDto input);
    Task<AerodromeObstacleDto> UpdateAsync(Guid id, AerodromeObstacleUpdateDto input);
}
