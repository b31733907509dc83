/*
 * Creates, updates, deletes and reads Airbus QFU settings. Create looks up the QFU to copy its
 * code, and both create and update route every setting value through one Set method so the two
 * stay in step. Reads first ask the QFU manager for the runway's QFUs. PairAsync then attaches
 * each QFU's setting as it stood at the requested time and drops QFUs that have none.
 */
using IxbeRio.AirportManagement.Airbus.Caching;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Caching;

namespace IxbeRio.AirportManagement.Airbus;

public interface IAirbusQfuManager
{
    Task<AirbusQfu> CreateAsync(Guid? airportId, Guid runwayId, Guid qfuId, V2Type? v2MinType, V2Type? v2MaxType, bool enableAecgComputation,
        GoAroundMethod? goAroundMethod, bool gaSpeedOptimizationFlag, double? v2MinValue, double? v2MaxValue, double? minEoAccHeightInFeet,
        double? transitionAltitudeInFeet, double? thrustReductionHeightInFeet, double? accHeightInFeet, double? initialClimbSpeedInKt,
        double? speedLimitAltitudeInFeet, double? finalClimbSpeedInKt, double? ilsGlideSlopeInDegrees, double? gaGradientInPercent,
        double? deltaHeightInFeet, double? targetAltitudeInFeet, double? decisionAltitudeInFeet, double? minGaAccHeightInFeet,
        double? maxGaKvSpeedRatio, double? maxGaDistanceInMeters);

    Task<AirbusQfu> UpdateAsync(Guid id, V2Type? v2MinType, V2Type? v2MaxType, bool enableAecgComputation,
        GoAroundMethod? goAroundMethod, bool gaSpeedOptimizationFlag, double? v2MinValue, double? v2MaxValue, double? minEoAccHeightInFeet,
        double? transitionAltitudeInFeet, double? thrustReductionHeightInFeet, double? accHeightInFeet, double? initialClimbSpeedInKt,
        double? speedLimitAltitudeInFeet, double? finalClimbSpeedInKt, double? ilsGlideSlopeInDegrees, double? gaGradientInPercent,
        double? deltaHeightInFeet, double? targetAltitudeInFeet, double? decisionAltitudeInFeet, double? minGaAccHeightInFeet,
        double? maxGaKvSpeedRatio, double? maxGaDistanceInMeters);

    Task DeleteAllExceptGivenQfuIdsAsync(Guid runwayId, IEnumerable<Guid> qfuIds);

    Task DeleteByQfuIdAsync(Guid qfuId);

    Task<AirbusQfuWithQfuCacheItem[]> GetQfusAsync(Guid runwayId, DateTime? retrieveTime);

    Task<AirbusQfuWithQfuCacheItem[]> GetAvailableQfusAsync(Guid runwayId, DateTime? retrieveTime);
}

public class AirbusQfuManager : AirportManagementDomainService, IAirbusQfuManager
{
    /// <summary>
    /// Resolved lazily through the service provider, so the QFU manager is obtained only when a
    /// read method needs it.
    /// </summary>
    protected IQfuManager QfuManager => LazyServiceProvider.LazyGetRequiredService<IQfuManager>();

    public virtual async Task<AirbusQfu> CreateAsync(Guid? airportId, Guid runwayId, Guid qfuId, V2Type? v2MinType, V2Type? v2MaxType, bool enableAecgComputation,
        GoAroundMethod? goAroundMethod, bool gaSpeedOptimizationFlag, double? v2MinValue, double? v2MaxValue, double? minEoAccHeightInFeet,
        double? transitionAltitudeInFeet, double? thrustReductionHeightInFeet, double? accHeightInFeet, double? initialClimbSpeedInKt,
        double? speedLimitAltitudeInFeet, double? finalClimbSpeedInKt, double? ilsGlideSlopeInDegrees, double? gaGradientInPercent,
        double? deltaHeightInFeet, double? targetAltitudeInFeet, double? decisionAltitudeInFeet, double? minGaAccHeightInFeet,
        double? maxGaKvSpeedRatio, double? maxGaDistanceInMeters)
    {
        // Fails with the repository's not-found error when qfuId matches no QFU, before anything
        // is inserted. The loaded QFU is used only to copy QfuCode.
        var qfu = await Repo<Qfu>().GetAsync(qfuId);
        // airportId and runwayId are stored as given; only QfuCode is taken from the loaded QFU.
        var setting = new AirbusQfu(GuidGenerator.Create()) { AirportId = airportId, RunwayId = runwayId, QfuId = qfuId, QfuCode = qfu.QfuCode };
        Set(setting, v2MinType, v2MaxType, enableAecgComputation, goAroundMethod, gaSpeedOptimizationFlag, v2MinValue, v2MaxValue, minEoAccHeightInFeet,
            transitionAltitudeInFeet, thrustReductionHeightInFeet, accHeightInFeet, initialClimbSpeedInKt, speedLimitAltitudeInFeet, finalClimbSpeedInKt,
            ilsGlideSlopeInDegrees, gaGradientInPercent, deltaHeightInFeet, targetAltitudeInFeet, decisionAltitudeInFeet, minGaAccHeightInFeet,
            maxGaKvSpeedRatio, maxGaDistanceInMeters);
        return await Repo<AirbusQfu>().InsertAsync(setting);
    }

