/*
 * Creates and updates authorized-airport entries. Both paths go through Set, which writes the type
 * and flag and replaces the aircraft-type rows from the given ids. The airport is fixed at
 * creation. Update applies the caller's concurrency stamp only when one is passed.
 */
namespace IxbeRio.AirportManagement.OperatingNorms;

public class AuthorizedAirportManager : AirportManagementDomainService
{
    public virtual async Task<AuthorizedAirport> CreateAsync(IEnumerable<Guid>? aircraftTypeIds, Guid airportId,
        AuthorizedAirportType authorizedAirportType, bool specifyAircraftTypes)
    {
        // The id exists before Set runs, because Set copies it into every aircraft-type row as the
        // owning key.
        var authorizedAirport = new AuthorizedAirport(GuidGenerator.Create()) { AirportId = airportId };
        Set(authorizedAirport, aircraftTypeIds, authorizedAirportType, specifyAircraftTypes);
        return await Repo<AuthorizedAirport>().InsertAsync(authorizedAirport);
    }

    public virtual async Task<AuthorizedAirport> UpdateAsync(Guid id, IEnumerable<Guid>? aircraftTypeIds, AuthorizedAirportType authorizedAirportType,
        bool specifyAircraftTypes, string? concurrencyStamp)
    {
        var authorizedAirport = await Repo<AuthorizedAirport>().GetAsync(id);
        Set(authorizedAirport, aircraftTypeIds, authorizedAirportType, specifyAircraftTypes);
        // A non-null stamp replaces the loaded one, so the save is checked against the version the
        // caller read.
        if (concurrencyStamp != null) authorizedAirport.ConcurrencyStamp = concurrencyStamp;
        return await Repo<AuthorizedAirport>().UpdateAsync(authorizedAirport);
    }

    private static void Set(AuthorizedAirport a, IEnumerable<Guid>? aircraftTypeIds, AuthorizedAirportType authorizedAirportType, bool specifyAircraftTypes)
    {
        a.AuthorizedAirportType = authorizedAirportType;
        a.SpecifyAircraftTypes = specifyAircraftTypes;
        a.AircraftTypes = Children(aircraftTypeIds, x => new AuthorizedAirportAircraftType { AuthorizedAirportId = a.Id, AircraftTypeId = x });
    }
}
