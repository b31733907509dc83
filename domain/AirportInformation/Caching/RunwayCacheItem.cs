/*
 * Serializable copy of a runway's identification, width and length in whole metres, strength text,
 * bearing, pavement and shoulder width, linked to its airport by AirportId rather than by nesting.
 */
namespace IxbeRio.AirportManagement.AirportInformation.Caching;

[Serializable]
public class RunwayCacheItem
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