    public virtual async Task<AirbusQfu> UpdateAsync(Guid id, V2Type? v2MinType, V2Type? v2MaxType, bool enableAecgComputation,
        GoAroundMethod? goAroundMethod, bool gaSpeedOptimizationFlag, double? v2MinValue, double? v2MaxValue, double? minEoAccHeightInFeet,
        double? transitionAltitudeInFeet, double? thrustReductionHeightInFeet, double? accHeightInFeet, double? initialClimbSpeedInKt,
        double? speedLimitAltitudeInFeet, double? finalClimbSpeedInKt, double? ilsGlideSlopeInDegrees, double? gaGradientInPercent,
        double? deltaHeightInFeet, double? targetAltitudeInFeet, double? decisionAltitudeInFeet, double? minGaAccHeightInFeet,
        double? maxGaKvSpeedRatio, double? maxGaDistanceInMeters)
    {
        // The location fields (AirportId, RunwayId, QfuId, QfuCode) are not part of Set, so an
        // update keeps the QFU link the record was created with.
        var setting = await Repo<AirbusQfu>().GetAsync(id);
        Set(setting, v2MinType, v2MaxType, enableAecgComputation, goAroundMethod, gaSpeedOptimizationFlag, v2MinValue, v2MaxValue, minEoAccHeightInFeet,
            transitionAltitudeInFeet, thrustReductionHeightInFeet, accHeightInFeet, initialClimbSpeedInKt, speedLimitAltitudeInFeet, finalClimbSpeedInKt,
            ilsGlideSlopeInDegrees, gaGradientInPercent, deltaHeightInFeet, targetAltitudeInFeet, decisionAltitudeInFeet, minGaAccHeightInFeet,
            maxGaKvSpeedRatio, maxGaDistanceInMeters);
        return await Repo<AirbusQfu>().UpdateAsync(setting);
    }

    /// <summary>
    /// Every setting is assigned, including nulls, so a caller that leaves a value null clears it
    /// rather than keeping the old one.
    /// </summary>
    private static void Set(AirbusQfu a, V2Type? v2MinType, V2Type? v2MaxType, bool enableAecgComputation,
        GoAroundMethod? goAroundMethod, bool gaSpeedOptimizationFlag, double? v2MinValue, double? v2MaxValue, double? minEoAccHeightInFeet,
        double? transitionAltitudeInFeet, double? thrustReductionHeightInFeet, double? accHeightInFeet, double? initialClimbSpeedInKt,
        double? speedLimitAltitudeInFeet, double? finalClimbSpeedInKt, double? ilsGlideSlopeInDegrees, double? gaGradientInPercent,
        double? deltaHeightInFeet, double? targetAltitudeInFeet, double? decisionAltitudeInFeet, double? minGaAccHeightInFeet,
        double? maxGaKvSpeedRatio, double? maxGaDistanceInMeters)
    {
        a.V2MinType = v2MinType;
        a.V2MaxType = v2MaxType;
        a.EnableAecgComputation = enableAecgComputation;
        a.GoAroundMethod = goAroundMethod;
        a.GaSpeedOptimizationFlag = gaSpeedOptimizationFlag;
        a.V2MinValue = v2MinValue;
        a.V2MaxValue = v2MaxValue;
        a.MinEoAccHeightInFeet = minEoAccHeightInFeet;
        a.TransitionAltitudeInFeet = transitionAltitudeInFeet;
        a.ThrustReductionHeightInFeet = thrustReductionHeightInFeet;
        a.AccHeightInFeet = accHeightInFeet;
        a.InitialClimbSpeedInKt = initialClimbSpeedInKt;
        a.SpeedLimitAltitudeInFeet = speedLimitAltitudeInFeet;
        a.FinalClimbSpeedInKt = finalClimbSpeedInKt;
        a.IlsGlideSlopeInDegrees = ilsGlideSlopeInDegrees;
        a.GaGradientInPercent = gaGradientInPercent;
        a.DeltaHeightInFeet = deltaHeightInFeet;
        a.TargetAltitudeInFeet = targetAltitudeInFeet;
        a.DecisionAltitudeInFeet = decisionAltitudeInFeet;
        a.MinGaAccHeightInFeet = minGaAccHeightInFeet;
        a.MaxGaKvSpeedRatio = maxGaKvSpeedRatio;
        a.MaxGaDistanceInMeters = maxGaDistanceInMeters;
    }

