/*
 * Read-only shapes handed to integrating systems: an airport, its runways, the QFUs of each runway
 * with declared distances and surfaces, per-manufacturer QFU settings layered on top, and the
 * obstacles attached to a QFU. The Airbus and Bombardier DTOs inherit every QfuDataDto field and
 * add their own, so one object holds both the QFU and its manufacturer settings.
 * GetAvailableQfusInput is the request for the filtered QFU queries.
 */
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.AirportInformation;

namespace IxbeRio.AirportManagement.Integration.Dtos;

/// <summary>
/// Selects by aircraft type, given either as an id or as a name in one string, plus an optional
/// point in time.
/// </summary>
public class GetAvailableQfusInput
{
    public string AircraftTypeIdOrName { get; set; }
    public DateTime? RetrieveTime { get; set; }
}

public class AirportDataDto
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

/// <summary>
/// Holds the same measurements as RunwayUpdateDto, plus the runway's own Id and its parent
/// AirportId.
/// </summary>
public class RunwayDataDto
{
    public Guid Id { get; set; }
    public Guid AirportId { get; set; }
    public string RunwayIdentification { get; set; }
    public int WidthInMeters { get; set; }
    public int LengthInMeters { get; set; }
    public string? Strength { get; set; }
    public short MagneticBearing { get; set; }
    public RunwayPavement RunwayPavement { get; set; }
    public double? StabilizedShoulderInMeters { get; set; }
}

/// <summary>
/// RunwayId and RunwayIdentifier both point to the parent runway, one by key and one by its label.
/// </summary>
public class QfuDataDto
{
    public Guid Id { get; set; }
    public Guid RunwayId { get; set; }
    public string RunwayIdentifier { get; set; }
    public short MagneticBearing { get; set; }
    public string? Ident { get; set; }
    public QfuType QfuType { get; set; }
    /// <summary>
    /// The four declared distances are whole meters and never null; TakeoffShiftInMeters is the
    /// only nullable distance.
    /// </summary>
    public int ToraInMeters { get; set; }
    public int AsdaInMeters { get; set; }
    public int TodaInMeters { get; set; }
    public int LdaInMeters { get; set; }
    public int? TakeoffShiftInMeters { get; set; }
    public double RunwayEndElevationInFeet { get; set; }
    public double ThresholdElevationInFeet { get; set; }
    public double SlopeInPercent { get; set; }
    public double? ThresholdLatitude { get; set; }
    public double? ThresholdLongitude { get; set; }
    public EntryAngle? EntryAngle { get; set; }
    public RunwaySurface? TakeoffRunwaySurface { get; set; }
    public RunwaySurface? StopwayRunwaySurface { get; set; }
    public RunwaySurface? LandingRunwaySurface { get; set; }
}

/// <summary>
/// Id comes from QfuDataDto, and QfuId is carried separately as well. This matches
/// AirbusQfuCacheItem, which has both an Id of its own and the QfuId it belongs to.
/// </summary>
public class AirbusQfuDataDto : QfuDataDto
{
    public Guid QfuId { get; set; }
    /// <summary>
    /// Each V2 limit is a type plus a value, so V2MinValue is read as a speed or as a speed ratio
    /// depending on V2MinType.
    /// </summary>
    public V2Type? V2MinType { get; set; }
    public double? V2MinValue { get; set; }
    public V2Type? V2MaxType { get; set; }
    public double? V2MaxValue { get; set; }
    public double? MinEoAccHeightInFeet { get; set; }
    public double? TransitionAltitudeInFeet { get; set; }
    public bool EnableAecgComputation { get; set; }
    public double? ThrustReductionHeightInFeet { get; set; }
    public double? AccHeightInFeet { get; set; }
    public double? InitialClimbSpeedInKt { get; set; }
    public double? SpeedLimitAltitudeInFeet { get; set; }
    public double? FinalClimbSpeedInKt { get; set; }
    public double? IlsGlideSlopeInDegrees { get; set; }
    public GoAroundMethod? GoAroundMethod { get; set; }
    public double? GaGradientInPercent { get; set; }
    public double? DeltaHeightInFeet { get; set; }
    public double? TargetAltitudeInFeet { get; set; }
    public double? DecisionAltitudeInFeet { get; set; }
    public double? MinGaAccHeightInFeet { get; set; }
    public bool GaSpeedOptimizationFlag { get; set; }
    public double? MaxGaKvSpeedRatio { get; set; }
    public double? MaxGaDistanceInMeters { get; set; }
}

/// <summary>
/// Also carries QfuId next to the inherited Id.
/// </summary>
public class BombardierQfuDataDto : QfuDataDto
{
    public Guid QfuId { get; set; }
    public bool FixedGrossLevelOffHeightFlag { get; set; }
    public double? GrossLevelOffHeightInFeet { get; set; }
    public double? ApproachClimbGrossGradientInPercent { get; set; }
    public double? LandingClimbGrossGradientInPercent { get; set; }
}

public class ObstacleDataDto
{
    public Guid Id { get; set; }
    /// <summary>
    /// An obstacle hangs off one QFU; AerodromeObstacleId and ObstacleTypeId are optional links.
    /// </summary>
    public Guid QfuId { get; set; }
    public Guid? AerodromeObstacleId { get; set; }
    public Guid? ObstacleTypeId { get; set; }
    public double DistanceInMetersToEoT { get; set; }
    public double HeightInFeetToEoT { get; set; }
    public double LatDistanceInMeters { get; set; }
}
