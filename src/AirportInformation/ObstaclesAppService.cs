/*
 * Serves obstacles to a client: filtered and paged lists, single reads with or without linked
 * entities, create, update and delete, plus lookup endpoints for selection lists. The lookups
 * build a filtered queryable with WhereIf, fetch one page, then count the unpaged filtered query
 * for TotalCount. The runway lookup needs an airport id and the QFU lookup needs a runway id, so a
 * client picks an airport, then a runway, then a QFU. Aerodrome obstacles are also scoped to an
 * airport. Create, update and delete go through ObstacleManager, and create first rejects input
 * that has no QFU.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using IxbeRio.AirportManagement.AirportInformation.Dtos;
using IxbeRio.Ddd.Application.Contracts.Shared;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;

namespace IxbeRio.AirportManagement.AirportInformation;

/// <summary>
/// Every method needs this base permission, and a method with its own attribute needs both
/// permissions.
/// </summary>
[Authorize("AirportManagement.Obstacles")]
public class ObstaclesAppService : ApplicationService, IObstaclesAppService
{
    private readonly IObstacleRepository _obstacleRepository;
    private readonly ObstacleManager _obstacleManager;

    private readonly IRepository<Qfu, Guid> _qfuRepository;
    private readonly IRepository<Runway, Guid> _runwayRepository;
    private readonly IRepository<Airport, Guid> _airportRepository;
    private readonly IRepository<AerodromeObstacle, Guid> _aerodromeObstacleRepository;
    private readonly IRepository<ObstacleType, Guid> _obstacleTypeRepository;

    public ObstaclesAppService(IObstacleRepository obstacleRepository,
        ObstacleManager obstacleManager,
        IRepository<Qfu, Guid> qfuRepository,
        IRepository<Runway, Guid> runwayRepository,
        IRepository<Airport, Guid> airportRepository,
        IRepository<AerodromeObstacle, Guid> aerodromeObstacleRepository,
        IRepository<ObstacleType, Guid> obstacleTypeRepository)
    {
        _obstacleRepository = obstacleRepository;
        _obstacleManager = obstacleManager;
        _qfuRepository = qfuRepository;
        _runwayRepository = runwayRepository;
        _airportRepository = airportRepository;
        _aerodromeObstacleRepository = aerodromeObstacleRepository;
        _obstacleTypeRepository = obstacleTypeRepository;
    }

    public virtual async Task<PagedResultDto<ObstacleWithNavigationPropertiesDto>> GetListAsync(
        GetObstaclesInput input)
    {
        // The count and the list use the same five id filters and text filter, so TotalCount
        // covers all matches and not only the current page.
        var totalCount =
            await _obstacleRepository.GetCountAsync(input.FilterText, input.QfuId, input.RunwayId, input.AirportId,
                input.AerodromeObstacleId, input.ObstacleTypeId);
        var items = await _obstacleRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.QfuId,
            input.RunwayId, input.AirportId, input.AerodromeObstacleId, input.ObstacleTypeId, input.Sorting,
            input.MaxResultCount, input.SkipCount);
        return new PagedResultDto<ObstacleWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<ObstacleWithNavigationProperties>,
                    List<ObstacleWithNavigationPropertiesDto>>(
                    items)
        };
    }

    /// <summary>
    /// Unlike GetAsync, this returns the obstacle together with its linked entities, loaded by the
    /// repository's navigation-property query.
    /// </summary>
    public virtual async Task<ObstacleWithNavigationPropertiesDto>
        GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper
            .Map<ObstacleWithNavigationProperties, ObstacleWithNavigationPropertiesDto
            >(await _obstacleRepository
                .GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<ObstacleDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<Obstacle, ObstacleDto>(await _obstacleRepository.GetAsync(id));
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetQfuLookupAsync(LookupRequestWithRunwayIdDto input)
    {
        // Without a runway the first WhereIf adds x => false, so the result is empty; for example,
        // RunwayId = Guid.Empty gives no items and TotalCount 0. The Ident filter compares the
        // text as given and does not upper-case it, unlike the runway and airport lookups.
        var query = (await _qfuRepository.GetQueryableAsync()).WhereIf(input.RunwayId == null || input.RunwayId == Guid.Empty, x => false)
            .WhereIf(input.RunwayId != null && input.RunwayId != Guid.Empty, x => x.RunwayId == input.RunwayId!.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => (x.Ident != null && x.Ident.Contains(input.Filter)));

        // Paging is applied only to the fetched list. The count runs on the filtered query without
        // Skip/Take, so it is the total number of matches.
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Qfu>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Qfu>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetRunwayLookupAsync(LookupRequestWithAirportIdDto input)
    {
        // Same gating as the QFU lookup, but on AirportId. The filter upper-cases both sides, so
        // "09l" and "09L" match the same runway identifications.
        var query = (await _runwayRepository.GetQueryableAsync()).WhereIf(input.AirportId == null || input.AirportId == Guid.Empty, x => false)
            .WhereIf(input.AirportId != null && input.AirportId != Guid.Empty, x => x.AirportId == input.AirportId!.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => (x.RunwayIdentification != null &&
                      x.RunwayIdentification.ToUpper().Contains(input.Filter.ToUpper())));

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Runway>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid?>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Runway>, List<LookupDto<Guid?>>>(lookupData)
        };
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetAirportLookupAsync(LookupRequestDto input)
    {
        // This lookup has no parent id. An empty or whitespace filter returns every airport one
        // page at a time. Otherwise a row matches if the upper-cased filter appears in the ICAO
        // identifier, the IATA code or the name; for example, "abc" becomes "ABC" and is checked
        // against all three fields.
        var query = (await _airportRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => (x.IcaoIdentifier != null &&
                      x.IcaoIdentifier.ToUpper().Contains(input.Filter.ToUpper())) ||
                     (x.IataCode != null && x.IataCode.ToUpper().Contains(input.Filter.ToUpper())) ||
                     (x.Name != null && x.Name.ToUpper().Contains(input.Filter.ToUpper())));

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Airport>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid?>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Airport>, List<LookupDto<Guid?>>>(lookupData)
        };
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid?>>>
        GetAerodromeObstacleLookupAsync(LookupRequestWithAirportIdDto input)
    {
        // Aerodrome obstacles are listed only for a given airport, and no text filter is applied.
        var query = (await _aerodromeObstacleRepository.GetQueryableAsync())
            .WhereIf(input.AirportId == null || input.AirportId == Guid.Empty, x => false)
            .WhereIf(input.AirportId != null && input.AirportId != Guid.Empty, x => x.AirportId == input.AirportId!.Value);

        // Ordering by SerialNumber before PageBy keeps the pages in serial order. The other
        // lookups page without an explicit order.
        var lookupData = await query.OrderBy(x => x.SerialNumber).PageBy(input.SkipCount, input.MaxResultCount)
            .ToDynamicListAsync<AerodromeObstacle>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid?>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<AerodromeObstacle>, List<LookupDto<Guid?>>>(lookupData)
        };
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetObstacleTypeLookupAsync(LookupRequestDto input)
    {
        // Only the abbreviation is searched, and the filter text is compared as given.
        var query = (await _obstacleTypeRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.Abbreviation != null && x.Abbreviation.Contains(input.Filter));
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<ObstacleType>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid?>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<ObstacleType>, List<LookupDto<Guid?>>>(lookupData)
        };
    }

    [Authorize("AirportManagement.Obstacles.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        // Unlike obstacle types, deletion goes through the domain manager rather than directly to
        // the repository.
        await _obstacleManager.DeleteAsync(id);
    }

    [Authorize("AirportManagement.Obstacles.Create")]
    public virtual async Task<ObstacleDto> CreateAsync(ObstacleCreateDto input)
    {
        // An unset QFU id (the type's default value) is rejected before the manager is called, so
        // no obstacle is created. The localized message gets the localized "Qfu" label as its {0}
        // argument.
        if (input.QfuId == default)
        {
            throw new UserFriendlyException(L["The {0} field is required.", L["Qfu"]]);
        }

        // The QFU and the aerodrome obstacle links are set only here. The three measurements are
        // passed as received.
        var obstacle = await _obstacleManager.CreateAsync(input.QfuId, input.AerodromeObstacleId,
            input.ObstacleTypeId, input.DistanceInMetersToEoT, input.HeightInFeetToEoT, input.LatDistanceInMeters);

        return ObjectMapper.Map<Obstacle, ObstacleDto>(obstacle);
    }

    [Authorize("AirportManagement.Obstacles.Edit")]
    public virtual async Task<ObstacleDto> UpdateAsync(Guid id, ObstacleUpdateDto input)
    {
        // Update sends only the obstacle type and the three measurements, so this path cannot
        // change an obstacle's QFU or aerodrome obstacle.
        var obstacle = await _obstacleManager.UpdateAsync(id, input.ObstacleTypeId, input.DistanceInMetersToEoT,
            input.HeightInFeetToEoT, input.LatDistanceInMeters);

        return ObjectMapper.Map<Obstacle, ObstacleDto>(obstacle);
    }
}
