/*
 * An obstacle owned by one airport and one tenant, placed by magnetic bearing and distance, with
 * its elevation in feet and whether it is lit. It is fully audited and is removed by
 * AirportManager.DeleteAsync along with its airport.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class AerodromeObstacle : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid? ObstacleTypeId { get; set; }

    public virtual Guid AirportId { get; set; }

    public virtual int SerialNumber { get; set; }

    public virtual double MagneticBearing { get; set; }

    public virtual double DistanceInMeters { get; set; }

    public virtual double ElevationInFeet { get; set; }

    public virtual bool Lighted { get; set; }

    public AerodromeObstacle()
    {
    }

    public AerodromeObstacle(Guid id)
        : base(id)
    {
    }
}
