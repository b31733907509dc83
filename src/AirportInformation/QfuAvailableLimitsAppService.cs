/*
 * Application service for QfuAvailableLimit records: paged and single reads, lookup lists for
 * airports, Qfus and aircraft types, plus create, update and delete. Reads take entities with
 * navigation properties from the repository and map them to DTOs. They then replace each DTO's
 * aircraft type list with entries fetched from the aircraft management lookup service, matched by
 * Id. Create and update check the input first and then hand the values to
 * QfuAvailableLimitManager. Delete goes straight to the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using IxbeRio.AircraftManagement.Lookup;
using IxbeRio.Ddd.Application.Contracts.Shared;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation
{
    /// <summary>
    /// This policy applies to every method; the delete, create and edit methods must also pass
    /// their own policies.
    /// </summary>
    [Authorize("AirportManagement.QfuAvailableLimits")]
    public class QfuAvailableLimitsAppService : AirportManagementAppService, IQfuAvailableLimitsAppService
    {
        #region 字段
        /// <summary>
        ///     机场管理-航空器信息-查询服务
        /// </summary>
        private readonly IAircraftManagementLookupAppService _aircraftManagementLookupAppService;
        /// <summary>
        ///     跑道可用长度表仓储
        /// </summary>
        private readonly IQfuAvailableLimitRepository _qfuAvailableLimitRepository;
        /// <summary>
        ///     跑道可用长度表管理器
        /// </summary>
        private readonly QfuAvailableLimitManager _qfuAvailableLimitManager;
        /// <summary>
        ///     机场仓储
        /// </summary>
        private readonly IRepository<Airport, Guid> _airportRepository;
        /// <summary>
        ///     跑道方向仓储
        /// </summary>
        private readonly IRepository<Qfu, Guid> _qfuRepository;
        #endregion


        #region 构造函数

        public QfuAvailableLimitsAppService(
            IAircraftManagementLookupAppService aircraftManagementLookupAppService,
            IQfuAvailableLimitRepository qfuAvailableLimitRepository,
            QfuAvailableLimitManager qfuAvailableLimitManager,
            IRepository<Airport, Guid> airportRepository,
            IRepository<Qfu, Guid> qfuRepository)
        {
            _aircraftManagementLookupAppService = aircraftManagementLookupAppService;
            _qfuAvailableLimitRepository = qfuAvailableLimitRepository;
            _qfuAvailableLimitManager = qfuAvailableLimitManager;
            _airportRepository = airportRepository;
            _qfuRepository = qfuRepository;
        }
        #endregion


        #region 方法
        public virtual async Task<PagedResultDto<QfuAvailableLimitWithNavigationPropertiesDto>> GetListAsync(GetQfuAvailableLimitsInput input)
        {
            // Aircraft types are fetched once, before the loop, with no id filter, so every row is
            // matched in memory rather than by one call per row.
            var aircraftTypesResult = await _aircraftManagementLookupAppService.GetAircraftTypesAsync().ConfigureAwait(false);
            // The count uses the same filters but no paging, so TotalCount covers every match
            // while Items holds only the requested page.
            var totalCount = await _qfuAvailableLimitRepository.GetCountAsync(input.FilterText, input.RunwayAvailableStage, input.IsEnabled, input.SpecifyAircraftTypes, input.AirportId, input.QfuId, input.AircraftTypeId).ConfigureAwait(false);
            var items = await _qfuAvailableLimitRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.RunwayAvailableStage, input.IsEnabled, input.SpecifyAircraftTypes, input.AirportId, input.QfuId, input.AircraftTypeId, input.Sorting, input.MaxResultCount, input.SkipCount).ConfigureAwait(false);
            var qfuAvailableLimitWithNavigationPropertiesDtos = ObjectMapper.Map<List<QfuAvailableLimitWithNavigationProperties>, List<QfuAvailableLimitWithNavigationPropertiesDto>>(items);
            foreach (var dto in qfuAvailableLimitWithNavigationPropertiesDtos)
            {
                // Only the ids from the mapped aircraft types are kept. Ids missing from the
                // lookup result drop out. For example, ids {A, B} with only A returned leaves a
                // one-entry list.
                var aircraftTypeIds = dto.AircraftTypes.Select(x => x.Id).ToList();
                // Converts the aircraft management module's AircraftTypeDto into this module's
                // AircraftTypeDto.
                dto.AircraftTypes = ObjectMapper.Map<List<IxbeRio.AircraftManagement.Fleet.AircraftTypeDto>, List<AircraftTypeDto>>(aircraftTypesResult.Items.Where(x => aircraftTypeIds.Contains(x.Id)).ToList());
            }
            return new PagedResultDto<QfuAvailableLimitWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = qfuAvailableLimitWithNavigationPropertiesDtos
            };
        }

        public virtual async Task<QfuAvailableLimitWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            // Unlike GetListAsync, this asks the lookup service only for the ids this record
            // holds.
            var itemDto = ObjectMapper.Map<QfuAvailableLimitWithNavigationProperties, QfuAvailableLimitWithNavigationPropertiesDto>(await _qfuAvailableLimitRepository.GetWithNavigationPropertiesAsync(id).ConfigureAwait(false));
            var aircraftTypeIds = itemDto.AircraftTypes.Select(x => x.Id).ToList();
            itemDto.AircraftTypes = ObjectMapper.Map<List<IxbeRio.AircraftManagement.Fleet.AircraftTypeDto>, List<AircraftTypeDto>>((await _aircraftManagementLookupAppService.GetAircraftTypesInGivenIdsAsync(aircraftTypeIds).ConfigureAwait(false)).Items.ToList());
            return itemDto;
        }

        public virtual async Task<QfuAvailableLimitDto> GetAsync(Guid id)
        {
            // Returns the bare entity DTO, without navigation properties or aircraft type details.
            return ObjectMapper.Map<QfuAvailableLimit, QfuAvailableLimitDto>(await _qfuAvailableLimitRepository.GetAsync(id).ConfigureAwait(false));
        }

        /// <summary>
        ///     获取机场查询列表
        /// </summary>
        /// <param name="input">参数</param>
        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetAirportLookupAsync(LookupRequestDto input)
        {
            // The filter is added only when it is non-blank. It is a substring match on
            // IcaoIdentifier, and airports with a null identifier are excluded whenever a filter
            // is given.
            var query = (await _airportRepository.GetQueryableAsync().ConfigureAwait(false))
                      .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.IcaoIdentifier != null && x.IcaoIdentifier.Contains(input.Filter));

            // The page is loaded first. The count then runs as a separate query on the unpaged
            // query, so it covers all matches.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Airport>().ConfigureAwait(false);
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid?>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Airport>, List<LookupDto<Guid?>>>(lookupData),
            };
        }

        /// <summary>
        ///     获取跑道方向查询列表
        /// </summary>
        /// <param name="input">参数</param>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetQfuLookupAsync(LookupRequestWithAirportIdDto input)
        {
            // Without an AirportId the x => false clause empties the query, so the result is zero
            // items with TotalCount 0 rather than Qfus from every airport. The `!` on AirportId is
            // only evaluated when HasValue is true.
            var query = (await _qfuRepository.GetQueryableAsync().ConfigureAwait(false))
                      .WhereIf(!input.AirportId.HasValue, x => false)
                      .WhereIf(input.AirportId.HasValue, x => x.AirportId == input.AirportId!.Value)
                      .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.RunwayIdentifier != null && x.RunwayIdentifier.Contains(input.Filter));

            // Paging is applied here and TotalCount is taken from the unpaged query, the same
            // pattern as the airport lookup.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Qfu>().ConfigureAwait(false);
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Qfu>, List<LookupDto<Guid>>>(lookupData),
            };
        }

        /// <summary>
        ///     获取航空器类型查询列表
        /// </summary>
        /// <param name="input">参数</param>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAircraftTypeLookupAsync(LookupRequestDto input)
        {
            // Forwards to the aircraft management lookup. Only the filter and paging fields are
            // copied into its request type.
            return await _aircraftManagementLookupAppService.GetAircraftTypeLookupAsync(new IxbeRio.AircraftManagement.Shared.LookupRequestWithManufacturerDto
            {
                Filter = input.Filter,
                MaxResultCount = input.MaxResultCount,
                SkipCount = input.SkipCount
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Needs the Delete policy in addition to the class-level policy.
        /// </summary>
        [Authorize("AirportManagement.QfuAvailableLimits.Delete")]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _qfuAvailableLimitRepository.DeleteAsync(id).ConfigureAwait(false);
        }

        [Authorize("AirportManagement.QfuAvailableLimits.Create")]
        public virtual async Task<QfuAvailableLimitDto> CreateAsync(QfuAvailableLimitCreateDto input)
        {
            // A Guid equal to default (Guid.Empty) counts as missing.
            if (input.QfuId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Qfu"]]);
            }
            // When SpecifyAircraftTypes is true, a null or empty id list is rejected. The ids are
            // otherwise passed on as sent; UpdateAsync instead keeps only ids the lookup service
            // returns.
            if (input.SpecifyAircraftTypes && input.AircraftTypeIds.IsNullOrEmpty())
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["AircraftTypes"]]);
            }
            // The manager builds the entity from these values, and the returned entity is mapped
            // to the response DTO.
            var qfuAvailableLimit = await _qfuAvailableLimitManager.CreateAsync(
            input.AircraftTypeIds, input.AirportId, input.QfuId, input.RunwayAvailableStage, input.IsEnabled, input.SpecifyAircraftTypes).ConfigureAwait(false);

            return ObjectMapper.Map<QfuAvailableLimit, QfuAvailableLimitDto>(qfuAvailableLimit);
        }

        [Authorize("AirportManagement.QfuAvailableLimits.Edit")]
        public virtual async Task<QfuAvailableLimitDto> UpdateAsync(Guid id, QfuAvailableLimitUpdateDto input)
        {
            // When SpecifyAircraftTypes is false, the ids go to the manager unchanged.
            var aircraftTypeIds = input.AircraftTypeIds;
            if (input.SpecifyAircraftTypes)
            {
                // The ids are narrowed to those the aircraft management service returns, and a
                // null list is sent as empty. For example, [A, X] with X unknown becomes [A],
                // while [X] alone becomes empty and triggers the error below.
                aircraftTypeIds = (await _aircraftManagementLookupAppService.GetAircraftTypesInGivenIdsAsync(aircraftTypeIds ?? new List<Guid>()).ConfigureAwait(false)).Items.Select(x => x.Id).ToList();
                if (!aircraftTypeIds.Any())
                {
                    throw new UserFriendlyException(L["The {0} field is required.", L["AircraftTypes"]]);
                }
            }

            // The caller's ConcurrencyStamp is passed along with the checked ids and flags, and
            // the updated entity is mapped back to a DTO.
            var qfuAvailableLimit = await _qfuAvailableLimitManager.UpdateAsync(
            id, aircraftTypeIds, input.RunwayAvailableStage, input.IsEnabled, input.SpecifyAircraftTypes, input.ConcurrencyStamp).ConfigureAwait(false);

            return ObjectMapper.Map<QfuAvailableLimit, QfuAvailableLimitDto>(qfuAvailableLimit);
        }
        #endregion
    }
}
