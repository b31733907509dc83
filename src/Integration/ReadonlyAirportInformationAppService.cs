/*
 * Serves read-only airport data (airports, runways, QFUs and obstacles) by calling domain managers
 * and mapping the cache items they return to DTOs through ObjectMapper. Each operation adds its
 * own permission on top of the class-wide one. The GetAvailable variants first resolve the
 * requested aircraft type and write its id into the ambient QFU filter context, then ask a manager
 * for available QFUs. The Airbus and Bombardier variants map in two passes: the shared QFU part
 * into new DTOs, then the maker-specific part onto those same DTOs.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Linq;
using System.Threading.Tasks;
using IxbeRio.AircraftManagement.Fleet;
using IxbeRio.AircraftManagement.Lookup;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.Airbus.Caching;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.Bombardier;
using IxbeRio.AirportManagement.Bombardier.Caching;
using IxbeRio.AirportManagement.Integration.Dtos;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Intercept;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;
using AircraftTypeDto = IxbeRio.AircraftManagement.Fleet.AircraftTypeDto;

namespace IxbeRio.AirportManagement.Integration
{
    /// <inheritdoc cref="IReadonlyAirportInformationAppService"/>
    [Authorize(AirportManagementPermissions.ReadonlyAirportInformation.Default)]
    public class ReadonlyAirportInformationAppService : Volo.Abp.Application.Services.ApplicationService, IReadonlyAirportInformationAppService
    {
        /// <summary>
        /// Each service is resolved on first use through the lazy service provider, so an operation
        /// only creates the services it touches; resolution throws if the service is not
        /// registered.
        /// </summary>
        protected IAircraftManagementLookupAppService AircraftManagementLookupAppService => LazyServiceProvider.LazyGetRequiredService<IAircraftManagementLookupAppService>();

        protected IAirportManager AirportManager => LazyServiceProvider.LazyGetRequiredService<IAirportManager>();
        protected IRunwayManager RunwayManager => LazyServiceProvider.LazyGetRequiredService<IRunwayManager>();
        protected IQfuManager QfuManager => LazyServiceProvider.LazyGetRequiredService<IQfuManager>();
        protected IAirbusQfuManager AirbusQfuManager => LazyServiceProvider.LazyGetRequiredService<IAirbusQfuManager>();
        protected IBombardierQfuManager BombardierQfuManager => LazyServiceProvider.LazyGetRequiredService<IBombardierQfuManager>();
        protected IObstacleManager ObstacleManager => LazyServiceProvider.LazyGetRequiredService<IObstacleManager>();

        #region Operations

        /// <summary>
        /// A null retrieveTime is passed to the manager unchanged, and the manager decides which
        /// point in time it stands for.
        /// </summary>
        [Authorize(AirportManagementPermissions.ReadonlyAirportInformation.Airport)]
        public virtual async Task<AirportDataDto> GetAirportAsync(
            string airportIcaoIdentifier,
            DateTime? retrieveTime = null)
        {
            AirportCacheItem airportCacheItem =
                await AirportManager.
                GetAirportAsync(airportIcaoIdentifier, retrieveTime).
                ConfigureAwait(false);

            return ObjectMapper.Map<AirportCacheItem, AirportDataDto>(airportCacheItem);
        }

        /// <summary>
        /// This overload finds runways by airport ICAO identifier; the one below takes the
        /// airport's Guid, and both map the results the same way.
        /// </summary>
        [Authorize(AirportManagementPermissions.ReadonlyAirportInformation.Runway)]
        public virtual async Task<RunwayDataDto[]> GetRunwaysAsync(
            string airportIcaoIdentifier,
            DateTime? retrieveTime = null)
        {
            RunwayCacheItem[] runwayCacheItems =
                await RunwayManager.
                GetRunwaysAsync(airportIcaoIdentifier, retrieveTime).
                ConfigureAwait(false);

            return ObjectMapper.Map<RunwayCacheItem[], RunwayDataDto[]>(runwayCacheItems);
        }

        [Authorize(AirportManagementPermissions.ReadonlyAirportInformation.Runway)]
        public virtual async Task<RunwayDataDto[]> GetRunwaysAsync(
            Guid airportId,
            DateTime? retrieveTime = null)
        {
            RunwayCacheItem[] runwayCacheItems =
                await RunwayManager.
                GetRunwaysAsync(airportId, retrieveTime).
                ConfigureAwait(false);

            return ObjectMapper.Map<RunwayCacheItem[], RunwayDataDto[]>(runwayCacheItems);
        }

        /// <summary>
        /// The attribute receives one string: the plain, Airbus and Bombardier QFU permission names
        /// joined with commas.
        /// </summary>
        [Authorize
            (
            $"{AirportManagementPermissions.ReadonlyAirportInformation.Qfu}," +
            $"{AirportManagementPermissions.ReadonlyAirportInformation.AirbusQfu}," +
            $"{AirportManagementPermissions.ReadonlyAirportInformation.BombardierQfu}"
            )
        ]
        public virtual async Task<QfuDataDto[]> GetQfusAsync(
            Guid runwayId,
            DateTime? retrieveTime = null)
        {
            QfuCacheItem[] qfuCacheItems =
                await QfuManager.
                GetQfusAsync(runwayId, retrieveTime).
                ConfigureAwait(false);

            return ObjectMapper.Map<QfuCacheItem[], QfuDataDto[]>(qfuCacheItems);
        }

        [Authorize
            (
            $"{AirportManagementPermissions.ReadonlyAirportInformation.Qfu}," +
            $"{AirportManagementPermissions.ReadonlyAirportInformation.AirbusQfu}," +
            $"{AirportManagementPermissions.ReadonlyAirportInformation.BombardierQfu}"
            )
        ]
        [QfuFilterContext]
        public virtual async Task<QfuDataDto[]> GetAvailableQfusAsync(
            Guid runwayId,
            GetAvailableQfusInput input)
        {
            // The aircraft type id is not an argument of the manager call below, so the filters
            // can reach it only through this context object.
            QfuFilterContext context = QfuFilterContextInfo.GetContext();

            // A missing or unknown aircraft type gives null here, and this does not stop the
            // request.
            AircraftTypeDto? aircraftType = await FindAircraftTypeAsync(input.AircraftTypeIdOrName).ConfigureAwait(false);

            // The value is stored under the key "AircraftTypeId"; with no matching type, null is
            // what is offered for it.
            context.SetValueIfDefault("AircraftTypeId", aircraftType?.Id);

            // Unlike GetQfusAsync, this call goes through the available-QFU path of the manager,
            // while the filter context is in place.
            QfuCacheItem[] qfuCacheItems =
                await QfuManager.
                GetAvailableQfusAsync(runwayId, input.RetrieveTime).
                ConfigureAwait(false);

            return ObjectMapper.Map<QfuCacheItem[], QfuDataDto[]>(qfuCacheItems);
        }

        [Authorize(AirportManagementPermissions.ReadonlyAirportInformation.AirbusQfu)]
        public virtual async Task<AirbusQfuDataDto[]> GetAirbusQfusAsync(
            Guid runwayId,
            DateTime? retrieveTime = null)
        {
            AirbusQfuWithQfuCacheItem[] airbusQfuWithQfuCacheItems =
                await AirbusQfuManager.
                GetQfusAsync(runwayId, retrieveTime).
                ConfigureAwait(false);

            // Each cache item pairs a shared QFU part with an Airbus part; the shared parts are
            // mapped first into fresh DTOs.
            AirbusQfuDataDto[] qfus =
                ObjectMapper.
                Map<QfuCacheItem[], AirbusQfuDataDto[]>
                (
                    airbusQfuWithQfuCacheItems.
                    Select(x => x.Qfu).
                    ToArray()
                );

            // The Airbus parts are then mapped onto the DTOs built above, so each result carries
            // fields from both. The two arrays line up by index because both are projected in
            // order from the same source array.
            return
                ObjectMapper.
                Map<AirbusQfuCacheItem[], AirbusQfuDataDto[]>
                (
                    airbusQfuWithQfuCacheItems.
                    Select(x => x.AirbusQfu).
                    ToArray(),
                    qfus
                );
        }

        [Authorize(AirportManagementPermissions.ReadonlyAirportInformation.AirbusQfu)]
        [QfuFilterContext]
        public virtual async Task<AirbusQfuDataDto[]> GetAvailableAirbusQfusAsync(
            Guid runwayId,
            GetAvailableQfusInput input)
        {
            // This method follows the same context set-up as GetAvailableQfusAsync, but the Airbus
            // manager returns paired items.
            QfuFilterContext context = QfuFilterContextInfo.GetContext();

            AircraftTypeDto? aircraftType = await FindAircraftTypeAsync(input.AircraftTypeIdOrName).ConfigureAwait(false);

            context.SetValueIfDefault("AircraftTypeId", aircraftType?.Id);

            AirbusQfuWithQfuCacheItem[] airbusQfuWithQfuCacheItems =
                await AirbusQfuManager.
                GetAvailableQfusAsync(runwayId, input.RetrieveTime).
                ConfigureAwait(false);

            // The paired items are mapped in the same two passes as in GetAirbusQfusAsync.
            AirbusQfuDataDto[] qfus =
                ObjectMapper.
                Map<QfuCacheItem[], AirbusQfuDataDto[]>
                (
                    airbusQfuWithQfuCacheItems.
                    Select(x => x.Qfu).
                    ToArray()
                );

            return
                ObjectMapper.
                Map<AirbusQfuCacheItem[], AirbusQfuDataDto[]>
                (
                    airbusQfuWithQfuCacheItems.
                    Select(x => x.AirbusQfu).
                    ToArray(),
                    qfus
                );
        }

        [Authorize(AirportManagementPermissions.ReadonlyAirportInformation.BombardierQfu)]
        public virtual async Task<BombardierQfuDataDto[]> GetBombardierQfusAsync(
            Guid runwayId,
            DateTime? retrieveTime = null)
        {
            BombardierQfuWithQfuCacheItem[] bombardierQfuWithQfuCacheItems =
                await BombardierQfuManager.
                GetQfusAsync(runwayId, retrieveTime).
                ConfigureAwait(false);

            // The two-pass mapping matches the Airbus case: the shared QFU parts become new
            // Bombardier DTOs first.
            BombardierQfuDataDto[] qfus =
                ObjectMapper.
                Map<QfuCacheItem[], BombardierQfuDataDto[]>
                (
                    bombardierQfuWithQfuCacheItems.
                    Select(x => x.Qfu).
                    ToArray()
                );

            // The Bombardier parts are mapped onto those DTOs in matching order.
            return
                ObjectMapper.
                Map<BombardierQfuCacheItem[], BombardierQfuDataDto[]>
                (
                    bombardierQfuWithQfuCacheItems.
                    Select(x => x.BombardierQfu).
                    ToArray(),
                    qfus
                );
        }

        [Authorize(AirportManagementPermissions.ReadonlyAirportInformation.BombardierQfu)]
        [QfuFilterContext]
        public virtual async Task<BombardierQfuDataDto[]> GetAvailableBombardierQfusAsync(
            Guid runwayId,
            GetAvailableQfusInput input)
        {
            QfuFilterContext context = QfuFilterContextInfo.GetContext();

            AircraftTypeDto? aircraftType = await FindAircraftTypeAsync(input.AircraftTypeIdOrName).ConfigureAwait(false);

            context.SetValueIfDefault("AircraftTypeId", aircraftType?.Id);

            // The context is filled exactly as in the other GetAvailable methods before the
            // Bombardier manager is asked for available QFUs.
            BombardierQfuWithQfuCacheItem[] bombardierQfuWithQfuCacheItems =
                await BombardierQfuManager.
                GetAvailableQfusAsync(runwayId, input.RetrieveTime).
                ConfigureAwait(false);

            BombardierQfuDataDto[] qfus =
                ObjectMapper.
                Map<QfuCacheItem[], BombardierQfuDataDto[]>
                (
                    bombardierQfuWithQfuCacheItems.
                    Select(x => x.Qfu).
                    ToArray()
                );

            return
                ObjectMapper.
                Map<BombardierQfuCacheItem[], BombardierQfuDataDto[]>
                (
                    bombardierQfuWithQfuCacheItems.
                    Select(x => x.BombardierQfu).
                    ToArray(),
                    qfus
                );
        }

        /// <summary>
        /// Obstacles are looked up per QFU id, not per runway or airport.
        /// </summary>
        [Authorize(AirportManagementPermissions.ReadonlyAirportInformation.Obstacle)]
        public virtual async Task<ObstacleDataDto[]> GetObstaclesAsync(
            Guid qfuId,
            DateTime? retrieveTime = null)
        {
            ObstacleCacheItem[] obstacleCacheItems =
                await ObstacleManager.
                GetObstaclesAsync(qfuId, retrieveTime).
                ConfigureAwait(false);

            return ObjectMapper.Map<ObstacleCacheItem[], ObstacleDataDto[]>(obstacleCacheItems);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Input that parses as a GUID is looked up only by id and never by name, so a type whose
        /// name is itself a GUID string cannot be found by name. Any other text, such as "A320",
        /// goes to the name lookup. A null input fails TryParse and is passed on to the name
        /// lookup.
        /// </summary>
        protected virtual async Task<AircraftTypeDto?> FindAircraftTypeAsync(string aircraftTypeIdOrName)
        {
            if (Guid.TryParse(aircraftTypeIdOrName, out var aircraftTypeId))
            {
                return await AircraftManagementLookupAppService.FindAircraftTypeByIdAsync(aircraftTypeId).ConfigureAwait(false);
            }

            return await AircraftManagementLookupAppService.FindAircraftTypeByNameAsync(aircraftTypeIdOrName).ConfigureAwait(false);
        }

        #endregion
    }

}
