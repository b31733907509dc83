/*
 * Row shape for an obstacle nature code and its designation.
 */
namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepObstaclesNatureMsAccessDto
{
    public int ObstaclesNatureCode { get; set; }

    public string Designation { get; set; }
}
