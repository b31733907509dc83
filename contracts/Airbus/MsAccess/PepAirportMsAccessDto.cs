/*
 * Row shape for an airport record in the MS Access file, keyed by an integer AirportCode.
 * Coordinates and magnetic variation are nullable integers, and elevation is in meters. AirportDto
 * uses doubles and feet, so mapping between the two must convert both.
 */
namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepAirportMsAccessDto
{
    public int AirportCode { get; set; }

    public string IcaoIdentifier { get; set; }

    public string? IataCode { get; set; }

    public string Name { get; set; }

    public string? CityCode { get; set; }

    public double? ElevationInMeters { get; set; }

    public int? Latitude { get; set; }

    public int? Longitude { get; set; }

    public int? MagneticVariation { get; set; }

    public string? Comments { get; set; }

    public int? Crc { get; set; }

    public int CreationDate { get; set; }

    public int UpdateDate { get; set; }

    public int LastUpdate { get; set; }

    public int UpdateTime { get; set; }
}
