/*
 * A flat row of four text fields describing a flight information region.
 */
namespace IxbeRio.AirportManagement.Airspace.Dtos;

public class FlightInformationRegionExcelDto
{
    public string IcaoIdentifier { get; set; }
    public string Name { get; set; }
    public string Frequency { get; set; }
    public string CountryOrTerritory { get; set; }
}
