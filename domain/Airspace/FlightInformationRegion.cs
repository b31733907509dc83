/*
 * Records a flight information region per tenant, with its ICAO identifier, optional type, name
 * and frequency. The countries it covers are held as one FlightInformationRegionCountry join row
 * per country id.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.Airspace;

public class FlightInformationRegion : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string IcaoIdentifier { get; set; }

    public virtual FlightInformationRegionType? Type { get; set; }

    public virtual string? Name { get; set; }

    public virtual string? Frequency { get; set; }

    public virtual ICollection<FlightInformationRegionCountry> Countries { get; set; } = new List<FlightInformationRegionCountry>();

    public FlightInformationRegion()
    {
    }

    public FlightInformationRegion(Guid id, string icaoIdentifier, string? name, string? frequency, IEnumerable<Guid>? countryIds = null)
        : base(id)
    {
        IcaoIdentifier = icaoIdentifier;
        Name = name;
        Frequency = frequency;
        // Null country ids give an empty list, and Distinct drops repeats. For example, ids {C1,
        // C1, C2} produce two join rows, each keyed to the new region's id.
        Countries = (countryIds ?? []).Distinct().Select(x => new FlightInformationRegionCountry { FlightInformationRegionId = id, CountryId = x }).ToList();
    }
}

public class FlightInformationRegionCountry
{
    public virtual Guid FlightInformationRegionId { get; set; }

    public virtual Guid CountryId { get; set; }
}
