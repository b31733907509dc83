/*
 * Airport aggregate root, scoped to a tenant and fully audited. AirportCode is a number the
 * manager takes from NextCodeAsync at creation, and IcaoIdentifier and IataCode are likewise set
 * only on create. The other fields are rewritten on every update. The nullable Guid fields link to
 * country, province, city, district, timezone and flight information region records.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class Airport : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual int AirportCode { get; set; }

    public virtual string Name { get; set; }

    public virtual string IcaoIdentifier { get; set; }

    public virtual string? IataCode { get; set; }

    public virtual double ElevationInFeet { get; set; }

    public virtual TrafficPermittedType? TrafficPermittedTypes { get; set; }

    public virtual MilitaryOrCivilType? MilitaryOrCivilTypes { get; set; }

    public virtual AerodromeReferenceNumericCode? AerodromeReferenceNumericCode { get; set; }

    public virtual AerodromeReferenceLetterCode? AerodromeReferenceLetterCode { get; set; }

    public virtual FireFightingCategory? FireFightingCategory { get; set; }

    public virtual double? Latitude { get; set; }

    public virtual double? Longitude { get; set; }

    public virtual double? MagneticVariation { get; set; }

    public virtual Guid? CountryId { get; set; }

    public virtual Guid? ProvinceId { get; set; }

    public virtual Guid? CityId { get; set; }

    public virtual Guid? DistrictId { get; set; }

    public virtual Guid? TimezoneId { get; set; }

    public virtual Guid? FlightInformationRegionId { get; set; }

    /// <summary>
    /// Falls back to CreationTime for an airport that has never been modified, so it always has a
    /// value.
    /// </summary>
    public DateTime LastModificationDate => LastModificationTime ?? CreationTime;

    public Airport()
    {
    }

    public Airport(Guid id)
        : base(id)
    {
    }
}
