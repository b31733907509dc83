/*
 * Groups the rows read from one MS Access file into one list per table. Runways point to airports
 * by AirportCode, and QFUs reach runways through the RunwayToQfus rows.
 */
namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepAptMgrMsAccessImportDto
{
    public List<PepAirportMsAccessDto> Airports { get; set; }

    public List<PepRunwayMsAccessDto> Runways { get; set; }

    public List<PepQfuReferenceMsAccessDto> QfuReferences { get; set; }

    public List<PepRunwayToQfusMsAccessDto> RunwayToQfus { get; set; }

    public List<PepQfuMsAccessDto> Qfus { get; set; }

    public List<PepObstaclesMsAccessDto> Obstacles { get; set; }
}
