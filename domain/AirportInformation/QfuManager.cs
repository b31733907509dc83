/*
 * Creates, updates, deletes and reads a runway's QFUs, and works out which of them are available.
 * Create and update share Set, which overwrites every measurement, so a null argument clears a
 * nullable field. Reads are bounded by time: only rows created at or before the resolved retrieval
 * time are returned, copied into QfuCacheItem. GetAvailableQfusAsync builds on GetQfusAsync. It
 * removes entries using enabled QfuAvailableLimit and QfuEosidSetting rows, matched against the
 * aircraft type held in the current QfuFilterContext.
 */
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;
using Volo.Abp;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IQfuManager
{
    Task<Qfu> CreateAsync(Guid runwayId, string runwayIdentifier, short magneticBearing, string? ident, QfuType qfuType, int toraInMeters,
        int asdaInMeters, int todaInMeters, double runwayEndElevationInFeet, double thresholdElevationInFeet, double slopeInPercent, int ldaInMeters,
        double? thresholdLatitude, double? thresholdLongitude, int? takeoffShiftInMeters, EntryAngle? entryAngle, RunwaySurface? takeoffRunwaySurface,
        RunwaySurface? stopwayRunwaySurface, RunwaySurface? landingRunwaySurface);

    Task<Qfu> UpdateAsync(Guid id, short magneticBearing, int toraInMeters, int asdaInMeters, int todaInMeters, double runwayEndElevationInFeet,
        double thresholdElevationInFeet, double slopeInPercent, int ldaInMeters, double? thresholdLatitude, double? thresholdLongitude,
        int? takeoffShiftInMeters, EntryAngle? entryAngle, RunwaySurface? takeoffRunwaySurface, RunwaySurface? stopwayRunwaySurface,
        RunwaySurface? landingRunwaySurface);

    Task DeleteAllExceptGivenIdsAsync(Guid runwayId, IEnumerable<Guid> ids);

    Task<QfuCacheItem[]> GetQfusAsync(Guid runwayId, DateTime? retrieveTime);

    Task<QfuCacheItem[]> GetAvailableQfusAsync(Guid runwayId, DateTime? retrieveTime);
}

public class QfuManager : AirportManagementDomainService, IQfuManager
{
    public virtual async Task<Qfu> CreateAsync(Guid runwayId, string runwayIdentifier, short magneticBearing, string? ident, QfuType qfuType, int toraInMeters,
        int asdaInMeters, int todaInMeters, double runwayEndElevationInFeet, double thresholdElevationInFeet, double slopeInPercent, int ldaInMeters,
        double? thresholdLatitude, double? thresholdLongitude, int? takeoffShiftInMeters, EntryAngle? entryAngle, RunwaySurface? takeoffRunwaySurface,
        RunwaySurface? stopwayRunwaySurface, RunwaySurface? landingRunwaySurface)
    {
        // The runway is loaded first so its AirportId and RunwayCode can be copied onto the new
        // QFU. A missing runway stops creation before anything is inserted.
        var runway = await Repo<Runway>().GetAsync(runwayId);
        // QfuCode comes from NextCodeAsync. Check.NotNullOrWhiteSpace throws on a null or
        // whitespace runwayIdentifier before the entity reaches the repository.
        var qfu = new Qfu(GuidGenerator.Create())
        {
            RunwayId = runwayId,
            AirportId = runway.AirportId,
            RunwayCode = runway.RunwayCode,
            QfuCode = await NextCodeAsync<Qfu>(x => x.QfuCode),
            RunwayIdentifier = Check.NotNullOrWhiteSpace(runwayIdentifier, nameof(runwayIdentifier)),
            Ident = ident,
            QfuType = qfuType
        };
        Set(qfu, magneticBearing, toraInMeters, asdaInMeters, todaInMeters, runwayEndElevationInFeet, thresholdElevationInFeet, slopeInPercent, ldaInMeters,
            thresholdLatitude, thresholdLongitude, takeoffShiftInMeters, entryAngle, takeoffRunwaySurface, stopwayRunwaySurface, landingRunwaySurface);
        return await Repo<Qfu>().InsertAsync(qfu);
    }

    public virtual async Task<Qfu> UpdateAsync(Guid id, short magneticBearing, int toraInMeters, int asdaInMeters, int todaInMeters, double runwayEndElevationInFeet,
        double thresholdElevationInFeet, double slopeInPercent, int ldaInMeters, double? thresholdLatitude, double? thresholdLongitude,
        int? takeoffShiftInMeters, EntryAngle? entryAngle, RunwaySurface? takeoffRunwaySurface, RunwaySurface? stopwayRunwaySurface,
        RunwaySurface? landingRunwaySurface)
    {
        // Only the measurements written by Set change. Runway, codes, ident and type stay as they
        // were at creation.
        var qfu = await Repo<Qfu>().GetAsync(id);
        Set(qfu, magneticBearing, toraInMeters, asdaInMeters, todaInMeters, runwayEndElevationInFeet, thresholdElevationInFeet, slopeInPercent, ldaInMeters,
            thresholdLatitude, thresholdLongitude, takeoffShiftInMeters, entryAngle, takeoffRunwaySurface, stopwayRunwaySurface, landingRunwaySurface);
        return await Repo<Qfu>().UpdateAsync(qfu);
    }

