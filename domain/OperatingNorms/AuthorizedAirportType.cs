/*
 * Category of an authorization, stored on AuthorizedAirport.
 */
namespace IxbeRio.AirportManagement.OperatingNorms;

public enum AuthorizedAirportType
{
    Regular,
    Alternate,
    Special
}
