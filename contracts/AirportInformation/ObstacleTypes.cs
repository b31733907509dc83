/*
 * Contracts for the obstacle-type catalogue: an audited read DTO, create and update inputs, and a
 * paged, filterable CRUD service.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class ObstacleTypeDto : FullAuditedEntityDto<Guid>
{
    /// <summary>
    /// ObstacleTypeCode exists only on the read DTO; neither input sets it.
    /// </summary>
    public int ObstacleTypeCode { get; set; }
    public string Name { get; set; }
    public string Abbreviation { get; set; }
}

public class ObstacleTypeCreateDto
{
    public string Name { get; set; }
    public string Abbreviation { get; set; }
}

/// <summary>
/// Adds nothing, so create and update accept the same Name and Abbreviation fields.
/// </summary>
public class ObstacleTypeUpdateDto : ObstacleTypeCreateDto
{
}

public class GetObstacleTypesInput : PagedAndSortedResultRequestDto
{
    public string? FilterText { get; set; }
    public string? Name { get; set; }
    public string? Abbreviation { get; set; }
}

public interface IObstacleTypesAppService : IApplicationService
{
    Task<PagedResultDto<ObstacleTypeDto>> GetListAsync(GetObstacleTypesInput input);
    Task<ObstacleTypeDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<ObstacleTypeDto> CreateAsync(ObstacleTypeCreateDto input);
    Task<ObstacleTypeDto> UpdateAsync(Guid id, ObstacleTypeUpdateDto input);
}
