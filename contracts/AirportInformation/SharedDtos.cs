/*
 * Lookup requests that can narrow results to one airport or one runway, and a small aircraft type
 * summary with its name and manufacturer.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class LookupRequestWithAirportIdDto : LookupRequestDto
{
    public Guid? AirportId { get; set; }
}

public class LookupRequestWithRunwayIdDto : LookupRequestDto
{
    public Guid? RunwayId { get; set; }
}

public class AircraftTypeDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Manufacturer { get; set; }
}
