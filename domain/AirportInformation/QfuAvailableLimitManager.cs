/*
 * Creates and updates Qfu available limits through a shared Set that writes the stage and flags
 * and rebuilds the aircraft-type rows; airport and Qfu are fixed at creation.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class QfuAvailableLimitManager : AirportManagementDomainService
{
    public virtual async Task<QfuAvailableLimit> CreateAsync(IEnumerable<Guid>? aircraftTypeIds, Guid? airportId, Guid qfuId,
        RunwayAvailableStage runwayAvailableStage, bool isEnabled, bool specifyAircraftTypes)
    {
        // The id is given in the constructor before Set runs, because each child row copies l.Id.
        var limit = new QfuAvailableLimit(GuidGenerator.Create()) { AirportId = airportId, QfuId = qfuId };
        Set(limit, aircraftTypeIds, runwayAvailableStage, isEnabled, specifyAircraftTypes);
        return await Repo<QfuAvailableLimit>().InsertAsync(limit);
    }

    public virtual async Task<QfuAvailableLimit> UpdateAsync(Guid id, IEnumerable<Guid>? aircraftTypeIds, RunwayAvailableStage runwayAvailableStage,
        bool isEnabled, bool specifyAircraftTypes, string? concurrencyStamp)
    {
        var limit = await Repo<QfuAvailableLimit>().GetAsync(id);
        Set(limit, aircraftTypeIds, runwayAvailableStage, isEnabled, specifyAircraftTypes);
        // A caller's stamp replaces the loaded one so the save is checked against the version the
        // caller read; null keeps the stamp just loaded.
        if (concurrencyStamp != null) limit.ConcurrencyStamp = concurrencyStamp;
        return await Repo<QfuAvailableLimit>().UpdateAsync(limit);
    }

    private static void Set(QfuAvailableLimit l, IEnumerable<Guid>? aircraftTypeIds, RunwayAvailableStage runwayAvailableStage, bool isEnabled,
        bool specifyAircraftTypes)
    {
        l.RunwayAvailableStage = runwayAvailableStage;
        l.IsEnabled = isEnabled;
        l.SpecifyAircraftTypes = specifyAircraftTypes;
        // The collection is replaced rather than merged, so ids left out of aircraftTypeIds are
        // dropped on update.
        l.AircraftTypes = Children(aircraftTypeIds, x => new QfuAvailableLimitAircraftType { QfuAvailableLimitId = l.Id, AircraftTypeId = x });
    }
}
