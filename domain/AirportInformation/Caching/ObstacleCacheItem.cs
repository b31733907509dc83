/*
 * Serializable copy of an Obstacle's link ids and measured values, produced per Qfu by
 * ObstacleManager.GetObstaclesAsync; it leaves out the tenant, runway, airport and numeric codes.
 */
namespace IxbeRio.AirportManagement.AirportInformation.Caching;

[Serializable]
public class ObstacleCacheItem
{
    public Guid Id { get; set; }

    public Guid QfuId { get; set; }

    public Guid? AerodromeObstacleId { get; set; }

    public Guid? ObstacleTypeId { get; set; }

    public double DistanceInMetersToEoT { get; set; }

    public double HeightInFeetToEoT { get; set; }

    public double LatDistanceInMeters { get; set; }
}
