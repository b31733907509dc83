/*
 * Contracts for listing, reading, deleting and updating flight information regions, with a country
 * lookup; there is no create operation. Both the read DTO and the update DTO carry a
 * ConcurrencyStamp. A client sends back the stamp it read, and ABP can reject an update made
 * against a stale stamp.
 */
namespace IxbeRio.AirportManagement.Airspace;

public class FlightInformationRegionDto : FullAuditedEntityDto<Guid>, IHasConcurrencyStamp
{
    public string IcaoIdentifier { get; set; }
    public FlightInformationRegionType? Type { get; set; }
    public string? Name { get; set; }
    public string? Frequency { get; set; }
    public string ConcurrencyStamp { get; set; }
}

public class FlightInformationRegionUpdateDto : IHasConcurrencyStamp
{
    /// <summary>
    /// The update DTO has no Frequency, so frequency cannot be changed through UpdateAsync.
    /// </summary>
    public string IcaoIdentifier { get; set; }
    public FlightInformationRegionType? Type { get; set; }
    public string? Name { get; set; }
    public string ConcurrencyStamp { get; set; }
}

public class GetFlightInformationRegionsInput : PagedAndSortedResultRequestDto
{
    public string? FilterText { get; set; }
    public string? IcaoIdentifier { get; set; }
    public FlightInformationRegionType? Type { get; set; }
    public string? Name { get; set; }
    public Guid? CountryId { get; set; }
}

public interface IFlightInformationRegionsAppService : IApplicationService
{
    Task<PagedResultDto<FlightInformationRegionDto>> GetListAsync(GetFlightInformationRegionsInput input);
    Task<FlightInformationRegionDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetCountryLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<FlightInformationRegionDto> UpdateAsync(Guid id, FlightInformationRegionUpdateDto input);
}
