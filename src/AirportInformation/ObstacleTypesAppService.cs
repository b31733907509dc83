/*
 * Exposes list, read, create, update and delete operations for obstacle types and returns them as
 * DTOs mapped through ObjectMapper. Reads and deletes go straight to the obstacle type repository.
 * Create and update go through ObstacleTypeManager, so any rules that apply to building or
 * changing an obstacle type live there and not here.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using IxbeRio.AirportManagement.AirportInformation.Dtos;
using IxbeRio.Ddd.Application.Contracts.Shared;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;

namespace IxbeRio.AirportManagement.AirportInformation;

/// <summary>
/// The class-level policy applies to every method, so a method with its own policy needs both the
/// base permission and its specific one.
/// </summary>
[Authorize("AirportManagement.ObstacleTypes")]
public class ObstacleTypesAppService : ApplicationService, IObstacleTypesAppService
{
    private readonly IObstacleTypeRepository _obstacleTypeRepository;
    private readonly ObstacleTypeManager _obstacleTypeManager;

    public ObstacleTypesAppService(IObstacleTypeRepository obstacleTypeRepository,
        ObstacleTypeManager obstacleTypeManager)
    {
        _obstacleTypeRepository = obstacleTypeRepository;
        _obstacleTypeManager = obstacleTypeManager;
    }

    public virtual async Task<PagedResultDto<ObstacleTypeDto>> GetListAsync(GetObstacleTypesInput input)
    {
        // The count and the page get the same three filters, so TotalCount is the number of all
        // matching rows, not just the rows on this page.
        var totalCount = await _obstacleTypeRepository.GetCountAsync(input.FilterText, input.Name, input.Abbreviation);
        var items = await _obstacleTypeRepository.GetListAsync(input.FilterText, input.Name, input.Abbreviation,
            input.Sorting, input.MaxResultCount, input.SkipCount);
        return new PagedResultDto<ObstacleTypeDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<ObstacleType>, List<ObstacleTypeDto>>(items)
        };
    }

    public virtual async Task<ObstacleTypeDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<ObstacleType, ObstacleTypeDto>(await _obstacleTypeRepository.GetAsync(id));
    }

    [Authorize("AirportManagement.ObstacleTypes.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        // Deletion goes directly to the repository and bypasses ObstacleTypeManager, unlike create
        // and update.
        await _obstacleTypeRepository.DeleteAsync(id);
    }


    [Authorize("AirportManagement.ObstacleTypes.Create")]
    public virtual async Task<ObstacleTypeDto> CreateAsync(ObstacleTypeCreateDto input)
    {
        var obstacleType = await _obstacleTypeManager.CreateAsync(input.Name, input.Abbreviation);

        return ObjectMapper.Map<ObstacleType, ObstacleTypeDto>(obstacleType);
    }

    [Authorize("AirportManagement.ObstacleTypes.Edit")]
    public virtual async Task<ObstacleTypeDto> UpdateAsync(Guid id, ObstacleTypeUpdateDto input)
    {
        // The manager finds the entity by id and applies the new name and abbreviation; this
        // method only maps the returned entity back to a DTO.
        var obstacleType = await _obstacleTypeManager.UpdateAsync(id, input.Name, input.Abbreviation);

        return ObjectMapper.Map<ObstacleType, ObstacleTypeDto>(obstacleType);
    }
}
