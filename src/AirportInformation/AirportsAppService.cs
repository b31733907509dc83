/*
 * Serves airport records over the application layer: paged and single reads,
 * administrative-division and flight-information-region lookups, plain create/update/delete, and
 * one save that writes an airport together with its runways, QFUs, Airbus and Bombardier QFU
 * settings and aerodrome obstacles. Every read ends in RetrieveAirportRunwaysAsync, which fills a
 * mapped DTO with division names, runways with their manufacturer QFUs, and obstacles with their
 * linked QFU ids. The hierarchical save runs parent before child: the airport first, then each
 * runway, then each runway's QFUs and manufacturer settings, then obstacles and their links.
 * Within each level, records missing from the input are removed before the input records are
 * saved. The unit of work is saved at the end, and the airport is reloaded through the same read
 * path, so the caller gets what was stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Microsoft.AspNetCore.Authorization;
using IxbeRio.AirportManagement.AirportInformation.Dtos;
using IxbeRio.AirportManagement.Airbus;
using Volo.Abp.ObjectMapping;
using Microsoft.Extensions.Localization;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Localization;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using IxbeRio.Ddd.Application.Contracts.Shared;
using IxbeRio.AdministrativeDivision.Lookup;
using IxbeRio.AdministrativeDivision.Shared;
using IxbeRio.AirportManagement.Airspace;

namespace IxbeRio.AirportManagement.AirportInformation
{
    /// <summary>
    /// Every member needs this policy. Methods that carry their own Authorize attribute must pass
    /// both this policy and their own.
    /// </summary>
    [Authorize("AirportManagement.Airports")]
    public class AirportsAppService : ApplicationService, IAirportsAppService
    {
        /// <summary>
        /// Each dependency is a property that resolves its service from the lazy provider when
        /// first used, instead of through constructor injection.
        /// </summary>
        protected IAirportRepository AirportRepository => LazyServiceProvider.LazyGetRequiredService<IAirportRepository>();
        protected IRepository<Runway, Guid> RunwayRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<Runway, Guid>>();
        protected IQfuRepository QfuRepository => LazyServiceProvider.LazyGetRequiredService<IQfuRepository>();
        protected IAirbusQfuManager AirbusQfuManager => LazyServiceProvider.LazyGetRequiredService<IAirbusQfuManager>();
        protected Bombardier.IBombardierQfuManager BombardierQfuManager => LazyServiceProvider.LazyGetRequiredService<Bombardier.IBombardierQfuManager>();
        protected IRepository<AerodromeObstacle, Guid> AerodromeObstacleRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<AerodromeObstacle, Guid>>();
        protected IRepository<Obstacle, Guid> ObstacleRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<Obstacle, Guid>>();
        protected IAdministrativeDivisionLookupAppService AdministrativeDivisionLookupAppService => LazyServiceProvider.LazyGetRequiredService<IAdministrativeDivisionLookupAppService>();
        protected IRepository<FlightInformationRegion, Guid> FlightInformationRegionRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<FlightInformationRegion, Guid>>();

        protected IAirportManager AirportManager => LazyServiceProvider.LazyGetRequiredService<IAirportManager>();
        protected IRunwayManager RunwayManager => LazyServiceProvider.LazyGetRequiredService<IRunwayManager>();
        protected IQfuManager QfuManager => LazyServiceProvider.LazyGetRequiredService<IQfuManager>();
        protected AerodromeObstacleManager AerodromeObstacleManager => LazyServiceProvider.LazyGetRequiredService<AerodromeObstacleManager>();
        protected IObstacleManager ObstacleManager => LazyServiceProvider.LazyGetRequiredService<IObstacleManager>();

        /// <summary>
        /// The count and the page are built from the same filter values, but only the page call
        /// gets Sorting, MaxResultCount and SkipCount. TotalCount is therefore every matching
        /// airport, and Items is one page. Each mapped item is then filled in, one at a time, with
        /// division names, runways and obstacles.
        /// </summary>
        public virtual async Task<PagedResultDto<AirportWithNavigationPropertiesDto>> GetListAsync(GetAirportsInput input)
        {
            var totalCount = await AirportRepository.GetCountAsync(
                input.FilterText,
                input.Name,
                input.IcaoIdentifier,
                input.IataCode,
                input.TrafficPermittedTypes,
                input.MilitaryOrCivilTypes,
                input.AerodromeReferenceNumericCode,
                input.AerodromeReferenceLetterCode,
                input.FireFightingCategory,
                input.CountryId,
                input.ProvinceId,
                input.CityId,
                input.DistrictId,
                input.TimezoneId,
                input.FlightInformationRegionId).ConfigureAwait(false);
            var items = await AirportRepository.GetListWithNavigationPropertiesAsync(
                input.FilterText,
                input.Name,
                input.IcaoIdentifier,
                input.IataCode,
                input.TrafficPermittedTypes,
                input.MilitaryOrCivilTypes,
                input.AerodromeReferenceNumericCode,
                input.AerodromeReferenceLetterCode,
                input.FireFightingCategory,
                input.CountryId,
                input.ProvinceId,
                input.CityId,
                input.DistrictId,
                input.TimezoneId,
                input.FlightInformationRegionId,
                input.Sorting,
                input.MaxResultCount,
                input.SkipCount).ConfigureAwait(false);

            var itemDtos = ObjectMapper.Map<List<AirportWithNavigationProperties>, List<AirportWithNavigationPropertiesDto>>(items);

            foreach (var itemDto in itemDtos)
            {
                // Each item's enrichment issues its own lookup and repository queries, so the work
                // grows with the page size.
                await RetrieveAirportRunwaysAsync(itemDto).ConfigureAwait(false);
            }

            return new PagedResultDto<AirportWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = itemDtos
            };
        }

        /// <summary>
        /// The airport comes with its navigation properties and is mapped. It then gets the same
        /// enrichment as list items, so a single read and a list entry have the same shape.
        /// </summary>
        public virtual async Task<AirportWithNavigationPropertiesDto> GetAsync(Guid id)
        {
            var item = await AirportRepository.GetWithNavigationPropertiesAsync(id).ConfigureAwait(false);

            var itemDto = ObjectMapper.Map<AirportWithNavigationProperties, AirportWithNavigationPropertiesDto>(item);
            await RetrieveAirportRunwaysAsync(itemDto).ConfigureAwait(false);

            return itemDto;
        }

        /// <summary>
        /// The country lookup goes to the administrative division service. Its result is passed
        /// through the object mapper with the same source and target type before it is returned.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetCountryLookupAsync(LookupRequestDto input)
        {
            var lookup = await AdministrativeDivisionLookupAppService.GetCountryLookupAsync(input).ConfigureAwait(false);

            return ObjectMapper.Map<PagedResultDto<LookupDto<Guid>>, PagedResultDto<LookupDto<Guid>>>(lookup);
        }

        /// <summary>
        /// Same pass-through as the country lookup. The request also carries a country id for the
        /// division service.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetProvinceLookupAsync(LookupRequestWithCountryIdDto input)
        {
            var lookup = await AdministrativeDivisionLookupAppService.GetProvinceLookupAsync(input).ConfigureAwait(false);

            return ObjectMapper.Map<PagedResultDto<LookupDto<Guid>>, PagedResultDto<LookupDto<Guid>>>(lookup);
        }

        /// <summary>
        /// Same pass-through. The request carries country and province ids.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetCityLookupAsync(LookupRequestWithCountryIdAndProvinceIdDto input)
        {
            var lookup = await AdministrativeDivisionLookupAppService.GetCityLookupAsync(input).ConfigureAwait(false);

            return ObjectMapper.Map<PagedResultDto<LookupDto<Guid>>, PagedResultDto<LookupDto<Guid>>>(lookup);
        }

        /// <summary>
        /// Same pass-through. The request carries country and city ids.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetDistrictLookupAsync(LookupRequestWithCountryIdAndCityIdDto input)
        {
            var lookup = await AdministrativeDivisionLookupAppService.GetDistrictLookupAsync(input).ConfigureAwait(false);

            return ObjectMapper.Map<PagedResultDto<LookupDto<Guid>>, PagedResultDto<LookupDto<Guid>>>(lookup);
        }

        /// <summary>
        /// Same pass-through for time zones, scoped by a country id.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetTimezoneLookupAsync(LookupRequestWithCountryIdDto input)
        {
            var lookup = await AdministrativeDivisionLookupAppService.GetTimezoneLookupAsync(input).ConfigureAwait(false);

            return ObjectMapper.Map<PagedResultDto<LookupDto<Guid>>, PagedResultDto<LookupDto<Guid>>>(lookup);
        }

        /// <summary>
        /// Regions are loaded with their Countries collection so the country filter can test it. A
        /// null or empty CountryId skips that filter. A blank Filter skips the text filter.
        /// Otherwise a region matches when its Name or IcaoIdentifier contains the filter, ignoring
        /// case through ToUpper on both sides. Because &amp;&amp; binds tighter than ||, each null
        /// check guards only its own Contains. For example, Filter "abc" matches a name "XABCY".
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetFlightInformationRegionLookupAsync(LookupRequestWithCountryIdDto input)
        {
            var query = (await FlightInformationRegionRepository.WithDetailsAsync(x => x.Countries).ConfigureAwait(false))
                .WhereIf(input.CountryId != null && input.CountryId != Guid.Empty, x => x.Countries.Any(e => e.CountryId == input.CountryId))
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.Name != null && x.Name.ToUpper().Contains(input.Filter.ToUpper()) || x.IcaoIdentifier != null && x.IcaoIdentifier.ToUpper().Contains(input.Filter.ToUpper()));

            // Only the page is materialized. The total comes from Count on the unpaged query, so
            // it counts every matching region, not just this page.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<FlightInformationRegion>().ConfigureAwait(false);

            return new PagedResultDto<LookupDto<Guid?>>(
                query.Count(),
                ObjectMapper.Map<List<FlightInformationRegion>, List<LookupDto<Guid?>>>(lookupData)
            );
        }

        /// <summary>
        /// Fills an already-mapped airport DTO in place. It adds division objects, runways with
        /// their manufacturer QFU data, and obstacles with linked QFU ids. It returns nothing, and
        /// callers rely on the mutation.
        /// </summary>
        private async Task RetrieveAirportRunwaysAsync(AirportWithNavigationPropertiesDto input)
        {
            // The province, city and district lookups all need the country id. They run only when
            // the airport has a non-empty country. An airport with a province but no country
            // therefore gets no province object.
            if (input.Airport.CountryId != null && input.Airport.CountryId != Guid.Empty)
            {
                input.Country = await AdministrativeDivisionLookupAppService.GetCountryAsync(input.Airport.CountryId.Value).ConfigureAwait(false);
                if (input.Airport.ProvinceId != null && input.Airport.ProvinceId != Guid.Empty)
                    input.Province = await AdministrativeDivisionLookupAppService.GetProvinceAsync(input.Airport.CountryId.Value, input.Airport.ProvinceId.Value).ConfigureAwait(false);
                if (input.Airport.CityId != null && input.Airport.CityId != Guid.Empty)
                    input.City = await AdministrativeDivisionLookupAppService.GetCityAsync(input.Airport.CountryId.Value, input.Airport.CityId.Value).ConfigureAwait(false);
                if (input.Airport.DistrictId != null && input.Airport.DistrictId != Guid.Empty)
                    input.District = await AdministrativeDivisionLookupAppService.GetDistrictAsync(input.Airport.CountryId.Value, input.Airport.DistrictId.Value).ConfigureAwait(false);
            }
            // The time zone lookup takes no country id, so it runs on its own whether or not a
            // country is set.
            if (input.Airport.TimezoneId != null && input.Airport.TimezoneId != Guid.Empty)
                input.Timezone = await AdministrativeDivisionLookupAppService.GetTimezoneAsync(input.Airport.TimezoneId.Value).ConfigureAwait(false);

            // Loads every runway of this airport. If there are none, Runways is set to an empty
            // list.
            var runways = await RunwayRepository.GetListAsync(x => x.AirportId == input.Airport.Id).ConfigureAwait(false);
            var runwayDtos = ObjectMapper.Map<List<Runway>, List<RunwayQfusDto>>(runways);
            foreach (var runwayDto in runwayDtos)
            {
                // The runway DTOs are mapped from stored runways, so their Id is present. The
                // null-forgiving Value relies on that.
                var manufacturerQfus = await QfuRepository.GetManufacturerQfuListAsync(runwayDto.Id!.Value).ConfigureAwait(false);
                runwayDto.QfuNavigations = ObjectMapper.Map<List<ManufacturerQfuNavigationProperties>, List<ManufacturerQfuNavigationPropertiesDto>>(manufacturerQfus);
            }
            input.Runways = runwayDtos;

            // Obstacles are sorted by SerialNumber, so the caller gets them in serial order rather
            // than in storage order.
            var aerodromeObstacles = await AsyncExecuter.ToListAsync((await AerodromeObstacleRepository.GetQueryableAsync().ConfigureAwait(false)).Where(x => x.AirportId == input.Airport.Id).OrderBy(x => x.SerialNumber)).ConfigureAwait(false);
            input.AerodromeObstacles = ObjectMapper.Map<List<AerodromeObstacle>, List<AerodromeObstacleModelDto>>(aerodromeObstacles);
            foreach (var aerodromeObstacleModelDto in input.AerodromeObstacles)
            {
                // Obstacle rows link an aerodrome obstacle to a QFU. Projecting QfuId gives the
                // list of QFUs this obstacle is linked to. That list is empty when no rows match.
                var linkedQfuIds = await AsyncExecuter.ToListAsync((await ObstacleRepository.GetQueryableAsync().ConfigureAwait(false))
                    .Where(x => x.AerodromeObstacleId == aerodromeObstacleModelDto.Id)
                    .Select(x => x.QfuId)).ConfigureAwait(false);
                aerodromeObstacleModelDto.LinkedQfuIds = linkedQfuIds;
            }
        }

        /// <summary>
        /// Deletion is left entirely to the airport manager.
        /// </summary>
        [Authorize("AirportManagement.Airports.Delete")]
        public virtual async Task DeleteAsync(Guid id) => await AirportManager.DeleteAsync(id).ConfigureAwait(false);

        /// <summary>
        /// Creates the airport through the manager and maps it to the flat AirportDto, without
        /// runways or the other enrichment.
        /// </summary>
        [Authorize("AirportManagement.Airports.Create")]
        public virtual async Task<AirportDto> CreateAsync(AirportCreateDto input)
        {
            var result = await AirportManager.CreateAsync(
                input.FlightInformationRegionId,
                input.Name,
                input.IcaoIdentifier,
                input.IataCode,
                input.ElevationInFeet,
                input.TrafficPermittedTypes,
                input.MilitaryOrCivilTypes,
                input.AerodromeReferenceNumericCode,
                input.AerodromeReferenceLetterCode,
                input.FireFightingCategory,
                input.Latitude,
                input.Longitude,
                input.MagneticVariation,
                input.CountryId,
                input.ProvinceId,
                input.CityId,
                input.TimezoneId)
                .ConfigureAwait(false);

            return ObjectMapper.Map<Airport, AirportDto>(result);
        }

        [Authorize("AirportManagement.Airports.Create,AirportManagement.Airports.Edit")]
        public virtual async Task<AirportWithNavigationPropertiesDto> SaveWithHierarchicalDataAsync(AirportRunwaysSaveDto input)
        {
            //Airport
            var airport = await SaveAirportAsync(input).ConfigureAwait(false);

            //Delete rest of Runway
            await RunwayManager.DeleteAllExceptGivenIdsAsync(
                    airport.Id,
                    input.Runways.Where(x => x.Id != Guid.Empty && x.Id != null).Select(x => x.Id!.Value))
                .ConfigureAwait(false);

            // The removal above used only ids already in the input. Runways without an id are
            // created here by SaveRunwayAsync, which flushes each new one so its Id can be used by
            // the QFU calls that follow.
            foreach (var runwayInput in input.Runways)
            {
                //Runway
                var runway = await SaveRunwayAsync(airport.Id, runwayInput).ConfigureAwait(false);

                // The keep list holds only QFU ids the input already has. QFUs that are new in
                // this request are not in it, which is why the three deletions below run before
                // any QFU of this runway is saved.
                var inputQfuIds = runwayInput.QfuNavigations.Where(x => x.Qfu.Id != Guid.Empty && x.Qfu.Id != null).Select(x => x.Qfu.Id!.Value).ToList();

                await QfuManager.DeleteAllExceptGivenIdsAsync(runway.Id, inputQfuIds).ConfigureAwait(false);
                // 删除不属于这些的Airbus、Bombardier
                await AirbusQfuManager.DeleteAllExceptGivenQfuIdsAsync(runway.Id, inputQfuIds).ConfigureAwait(false);
                // Both manufacturer managers are given the same keep list as the QFU manager, so
                // manufacturer records are pruned under the same rule as the QFUs.
                await BombardierQfuManager.DeleteAllExceptGivenQfuIdsAsync(runway.Id, inputQfuIds).ConfigureAwait(false);

                foreach (var manufacturerQfuInput in runwayInput.QfuNavigations)
                {
                    //Qfu
                    var qfuInput = manufacturerQfuInput.Qfu;
                    // With no pavement, the three surface values are cleared on the input DTO
                    // itself before it is saved. An unpaved runway therefore stores null surfaces
                    // whatever the client sent.
                    if (runwayInput.RunwayPavement == RunwayPavement.None)
                    {
                        qfuInput.TakeoffRunwaySurface = null;
                        qfuInput.StopwayRunwaySurface = null;
                        qfuInput.LandingRunwaySurface = null;
                    }
                    // Update or create is chosen by the QFU input's id. The returned entity's Id
                    // is what both manufacturer calls attach to.
                    var qfu = await SaveQfuAsync(runway.Id, qfuInput).ConfigureAwait(false);

                    //Manufacturer Qfu
                    await SaveOrDeleteManufacturerQfuAsync(airport.Id, runway.Id, qfu.Id, manufacturerQfuInput.AirbusQfu).ConfigureAwait(false);
                    // When the Airbus or Bombardier block is null, the matching overload deletes
                    // that manufacturer's record for this QFU. Leaving a block out of the input
                    // removes it.
                    await SaveOrDeleteManufacturerQfuAsync(airport.Id, runway.Id, qfu.Id, manufacturerQfuInput.BombardierQfu).ConfigureAwait(false);
                }
            }

            //Aerodrome Obstacle
            var inputAerodromeObstacleIds = input.AerodromeObstacles.Where(x => x.Id != Guid.Empty && x.Id != null).Select(x => x.Id!.Value).ToList();
            // Selects this airport's obstacles whose ids are not in the input. If the input has no
            // obstacles with ids, every obstacle of the airport is selected. For example, stored
            // {O1, O2, O3} with input ids {O2} selects O1 and O3.
            var needDeleteAerodromeObstacles = await AerodromeObstacleRepository.GetListAsync(x => x.AirportId == airport.Id && !inputAerodromeObstacleIds.Contains(x.Id)).ConfigureAwait(false);
            if (needDeleteAerodromeObstacles.Any())
            {
                // autoSave writes the deletion at once. Unlinking then runs with the removed
                // obstacles' ids.
                await AerodromeObstacleRepository.DeleteManyAsync(needDeleteAerodromeObstacles, autoSave: true).ConfigureAwait(false);
                await ObstacleManager.UnlinkAsync(needDeleteAerodromeObstacles.Select(x => x.Id).ToArray()).ConfigureAwait(false);
            }

            // An input obstacle with a non-empty id is updated. One without an id is created for
            // this airport. Both then have their QFU links brought in line with LinkedQfuIds.
            foreach (var obstacleInput in input.AerodromeObstacles)
            {
                if (obstacleInput.Id != null && obstacleInput.Id != Guid.Empty)
                {
                    var obstacle = await AerodromeObstacleManager.UpdateAsync(
                        obstacleInput.Id.Value,
                        obstacleInput.ObstacleTypeId,
                        obstacleInput.SerialNumber,
                        obstacleInput.MagneticBearing,
                        obstacleInput.DistanceInMeters,
                        obstacleInput.ElevationInFeet,
                        obstacleInput.Lighted
                    ).ConfigureAwait(false);
                    //Linked qfu修改
                    var dbLinkedQfuIds = await AsyncExecuter.ToListAsync((await ObstacleRepository.GetQueryableAsync().ConfigureAwait(false)).Where(x => x.AerodromeObstacleId == obstacleInput.Id).Select(x => x.QfuId)).ConfigureAwait(false);
                    var needDelete = dbLinkedQfuIds.Where(e => !obstacleInput.LinkedQfuIds.Contains(e)).ToArray();
                    await ObstacleManager.UnlinkAsync(obstacleInput.Id.Value, needDelete).ConfigureAwait(false);
                    foreach (var inputLinkedQfuId in obstacleInput.LinkedQfuIds)
                    {
                        // LinkAsync is called for every input id, including ones already linked.
                        await ObstacleManager.LinkAsync(inputLinkedQfuId, obstacleInput.Id.Value).ConfigureAwait(false);
                    }
                }
                else
                {
                    // A new obstacle has no stored links, so every input QFU id is linked to the
                    // id the manager returns.
                    var aerodromeObstacle = await AerodromeObstacleManager.CreateAsync(
                        obstacleInput.ObstacleTypeId,
                        airport.Id,
                        obstacleInput.SerialNumber,
                        obstacleInput.MagneticBearing,
                        obstacleInput.DistanceInMeters,
                        obstacleInput.ElevationInFeet,
                        obstacleInput.Lighted)
                        .ConfigureAwait(false);
                    foreach (var inputLinkedQfuId in obstacleInput.LinkedQfuIds)
                    {
                        await ObstacleManager.LinkAsync(inputLinkedQfuId, aerodromeObstacle.Id).ConfigureAwait(false);
                    }
                }
            }

            // Pending changes are written before the reload below, so the reload reads the state
            // this method just produced.
            await CurrentUnitOfWork.SaveChangesAsync().ConfigureAwait(false);

            // The airport is read back and enriched the same way GetAsync does. The response
            // reflects what was stored, including server-side changes such as cleared surfaces.
            var airportRunwaysResult = ObjectMapper.Map<AirportWithNavigationProperties, AirportWithNavigationPropertiesDto>(
                await AirportRepository.GetWithNavigationPropertiesAsync(airport.Id).ConfigureAwait(false));

            await RetrieveAirportRunwaysAsync(airportRunwaysResult).ConfigureAwait(false);

            return airportRunwaysResult;
        }

        /// <summary>
        /// The update passes no IcaoIdentifier or IataCode. Those are given to the manager only on
        /// create.
        /// </summary>
        [Authorize("AirportManagement.Airports.Edit")]
        public virtual async Task<AirportDto> UpdateAsync(Guid id, AirportUpdateDto input)
        {
            var result = await AirportManager.UpdateAsync(
                    id,
                    input.FlightInformationRegionId,
                    input.Name,
                    input.ElevationInFeet,
                    input.TrafficPermittedTypes,
                    input.MilitaryOrCivilTypes,
                    input.AerodromeReferenceNumericCode,
                    input.AerodromeReferenceLetterCode,
                    input.FireFightingCategory,
                    input.Latitude,
                    input.Longitude,
                    input.MagneticVariation,
                    input.CountryId,
                    input.ProvinceId,
                    input.CityId,
                    input.DistrictId,
                    input.TimezoneId)
                .ConfigureAwait(false);
            return ObjectMapper.Map<Airport, AirportDto>(result);
        }

        /// <summary>
        /// A non-null, non-empty id means update and anything else means create. Only the create
        /// path flushes the unit of work before returning. An update returns the manager's result
        /// without saving.
        /// </summary>
        protected virtual async Task<Airport> SaveAirportAsync(AirportRunwaysSaveDto input)
        {
            if (input.Id != Guid.Empty && input.Id != null)
            {
                return await AirportManager.UpdateAsync(
                    input.Id.Value,
                    input.FlightInformationRegionId,
                    input.Name,
                    input.ElevationInFeet,
                    input.TrafficPermittedTypes,
                    input.MilitaryOrCivilTypes,
                    input.AerodromeReferenceNumericCode,
                    input.AerodromeReferenceLetterCode,
                    input.FireFightingCategory,
                    input.Latitude,
                    input.Longitude,
                    input.MagneticVariation,
                    input.CountryId,
                    input.ProvinceId,
                    input.CityId,
                    input.DistrictId,
                    input.TimezoneId)
                    .ConfigureAwait(false);
            }
            var createdAirport = await AirportManager.CreateAsync(
                    input.FlightInformationRegionId,
                    input.Name,
                    input.IcaoIdentifier,
                    input.IataCode,
                    input.ElevationInFeet,
                    input.TrafficPermittedTypes,
                    input.MilitaryOrCivilTypes,
                    input.AerodromeReferenceNumericCode,
                    input.AerodromeReferenceLetterCode,
                    input.FireFightingCategory,
                    input.Latitude,
                    input.Longitude,
                    input.MagneticVariation,
                    input.CountryId,
                    input.ProvinceId,
                    input.CityId,
                    input.DistrictId,
                    input.TimezoneId)
                .ConfigureAwait(false);

            await UnitOfWorkManager.Current.SaveChangesAsync().ConfigureAwait(false);//为了支持MySQL数据库供应商
            return createdAirport;
        }

        /// <summary>
        /// Same choice between update and create as for the airport. RunwayIdentification and
        /// airportId are passed only on create, so the update call does not pass a runway's
        /// identification.
        /// </summary>
        protected virtual async Task<Runway> SaveRunwayAsync(Guid airportId, RunwayQfusDto input)
        {
            if (input.Id != Guid.Empty && input.Id != null)
            {
                return await RunwayManager.UpdateAsync(
                    input.Id.Value,
                    input.WidthInMeters,
                    input.LengthInMeters,
                    input.Strength,
                    input.MagneticBearing,
                    input.RunwayPavement,
                    input.StabilizedShoulderInMeters).ConfigureAwait(false);
            }
            // The new runway is flushed before returning, so its Id is written before the QFUs
            // created under it in the caller's loop.
            var createdRunway = await RunwayManager.CreateAsync(
                airportId,
                input.RunwayIdentification,
                input.WidthInMeters,
                input.LengthInMeters,
                input.Strength,
                input.MagneticBearing,
                input.RunwayPavement,
                input.StabilizedShoulderInMeters).ConfigureAwait(false);

            await UnitOfWorkManager.Current.SaveChangesAsync().ConfigureAwait(false);//为了支持MySQL数据库供应商
            return createdRunway;
        }

        /// <summary>
        /// Update is chosen when the id is non-empty. RunwayIdentifier, Ident and QfuType are
        /// passed only on create.
        /// </summary>
        protected virtual async Task<Qfu> SaveQfuAsync(Guid runwayId, QfuModelDto qfuInput)
        {
            if (qfuInput.Id != Guid.Empty && qfuInput.Id != null)
            {
                return await QfuManager.UpdateAsync(
                    qfuInput.Id.Value,
                    qfuInput.MagneticBearing,
                    qfuInput.ToraInMeters,
                    qfuInput.AsdaInMeters,
                    qfuInput.TodaInMeters,
                    qfuInput.RunwayEndElevationInFeet,
                    qfuInput.ThresholdElevationInFeet,
                    qfuInput.SlopeInPercent,
                    qfuInput.LdaInMeters,
                    qfuInput.ThresholdLatitude,
                    qfuInput.ThresholdLongitude,
                    qfuInput.TakeoffShiftInMeters,
                    qfuInput.EntryAngle,
                    qfuInput.TakeoffRunwaySurface,
                    qfuInput.StopwayRunwaySurface,
                    qfuInput.LandingRunwaySurface)
                    .ConfigureAwait(false);
            }
            // QfuType must be set for a new QFU. A null value throws InvalidOperationException at
            // Value before the manager is called.
            var createdQfu = await QfuManager.CreateAsync(
                    runwayId,
                    qfuInput.RunwayIdentifier,
                    qfuInput.MagneticBearing,
                    qfuInput.Ident,
                    qfuInput.QfuType!.Value,
                    qfuInput.ToraInMeters,
                    qfuInput.AsdaInMeters,
                    qfuInput.TodaInMeters,
                    qfuInput.RunwayEndElevationInFeet,
                    qfuInput.ThresholdElevationInFeet,
                    qfuInput.SlopeInPercent,
                    qfuInput.LdaInMeters,
                    qfuInput.ThresholdLatitude,
                    qfuInput.ThresholdLongitude,
                    qfuInput.TakeoffShiftInMeters,
                    qfuInput.EntryAngle,
                    qfuInput.TakeoffRunwaySurface,
                    qfuInput.StopwayRunwaySurface,
                    qfuInput.LandingRunwaySurface)
                .ConfigureAwait(false);

            // As with airports and runways, only a newly created QFU is flushed here before its id
            // is used by the manufacturer records.
            await UnitOfWorkManager.Current.SaveChangesAsync().ConfigureAwait(false);//为了支持MySQL数据库供应商
            return createdQfu;
        }

        /// <summary>
        /// The Airbus overload is chosen by the DTO type. A non-null input with a non-empty id
        /// updates that record. A non-null input without an id creates one tied to the airport,
        /// runway and QFU. A null input deletes whatever Airbus record the QFU has.
        /// </summary>
        protected virtual async Task SaveOrDeleteManufacturerQfuAsync(Guid airportId, Guid runwayId, Guid qfuId, AirbusQfuModelDto input)
        {
            if (input != null)
            {
                //更新 or 添加
                if (input.Id != Guid.Empty && input.Id != null)
                {
                    // The update passes the record's own id and settings only. The airport, runway
                    // and QFU ids are used only when creating.
                    await AirbusQfuManager.UpdateAsync(
                            input.Id.Value,
                            input.V2MinType,
                            input.V2MaxType,
                            input.EnableAecgComputation,
                            input.GoAroundMethod,
                            input.GaSpeedOptimizationFlag,
                            input.V2MinValue,
                            input.V2MaxValue,
                            input.MinEoAccHeightInFeet,
                            input.TransitionAltitudeInFeet,
                            input.ThrustReductionHeightInFeet,
                            input.AccHeightInFeet,
                            input.InitialClimbSpeedInKt,
                            input.SpeedLimitAltitudeInFeet,
                            input.FinalClimbSpeedInKt,
                            input.IlsGlideSlopeInDegrees,
                            input.GaGradientInPercent,
                            input.DeltaHeightInFeet,
                            input.TargetAltitudeInFeet,
                            input.DecisionAltitudeInFeet,
                            input.MinGaAccHeightInFeet,
                            input.MaxGaKvSpeedRatio,
                            input.MaxGaDistanceInMeters)
                        .ConfigureAwait(false);
                }
                else
                {
                    await AirbusQfuManager.CreateAsync(
                        airportId,
                        runwayId,
                        qfuId,
                        input.V2MinType,
                        input.V2MaxType,
                        input.EnableAecgComputation,
                        input.GoAroundMethod,
                        input.GaSpeedOptimizationFlag,
                        input.V2MinValue,
                        input.V2MaxValue,
                        input.MinEoAccHeightInFeet,
                        input.TransitionAltitudeInFeet,
                        input.ThrustReductionHeightInFeet,
                        input.AccHeightInFeet,
                        input.InitialClimbSpeedInKt,
                        input.SpeedLimitAltitudeInFeet,
                        input.FinalClimbSpeedInKt,
                        input.IlsGlideSlopeInDegrees,
                        input.GaGradientInPercent,
                        input.DeltaHeightInFeet,
                        input.TargetAltitudeInFeet,
                        input.DecisionAltitudeInFeet,
                        input.MinGaAccHeightInFeet,
                        input.MaxGaKvSpeedRatio,
                        input.MaxGaDistanceInMeters)
                .ConfigureAwait(false);
                }
            }
            else
            {
                //删除原Qfu下的
                await AirbusQfuManager.DeleteByQfuIdAsync(qfuId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same three-way rule as the Airbus overload: update by id, create under the airport,
        /// runway and QFU, or delete by QFU id when the input is null.
        /// </summary>
        protected virtual async Task SaveOrDeleteManufacturerQfuAsync(Guid airportId, Guid runwayId, Guid qfuId, BombardierQfuModelDto input)
        {
            if (input != null)
            {
                //更新 or 添加
                if (input.Id != Guid.Empty && input.Id != null)
                {
                    // Only the level-off and gradient values are passed on update. The owning ids
                    // are fixed once the record is created.
                    await BombardierQfuManager.UpdateAsync(
                            input.Id.Value,
                            input.FixedGrossLevelOffHeightFlag,
                            input.GrossLevelOffHeightInFeet,
                            input.ApproachClimbGrossGradientInPercent,
                            input.LandingClimbGrossGradientInPercent)
                        .ConfigureAwait(false);
                }
                else
                {
                    await BombardierQfuManager.CreateAsync(
                            airportId,
                            runwayId,
                            qfuId,
                            input.FixedGrossLevelOffHeightFlag,
                            input.GrossLevelOffHeightInFeet,
                            input.ApproachClimbGrossGradientInPercent,
                            input.LandingClimbGrossGradientInPercent)
                        .ConfigureAwait(false);
                }
            }
            else
            {
                //删除原Qfu下的
                await BombardierQfuManager.DeleteByQfuIdAsync(qfuId).ConfigureAwait(false);
            }
        }
    }
}
