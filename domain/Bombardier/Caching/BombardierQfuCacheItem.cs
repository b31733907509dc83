/*
 * Serializable copy of a per-QFU settings record, filled by PairAsync for return and caching.
 */
namespace IxbeRio.AirportManagement.Bombardier.Caching;

[Serializable]
public class BombardierQfuCacheItem
{
    public Guid Id { get; set; }

    public Guid QfuId { get; set; }

    public bool FixedGrossLevelOffHeightFlag { get; set; }

    public double? GrossLevelOffHeightInFeet { get; set; }

    public double? ApproachClimbGrossGradientInPercent { get; set; }

    public double? LandingClimbGrossGradientInPercent { get; set; }
}
