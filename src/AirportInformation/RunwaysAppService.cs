/*
 * An ABP application service that lets users with the runways permission read runways, with extra
 * permissions for delete, create and edit. Reads go straight to the runway repository, and the
 * results are mapped to DTOs. Create and update pass the individual fields to the runway domain
 * manager and map the entity it returns. A separate lookup pages airports by ICAO identifier so
 * callers can choose a runway's airport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using IxbeRio.Ddd.Application.Contracts.Shared;
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

[Authorize("AirportManagement.Runways")]
public class RunwaysAppService : ApplicationService, IRunwaysAppService
{
    private readonly IRunwayRepository _runwayRepository;
    private readonly RunwayManager _runwayManager;
    private readonly IRepository<Airport, Guid> _airportRepository;

    public RunwaysAppService(IRunwayRepository runwayRepository, RunwayManager runwayManager, IRepository<Airport, Guid> airportRepository)
    {
        _runwayRepository = runwayRepository;
        _runwayManager = runwayManager;
        _airportRepository = airportRepository;
    }

    public virtual async Task<PagedResultDto<RunwayWithNavigationPropertiesDto>> GetListAsync(GetRunwaysInput input)
    {
        // The count and the page get the same four filters, so TotalCount is the size of the whole
        // filtered set while Items holds only the requested slice.
        var totalCount = await _runwayRepository.GetCountAsync(input.FilterText, input.RunwayIdentification, input.RunwayPavement, input.AirportId);
        var items = await _runwayRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.RunwayIdentification, input.RunwayPavement, input.AirportId, input.Sorting, input.MaxResultCount, input.SkipCount);
        return new PagedResultDto<RunwayWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<RunwayWithNavigationProperties>, List<RunwayWithNavigationPropertiesDto>>(items)
        };
    }

    public virtual async Task<RunwayWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper.Map<RunwayWithNavigationProperties, RunwayWithNavigationPropertiesDto>(await _runwayRepository.GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<RunwayDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<Runway, RunwayDto>(await _runwayRepository.GetAsync(id));
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAirportLookupAsync(LookupRequestDto input)
    {
        // The filter applies only when the text is not blank. Airports with a null identifier are
        // then excluded, and a blank filter returns every airport.
        var query = (await _airportRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.IcaoIdentifier != null && x.IcaoIdentifier.Contains(input.Filter));

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Airport>();
        // The count runs on the query before paging, so it reports all matches, not just the
        // returned page, as a separate database call.
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Airport>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    /// <summary>
    /// This permission applies on top of the class-level runways permission.
    /// </summary>
    [Authorize("AirportManagement.Runways.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _runwayRepository.DeleteAsync(id);
    }

    [Authorize("AirportManagement.Runways.Create")]
    public virtual async Task<RunwayDto> CreateAsync(RunwayCreateDto input)
    {
        // A default Guid means no airport was chosen. The request is rejected here with a
        // localized required-field message before the manager is called.
        if (input.AirportId == default)
        {
            throw new UserFriendlyException(L["The {0} field is required.", L["Airport"]]);
        }

        var runway = await _runwayManager.CreateAsync(
            input.AirportId, input.RunwayIdentification, input.WidthInMeters, input.LengthInMeters, input.Strength, input.MagneticBearing, input.RunwayPavement, input.StabilizedShoulderInMeters
        );

        return ObjectMapper.Map<Runway, RunwayDto>(runway);
    }

    [Authorize("AirportManagement.Runways.Edit")]
    public virtual async Task<RunwayDto> UpdateAsync(Guid id, RunwayUpdateDto input)
    {
        // Neither the airport nor the runway identification is passed, so an update cannot change
        // them.
        var runway = await _runwayManager.UpdateAsync(
            id, input.WidthInMeters, input.LengthInMeters, input.Strength, input.MagneticBearing, input.RunwayPavement, input.StabilizedShoulderInMeters
        );

        return ObjectMapper.Map<Runway, RunwayDto>(runway);
    }
}
