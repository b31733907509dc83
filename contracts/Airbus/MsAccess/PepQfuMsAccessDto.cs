/*
 * Row shape for a QFU in the MS Access file. It combines runway-end geometry, surface and pavement
 * data with the climb and go-around settings that AirbusQfuModelDto holds separately. Heights and
 * altitudes are in meters here, whereas the matching DTO fields are in feet.
 */
using IxbeRio.AirportManagement.AirportInformation;

namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepQfuMsAccessDto
{
    public int QfuCode { get; set; }

    public string? Ident { get; set; }

    public string? PepQfuMsAccessDtoType { get; }

    public int? ToraInMeters { get; set; }

    public int? TodaInMeters { get; set; }

    public int? AsdaInMeters { get; set; }

    public int? LdaInMeters { get; set; }

    public int? TakeoffShiftInMeters { get; set; }

    /// <summary>
    /// Holds an entry-angle code. PepEntryAngleMsAccessDto.EntryAngleMap turns 0, 90 or 180 into
    /// the EntryAngle enum, and a code outside those keys has no entry.
    /// </summary>
    public int? EntryAngle { get; set; }

    public double Slope { get; set; }

    /// <summary>
    /// Integers here, while QfuModelDto holds threshold coordinates as nullable doubles.
    /// </summary>
    public int? ThresholdLatitude { get; set; }

    public int? ThresholdLongitude { get; set; }

    public double? ThresholdElevationInMeters { get; set; }

    /// <summary>
    /// The three surfaces are non-nullable here but nullable on QfuModelDto, so a null model value
    /// cannot be carried over as is.
    /// </summary>
    public RunwaySurface TakeoffGroovedPfcSurface { get; set; }

    public RunwaySurface StopwayGroovedPfcSurface { get; set; }

    public RunwaySurface LandingGroovedPfcSurface { get; set; }

    public RunwayPavement RunwayPavement { get; set; }

    public string? RunwayPavementCbr { get; set; }

    public GoAroundMethod? GoAroundMethod { get; set; }

    public double? GaGradient { get; set; }

    public double? IlsGlideSlope { get; set; }

    public double? IncrementGaHeightInMeters { get; set; }

    public double? TargetAltitudeInMeters { get; set; }

    public double? DecisionAltitudeInMeters { get; set; }

    public double? ThrustReductionHeightInMeters { get; set; }

    public double? AccelerationHeightInMeters { get; set; }

    public bool ClimbSpeedLimitStatus { get; set; }

    public double? InitialClimbSpeedInKt { get; set; }

    public double? SpeedLimitAltitudeInMeters { get; set; }

    public double? FinalClimbSpeedInKt { get; set; }

    public double? MinGaEoAccHeightInMeters { get; set; }

    public bool GaSpeedOptimizationFlag { get; set; }

    public double? MaxGaKvs { get; set; }

    public double? MaxAccDistanceInMeters { get; set; }

    public double? TransitionAltitudeInMeters { get; set; }

    public bool IsFlightLevelConversion { get; set; }

    public double? MinEoAccHeightInMeters { get; set; }

    /// <summary>
    /// Each V2 bound comes as a type plus a value, matching V2MinType/V2MinValue and
    /// V2MaxType/V2MaxValue on AirbusQfuModelDto.
    /// </summary>
    public V2Type? V2MinType { get; set; }

    public double? V2MinValue { get; set; }

    public V2Type? V2MaxType { get; set; }

    public double? V2MaxValue { get; set; }

    public double? MinKvs { get; set; }

    public double? MaxKvs { get; set; }

    /// <summary>
    /// Integer applicability code; the only fixed applicability row has code 1.
    /// </summary>
    public int Applicability { get; set; }

    public string? EntryOf { get; set; }

    public string? EntryComments { get; set; }

    public int? EntryLastUpdate { get; set; }

    public string? Comments { get; set; }

    public string? ToComments { get; set; }

    public string? LdComments { get; set; }

    public int? Crc { get; set; }

    public int CreationDate { get; set; }

    public int UpdateDate { get; set; }

    public int LastUpdate { get; set; }

    public int UpdateTime { get; set; }
}
