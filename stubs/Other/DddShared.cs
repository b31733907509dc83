// Stand-in for IxbeRio.Ddd.Application.Contracts.Shared (in-house package): lookup DTOs.
using Volo.Abp.Application.Dtos;

namespace IxbeRio.Ddd.Application.Contracts.Shared;

public class LookupDto<TKey>
{
    public TKey Id { get; set; }
    public string DisplayName { get; set; }
}

public class LookupRequestDto : PagedResultRequestDto
{
    public string? Filter { get; set; }
}