    /// <summary>
    /// Shared by create and update so both write the same fields. Every argument is assigned as
    /// given, so passing null on update clears the stored value.
    /// </summary>
    private static void Set(Qfu q, short magneticBearing, int toraInMeters, int asdaInMeters, int todaInMeters, double runwayEndElevationInFeet,
        double thresholdElevationInFeet, double slopeInPercent, int ldaInMeters, double? thresholdLatitude, double? thresholdLongitude,
        int? takeoffShiftInMeters, EntryAngle? entryAngle, RunwaySurface? takeoffRunwaySurface, RunwaySurface? stopwayRunwaySurface,
        RunwaySurface? landingRunwaySurface)
    {
        q.MagneticBearing = magneticBearing;
        q.ToraInMeters = toraInMeters;
        q.AsdaInMeters = asdaInMeters;
        q.TodaInMeters = todaInMeters;
        q.RunwayEndElevationInFeet = runwayEndElevationInFeet;
        q.ThresholdElevationInFeet = thresholdElevationInFeet;
        q.SlopeInPercent = slopeInPercent;
        q.LdaInMeters = ldaInMeters;
        q.ThresholdLatitude = thresholdLatitude;
        q.ThresholdLongitude = thresholdLongitude;
        q.TakeoffShiftInMeters = takeoffShiftInMeters;
        q.EntryAngle = entryAngle;
        q.TakeoffRunwaySurface = takeoffRunwaySurface;
        q.StopwayRunwaySurface = stopwayRunwaySurface;
        q.LandingRunwaySurface = landingRunwaySurface;
    }

    public virtual Task DeleteAsync(Guid id) => DeleteQfusAsync(x => x.Id == id);

    public virtual Task DeleteAllExceptGivenIdsAsync(Guid runwayId, IEnumerable<Guid> ids)
    {
        // Materialised once so the predicate captures a concrete list. An empty list deletes every
        // QFU of the runway, and ids belonging to other runways have no effect.
        var keep = ids.ToList();
        return DeleteQfusAsync(x => x.RunwayId == runwayId && !keep.Contains(x.Id));
    }

    public virtual async Task<QfuCacheItem[]> GetQfusAsync(Guid runwayId, DateTime? retrieveTime)
    {
        var time = At(retrieveTime);
        // Only QFUs created at or before the resolved time are returned, so a past retrieveTime
        // hides later additions.
        return (await Repo<Qfu>().GetListAsync(x => x.RunwayId == runwayId && x.CreationTime <= time)).Select(Copy<QfuCacheItem>).ToArray();
    }

    /// <summary>
    /// The runway's directions less those closed by an enabled availability limit for the context's aircraft type,
    /// and less EOSID directions that no enabled EOSID setting for that type lists.
    /// </summary>
    public virtual async Task<QfuCacheItem[]> GetAvailableQfusAsync(Guid runwayId, DateTime? retrieveTime)
    {
        var qfus = await GetQfusAsync(runwayId, retrieveTime);
        // Null when no QfuFilterContext is active or the context holds no aircraft type. In that
        // case only limits and settings that do not specify types can apply.
        var aircraftTypeId = QfuFilterContextInfo.GetContext()?.GetValue<Guid?>("AircraftTypeId");
        // Decides whether a limit or setting concerns the current type. Example: with specify
        // false it always applies. With specify true and types {A}, it applies for context type A
        // but not for type B or for no type.
        bool Applies(bool specify, IEnumerable<Guid> types) => !specify || aircraftTypeId != null && types.Contains(aircraftTypeId.Value);

        var ids = qfus.Select(x => x.Id).ToList();
        // Limits are fetched only for the QFUs found above, so the id list bounds the query.
        var limits = await Repo<QfuAvailableLimit>().GetListAsync(x => x.IsEnabled && ids.Contains(x.QfuId));
        var settings = await Repo<QfuEosidSetting>().GetListAsync(x => x.IsEnabled);
        // A QFU survives when no applying limit names it and, if it is an EOSID, some applying
        // setting lists it. Example: EOSID Q1, listed only by a setting restricted to type A, is
        // kept for A and dropped when no type is set. A non-EOSID Q2 ignores settings entirely.
        return qfus.Where(q =>
                !limits.Any(l => l.QfuId == q.Id && Applies(l.SpecifyAircraftTypes, l.AircraftTypes.Select(a => a.AircraftTypeId))) &&
                (q.QfuType != QfuType.EOSID || settings.Any(s => s.Qfus.Any(x => x.QfuId == q.Id) && Applies(s.SpecifyAircraftTypes, s.AircraftTypes.Select(a => a.AircraftTypeId)))))
            .ToArray();
    }
}
