/*
 * Manages per-QFU settings records and joins them to QFUs. Create, update and delete act on the
 * records alone. The reads ask IQfuManager for a runway's QFUs, all of them or only the available
 * ones. PairAsync then attaches the matching records and keeps only QFUs that have one.
 * IQfuManager is resolved lazily on first access.
 */
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.Bombardier.Caching;

namespace IxbeRio.AirportManagement.Bombardier;

public interface IBombardierQfuManager
{
    Task<BombardierQfu> CreateAsync(Guid? airportId, Guid runwayId, Guid qfuId, bool fixedGrossLevelOffHeightFlag, double? grossLevelOffHeightInFeet,
        double? approachClimbGrossGradientInPercent, double? landingClimbGrossGradientInPercent);

    Task<BombardierQfu> UpdateAsync(Guid id, bool fixedGrossLevelOffHeightFlag, double? grossLevelOffHeightInFeet,
        double? approachClimbGrossGradientInPercent, double? landingClimbGrossGradientInPercent);

    Task DeleteAllExceptGivenQfuIdsAsync(Guid runwayId, IEnumerable<Guid> qfuIds);

    Task DeleteByQfuIdAsync(Guid qfuId);

    Task<BombardierQfuWithQfuCacheItem[]> GetQfusAsync(Guid runwayId, DateTime? retrieveTime);

    Task<BombardierQfuWithQfuCacheItem[]> GetAvailableQfusAsync(Guid runwayId, DateTime? retrieveTime);
}

public class BombardierQfuManager : AirportManagementDomainService, IBombardierQfuManager
{
    protected IQfuManager QfuManager => LazyServiceProvider.LazyGetRequiredService<IQfuManager>();

    public virtual async Task<BombardierQfu> CreateAsync(Guid? airportId, Guid runwayId, Guid qfuId, bool fixedGrossLevelOffHeightFlag,
        double? grossLevelOffHeightInFeet, double? approachClimbGrossGradientInPercent, double? landingClimbGrossGradientInPercent)
    {
        // AirportId may be null. RunwayId and QfuId are stored as given and later drive deletion
        // and pairing.
        var setting = new BombardierQfu(GuidGenerator.Create()) { AirportId = airportId, RunwayId = runwayId, QfuId = qfuId };
        Set(setting, fixedGrossLevelOffHeightFlag, grossLevelOffHeightInFeet, approachClimbGrossGradientInPercent, landingClimbGrossGradientInPercent);
        return await Repo<BombardierQfu>().InsertAsync(setting);
    }

    public virtual async Task<BombardierQfu> UpdateAsync(Guid id, bool fixedGrossLevelOffHeightFlag, double? grossLevelOffHeightInFeet,
        double? approachClimbGrossGradientInPercent, double? landingClimbGrossGradientInPercent)
    {
        var setting = await Repo<BombardierQfu>().GetAsync(id);
        Set(setting, fixedGrossLevelOffHeightFlag, grossLevelOffHeightInFeet, approachClimbGrossGradientInPercent, landingClimbGrossGradientInPercent);
        return await Repo<BombardierQfu>().UpdateAsync(setting);
    }

    private static void Set(BombardierQfu b, bool fixedGrossLevelOffHeightFlag, double? grossLevelOffHeightInFeet,
        double? approachClimbGrossGradientInPercent, double? landingClimbGrossGradientInPercent)
    {
        b.FixedGrossLevelOffHeightFlag = fixedGrossLevelOffHeightFlag;
        b.GrossLevelOffHeightInFeet = grossLevelOffHeightInFeet;
        b.ApproachClimbGrossGradientInPercent = approachClimbGrossGradientInPercent;
        b.LandingClimbGrossGradientInPercent = landingClimbGrossGradientInPercent;
    }

    public virtual Task DeleteAllExceptGivenQfuIdsAsync(Guid runwayId, IEnumerable<Guid> qfuIds)
    {
        var keep = qfuIds.ToList();
        // Matches on QfuId, not on the record's own Id. Every record of the runway whose QFU is
        // not in the list is deleted, and all of them when the list is empty.
        return Repo<BombardierQfu>().DeleteAsync(x => x.RunwayId == runwayId && !keep.Contains(x.QfuId));
    }

    /// <summary>
    /// Removes every record for the QFU, so PairAsync will have none to attach and will drop that
    /// QFU.
    /// </summary>
    public virtual Task DeleteByQfuIdAsync(Guid qfuId) => Repo<BombardierQfu>().DeleteAsync(x => x.QfuId == qfuId);

    public virtual async Task<BombardierQfuWithQfuCacheItem[]> GetQfusAsync(Guid runwayId, DateTime? retrieveTime)
        => await PairAsync(await QfuManager.GetQfusAsync(runwayId, retrieveTime), retrieveTime);

    /// <summary>
    /// Same pairing, but starting only from the QFUs that survive the availability filters.
    /// </summary>
    public virtual async Task<BombardierQfuWithQfuCacheItem[]> GetAvailableQfusAsync(Guid runwayId, DateTime? retrieveTime)
        => await PairAsync(await QfuManager.GetAvailableQfusAsync(runwayId, retrieveTime), retrieveTime);

    /// <summary>
    /// Pairs each QFU with its record, keeping the given QFU order. Records created after the
    /// resolved time are ignored, and a QFU without a record is dropped. Example: QFUs [Q1, Q2, Q3]
    /// with records for Q1 and Q3 give two pairs, Q1 then Q3. If a QFU has several records, the
    /// first one returned is used.
    /// </summary>
    private async Task<BombardierQfuWithQfuCacheItem[]> PairAsync(QfuCacheItem[] qfus, DateTime? retrieveTime)
    {
        var time = At(retrieveTime);
        var ids = qfus.Select(x => x.Id).ToList();
        // The query is bounded by the given QFU ids and by creation time, so records of other QFUs
        // are never read.
        var settings = await Repo<BombardierQfu>().GetListAsync(x => ids.Contains(x.QfuId) && x.CreationTime <= time);
        return qfus.Select(q => (q, s: settings.FirstOrDefault(x => x.QfuId == q.Id))).Where(p => p.s != null)
            .Select(p => new BombardierQfuWithQfuCacheItem { Qfu = p.q, BombardierQfu = Copy<BombardierQfuCacheItem>(p.s!) }).ToArray();
    }
}
