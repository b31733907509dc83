/*
 * Row shape for an obstacle in the MS Access file, tied to a QFU through QfuCode. Elevation and
 * distances are in meters, while ObstacleDto states height in feet.
 */
namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepObstaclesMsAccessDto
{
    public int ObstacleCode { get; set; }

    public int? QfuCode { get; set; }

    public int? ObstacleNatureCode { get; set; }

    public double ElevationInMetersOfBoT { get; set; }

    public double DistanceInMetersToBoT { get; set; }

    public double LatDistanceInMeters { get; set; }

    public string? Comments { get; set; }

    public int? Crc { get; set; }

    public int CreationDate { get; set; }

    public int UpdateDate { get; set; }

    public int LastUpdate { get; set; }

    public int UpdateTime { get; set; }
}
