/*
 * Serializable copy of a Qfu's bearing, type, declared distances in whole metres, elevations,
 * slope, threshold position, entry angle and surfaces, tied to its runway by RunwayId and
 * RunwayIdentifier. Unlike the Qfu entity it carries no tenant, airport id or numeric codes.
 */
namespace IxbeRio.AirportManagement.AirportInformation.Caching;

[Serializable]
public class QfuCacheItem
{
    public Guid Id { get; set; }

    public Guid RunwayId { get; set; }

    public string RunwayIdentifier { get; set; }

    public short MagneticBearing { get; set; }

    public string? Ident { get; set; }

    public QfuType QfuType { get; set; }

    public int ToraInMeters { get; set; }

    public int AsdaInMeters { get; set; }

    public int TodaInMeters { get; set; }

    public int LdaInMeters { get; set; }

    /// <summary>
    /// Nullable, unlike the four declared distances above it, so a Qfu may have no takeoff shift at
    /// all.
    /// </summary>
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
