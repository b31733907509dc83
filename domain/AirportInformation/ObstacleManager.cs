/*
 * Keeps Obstacle rows for each Qfu, either typed in through CreateAsync and UpdateAsync or derived
 * by LinkAsync from an AerodromeObstacle's distance and bearing. LinkAsync turns that position
 * into east and north metres from the Qfu threshold and rotates it onto the Qfu bearing, storing
 * distance past Tora, height and lateral offset. The Unlink methods remove only linked rows, and
 * GetObstaclesAsync returns cache copies of rows created up to a given time.
 */
using IxbeRio.AirportManagement.AirportInformation.Caching;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IObstacleManager
{
    Task<Obstacle> LinkAsync(Guid qfuId, Guid aerodromeObstacleId);

    Task UnlinkAsync(Guid aerodromeObstacleId, Guid[] qfuIds);

    Task UnlinkAsync(Guid[] aerodromeObstacleIds);

    Task<ObstacleCacheItem[]> GetObstaclesAsync(Guid qfuId, DateTime? retrieveTime);
}

public class ObstacleManager : AirportManagementDomainService, IObstacleManager
{
    /// <summary>
    /// Metres per degree of arc on a sphere of radius 6371 km, about 111195; used as is for
    /// latitude and scaled by the cosine of latitude for longitude.
    /// </summary>
    private const double MetresPerDegree = Math.PI * 6371000 / 180;

    public virtual async Task<Obstacle> CreateAsync(Guid qfuId, Guid? aerodromeObstacleId, Guid? obstacleTypeId, double distanceInMetersToEoT,
        double heightInFeetToEoT, double latDistanceInMeters)
    {
        var obstacle = await NewAsync(await Repo<Qfu>().GetAsync(qfuId));
        obstacle.AerodromeObstacleId = aerodromeObstacleId;
        Set(obstacle, obstacleTypeId, distanceInMetersToEoT, heightInFeetToEoT, latDistanceInMeters);
        return await Repo<Obstacle>().InsertAsync(obstacle);
    }

    public virtual async Task<Obstacle> UpdateAsync(Guid id, Guid? obstacleTypeId, double distanceInMetersToEoT, double heightInFeetToEoT,
        double latDistanceInMeters)
    {
        var obstacle = await Repo<Obstacle>().GetAsync(id);
        Set(obstacle, obstacleTypeId, distanceInMetersToEoT, heightInFeetToEoT, latDistanceInMeters);
        return await Repo<Obstacle>().UpdateAsync(obstacle);
    }

    public virtual Task DeleteAsync(Guid id) => Repo<Obstacle>().DeleteAsync(id);

