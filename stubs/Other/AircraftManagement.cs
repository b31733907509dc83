// Stand-in for the IxbeRio.AircraftManagement service (HTTP API client in production): answers in memory from Data/AircraftTypes.json.
using IxbeRio.AdministrativeDivision;
using IxbeRio.AircraftManagement.Fleet;
using IxbeRio.AircraftManagement.Lookup;
using IxbeRio.AircraftManagement.Shared;
using IxbeRio.Ddd.Application.Contracts.Shared;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Modularity;

namespace IxbeRio.AircraftManagement
{
    public class AircraftManagementHttpApiClientModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton<IAircraftManagementLookupAppService, InMemoryAircraftManagementLookupAppService>();
        }
    }

    public class InMemoryAircraftManagementLookupAppService : IAircraftManagementLookupAppService
    {
        private static readonly List<AircraftTypeDto> Data = StubData.Load<List<AircraftTypeDto>>("AircraftTypes.json");

        private static List<AircraftTypeDto> Copy(IEnumerable<AircraftTypeDto> types) =>
            types.Select(x => new AircraftTypeDto { Id = x.Id, Name = x.Name, Manufacturer = x.Manufacturer }).ToList();

        public Task<ListResultDto<AircraftTypeDto>> GetAircraftTypesAsync() =>
            Task.FromResult(new ListResultDto<AircraftTypeDto>(Copy(Data)));

        public Task<ListResultDto<AircraftTypeDto>> GetAircraftTypesInGivenIdsAsync(List<Guid> ids) =>
            Task.FromResult(new ListResultDto<AircraftTypeDto>(Copy(Data.Where(x => ids.Contains(x.Id)))));

        public Task<PagedResultDto<LookupDto<Guid>>> GetAircraftTypeLookupAsync(LookupRequestWithManufacturerDto input) =>
            Task.FromResult(StubData.Page(
                Data.Where(x => string.IsNullOrWhiteSpace(input.Manufacturer) || string.Equals(x.Manufacturer, input.Manufacturer.Trim(), StringComparison.OrdinalIgnoreCase)),
                input, x => x.Id, x => x.Name));

        public Task<AircraftTypeDto?> FindAircraftTypeByIdAsync(Guid id) =>
            Task.FromResult(Copy(Data.Where(x => x.Id == id)).FirstOrDefault());

        public Task<AircraftTypeDto?> FindAircraftTypeByNameAsync(string name) =>
            Task.FromResult(Copy(Data.Where(x => string.Equals(x.Name, name?.Trim(), StringComparison.OrdinalIgnoreCase))).FirstOrDefault());
    }
}

namespace IxbeRio.AircraftManagement.Lookup
{
    public interface IAircraftManagementLookupAppService
    {
        Task<ListResultDto<AircraftTypeDto>> GetAircraftTypesAsync();
        Task<ListResultDto<AircraftTypeDto>> GetAircraftTypesInGivenIdsAsync(List<Guid> ids);
        Task<PagedResultDto<LookupDto<Guid>>> GetAircraftTypeLookupAsync(LookupRequestWithManufacturerDto input);
        Task<AircraftTypeDto?> FindAircraftTypeByIdAsync(Guid id);
        Task<AircraftTypeDto?> FindAircraftTypeByNameAsync(string name);
    }
}

namespace IxbeRio.AircraftManagement.Fleet
{
    public class AircraftTypeDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
    }
}

namespace IxbeRio.AircraftManagement.Shared
{
    public class LookupRequestWithManufacturerDto : LookupRequestDto
    {
        public string? Manufacturer { get; set; }
    }
}
