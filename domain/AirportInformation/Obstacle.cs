/*
 * Tenant-scoped, fully audited entity for an obstacle measured from one Qfu: distance to EoT,
 * height relative to the Qfu's runway-end elevation, and lateral offset in metres. ObstacleManager
 * copies the runway and airport ids and QfuCode from the Qfu and takes ObstacleCode from
 * NextCodeAsync.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class Obstacle : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid QfuId { get; set; }

    public virtual Guid RunwayId { get; set; }

    public virtual Guid? AirportId { get; set; }

    public virtual Guid? AerodromeObstacleId { get; set; }

    public virtual Guid? ObstacleTypeId { get; set; }

    public virtual int ObstacleCode { get; set; }

    public virtual int QfuCode { get; set; }

    public virtual double DistanceInMetersToEoT { get; set; }

    public virtual double HeightInFeetToEoT { get; set; }

    public virtual double LatDistanceInMeters { get; set; }

    public Obstacle()
    {
    }

    public Obstacle(Guid id)
        : base(id)
    {
    }
}
