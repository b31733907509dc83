/*
 * Serves QFU EOSID settings to the application layer: paged lists, single reads, create, update
 * and delete, plus lookups for picking an airport, an aircraft type and a QFU. Settings come from
 * their own repository. The repository result carries only aircraft type ids, so full aircraft
 * type details are fetched from the aircraft management lookup service and swapped into the mapped
 * DTOs. Airport and QFU lookups query the repositories directly and keep only QFUs of type EOSID.
 * Create and update go through the domain manager, while delete calls the repository.
 */
using System;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.Permissions;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using System.Collections.Generic;
using System.Linq;
using Volo.Abp.Application.Services;
using static IxbeRio.AirportManagement.Permissions.AirportManagementPermissions;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;
using Volo.Abp.Caching;
using Volo.Abp;
using Microsoft.Extensions.Localization;
using IxbeRio.AirportManagement.Localization;
using IxbeRio.AirportManagement;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using ObjectsComparer;
using IxbeRio.Ddd.Application.Contracts.Shared;
using IxbeRio.AircraftManagement.Fleet;
using IxbeRio.AircraftManagement.Lookup;
using IxbeRio.AircraftManagement.Shared;


namespace IxbeRio.AirportManagement.AirportInformation
{
    /// <summary>
    /// Every method needs the Default permission, and delete, create and edit each need their own
    /// permission on top of it.
    /// </summary>
    [Authorize(AirportManagementPermissions.QfuEosidSettingsPermissions.Default)]
    public class QfuEosidSettingsAppService : ApplicationService, IQfuEosidSettingsAppService
    {
        /// <summary>
        /// Source of aircraft type details, used to fill in the aircraft types of read results and
        /// to check ids on update.
        /// </summary>
        readonly IAircraftManagementLookupAppService _aircraftManagementLookupAppService;
        private readonly IQfuEosidSettingRepository _qfuEosidSettingRepository; 
        private readonly QfuEosidSettingManager _qfuEosidSettingManager; 
        private readonly IRepository<Airport, Guid> _airportRepository;
        private readonly IRepository<Qfu, Guid> _qfuRepository;

        public QfuEosidSettingsAppService(IAircraftManagementLookupAppService aircraftManagementLookupAppService, IQfuEosidSettingRepository qfuEosidSettingRepository, QfuEosidSettingManager qfuEosidSettingManager, IRepository<Airport, Guid> airportRepository, IRepository<Qfu, Guid> qfuRepository)
        {
            _aircraftManagementLookupAppService = aircraftManagementLookupAppService;
            _qfuEosidSettingRepository = qfuEosidSettingRepository;
            _qfuEosidSettingManager = qfuEosidSettingManager;
            _airportRepository = airportRepository;
            _qfuRepository = qfuRepository;
        }

        public virtual async Task<PagedResultDto<QfuEosidSettingWithNavigationPropertiesDto>> GetListAsync(GetQfuEosidSettingsInput input)
        {
            // All aircraft types are loaded once per call, before the loop, so each page item is
            // filled from this one list instead of a lookup call per setting.
            var aircraftTypesResult = await _aircraftManagementLookupAppService.GetAircraftTypesAsync().ConfigureAwait(false);
	        // Count and page use the same filters, so TotalCount covers every match while the
	        // items hold only the requested page.
	        var totalCount = await _qfuEosidSettingRepository.GetCountAsync(input.FilterText, input.IsEnabled, input.SpecifyAircraftTypes, input.AirportId, input.AircraftTypeId, input.QfuId).ConfigureAwait(false);
            var items = await _qfuEosidSettingRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.IsEnabled, input.SpecifyAircraftTypes, input.AirportId, input.AircraftTypeId, input.QfuId, input.Sorting, input.MaxResultCount, input.SkipCount).ConfigureAwait(false);
            
            var qfuEosidSettingWithNavigationPropertiesDtos = ObjectMapper.Map<List<QfuEosidSettingWithNavigationProperties>, List<QfuEosidSettingWithNavigationPropertiesDto>>(items);
            
            foreach (var item in qfuEosidSettingWithNavigationPropertiesDtos)
            {
                // Only the ids are kept from the mapped aircraft types; the rest of each entry is
                // rebuilt from the lookup list.
                var aircraftTypeIds = item.AircraftTypes.Select(x => x.Id).ToList();
                // Ids missing from the lookup result are dropped, and the order follows the lookup
                // list: ids [A, B] against a list [B, C, A] give [B, A].
                item.AircraftTypes = ObjectMapper.Map<List<IxbeRio.AircraftManagement.Fleet.AircraftTypeDto>, List<AircraftTypeDto>>(aircraftTypesResult.Items.Where(x => aircraftTypeIds.Contains(x.Id)).ToList());
            }

