/*
 * Serves paged, filtered reads of obstacle records with their related data, single-record reads,
 * and three paged lookups that search obstacle types, airports and QFU records by case-insensitive
 * text. Reads query the repositories directly and map entities to DTOs through ObjectMapper.
 * Creates and updates go through the obstacle manager, while deletes call the repository. The QFU
 * lookup returns nothing until an airport id is supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using IxbeRio.Ddd.Application.Contracts.Shared;

namespace IxbeRio.AirportManagement.AirportInformation
{
    /// <summary>
    /// This policy applies to every method here; the Delete, Create and Edit policies on single
    /// methods must be met in addition to it.
    /// </summary>
    [Authorize("AirportManagement.AerodromeObstacles")]
    public class AerodromeObstaclesAppService : ApplicationService, IAerodromeObstaclesAppService
    {
        /// <summary>
        /// The obstacle repository serves reads and deletes, the manager builds and changes
        /// obstacles, and the other three repositories only feed the lookups.
        /// </summary>
        private readonly IAerodromeObstacleRepository _aerodromeObstacleRepository;
        private readonly AerodromeObstacleManager _aerodromeObstacleManager;
        private readonly IRepository<ObstacleType, Guid> _obstacleTypeRepository;
        private readonly IRepository<Airport, Guid> _airportRepository;
        private readonly IRepository<Qfu, Guid> _qfuRepository;

        public AerodromeObstaclesAppService(IAerodromeObstacleRepository aerodromeObstacleRepository, AerodromeObstacleManager aerodromeObstacleManager,
        IRepository<ObstacleType, Guid> obstacleTypeRepository, IRepository<Airport, Guid> airportRepository, IRepository<Qfu, Guid> qfuRepository)
        {
            _aerodromeObstacleRepository = aerodromeObstacleRepository;
            _aerodromeObstacleManager = aerodromeObstacleManager;
            _obstacleTypeRepository = obstacleTypeRepository;
            _airportRepository = airportRepository;
            _qfuRepository = qfuRepository;
        }

        /// <summary>
        /// The count and the page use the same four filters, so TotalCount is the size of the whole
        /// filtered set. For example, with 45 matches, SkipCount 20 and MaxResultCount 10, Items
        /// holds 10 records and TotalCount is 45.
        /// </summary>
        public virtual async Task<PagedResultDto<AerodromeObstacleWithNavigationPropertiesDto>> GetListAsync(GetAerodromeObstaclesInput input)
        {
            var totalCount = await _aerodromeObstacleRepository.GetCountAsync(input.FilterText, input.Lighted, input.ObstacleTypeId, input.AirportId);
            var items = await _aerodromeObstacleRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Lighted, input.ObstacleTypeId, input.AirportId, input.Sorting, input.MaxResultCount, input.SkipCount);

            return new PagedResultDto<AerodromeObstacleWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<AerodromeObstacleWithNavigationProperties>, List<AerodromeObstacleWithNavigationPropertiesDto>>(items)
            };
        }

        public virtual async Task<AerodromeObstacleWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return ObjectMapper.Map<AerodromeObstacleWithNavigationProperties, AerodromeObstacleWithNavigationPropertiesDto>
                (await _aerodromeObstacleRepository.GetWithNavigationPropertiesAsync(id));
        }

        public virtual async Task<AerodromeObstacleDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<AerodromeObstacle, AerodromeObstacleDto>(await _aerodromeObstacleRepository.GetAsync(id));
        }

        /// <summary>
        /// Both sides are upper-cased, so a filter of "bld" matches "BLD". The null checks skip
        /// records without an abbreviation or name, and results are sorted by abbreviation before
        /// paging.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetObstacleTypeLookupAsync(LookupRequestDto input)
        {
            var query = (await _obstacleTypeRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.Abbreviation != null && x.Abbreviation.ToUpper().Contains(input.Filter.ToUpper())
                        || x.Name != null && x.Name.ToUpper().Contains(input.Filter.ToUpper())).OrderBy(x => x.Abbreviation);

            // The page is fetched first. The count then runs synchronously on the same filtered
            // query without Skip and Take, so it covers all matches and not just this page.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<ObstacleType>();
            var totalCount = query.Count();

            return new PagedResultDto<LookupDto<Guid?>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<ObstacleType>, List<LookupDto<Guid?>>>(lookupData)
            };
        }

        /// <summary>
        /// A record matches if the filter appears in its ICAO identifier, IATA code or name. Null
        /// values in any of these fields are skipped.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAirportLookupAsync(LookupRequestDto input)
        {
            var query = (await _airportRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.IcaoIdentifier != null &&
                        x.IcaoIdentifier.ToUpper().Contains(input.Filter.ToUpper())
                        || x.IataCode != null && x.IataCode.ToUpper().Contains(input.Filter.ToUpper()) || x.Name != null && x.Name.ToUpper().Contains(input.Filter.ToUpper()));

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Airport>();
            var totalCount = query.Count();

            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Airport>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetQfuLookupAsync(LookupRequestWithAirportIdDto input)
        {
            // When AirportId is null or Guid.Empty, the first filter makes the query empty, so
            // QFUs from all airports are never listed together. Otherwise only that airport's QFUs
            // remain, and the text filter then matches the runway identifier or the ident.
            var query = (await _qfuRepository.GetQueryableAsync()).WhereIf(input.AirportId == null || input.AirportId == Guid.Empty, x => false)
                .WhereIf(input.AirportId != null && input.AirportId != Guid.Empty, x => x.AirportId == input.AirportId)
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.RunwayIdentifier != null && x.RunwayIdentifier.ToUpper().Contains(input.Filter.ToUpper())
                    || x.Ident != null && x.Ident.ToUpper().Contains(input.Filter.ToUpper()));

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Qfu>();
            var totalCount = query.Count();

            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Qfu>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// The caller must meet both the class policy and this Delete policy.
        /// </summary>
        [Authorize("AirportManagement.AerodromeObstacles.Delete")]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _aerodromeObstacleRepository.DeleteAsync(id);
        }

        [Authorize("AirportManagement.AerodromeObstacles.Create")]
        public virtual async Task<AerodromeObstacleDto> CreateAsync(AerodromeObstacleCreateDto input)
        {

            // Guid's default is Guid.Empty, so an unset airport is rejected here before the
            // manager is called. The message is localized, with the localized field name filled
            // into its placeholder.
            if (input.AirportId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Airport"]]);
            }

            // The manager builds the obstacle from these fields, and the entity it returns is
            // mapped to the result DTO.
            var aerodromeObstacle = await _aerodromeObstacleManager.CreateAsync(
            input.ObstacleTypeId, input.AirportId, input.SerialNumber, input.MagneticBearing, input.DistanceInMeters, input.ElevationInFeet, input.Lighted
            );

            return ObjectMapper.Map<AerodromeObstacle, AerodromeObstacleDto>(aerodromeObstacle);
        }

        [Authorize("AirportManagement.AerodromeObstacles.Edit")]
        public virtual async Task<AerodromeObstacleDto> UpdateAsync(Guid id, AerodromeObstacleUpdateDto input)
        {

            // No airport id is passed here, so this method cannot move an obstacle to another
            // airport.
            var aerodromeObstacle = await _aerodromeObstacleManager.UpdateAsync(
            id, input.ObstacleTypeId, input.SerialNumber, input.MagneticBearing, input.DistanceInMeters, input.ElevationInFeet, input.Lighted);

            return ObjectMapper.Map<AerodromeObstacle, AerodromeObstacleDto>(aerodromeObstacle);
        }
    }
}
