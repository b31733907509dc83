/*
 * Creates and updates aerodrome obstacles through a shared Set method, so both paths assign the
 * same fields in the same way.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class AerodromeObstacleManager : AirportManagementDomainService
{
    public virtual async Task<AerodromeObstacle> CreateAsync(Guid? obstacleTypeId, Guid airportId, int serialNumber, double magneticBearing,
        double distanceInMeters, double elevationInFeet, bool lighted)
    {
        // AirportId is set only here; UpdateAsync has no airport parameter, so an obstacle stays
        // with the airport it was created for.
        var obstacle = new AerodromeObstacle(GuidGenerator.Create()) { AirportId = airportId };
        Set(obstacle, obstacleTypeId, serialNumber, magneticBearing, distanceInMeters, elevationInFeet, lighted);
        return await Repo<AerodromeObstacle>().InsertAsync(obstacle);
    }

    public virtual async Task<AerodromeObstacle> UpdateAsync(Guid id, Guid? obstacleTypeId, int serialNumber, double magneticBearing,
        double distanceInMeters, double elevationInFeet, bool lighted)
    {
        // Fails with the repository's not-found error for an unknown id, before any field is
        // changed.
        var obstacle = await Repo<AerodromeObstacle>().GetAsync(id);
        Set(obstacle, obstacleTypeId, serialNumber, magneticBearing, distanceInMeters, elevationInFeet, lighted);
        return await Repo<AerodromeObstacle>().UpdateAsync(obstacle);
    }

    /// <summary>
    /// All six values are overwritten, so passing a null obstacleTypeId clears an existing type.
    /// </summary>
    private static void Set(AerodromeObstacle o, Guid? obstacleTypeId, int serialNumber, double magneticBearing, double distanceInMeters,
        double elevationInFeet, bool lighted)
    {
        o.ObstacleTypeId = obstacleTypeId;
        o.SerialNumber = serialNumber;
        o.MagneticBearing = magneticBearing;
        o.DistanceInMeters = distanceInMeters;
        o.ElevationInFeet = elevationInFeet;
        o.Lighted = lighted;
    }
}
