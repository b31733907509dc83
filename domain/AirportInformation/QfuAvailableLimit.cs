/*
 * Tenant-scoped, fully audited limit on one Qfu for a RunwayAvailableStage, switched by IsEnabled
 * and optionally narrowed to listed aircraft types held as child rows.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class QfuAvailableLimit : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid? AirportId { get; set; }

    public virtual Guid QfuId { get; set; }

    public virtual RunwayAvailableStage RunwayAvailableStage { get; set; }

    public virtual bool IsEnabled { get; set; }

    public virtual bool SpecifyAircraftTypes { get; set; }

    /// <summary>
    /// Starts empty; QfuAvailableLimitManager replaces the whole collection on each create or
    /// update.
    /// </summary>
    public virtual ICollection<QfuAvailableLimitAircraftType> AircraftTypes { get; set; } = new List<QfuAvailableLimitAircraftType>();

    public QfuAvailableLimit()
    {
    }

    public QfuAvailableLimit(Guid id)
        : base(id)
    {
    }
}

/// <summary>
/// Child row keyed by the owning limit's id and one aircraft type id.
/// </summary>
public class QfuAvailableLimitAircraftType
{
    public virtual Guid QfuAvailableLimitId { get; set; }

    public virtual Guid AircraftTypeId { get; set; }
}
