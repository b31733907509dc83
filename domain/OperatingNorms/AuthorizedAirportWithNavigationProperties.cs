/*
 * Query result that pairs an authorization with its airport, which may be absent.
 */
using IxbeRio.AirportManagement.AirportInformation;

namespace IxbeRio.AirportManagement.OperatingNorms;

public class AuthorizedAirportWithNavigationProperties
{
    public AuthorizedAirport AuthorizedAirport { get; set; }

    public Airport? Airport { get; set; }
}
