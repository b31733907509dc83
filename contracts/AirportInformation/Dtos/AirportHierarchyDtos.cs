/*
 * Tree-shaped DTOs for reading and saving an airport with its runways, each runway's QFUs, their
 * manufacturer-specific settings, and the airport's aerodrome obstacles. AirportRunwaysSaveDto is
 * the input and AirportWithNavigationPropertiesDto the output, and both use the same runway and
 * obstacle list types. Obstacles refer to QFUs by Guid rather than nesting under them.
 */
using IxbeRio.AdministrativeDivision.Globalization;
using IxbeRio.AdministrativeDivision.Lookup;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.Airspace;

namespace IxbeRio.AirportManagement.AirportInformation.Dtos;

public class AirportWithNavigationPropertiesDto
{
    public AirportDto Airport { get; set; }
    public FlightInformationRegionDto? FlightInformationRegion { get; set; }
    /// <summary>
    /// Collections start as empty lists, so a freshly built DTO never exposes null here unless a
    /// caller assigns it.
    /// </summary>
    public List<RunwayQfusDto> Runways { get; set; } = new();
    public List<AerodromeObstacleModelDto> AerodromeObstacles { get; set; } = new();
    public CountryCommonDto? Country { get; set; }
    public ProvinceCommonDto? Province { get; set; }
    public CityCommonDto? City { get; set; }
    public DistrictCommonDto? District { get; set; }
    public TimezoneCommonDto? Timezone { get; set; }
}

/// <summary>
/// Extends AirportUpdateDto with Id, IcaoIdentifier and IataCode, which the plain update input
/// leaves out. Id is nullable, so the same shape can describe an airport that has no Id yet.
/// </summary>
public class AirportRunwaysSaveDto : AirportUpdateDto
{
    public Guid? Id { get; set; }
    public string IcaoIdentifier { get; set; }
    public string? IataCode { get; set; }
    public List<RunwayQfusDto> Runways { get; set; } = new();
    public List<AerodromeObstacleModelDto> AerodromeObstacles { get; set; } = new();
}

/// <summary>
/// Width and length are non-nullable ints and the bearing is a short, unlike the nullable fields of
/// the MS Access runway row.
/// </summary>
public class RunwayQfusDto
{
    public Guid? Id { get; set; }
    public string RunwayIdentification { get; set; }
    public int WidthInMeters { get; set; }
    public int LengthInMeters { get; set; }
    public string? Strength { get; set; }
    public short MagneticBearing { get; set; }
    public RunwayPavement RunwayPavement { get; set; }
    public double? StabilizedShoulderInMeters { get; set; }
    public List<ManufacturerQfuNavigationPropertiesDto> QfuNavigations { get; set; } = new();
}

/// <summary>
/// Pairs a QFU's common data with optional Airbus and Bombardier settings; either or both may be
/// null.
/// </summary>
public class ManufacturerQfuNavigationPropertiesDto
{
    public QfuModelDto Qfu { get; set; }
    public AirbusQfuModelDto? AirbusQfu { get; set; }
    public BombardierQfuModelDto? BombardierQfu { get; set; }
}

/// <summary>
/// Unlike on QfuCreateDto, QfuType is nullable here.
/// </summary>
public class QfuModelDto
{
    public Guid? Id { get; set; }
    public string RunwayIdentifier { get; set; }
    public short MagneticBearing { get; set; }
    public string? Ident { get; set; }
    public QfuType? QfuType { get; set; }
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
/// Heights and altitudes are in feet, while the MS Access QFU row keeps them in meters.
/// MaxGaDistanceInMeters stays in meters.
/// </summary>
public class AirbusQfuModelDto
{
    public Guid? Id { get; set; }
    public V2Type? V2MinType { get; set; }
    public V2Type? V2MaxType { get; set; }
    public bool EnableAecgComputation { get; set; }
    public GoAroundMethod? GoAroundMethod { get; set; }
    public bool GaSpeedOptimizationFlag { get; set; }
    public double? V2MinValue { get; set; }
    public double? V2MaxValue { get; set; }
    public double? MinEoAccHeightInFeet { get; set; }
    public double? TransitionAltitudeInFeet { get; set; }
    public double? ThrustReductionHeightInFeet { get; set; }
    public double? AccHeightInFeet { get; set; }
    public double? InitialClimbSpeedInKt { get; set; }
    public double? SpeedLimitAltitudeInFeet { get; set; }
    public double? FinalClimbSpeedInKt { get; set; }
    public double? IlsGlideSlopeInDegrees { get; set; }
    public double? GaGradientInPercent { get; set; }
    public double? DeltaHeightInFeet { get; set; }
    public double? TargetAltitudeInFeet { get; set; }
    public double? DecisionAltitudeInFeet { get; set; }
    public double? MinGaAccHeightInFeet { get; set; }
    public double? MaxGaKvSpeedRatio { get; set; }
    public double? MaxGaDistanceInMeters { get; set; }
}

public class BombardierQfuModelDto
{
    public Guid? Id { get; set; }
    public bool FixedGrossLevelOffHeightFlag { get; set; }
    public double? GrossLevelOffHeightInFeet { get; set; }
    public double? ApproachClimbGrossGradientInPercent { get; set; }
    public double? LandingClimbGrossGradientInPercent { get; set; }
}

/// <summary>
/// LinkedQfuIds holds non-nullable Guids, so it can only name QFUs that already have an Id, even
/// though QfuModelDto.Id is nullable.
/// </summary>
public class AerodromeObstacleModelDto
{
    public Guid? Id { get; set; }
    public Guid? ObstacleTypeId { get; set; }
    public int SerialNumber { get; set; }
    public double MagneticBearing { get; set; }
    public double DistanceInMeters { get; set; }
    public double ElevationInFeet { get; set; }
    public bool Lighted { get; set; }
    public List<Guid> LinkedQfuIds { get; set; } = new();
}
