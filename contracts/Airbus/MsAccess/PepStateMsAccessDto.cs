/*
 * Row shape for a state, keyed by the StateCode that cities refer to.
 */
namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepStateMsAccessDto
{
    public string StateCode { get; set; }

    public string Name { get; set; }
}
