/*
 * Updates a region's identifier, type and name. A blank identifier is rejected, and the caller's
 * concurrency stamp is applied only when one is given.
 */
using Volo.Abp;

namespace IxbeRio.AirportManagement.Airspace;

public class FlightInformationRegionManager : AirportManagementDomainService
{
    public virtual async Task<FlightInformationRegion> UpdateAsync(Guid id, string icaoIdentifier, FlightInformationRegionType? type, string? name,
        string? concurrencyStamp)
    {
        var region = await Repo<FlightInformationRegion>().GetAsync(id);
        // Throws for a null or whitespace identifier before the repository update, so the stored
        // region stays unchanged.
        region.IcaoIdentifier = Check.NotNullOrWhiteSpace(icaoIdentifier, nameof(icaoIdentifier));
        region.Type = type;
        region.Name = name;
        if (concurrencyStamp != null) region.ConcurrencyStamp = concurrencyStamp;
        return await Repo<FlightInformationRegion>().UpdateAsync(region);
    }
}
