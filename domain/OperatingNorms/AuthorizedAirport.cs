/*
 * Records per tenant that an airport is authorized, with a type. When SpecifyAircraftTypes is set,
 * it also lists the aircraft types the authorization covers, one join row per type.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.OperatingNorms;

public class AuthorizedAirport : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid AirportId { get; set; }

    public virtual AuthorizedAirportType AuthorizedAirportType { get; set; }

    public virtual bool SpecifyAircraftTypes { get; set; }

    public virtual ICollection<AuthorizedAirportAircraftType> AircraftTypes { get; set; } = new List<AuthorizedAirportAircraftType>();

    public AuthorizedAirport()
    {
    }

    public AuthorizedAirport(Guid id)
        : base(id)
    {
    }
}

public class AuthorizedAirportAircraftType
{
    public virtual Guid AuthorizedAirportId { get; set; }

    public virtual Guid AircraftTypeId { get; set; }
}
