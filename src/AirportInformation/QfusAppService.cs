/*
 * Serves QFUs to the application layer: paged lists with runway and airport navigation data,
 * single reads, create, update and delete, and lookups for choosing a runway or an airport. Lists
 * and reads map repository results straight to DTOs. Create checks that a runway is given before
 * handing all values to the domain manager, and update and delete also go through the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.Permissions;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using System.Linq.Dynamic.Core;
using static IxbeRio.AirportManagement.Permissions.AirportManagementPermissions;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;
using Volo.Abp.Caching;
using Volo.Abp;
using Microsoft.Extensions.Localization;
using IxbeRio.AirportManagement.Localization;
using IxbeRio.AirportManagement;
using System.Linq.Expressions;
using ObjectsComparer;
using IxbeRio.Ddd.Application.Contracts.Shared;

namespace IxbeRio.AirportManagement.AirportInformation
{
    /// <summary>
    /// The Default permission covers every method, and delete, create and edit each require their
    /// own permission as well.
    /// </summary>
    [Authorize(AirportManagementPermissions.QfusPermissions.Default)]
    public class QfusAppService : ApplicationService, IQfusAppService
    {
        private readonly IQfuRepository _qfuRepository; 
        private readonly QfuManager _qfuManager; 
        /// <summary>
        /// Queried only by the runway lookup.
        /// </summary>
        private readonly IRepository<Runway, Guid> _runwayRepository;
        /// <summary>
        /// Queried only by the airport lookup.
        /// </summary>
        private readonly IRepository<Airport, Guid> _airportRepository;

        public QfusAppService(IQfuRepository qfuRepository, QfuManager qfuManager, IRepository<Runway, Guid> runwayRepository, IRepository<Airport, Guid> airportRepository)
        {
            _qfuRepository = qfuRepository;
            _qfuManager = qfuManager;
            _runwayRepository = runwayRepository;
            _airportRepository = airportRepository;
        }

        public virtual async Task<PagedResultDto<QfuWithNavigationPropertiesDto>> GetListAsync(GetQfusInput input)
        {
	        // Count and page share the same filters, so TotalCount is every match while the items
	        // are only the requested page.
	        var totalCount = await _qfuRepository.GetCountAsync(input.FilterText, input.RunwayIdentifier, input.Ident, input.QfuType, input.EntryAngle, input.RunwayId, input.AirportId).ConfigureAwait(false);
            var items = await _qfuRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.RunwayIdentifier, input.Ident, input.QfuType, input.EntryAngle, input.RunwayId, input.AirportId, input.Sorting, input.MaxResultCount, input.SkipCount).ConfigureAwait(false);
            
            return new PagedResultDto<QfuWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<QfuWithNavigationProperties>, List<QfuWithNavigationPropertiesDto>>(items)
            };
        }

        public virtual async Task<QfuWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            var queryResult = await _qfuRepository.GetWithNavigationPropertiesAsync(id).ConfigureAwait(false);
            return ObjectMapper.Map<QfuWithNavigationProperties, QfuWithNavigationPropertiesDto>(queryResult);
        }

        public virtual async Task<QfuDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<Qfu, QfuDto>(await _qfuRepository.GetAsync(id).ConfigureAwait(false));
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetRunwayLookupAsync(LookupRequestDto input)
        {
            // The filter is applied as typed, with no upper-casing, so case handling depends on
            // the query provider; a blank filter returns all runways.
            var query = (await _runwayRepository.GetQueryableAsync().ConfigureAwait(false)).WhereIf(!string.IsNullOrWhiteSpace(input.Filter), runway => runway.RunwayIdentification != null && runway.RunwayIdentification.Contains(input.Filter));
            // The page is read first, and the count then runs separately on the unpaged query, so
            // TotalCount covers all matches.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Runway>().ConfigureAwait(false);
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Runway>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetAirportLookupAsync(LookupRequestDto input)
        {
            // All airports are offered, not only those with QFUs, and ICAO identifiers are matched
            // as typed with no case folding.
            var query = (await _airportRepository.GetQueryableAsync().ConfigureAwait(false)).WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    airport => airport.IcaoIdentifier != null && airport.IcaoIdentifier.Contains(input.Filter));
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Airport>().ConfigureAwait(false);
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid?>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Airport>, List<LookupDto<Guid?>>>(lookupData)
            };
        }

        [Authorize(AirportManagementPermissions.QfusPermissions.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            // Deleted through the manager rather than the repository.
            await _qfuManager.DeleteAsync(id).ConfigureAwait(false);
        }

        [Authorize(AirportManagementPermissions.QfusPermissions.Create)]
        public virtual async Task<QfuDto> CreateAsync(QfuCreateDto input)
        {
            // Here default is Guid.Empty, so a missing runway is rejected with a localized
            // required-field error before the manager is called.
            if (input.RunwayId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Runway"]]);
            }

            var qfu = await _qfuManager.CreateAsync(
            input.RunwayId, input.RunwayIdentifier, input.MagneticBearing, input.Ident, input.QfuType, input.ToraInMeters, input.AsdaInMeters, input.TodaInMeters, input.RunwayEndElevationInFeet, input.ThresholdElevationInFeet, input.SlopeInPercent, input.LdaInMeters, input.ThresholdLatitude, input.ThresholdLongitude, input.TakeoffShiftInMeters, input.EntryAngle, input.TakeoffRunwaySurface, input.StopwayRunwaySurface, input.LandingRunwaySurface
            ).ConfigureAwait(false);

            return ObjectMapper.Map<Qfu, QfuDto>(qfu);
        }

        [Authorize(AirportManagementPermissions.QfusPermissions.Edit)]
        public virtual async Task<QfuDto> UpdateAsync(Guid id, QfuUpdateDto input)
        {

            // Runway, runway identifier, ident and QFU type are not among the arguments, so an
            // update cannot change them. Only bearing, distances, elevations, slope, threshold
            // position, takeoff shift, entry angle and surfaces are passed.
            var qfu = await _qfuManager.UpdateAsync(
            id,
            input.MagneticBearing, input.ToraInMeters, input.AsdaInMeters, input.TodaInMeters, input.RunwayEndElevationInFeet, input.ThresholdElevationInFeet, input.SlopeInPercent, input.LdaInMeters, input.ThresholdLatitude, input.ThresholdLongitude, input.TakeoffShiftInMeters, input.EntryAngle, input.TakeoffRunwaySurface, input.StopwayRunwaySurface, input.LandingRunwaySurface
            ).ConfigureAwait(false);

            return ObjectMapper.Map<Qfu, QfuDto>(qfu);
        }
    }
}
