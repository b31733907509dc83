/*
 * Row shape for a runway, owned by an airport through AirportCode. Width and length are nullable
 * here but plain integers on RunwayQfusDto, so missing values cannot map across unchanged.
 */
namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepRunwayMsAccessDto
{
    public int RunwayCode { get; set; }

    public int AirportCode { get; set; }

    public string? Strength { get; set; }

    public double? StabilizedShoulderInMeters { get; set; }

    public int? WidthInMeters { get; set; }

    public int? MaxLengthInMeters { get; set; }

    public int? MagneticHeading { get; set; }

    public int? MagneticHeadingDate { get; set; }

    public string? Comments { get; set; }

    public int? Crc { get; set; }

    public int CreationDate { get; set; }

    public int UpdateDate { get; set; }

    public int LastUpdate { get; set; }

    public int UpdateTime { get; set; }
}
