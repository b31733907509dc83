/*
 * Tenant-scoped, fully audited entity for a kind of obstacle, with a name, an abbreviation and a
 * numeric ObstacleTypeCode that ObstacleTypeManager assigns on creation.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class ObstacleType : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual int ObstacleTypeCode { get; set; }

    public virtual string Name { get; set; }

    public virtual string Abbreviation { get; set; }

    public ObstacleType()
    {
    }

    public ObstacleType(Guid id)
        : base(id)
    {
    }
}
