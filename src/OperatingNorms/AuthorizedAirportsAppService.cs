/*
 * Application service that lists, reads, creates, updates and deletes authorized-airport records
 * and serves lookup lists for airports and aircraft types. Reads go through the authorized-airport
 * repository and are mapped to DTOs. The aircraft types on each result are then rebuilt from the
 * aircraft lookup service, so only types that service returns survive. Create and update check the
 * input first and hand persistence to the domain manager. The airport repository is queried
 * directly only by the airport lookup.
 */
using Volo.Abp.Application.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;
using Volo.Abp;
using IxbeRio.AirportManagement.OperatingNorms;
using IxbeRio.AircraftManagement.Lookup;
using IxbeRio.AircraftManagement.Shared;
using IxbeRio.Ddd.Application.Contracts.Shared;

namespace IxbeRio.AirportManagement.OperatingNorms;

/// <summary>
/// The Default permission applies to every method. Delete, Create and Edit also need their own
/// permission, so both must be granted.
/// </summary>
[Authorize(AirportManagementPermissions.AuthorizedAirports.Default)]
public class AuthorizedAirportsAppService : AirportManagementAppService, IAuthorizedAirportsAppService
{
    private readonly IAircraftManagementLookupAppService _aircraftManagementLookupAppService;
    private readonly IAuthorizedAirportRepository _authorizedAirportRepository;
    private readonly AuthorizedAirportManager _authorizedAirportManager;

    private readonly IRepository<IxbeRio.AirportManagement.AirportInformation.Airport, Guid> _airportRepository;

    public AuthorizedAirportsAppService(IAircraftManagementLookupAppService aircraftManagementLookupAppService, IAuthorizedAirportRepository authorizedAirportRepository, AuthorizedAirportManager authorizedAirportManager, IRepository<IxbeRio.AirportManagement.AirportInformation.Airport, Guid> airportRepository)
    {
        _aircraftManagementLookupAppService = aircraftManagementLookupAppService;
        _authorizedAirportRepository = authorizedAirportRepository;
        _authorizedAirportManager = authorizedAirportManager;
        _airportRepository = airportRepository;
    }

    public virtual async Task<PagedResultDto<AuthorizedAirportWithNavigationPropertiesDto>> GetListAsync(GetAuthorizedAirportsInput input)
    {
        // Fetched once per call rather than once per row; every row below is filtered against this
        // same full list.
        var aircraftTypesResult = await _aircraftManagementLookupAppService.GetAircraftTypesAsync();

        // Uses the same filters as the page query but without sorting or paging, so TotalCount is
        // the filtered total while Items holds one page.
        var totalCount = await _authorizedAirportRepository.GetCountAsync(input.FilterText, input.AuthorizedAirportType, input.SpecifyAircraftTypes, input.AirportId, input.AircraftTypeId);
        var items = await _authorizedAirportRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.AuthorizedAirportType, input.SpecifyAircraftTypes, input.AirportId, input.AircraftTypeId, input.Sorting, input.MaxResultCount, input.SkipCount);
        var itemDtos = ObjectMapper.Map<List<AuthorizedAirportWithNavigationProperties>, List<AuthorizedAirportWithNavigationPropertiesDto>>(items);

        foreach (var authorizedAirport in itemDtos)
        {
            // The ids are read before the next line overwrites the list. Ids missing from the
            // lookup are dropped: stored ids A and B with a lookup of A and C leave only A.
            var aircraftTypeIds = authorizedAirport.AircraftTypes.Select(x => x.Id).ToList();
            authorizedAirport.AircraftTypes = ObjectMapper.Map<List<IxbeRio.AircraftManagement.Fleet.AircraftTypeDto>, List<IxbeRio.AirportManagement.AirportInformation.AircraftTypeDto>>(aircraftTypesResult.Items.Where(x => aircraftTypeIds.Contains(x.Id)).ToList());
        }

