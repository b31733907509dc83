// Stand-in for the IxbeRio.AdministrativeDivision service (HTTP API client in production): answers in memory from Data/AdministrativeDivision.json.
using System.Text.Json;
using IxbeRio.AdministrativeDivision.Globalization;
using IxbeRio.AdministrativeDivision.Lookup;
using IxbeRio.AdministrativeDivision.Shared;
using IxbeRio.Ddd.Application.Contracts.Shared;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Modularity;

namespace IxbeRio.AdministrativeDivision
{
    public class AdministrativeDivisionHttpApiClientModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton<IAdministrativeDivisionLookupAppService, InMemoryAdministrativeDivisionLookupAppService>();
        }
    }

    internal static class StubData
    {
        public static T Load<T>(string fileName)
        {
            var assembly = typeof(StubData).Assembly;
            using var stream = assembly.GetManifestResourceStream(assembly.GetManifestResourceNames().Single(n => n.EndsWith("." + fileName)))!;
            return JsonSerializer.Deserialize<T>(stream, new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
        }

        public static PagedResultDto<LookupDto<Guid>> Page<T>(IEnumerable<T> rows, LookupRequestDto input, Func<T, Guid> id, Func<T, string> name)
        {
            var matches = rows.Where(r => string.IsNullOrWhiteSpace(input.Filter) || name(r).Contains(input.Filter.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
            return new PagedResultDto<LookupDto<Guid>>(matches.Count,
                matches.Skip(input.SkipCount).Take(input.MaxResultCount).Select(r => new LookupDto<Guid> { Id = id(r), DisplayName = name(r) }).ToList());
        }
    }

    internal class AdministrativeDivisionData
    {
        public record Country(Guid Id, string Name, string CountryCode);
        public record Province(Guid Id, Guid CountryId, string Name);
        public record City(Guid Id, Guid CountryId, Guid ProvinceId, string Name, string CityCode);
        public record District(Guid Id, Guid CountryId, Guid CityId, string Name);
        public record Timezone(Guid Id, Guid CountryId, string Name);

        public List<Country> Countries { get; set; } = new();
        public List<Province> Provinces { get; set; } = new();
        public List<City> Cities { get; set; } = new();
        public List<District> Districts { get; set; } = new();
        public List<Timezone> Timezones { get; set; } = new();
    }

    public class InMemoryAdministrativeDivisionLookupAppService : IAdministrativeDivisionLookupAppService
    {
        private static readonly AdministrativeDivisionData Data = StubData.Load<AdministrativeDivisionData>("AdministrativeDivision.json");

        private static bool Is(Guid? filter, Guid value) => filter == null || filter == Guid.Empty || filter == value;

        public Task<PagedResultDto<LookupDto<Guid>>> GetCountryLookupAsync(LookupRequestDto input) =>
            Task.FromResult(StubData.Page(Data.Countries, input, x => x.Id, x => x.Name));

        public Task<PagedResultDto<LookupDto<Guid>>> GetProvinceLookupAsync(LookupRequestWithCountryIdDto input) =>
            Task.FromResult(StubData.Page(Data.Provinces.Where(x => Is(input.CountryId, x.CountryId)), input, x => x.Id, x => x.Name));

        public Task<PagedResultDto<LookupDto<Guid>>> GetCityLookupAsync(LookupRequestWithCountryIdAndProvinceIdDto input) =>
            Task.FromResult(StubData.Page(Data.Cities.Where(x => Is(input.CountryId, x.CountryId) && Is(input.ProvinceId, x.ProvinceId)), input, x => x.Id, x => x.Name));

        public Task<PagedResultDto<LookupDto<Guid>>> GetDistrictLookupAsync(LookupRequestWithCountryIdAndCityIdDto input) =>
            Task.FromResult(StubData.Page(Data.Districts.Where(x => Is(input.CountryId, x.CountryId) && Is(input.CityId, x.CityId)), input, x => x.Id, x => x.Name));

        public Task<PagedResultDto<LookupDto<Guid>>> GetTimezoneLookupAsync(LookupRequestWithCountryIdDto input) =>
            Task.FromResult(StubData.Page(Data.Timezones.Where(x => Is(input.CountryId, x.CountryId)), input, x => x.Id, x => x.Name));

        public Task<CountryCommonDto?> GetCountryAsync(Guid id) =>
            Task.FromResult(Data.Countries.Where(x => x.Id == id).Select(ToDto).FirstOrDefault());

        public Task<ProvinceCommonDto?> GetProvinceAsync(Guid countryId, Guid id) =>
            Task.FromResult(Data.Provinces.Where(x => x.Id == id && x.CountryId == countryId).Select(x => new ProvinceCommonDto { Id = x.Id, Name = x.Name }).FirstOrDefault());

        public Task<CityCommonDto?> GetCityAsync(Guid countryId, Guid id) =>
            Task.FromResult(Data.Cities.Where(x => x.Id == id && x.CountryId == countryId).Select(ToDto).FirstOrDefault());

        public Task<DistrictCommonDto?> GetDistrictAsync(Guid countryId, Guid id) =>
            Task.FromResult(Data.Districts.Where(x => x.Id == id && x.CountryId == countryId).Select(x => new DistrictCommonDto { Id = x.Id, Name = x.Name }).FirstOrDefault());

        public Task<TimezoneCommonDto?> GetTimezoneAsync(Guid id) =>
            Task.FromResult(Data.Timezones.Where(x => x.Id == id).Select(x => new TimezoneCommonDto { Id = x.Id, Name = x.Name }).FirstOrDefault());

        public Task<ListResultDto<CountryCommonDto>> GetCountriesAsync() =>
            Task.FromResult(new ListResultDto<CountryCommonDto>(Data.Countries.Select(ToDto).ToList()));

        public Task<ListResultDto<CityCommonDto>> GetCitiesAsync() =>
            Task.FromResult(new ListResultDto<CityCommonDto>(Data.Cities.Select(ToDto).ToList()));

        private static CountryCommonDto ToDto(AdministrativeDivisionData.Country x) => new() { Id = x.Id, Name = x.Name, CountryCode = x.CountryCode };

        private static CityCommonDto ToDto(AdministrativeDivisionData.City x) => new()
        {
            Id = x.Id, Name = x.Name, CityCode = x.CityCode, CountryCode = Data.Countries.Single(c => c.Id == x.CountryId).CountryCode
        };
    }
}

namespace IxbeRio.AdministrativeDivision.Lookup
{
    public interface IAdministrativeDivisionLookupAppService
    {
        Task<PagedResultDto<LookupDto<Guid>>> GetCountryLookupAsync(LookupRequestDto input);
        Task<PagedResultDto<LookupDto<Guid>>> GetProvinceLookupAsync(LookupRequestWithCountryIdDto input);
        Task<PagedResultDto<LookupDto<Guid>>> GetCityLookupAsync(LookupRequestWithCountryIdAndProvinceIdDto input);
        Task<PagedResultDto<LookupDto<Guid>>> GetDistrictLookupAsync(LookupRequestWithCountryIdAndCityIdDto input);
        Task<PagedResultDto<LookupDto<Guid>>> GetTimezoneLookupAsync(LookupRequestWithCountryIdDto input);
        Task<CountryCommonDto?> GetCountryAsync(Guid id);
        Task<ProvinceCommonDto?> GetProvinceAsync(Guid countryId, Guid id);
        Task<CityCommonDto?> GetCityAsync(Guid countryId, Guid id);
        Task<DistrictCommonDto?> GetDistrictAsync(Guid countryId, Guid id);
        Task<TimezoneCommonDto?> GetTimezoneAsync(Guid id);
        Task<ListResultDto<CountryCommonDto>> GetCountriesAsync();
        Task<ListResultDto<CityCommonDto>> GetCitiesAsync();
    }

    public class CountryCommonDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string CountryCode { get; set; }
    }

    public class ProvinceCommonDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class CityCommonDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string CityCode { get; set; }
        public string CountryCode { get; set; }
    }

    public class DistrictCommonDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}

namespace IxbeRio.AdministrativeDivision.Globalization
{
    public class TimezoneCommonDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}

namespace IxbeRio.AdministrativeDivision.Shared
{
    public class LookupRequestWithCountryIdDto : LookupRequestDto
    {
        public Guid? CountryId { get; set; }
    }

    public class LookupRequestWithCountryIdAndProvinceIdDto : LookupRequestWithCountryIdDto
    {
        public Guid? ProvinceId { get; set; }
    }

    public class LookupRequestWithCountryIdAndCityIdDto : LookupRequestWithCountryIdDto
    {
        public Guid? CityId { get; set; }
    }
}

namespace IxbeRio.AdministrativeDivision.Events
{
    public class SupportedCountriesUpdatedEvent
    {
        public List<SupportedCountryEto> Countries { get; set; } = new();
    }

    public class SupportedCountryEto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