    /// <summary>
    /// The id sequence is copied into a list once, so the delete predicate tests membership against
    /// a fixed list and a lazily produced sequence is enumerated only one time. Example: with
    /// settings for QFUs A, B and C on runway R and qfuIds [A], the settings for B and C are
    /// deleted. An empty qfuIds deletes every setting on R, and settings on other runways are
    /// untouched.
    /// </summary>
    public virtual Task DeleteAllExceptGivenQfuIdsAsync(Guid runwayId, IEnumerable<Guid> qfuIds)
    {
        var keep = qfuIds.ToList();
        return Repo<AirbusQfu>().DeleteAsync(x => x.RunwayId == runwayId && !keep.Contains(x.QfuId));
    }

    /// <summary>
    /// Removes every setting attached to the QFU, whether there is one or several.
    /// </summary>
    public virtual Task DeleteByQfuIdAsync(Guid qfuId) => Repo<AirbusQfu>().DeleteAsync(x => x.QfuId == qfuId);

    /// <summary>
    /// Gets all QFUs of the runway from the QFU manager at retrieveTime, then keeps only those that
    /// have an Airbus setting.
    /// </summary>
    public virtual async Task<AirbusQfuWithQfuCacheItem[]> GetQfusAsync(Guid runwayId, DateTime? retrieveTime)
        => await PairAsync(await QfuManager.GetQfusAsync(runwayId, retrieveTime), retrieveTime);

    /// <summary>
    /// Does the same pairing, but starts from the QFUs the QFU manager reports as available.
    /// </summary>
    public virtual async Task<AirbusQfuWithQfuCacheItem[]> GetAvailableQfusAsync(Guid runwayId, DateTime? retrieveTime)
        => await PairAsync(await QfuManager.GetAvailableQfusAsync(runwayId, retrieveTime), retrieveTime);

    /// <summary>
    /// Loads, in one query, all settings for the given QFUs created at or before the cutoff that At
    /// derives from retrieveTime, then walks the QFUs in their original order. Each QFU is matched
    /// to the first loaded setting with its id, and QFUs without a setting are dropped rather than
    /// returned with an empty part. Example: QFUs [A, B, C] with settings only for A and C give two
    /// pairs, A then C. An empty QFU array yields an empty result.
    /// </summary>
    private async Task<AirbusQfuWithQfuCacheItem[]> PairAsync(QfuCacheItem[] qfus, DateTime? retrieveTime)
    {
        var time = At(retrieveTime);
        var ids = qfus.Select(x => x.Id).ToList();
        // Settings created after the cutoff are excluded, so a read for an earlier time does not
        // see settings added later.
        var settings = await Repo<AirbusQfu>().GetListAsync(x => ids.Contains(x.QfuId) && x.CreationTime <= time);
        return qfus.Select(q => (q, s: settings.FirstOrDefault(x => x.QfuId == q.Id))).Where(p => p.s != null)
            .Select(p => new AirbusQfuWithQfuCacheItem { Qfu = p.q, AirbusQfu = Copy<AirbusQfuCacheItem>(p.s!) }).ToArray();
    }
}
