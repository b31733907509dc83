/*
 * Creates, updates, prunes and reads the runways of an airport. Creation copies the airport's
 * AirportCode and takes the next RunwayCode. Create and update share Set, so both write the same
 * physical fields. Reads start from either an ICAO identifier, resolved through AirportManager, or
 * an airport id. Either way they return only runways created at or before the retrieval time,
 * copied into RunwayCacheItem.
 */
using IxbeRio.AirportManagement.AirportInformation.Caching;
using Volo.Abp;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IRunwayManager
{
    Task<Runway> CreateAsync(Guid airportId, string runwayIdentification, int widthInMeters, int lengthInMeters, string? strength,
        short magneticBearing, RunwayPavement runwayPavement, double? stabilizedShoulderInMeters);

    Task<Runway> UpdateAsync(Guid id, int widthInMeters, int lengthInMeters, string? strength, short magneticBearing,
        RunwayPavement runwayPavement, double? stabilizedShoulderInMeters);

    Task DeleteAllExceptGivenIdsAsync(Guid airportId, IEnumerable<Guid> ids);

    Task<RunwayCacheItem[]> GetRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime);

    Task<RunwayCacheItem[]> GetRunwaysAsync(Guid airportId, DateTime? retrieveTime);
}

public class RunwayManager : AirportManagementDomainService, IRunwayManager
{
    public virtual async Task<Runway> CreateAsync(Guid airportId, string runwayIdentification, int widthInMeters, int lengthInMeters, string? strength,
        short magneticBearing, RunwayPavement runwayPavement, double? stabilizedShoulderInMeters)
    {
        // The airport is loaded so its code can be stored on the runway. An unknown airportId
        // stops creation here.
        var airport = await Repo<Airport>().GetAsync(airportId);
        var runway = new Runway(GuidGenerator.Create())
        {
            AirportId = airportId,
            AirportCode = airport.AirportCode,
            RunwayCode = await NextCodeAsync<Runway>(x => x.RunwayCode),
            RunwayIdentification = Check.NotNullOrWhiteSpace(runwayIdentification, nameof(runwayIdentification))
        };
        Set(runway, widthInMeters, lengthInMeters, strength, magneticBearing, runwayPavement, stabilizedShoulderInMeters);
        return await Repo<Runway>().InsertAsync(runway);
    }

    public virtual async Task<Runway> UpdateAsync(Guid id, int widthInMeters, int lengthInMeters, string? strength, short magneticBearing,
        RunwayPavement runwayPavement, double? stabilizedShoulderInMeters)
    {
        // Identification, airport and codes stay as created; only the fields written by Set
        // change.
        var runway = await Repo<Runway>().GetAsync(id);
        Set(runway, widthInMeters, lengthInMeters, strength, magneticBearing, runwayPavement, stabilizedShoulderInMeters);
        return await Repo<Runway>().UpdateAsync(runway);
    }

    /// <summary>
    /// Assigns every argument as given, so a null strength or shoulder width on update clears the
    /// stored value.
    /// </summary>
    private static void Set(Runway r, int widthInMeters, int lengthInMeters, string? strength, short magneticBearing,
        RunwayPavement runwayPavement, double? stabilizedShoulderInMeters)
    {
        r.WidthInMeters = widthInMeters;
        r.LengthInMeters = lengthInMeters;
        r.Strength = strength;
        r.MagneticBearing = magneticBearing;
        r.RunwayPavement = runwayPavement;
        r.StabilizedShoulderInMeters = stabilizedShoulderInMeters;
    }

    public virtual Task DeleteAllExceptGivenIdsAsync(Guid airportId, IEnumerable<Guid> ids)
    {
        // The ids are listed once before the delete. With an empty list, every runway of the
        // airport is deleted.
        var keep = ids.ToList();
        return DeleteRunwaysAsync(x => x.AirportId == airportId && !keep.Contains(x.Id));
    }

    public virtual async Task<RunwayCacheItem[]> GetRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime)
    {
        // AirportManager is resolved lazily on first use. The same retrieveTime is passed on, so
        // the airport lookup and the runway list are bounded by the same moment.
        var airport = await LazyServiceProvider.LazyGetRequiredService<AirportManager>().FindByIcaoAsync(airportIcaoIdentifier, retrieveTime);
        return await GetRunwaysAsync(airport.Id, retrieveTime);
    }

    public virtual async Task<RunwayCacheItem[]> GetRunwaysAsync(Guid airportId, DateTime? retrieveTime)
    {
        var time = At(retrieveTime);
        // The check on CreationTime hides runways added after the requested moment.
        return (await Repo<Runway>().GetListAsync(x => x.AirportId == airportId && x.CreationTime <= time)).Select(Copy<RunwayCacheItem>).ToArray();
    }
}
