/*
 * Contracts for EOSID settings that apply to a set of QFUs, and optionally a set of aircraft
 * types, under one airport. The update input carries both id lists and, like the read DTO, a
 * concurrency stamp to return unchanged.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class QfuEosidSettingCreateDto
{
    public List<Guid> AircraftTypeIds { get; set; } = new();
    /// <summary>
    /// Unlike an available limit, which belongs to one QFU, a setting holds a list of QFU ids, and
    /// the update input can also change that list.
    /// </summary>
    public List<Guid> QfuIds { get; set; } = new();
    public Guid? AirportId { get; set; }
    public bool IsEnabled { get; set; }
    public bool SpecifyAircraftTypes { get; set; }
}

public class QfuEosidSettingUpdateDto : IHasConcurrencyStamp
{
    public List<Guid> AircraftTypeIds { get; set; } = new();
    public List<Guid> QfuIds { get; set; } = new();
    public bool IsEnabled { get; set; }
    public bool SpecifyAircraftTypes { get; set; }
    public string ConcurrencyStamp { get; set; }
}

/// <summary>
/// The read DTO carries neither id list; the navigation DTO returns the QFUs and aircraft types as
/// full DTOs.
/// </summary>
public class QfuEosidSettingDto : FullAuditedEntityDto<Guid>, IHasConcurrencyStamp
{
    public Guid? AirportId { get; set; }
    public bool IsEnabled { get; set; }
    public bool SpecifyAircraftTypes { get; set; }
    public string ConcurrencyStamp { get; set; }
}

public class QfuEosidSettingWithNavigationPropertiesDto
{
    public QfuEosidSettingDto QfuEosidSetting { get; set; }
    public AirportDto? Airport { get; set; }
    public List<QfuDto> Qfus { get; set; }
    public List<AircraftTypeDto> AircraftTypes { get; set; }
}

public class GetQfuEosidSettingsInput : PagedAndSortedResultRequestDto
{
    public string? FilterText { get; set; }
    public bool? IsEnabled { get; set; }
    public bool? SpecifyAircraftTypes { get; set; }
    public Guid? AirportId { get; set; }
    public Guid? AircraftTypeId { get; set; }
    /// <summary>
    /// The filters take a single aircraft type id and a single QFU id.
    /// </summary>
    public Guid? QfuId { get; set; }
}

public interface IQfuEosidSettingsAppService : IApplicationService
{
    Task<PagedResultDto<QfuEosidSettingWithNavigationPropertiesDto>> GetListAsync(GetQfuEosidSettingsInput input);
    Task<QfuEosidSettingWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<QfuEosidSettingDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid?>>> GetAirportLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetAircraftTypeLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetQfuLookupAsync(LookupRequestWithAirportIdDto input);
    Task DeleteAsync(Guid id);
    Task<QfuEosidSettingDto> CreateAsync(QfuEosidSettingCreateDto input);
    Task<QfuEosidSettingDto> UpdateAsync(Guid id, QfuEosidSettingUpdateDto input);
}