            return new PagedResultDto<QfuEosidSettingWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = qfuEosidSettingWithNavigationPropertiesDtos
            };
        }

        public virtual async Task<QfuEosidSettingWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            var queryResult = await _qfuEosidSettingRepository.GetWithNavigationPropertiesAsync(id).ConfigureAwait(false);
            var itemDto = ObjectMapper.Map<QfuEosidSettingWithNavigationProperties, QfuEosidSettingWithNavigationPropertiesDto>(queryResult);
            // Unlike the list method, the single read asks the lookup service only for this
            // setting's own ids.
            var aircraftTypeIds = itemDto.AircraftTypes.Select(x => x.Id).ToList();
            itemDto.AircraftTypes = ObjectMapper.Map<List<IxbeRio.AircraftManagement.Fleet.AircraftTypeDto>,List<AircraftTypeDto>>(
                (await _aircraftManagementLookupAppService.GetAircraftTypesInGivenIdsAsync(aircraftTypeIds).ConfigureAwait(false)).Items.ToList());
            return itemDto;
        }

        public virtual async Task<QfuEosidSettingDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<QfuEosidSetting, QfuEosidSettingDto>(await _qfuEosidSettingRepository.GetAsync(id).ConfigureAwait(false));
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetAirportLookupAsync(LookupRequestDto input)
        {
            // This query is not run yet; it yields the airport ids of EOSID QFUs that have an
            // airport set and serves as a subquery on the next line, so only airports with at
            // least one EOSID QFU are offered.
            var eosidAirportIdsQueryable = (await _qfuRepository.GetQueryableAsync().ConfigureAwait(false)).Where(x => x.QfuType == QfuType.EOSID && x.AirportId != null).Select(x => x.AirportId!.Value);
            var airportsQueryable = (await _airportRepository.GetQueryableAsync().ConfigureAwait(false)).Where(x => eosidAirportIdsQueryable.Contains(x.Id));
            
            // With a non-blank filter both sides are upper-cased, so "ab" matches an ICAO
            // identifier containing "AB"; a blank filter returns all such airports.
            var query = airportsQueryable.WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.IcaoIdentifier != null && x.IcaoIdentifier.ToUpper().Contains(input.Filter.ToUpper()));
            // The page is read first, and the count then runs as a separate query on the unpaged
            // filter, so TotalCount is the number of all matches.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Airport>().ConfigureAwait(false);
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid?>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Airport>, List<LookupDto<Guid?>>>(lookupData)
            };
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAircraftTypeLookupAsync(LookupRequestDto input)
        {
            // Delegated to the aircraft management lookup with no manufacturer set on the request,
            // so only the filter and paging apply.
            return await _aircraftManagementLookupAppService.GetAircraftTypeLookupAsync(new LookupRequestWithManufacturerDto
            {
                Filter = input.Filter,
                MaxResultCount = input.MaxResultCount,
                SkipCount = input.SkipCount
            }).ConfigureAwait(false);
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetQfuLookupAsync(LookupRequestWithAirportIdDto input)
        {
            // Without an airport (null or an empty Guid) the x => false condition makes the result
            // empty with TotalCount 0. Otherwise only EOSID QFUs of that airport are kept,
            // optionally filtered by runway identifier with case ignored.
            var query = (await _qfuRepository.GetQueryableAsync().ConfigureAwait(false)).WhereIf(
                    input.AirportId == null || input.AirportId == Guid.Empty,
                    x => false)
                .WhereIf(input.AirportId != null && input.AirportId != Guid.Empty, x => x.AirportId == input.AirportId)
                .Where(x => x.QfuType == QfuType.EOSID)
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.RunwayIdentifier != null && x.RunwayIdentifier.ToUpper().Contains(input.Filter.ToUpper()));
            
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Qfu>().ConfigureAwait(false);
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Qfu>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        [Authorize(AirportManagementPermissions.QfuEosidSettingsPermissions.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            // Removed through the repository directly, without the domain manager.
            await _qfuEosidSettingRepository.DeleteAsync(id).ConfigureAwait(false);
        }

        [Authorize(AirportManagementPermissions.QfuEosidSettingsPermissions.Create)]
        public virtual async Task<QfuEosidSettingDto> CreateAsync(QfuEosidSettingCreateDto input)
        {
            // Aircraft type ids are passed to the manager as given, with no lookup check here,
            // unlike update.
            var qfuEosidSetting = await _qfuEosidSettingManager.CreateAsync(
            input.AircraftTypeIds, input.QfuIds, input.AirportId, input.IsEnabled, input.SpecifyAircraftTypes
            ).ConfigureAwait(false);

            return ObjectMapper.Map<QfuEosidSetting, QfuEosidSettingDto>(qfuEosidSetting);
        }

        [Authorize(AirportManagementPermissions.QfuEosidSettingsPermissions.Edit)]
        public virtual async Task<QfuEosidSettingDto> UpdateAsync(Guid id, QfuEosidSettingUpdateDto input)
        {
            var aircraftTypeIds = input.AircraftTypeIds;
            // With SpecifyAircraftTypes set, ids are narrowed to those the lookup service knows,
            // and a null list counts as empty. For example, [A, X] with X unknown becomes [A],
            // while [X] or no ids throws the localized required-field error.
            if (input.SpecifyAircraftTypes)
            {
                aircraftTypeIds = (await _aircraftManagementLookupAppService.GetAircraftTypesInGivenIdsAsync(aircraftTypeIds ?? new List<Guid>()).ConfigureAwait(false)).Items.Select(x => x.Id).ToList();
                if (!aircraftTypeIds.Any())
                {
                    throw new UserFriendlyException(L["The {0} field is required.", L["AircraftTypes"]]);
                }
            }
            
            // No airport is passed, so this method cannot move a setting to another airport; the
            // client's concurrency stamp goes to the manager with the other values. When
            // SpecifyAircraftTypes is false, the ids arrive unchanged and may be null.
            var qfuEosidSetting = await _qfuEosidSettingManager.UpdateAsync(
                id,
            aircraftTypeIds, input.QfuIds, input.IsEnabled, input.SpecifyAircraftTypes, input.ConcurrencyStamp
            ).ConfigureAwait(false);

            return ObjectMapper.Map<QfuEosidSetting, QfuEosidSettingDto>(qfuEosidSetting);
        }
    }
}
