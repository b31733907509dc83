/*
 * Creates and updates EOSID settings. Both paths share Set, so the enabled flags and the
 * aircraft-type and QFU lists are replaced as a whole from the given ids rather than merged.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class QfuEosidSettingManager : AirportManagementDomainService
{
    public virtual async Task<QfuEosidSetting> CreateAsync(IEnumerable<Guid>? aircraftTypeIds, IEnumerable<Guid>? qfuIds, Guid? airportId,
        bool isEnabled, bool specifyAircraftTypes)
    {
        // The id is assigned here, before Set runs, because Set stamps it into every child row as
        // the owning key.
        var setting = new QfuEosidSetting(GuidGenerator.Create()) { AirportId = airportId };
        Set(setting, aircraftTypeIds, qfuIds, isEnabled, specifyAircraftTypes);
        return await Repo<QfuEosidSetting>().InsertAsync(setting);
    }

    public virtual async Task<QfuEosidSetting> UpdateAsync(Guid id, IEnumerable<Guid>? aircraftTypeIds, IEnumerable<Guid>? qfuIds, bool isEnabled,
        bool specifyAircraftTypes, string? concurrencyStamp)
    {
        var setting = await Repo<QfuEosidSetting>().GetAsync(id);
        Set(setting, aircraftTypeIds, qfuIds, isEnabled, specifyAircraftTypes);
        // A non-null stamp replaces the loaded one, so the update is checked against the version
        // the caller read. Null keeps the current stamp.
        if (concurrencyStamp != null) setting.ConcurrencyStamp = concurrencyStamp;
        return await Repo<QfuEosidSetting>().UpdateAsync(setting);
    }

    private static void Set(QfuEosidSetting s, IEnumerable<Guid>? aircraftTypeIds, IEnumerable<Guid>? qfuIds, bool isEnabled, bool specifyAircraftTypes)
    {
        s.IsEnabled = isEnabled;
        s.SpecifyAircraftTypes = specifyAircraftTypes;
        s.AircraftTypes = Children(aircraftTypeIds, x => new QfuEosidSettingAircraftType { QfuEosidSettingId = s.Id, AircraftTypeId = x });
        s.Qfus = Children(qfuIds, x => new QfuEosidSettingQfu { QfuEosidSettingId = s.Id, QfuId = x });
    }
}
