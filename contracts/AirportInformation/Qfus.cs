/*
 * Contracts for QFUs, each belonging to a runway. The update input holds the distances,
 * elevations, slope, threshold position and surfaces, and the create input adds the runway link
 * and identity fields. The read DTO adds runway, airport and numeric codes, and the service offers
 * paged filtering, CRUD, and runway and airport lookups.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class QfuUpdateDto
{
    public short MagneticBearing { get; set; }
    /// <summary>
    /// Declared distances are integer meters and elevations are in feet, while the MS Access QFU
    /// row stores threshold elevation in meters.
    /// </summary>
    public int ToraInMeters { get; set; }
    public int AsdaInMeters { get; set; }
    public int TodaInMeters { get; set; }
    public int LdaInMeters { get; set; }
    public double RunwayEndElevationInFeet { get; set; }
    public double ThresholdElevationInFeet { get; set; }
    public double SlopeInPercent { get; set; }
    public double? ThresholdLatitude { get; set; }
    public double? ThresholdLongitude { get; set; }
    public int? TakeoffShiftInMeters { get; set; }
    public EntryAngle? EntryAngle { get; set; }
    public RunwaySurface? TakeoffRunwaySurface { get; set; }
    public RunwaySurface? StopwayRunwaySurface { get; set; }
    public RunwaySurface? LandingRunwaySurface { get; set; }
}

/// <summary>
/// RunwayId, RunwayIdentifier, Ident and QfuType are set only at creation, since the update input
/// lacks them.
/// </summary>
public class QfuCreateDto : QfuUpdateDto
{
    public Guid RunwayId { get; set; }
    public string RunwayIdentifier { get; set; }
    public string? Ident { get; set; }
    /// <summary>
    /// QfuType is required here, but it is nullable on QfuModelDto and on the list filter.
    /// </summary>
    public QfuType QfuType { get; set; }
}

public class QfuDto : FullAuditedEntityDto<Guid>
{
    public Guid RunwayId { get; set; }
    public Guid? AirportId { get; set; }
    /// <summary>
    /// RunwayCode and QfuCode are integer codes that no input DTO supplies.
    /// </summary>
    public int RunwayCode { get; set; }
    public int QfuCode { get; set; }
    public string RunwayIdentifier { get; set; }
    public short MagneticBearing { get; set; }
    public string? Ident { get; set; }
    public QfuType QfuType { get; set; }
    public int ToraInMeters { get; set; }
    public int AsdaInMeters { get; set; }
    public int TodaInMeters { get; set; }
    public int LdaInMeters { get; set; }
    public double RunwayEndElevationInFeet { get; set; }
    public double ThresholdElevationInFeet { get; set; }
    public double SlopeInPercent { get; set; }
    public double? ThresholdLatitude { get; set; }
    public double? ThresholdLongitude { get; set; }
    public int? TakeoffShiftInMeters { get; set; }
    public EntryAngle? EntryAngle { get; set; }
    public RunwaySurface? TakeoffRunwaySurface { get; set; }
    public RunwaySurface? StopwayRunwaySurface { get; set; }
    public RunwaySurface? LandingRunwaySurface { get; set; }
}

public class QfuWithNavigationPropertiesDto
{
    public QfuDto Qfu { get; set; }
    public RunwayDto? Runway { get; set; }
    public AirportDto? Airport { get; set; }
}

public class GetQfusInput : PagedAndSortedResultRequestDto
{
    public string? FilterText { get; set; }
    public string? RunwayIdentifier { get; set; }
    public string? Ident { get; set; }
    public QfuType? QfuType { get; set; }
    public EntryAngle? EntryAngle { get; set; }
    public Guid? RunwayId { get; set; }
    public Guid? AirportId { get; set; }
}

public interface IQfusAppService : IApplicationService
{
    Task<PagedResultDto<QfuWithNavigationPropertiesDto>> GetListAsync(GetQfusInput input);
    Task<QfuWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<QfuDto> GetAsync(Guid id);
    /// <summary>
    /// Unlike the obstacle service's runway lookup, this one is not narrowed by airport. Airport
    /// lookup keys are nullable Guids.
    /// </summary>
    Task<PagedResultDto<LookupDto<Guid>>> GetRunwayLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid?>>> GetAirportLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<QfuDto> CreateAsync(QfuCreateDto input);
    /// <summary>
    /// Update takes the id separately because QfuUpdateDto has no Id.
    /// </summary>
    Task<QfuDto> UpdateAsync(Guid id, QfuUpdateDto input);
}