        return new PagedResultDto<AuthorizedAirportWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = itemDtos
        };
    }

    public virtual async Task<AuthorizedAirportWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        var authorizedAirportWithNavigationProperties = await _authorizedAirportRepository.GetWithNavigationPropertiesAsync(id);
        var itemDto = ObjectMapper.Map<AuthorizedAirportWithNavigationProperties, AuthorizedAirportWithNavigationPropertiesDto>(authorizedAirportWithNavigationProperties);

        // Only the ids this record needs are sent to the lookup, instead of loading every aircraft
        // type as the list method does.
        var aircraftTypeIds = itemDto.AircraftTypes.Select(x => x.Id).ToList();

        itemDto.AircraftTypes = ObjectMapper.Map<List<IxbeRio.AircraftManagement.Fleet.AircraftTypeDto>, List<IxbeRio.AirportManagement.AirportInformation.AircraftTypeDto>>((await _aircraftManagementLookupAppService.GetAircraftTypesInGivenIdsAsync(aircraftTypeIds)).Items.ToList());

        return itemDto;
    }

    public virtual async Task<AuthorizedAirportDto> GetAsync(Guid id)
    {
        var authorizedAirport = await _authorizedAirportRepository.GetAsync(id);
        return ObjectMapper.Map<AuthorizedAirport, AuthorizedAirportDto>(authorizedAirport);
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAirportLookupAsync(LookupRequestDto input)
    {
        // The filter is applied only when it is non-blank. It matches any substring of the ICAO
        // identifier, so airports without an identifier are excluded whenever a filter is given.
        var query = (await _airportRepository.GetQueryableAsync()).WhereIf(!string.IsNullOrWhiteSpace(input.Filter), 
                x => x.IcaoIdentifier != null && x.IcaoIdentifier.Contains(input.Filter));

        // For example, SkipCount 20 and MaxResultCount 10 return the 21st to 30th matching
        // airports.
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<IxbeRio.AirportManagement.AirportInformation.Airport>();
        // Counts the unpaged, filtered query synchronously, so it reports all matches rather than
        // the page size.
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<IxbeRio.AirportManagement.AirportInformation.Airport>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    /// <summary>
    /// Only the filter and paging values are forwarded; the manufacturer part of the request is
    /// left unset.
    /// </summary>
    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAircraftTypeLookupAsync(LookupRequestDto input)
    {
        return await _aircraftManagementLookupAppService.GetAircraftTypeLookupAsync(new LookupRequestWithManufacturerDto
        {
            Filter = input.Filter,
            MaxResultCount = input.MaxResultCount,
            SkipCount = input.SkipCount
        });
    }

    [Authorize(AirportManagementPermissions.AuthorizedAirports.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _authorizedAirportRepository.DeleteAsync(id);
    }

    [Authorize(AirportManagementPermissions.AuthorizedAirports.Create)]
    public virtual async Task<AuthorizedAirportDto> CreateAsync(AuthorizedAirportCreateDto input)
    {
        // An empty Guid is treated as no airport supplied.
        if (input.AirportId == default)
        {
            throw new UserFriendlyException(L["The {0} field is required.", L["Airport"]]);
        }

        // Aircraft types are required only when SpecifyAircraftTypes is true. Otherwise the ids,
        // possibly null or empty, go to the manager unchanged.
        if ((input.SpecifyAircraftTypes) && input.AircraftTypeIds.IsNullOrEmpty())
        {
            throw new UserFriendlyException(L["The {0} field is required.", L["AircraftTypes"]]);
        }

        var authorizedAirport = await _authorizedAirportManager.CreateAsync(
        input.AircraftTypeIds, input.AirportId, input.AuthorizedAirportType, input.SpecifyAircraftTypes
        );

        return ObjectMapper.Map<AuthorizedAirport, AuthorizedAirportDto>(authorizedAirport);
    }

    [Authorize(AirportManagementPermissions.AuthorizedAirports.Edit)]
    public virtual async Task<AuthorizedAirportDto> UpdateAsync(Guid id, AuthorizedAirportUpdateDto input)
    {
        var aircraftTypeIds = input.AircraftTypeIds;
        // Unlike create, update keeps only the ids the aircraft lookup recognises. A null list is
        // sent as empty, which then fails the check below.
        if (input.SpecifyAircraftTypes)
        {
            var aircraftTypesData = await _aircraftManagementLookupAppService.GetAircraftTypesInGivenIdsAsync(aircraftTypeIds ?? new List<Guid>());
            aircraftTypeIds = aircraftTypesData.Items.Select(x => x.Id).ToList();

            // This also rejects input whose ids are all unknown, not only an empty list.
            if (!aircraftTypeIds.Any())
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["AircraftTypes"]]);
            }
        }

        // The concurrency stamp from the client is passed through together with the filtered ids.
        var authorizedAirport = await _authorizedAirportManager.UpdateAsync(
        id,
        aircraftTypeIds, input.AuthorizedAirportType, input.SpecifyAircraftTypes, input.ConcurrencyStamp
        );

        return ObjectMapper.Map<AuthorizedAirport, AuthorizedAirportDto>(authorizedAirport);
    }
}
