/*
 * Row shape for a city, linked to its state through StateCode.
 */
namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepCityMsAccessDto
{
    public string CityCode { get; set; }

    public string Name { get; set; }

    public string StateCode { get; set; }
}
