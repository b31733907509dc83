/*
 * Stores, per tenant and optionally per airport, whether an EOSID setting is enabled and which
 * QFUs and aircraft types it covers. The two join classes hold one id pair for each listed
 * aircraft type or QFU.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class QfuEosidSetting : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid? AirportId { get; set; }

    public virtual bool IsEnabled { get; set; }

    /// <summary>
    /// When false, the setting applies to every aircraft type and the availability check ignores
    /// AircraftTypes. When true, only the listed types match.
    /// </summary>
    public virtual bool SpecifyAircraftTypes { get; set; }

    public virtual ICollection<QfuEosidSettingAircraftType> AircraftTypes { get; set; } = new List<QfuEosidSettingAircraftType>();

    public virtual ICollection<QfuEosidSettingQfu> Qfus { get; set; } = new List<QfuEosidSettingQfu>();

    public QfuEosidSetting()
    {
    }

    public QfuEosidSetting(Guid id)
        : base(id)
    {
    }
}

public class QfuEosidSettingAircraftType
{
    public virtual Guid QfuEosidSettingId { get; set; }

    public virtual Guid AircraftTypeId { get; set; }
}

public class QfuEosidSettingQfu
{
    public virtual Guid QfuEosidSettingId { get; set; }

    public virtual Guid QfuId { get; set; }
}
