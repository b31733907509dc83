/*
 * Holds per-QFU values for one runway direction, keyed by RunwayId and QfuId. The values are a
 * fixed level-off height flag, the gross level-off height, and the approach and landing climb
 * gradients.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.Bombardier;

public class BombardierQfu : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid? AirportId { get; set; }

    public virtual Guid RunwayId { get; set; }

    public virtual Guid QfuId { get; set; }

    public virtual bool FixedGrossLevelOffHeightFlag { get; set; }

    public virtual double? GrossLevelOffHeightInFeet { get; set; }

    public virtual double? ApproachClimbGrossGradientInPercent { get; set; }

    public virtual double? LandingClimbGrossGradientInPercent { get; set; }

    public BombardierQfu()
    {
    }

    public BombardierQfu(Guid id)
        : base(id)
    {
    }
}
