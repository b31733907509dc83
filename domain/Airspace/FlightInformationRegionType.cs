/*
 * Kinds of region that FlightInformationRegion.Type can hold.
 */
namespace IxbeRio.AirportManagement.Airspace;

public enum FlightInformationRegionType
{
    Fir,
    Uir
}