    /// <summary>Creates or refreshes the direction's obstacle standing for the aerodrome obstacle, placed on a flat grid around the reference point.</summary>
    public virtual async Task<Obstacle> LinkAsync(Guid qfuId, Guid aerodromeObstacleId)
    {
        var qfu = await Repo<Qfu>().GetAsync(qfuId);
        var source = await Repo<AerodromeObstacle>().GetAsync(aerodromeObstacleId);
        var airport = await Repo<Airport>().GetAsync(source.AirportId);
        var variation = airport.MagneticVariation ?? 0;
        // Longitude degrees shrink with latitude: at 60° kx is about 111195 × 0.5 = 55597 m. A
        // missing latitude gives cos 0 = 1, but then tx and ty are zero anyway.
        var kx = MetresPerDegree * Math.Cos(Rad(airport.Latitude ?? 0));
        // Threshold position in east (tx) and north (ty) metres from the airport reference point;
        // if any of the four coordinates is missing, the threshold is taken to lie at the
        // reference point.
        var (tx, ty) = airport.Latitude == null || airport.Longitude == null || qfu.ThresholdLatitude == null || qfu.ThresholdLongitude == null
            ? (0d, 0d)
            : ((qfu.ThresholdLongitude.Value - airport.Longitude.Value) * kx, (qfu.ThresholdLatitude.Value - airport.Latitude.Value) * MetresPerDegree);
        // Adding the variation turns magnetic bearings into true ones that match the north-based
        // grid; a missing variation counts as zero.
        var ob = Rad(source.MagneticBearing + variation);
        var dx = source.DistanceInMeters * Math.Sin(ob) - tx;
        var dy = source.DistanceInMeters * Math.Cos(ob) - ty;
        var qb = Rad(qfu.MagneticBearing + variation);

        // Looking up the existing link first keeps one row per Qfu and aerodrome obstacle, and
        // keeps its id and ObstacleCode when linked again.
        var existing = await Repo<Obstacle>().FindAsync(x => x.QfuId == qfuId && x.AerodromeObstacleId == aerodromeObstacleId);
        var obstacle = existing ?? await NewAsync(qfu);
        obstacle.AerodromeObstacleId = aerodromeObstacleId;
        // Projects onto the Qfu axis: along-track distance minus Tora, and cross-track offset
        // positive to the right of travel. Example: bearings both 90, variation 0, threshold at
        // the reference point, obstacle 3000 m away and Tora 2500 give dx 3000, dy 0, distance 500
        // and lateral offset 0.
        Set(obstacle, source.ObstacleTypeId,
            dx * Math.Sin(qb) + dy * Math.Cos(qb) - qfu.ToraInMeters,
            source.ElevationInFeet - qfu.RunwayEndElevationInFeet,
            dx * Math.Cos(qb) - dy * Math.Sin(qb));
        return existing == null ? await Repo<Obstacle>().InsertAsync(obstacle) : await Repo<Obstacle>().UpdateAsync(obstacle);
    }

    public virtual Task UnlinkAsync(Guid aerodromeObstacleId, Guid[] qfuIds)
        => Repo<Obstacle>().DeleteAsync(x => x.AerodromeObstacleId == aerodromeObstacleId && qfuIds.Contains(x.QfuId));

    /// <summary>
    /// Rows with a null AerodromeObstacleId, such as those made by CreateAsync without one, are
    /// never removed here.
    /// </summary>
    public virtual Task UnlinkAsync(Guid[] aerodromeObstacleIds)
        => Repo<Obstacle>().DeleteAsync(x => x.AerodromeObstacleId != null && aerodromeObstacleIds.Contains(x.AerodromeObstacleId.Value));

    public virtual async Task<ObstacleCacheItem[]> GetObstaclesAsync(Guid qfuId, DateTime? retrieveTime)
    {
        var time = At(retrieveTime);
        return (await Repo<Obstacle>().GetListAsync(x => x.QfuId == qfuId && x.CreationTime <= time)).Select(Copy<ObstacleCacheItem>).ToArray();
    }

    /// <summary>
    /// A new Obstacle takes the Qfu's id, QfuCode, runway and airport ids, and its ObstacleCode
    /// from NextCodeAsync; it is not saved here.
    /// </summary>
    private async Task<Obstacle> NewAsync(Qfu qfu) => new(GuidGenerator.Create())
    {
        QfuId = qfu.Id,
        QfuCode = qfu.QfuCode,
        RunwayId = qfu.RunwayId,
        AirportId = qfu.AirportId,
        ObstacleCode = await NextCodeAsync<Obstacle>(x => x.ObstacleCode)
    };

    private static void Set(Obstacle o, Guid? obstacleTypeId, double distanceInMetersToEoT, double heightInFeetToEoT, double latDistanceInMeters)
    {
        o.ObstacleTypeId = obstacleTypeId;
        o.DistanceInMetersToEoT = distanceInMetersToEoT;
        o.HeightInFeetToEoT = heightInFeetToEoT;
        o.LatDistanceInMeters = latDistanceInMeters;
    }

    private static double Rad(double degrees) => degrees * Math.PI / 180;
}
