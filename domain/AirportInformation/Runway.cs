/*
 * Stores a runway's physical data per tenant. It is tied to its airport by both AirportId and the
 * copied AirportCode, and numbered by RunwayCode.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class Runway : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid AirportId { get; set; }

    public virtual int AirportCode { get; set; }

    public virtual int RunwayCode { get; set; }

    public virtual string RunwayIdentification { get; set; }

    public virtual int WidthInMeters { get; set; }

    public virtual int LengthInMeters { get; set; }

    public virtual string? Strength { get; set; }

    public virtual short MagneticBearing { get; set; }

    public virtual RunwayPavement RunwayPavement { get; set; }

    public virtual double? StabilizedShoulderInMeters { get; set; }

    /// <summary>
    /// The last modification time, or the creation time when the runway has never been modified.
    /// </summary>
    public DateTime LastModificationDate => LastModificationTime ?? CreationTime;

    public Runway()
    {
    }

    public Runway(Guid id)
        : base(id)
    {
    }
}
