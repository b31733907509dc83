/*
 * Contracts for obstacles attached to a single QFU, with a read DTO that also carries the runway,
 * the airport, codes and an optional link to an aerodrome obstacle. The service offers paged
 * filtering, CRUD, and lookups that narrow from airport to runway to QFU.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class ObstacleUpdateDto
{
    public Guid? ObstacleTypeId { get; set; }
    /// <summary>
    /// Distances are in meters and the height is in feet, whereas the MS Access obstacle row keeps
    /// elevation in meters.
    /// </summary>
    public double DistanceInMetersToEoT { get; set; }
    public double HeightInFeetToEoT { get; set; }
    public double LatDistanceInMeters { get; set; }
}

/// <summary>
/// QfuId and the optional AerodromeObstacleId are set only at creation; the update input has
/// neither.
/// </summary>
public class ObstacleCreateDto : ObstacleUpdateDto
{
    public Guid QfuId { get; set; }
    public Guid? AerodromeObstacleId { get; set; }
}

/// <summary>
/// RunwayId, AirportId, ObstacleCode and QfuCode appear only on this read DTO; none of the inputs
/// supplies them.
/// </summary>
public class ObstacleDto : FullAuditedEntityDto<Guid>
{
    public Guid QfuId { get; set; }
    public Guid RunwayId { get; set; }
    public Guid? AirportId { get; set; }
    public Guid? AerodromeObstacleId { get; set; }
    public Guid? ObstacleTypeId { get; set; }
    public int ObstacleCode { get; set; }
    public int QfuCode { get; set; }
    public double DistanceInMetersToEoT { get; set; }
    public double HeightInFeetToEoT { get; set; }
    public double LatDistanceInMeters { get; set; }
}

public class ObstacleWithNavigationPropertiesDto
{
    public ObstacleDto Obstacle { get; set; }
    public QfuDto? Qfu { get; set; }
    public RunwayDto? Runway { get; set; }
    public AirportDto? Airport { get; set; }
    public AerodromeObstacleDto? AerodromeObstacle { get; set; }
    public ObstacleTypeDto? ObstacleType { get; set; }
}

public class GetObstaclesInput : PagedAndSortedResultRequestDto
{
    public string? FilterText { get; set; }
    public Guid? QfuId { get; set; }
    public Guid? RunwayId { get; set; }
    public Guid? AirportId { get; set; }
    public Guid? AerodromeObstacleId { get; set; }
    public Guid? ObstacleTypeId { get; set; }
}

public interface IObstaclesAppService : IApplicationService
{
    Task<PagedResultDto<ObstacleWithNavigationPropertiesDto>> GetListAsync(GetObstaclesInput input);
    Task<ObstacleWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<ObstacleDto> GetAsync(Guid id);
    /// <summary>
    /// The lookups cascade: runways by airport and QFUs by runway. Aerodrome obstacles are narrowed
    /// by airport too.
    /// </summary>
    Task<PagedResultDto<LookupDto<Guid>>> GetQfuLookupAsync(LookupRequestWithRunwayIdDto input);
    Task<PagedResultDto<LookupDto<Guid?>>> GetRunwayLookupAsync(LookupRequestWithAirportIdDto input);
    Task<PagedResultDto<LookupDto<Guid?>>> GetAirportLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid?>>> GetAerodromeObstacleLookupAsync(LookupRequestWithAirportIdDto input);
    Task<PagedResultDto<LookupDto<Guid?>>> GetObstacleTypeLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<ObstacleDto> CreateAsync(ObstacleCreateDto input);
    Task<ObstacleDto> UpdateAsync(Guid id, ObstacleUpdateDto input);
}
