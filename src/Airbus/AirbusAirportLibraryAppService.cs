/*
 * Moves an airport library between the database and a Microsoft Access file. Import reads every
 * table and rejects the file if any table reports errors. It then upserts airports, runways, QFUs,
 * Airbus QFUs and obstacles in that order, because each stage reloads the rows written by the
 * stage before it and builds its lookups from them. Export issues a short-lived cached token,
 * checks it on download, loads every entity, maps the entities into Access DTOs and writes the
 * tables in a fixed order. All upserts go through one generic helper that matches rows on a key
 * taken from each side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Caching.Distributed;
using Magicodes.Next.Core;
using Magicodes.Next.Core.Models;
using IxbeRio.AirportManagement.Airbus.MsAccess;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.ObjectsComparer;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Authorization;
using Volo.Abp.Caching;
using Volo.Abp.Content;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using IxbeRio.RunwayUtils;
using IxbeRio.AdministrativeDivision.Lookup;
using Magicodes.Next.Application.Shared;
using Magicodes.Next.MicrosoftAccess;
using UnitsNet;

namespace IxbeRio.AirportManagement.Airbus;

/// <summary>
/// The class-level policy covers every method that has no attribute of its own. Import and
/// export-token methods require narrower child policies, and the file download is anonymous and
/// gated only by its token.
/// </summary>
[Authorize("AirportManagement.AirbusAirportLibrary")]
public class AirbusAirportLibraryAppService : AirportManagementAppService, IAirbusAirportLibraryAppService
{
    /// <summary>
    /// Every dependency below is resolved lazily on first access, so a call that never touches one
    /// never resolves it.
    /// </summary>
    protected IObjectsComparerFactory ComparerFactory => LazyServiceProvider.LazyGetRequiredService<IObjectsComparerFactory>();
    /// <summary>
    /// Holds download tokens keyed by the token string. It is written by both token methods and
    /// read by the export download, and every entry is set to expire 30 seconds after it is
    /// written.
    /// </summary>
    protected IDistributedCache<PepAirportLibraryMsAccessDownloadTokenCacheItem, string> EntitiesDownloadTokenCache => LazyServiceProvider.LazyGetRequiredService<IDistributedCache<PepAirportLibraryMsAccessDownloadTokenCacheItem, string>>();
    protected IMsAccessImporter MsAccessImporter => LazyServiceProvider.LazyGetRequiredService<IMsAccessImporter>();
    protected IMsAccessExporter MsAccessExporter => LazyServiceProvider.LazyGetRequiredService<IMsAccessExporter>();
    protected IAdministrativeDivisionLookupAppService AdministrativeDivisionLookupAppService => 
        LazyServiceProvider.LazyGetRequiredService<IAdministrativeDivisionLookupAppService>();
    protected IAirportRepository AirportRepository => LazyServiceProvider.LazyGetRequiredService<IAirportRepository>();
    protected IRunwayRepository RunwayRepository => LazyServiceProvider.LazyGetRequiredService<IRunwayRepository>();
    protected IRepository<QfuReference, Guid> QfuReferenceRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<QfuReference, Guid>>();
    protected IQfuRepository QfuRepository => LazyServiceProvider.LazyGetRequiredService<IQfuRepository>();
    protected IRepository<AirbusQfu, Guid> AirbusQfuRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<AirbusQfu, Guid>>();
    protected IRepository<ObstacleType, Guid> ObstacleTypeRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<ObstacleType, Guid>>();
    protected IObstacleRepository ObstacleRepository => LazyServiceProvider.LazyGetRequiredService<IObstacleRepository>();
    protected IObstacleManager ObstacleManager => LazyServiceProvider.LazyGetRequiredService<IObstacleManager>();

    /// <summary>
    /// Every database write follows the table check, so a file with any error-level template error
    /// changes nothing. The return value is always true, and failures surface only as exceptions.
    /// </summary>
    [Authorize("AirportManagement.AirbusAirportLibrary.Import")]
    public virtual async Task<bool> ImportMsAccessFileAsync(PepAirportLibraryStreamInput input)
    {
        // The stream is disposed when the whole import finishes, not just after the tables are
        // read.
        await using var stream = input.File.GetStream();
        var tblImportResult = await MsAccessImporter.ImportTablesAsync<PepAptMgrMsAccessImportDto>(stream).ConfigureAwait(false);

        CheckImportResult(tblImportResult);

        // Airports are matched on ICAO identifier, with no filter and no delete, so airports
        // missing from the file remain in the database.
        await InsertOrUpdateRecordsAsync<Airport, Guid, PepAirportMsAccessDto, string>(
            tblImportResult.Underlying<PepAirportMsAccessDto>().Data,
            entity => entity.IcaoIdentifier,
            importDto => importDto.IcaoIdentifier,
            (entity, import) =>
            {
                // Runs only for airports whose mapped data differs from the stored row. Later
                // stages find airports by airport code, so that code may not change under an
                // existing ICAO identifier.
                if (entity.AirportCode != import.AirportCode)
                {
                    throw new BusinessException(AirportManagementDomainErrorCodes.AirportCodeChanged);
                }
            }).ConfigureAwait(false);
        // Runways and QFUs depend on airports already being stored, and obstacles depend on stored
        // QFUs, so these calls must stay in this order.
        await ImportRunwaysAndQfusAsync(tblImportResult).ConfigureAwait(false);
        await ImportObstaclesAsync(tblImportResult.Underlying<PepObstaclesMsAccessDto>().Data).ConfigureAwait(false);

        return true;
    }

    [AllowAnonymous]
    public virtual async Task<IRemoteStreamContent> ExportMsAccessFileAsync(string token)
    {
        // The token must still be cached, be an export token and equal the cached token. The entry
        // is not removed here, so it stays usable until its 30 seconds run out.
        var cachedItem = await EntitiesDownloadTokenCache.GetAsync(token).ConfigureAwait(false);
        if (cachedItem == null || cachedItem.TokenType != DownloadTokenType.Export || token != cachedItem.Token)
        {
            throw new AbpAuthorizationException("Invalid download token: " + token);
        }

        var airports = await AirportRepository.ToListAsync().ConfigureAwait(false);
        // Countries and cities come from the lookup service and are cut down to the ids that
        // stored airports use.
        var countryIds = airports.Select(x => x.CountryId).Distinct().ToList();
        var countries = await GetCountriesAsync(countryIds).ConfigureAwait(false);
        var pepStates = ObjectMapper.Map<List<CountryCommonDto>, List<PepStateMsAccessDto>>(countries);

        var cityIds = airports.Select(x => x.CityId).Distinct().ToList();
        var cities = await GetCitiesAsync(cityIds).ConfigureAwait(false);
        var pepCities = ObjectMapper.Map<List<CityCommonDto>, List<PepCityMsAccessDto>>(cities);

        var pepAirports = MapToPepAirports(cities, airports);

        var runways = await RunwayRepository.ToListAsync().ConfigureAwait(false);
        var pepRunways = ObjectMapper.Map<List<Runway>, List<PepRunwayMsAccessDto>>(runways);

        var qfuReferences = await QfuReferenceRepository.ToListAsync().ConfigureAwait(false);
        var pepQfuReferences = ObjectMapper.Map<List<QfuReference>, List<PepQfuReferenceMsAccessDto>>(qfuReferences);

        var qfus = await QfuRepository.ToListAsync().ConfigureAwait(false);
        var airbusQfus = await AirbusQfuRepository.ToListAsync().ConfigureAwait(false);
        // QFU rows combine the QFU, its runway and its Airbus QFU record.
        var pepQfus = MapToPepQfus(runways, airbusQfus, qfus);

        // The runway-to-QFU link table is not stored; it is rebuilt from each QFU's runway
        // identifier.
        var pepRunwayToQfus = MapToPepRunwayToQfus(qfus, qfuReferences);

        var obstacleTypes = await ObstacleTypeRepository.ToListAsync().ConfigureAwait(false);
        var pepObstacleNatures = ObjectMapper.Map<List<ObstacleType>, List<PepObstaclesNatureMsAccessDto>>(obstacleTypes);

        var obstacles = await ObstacleRepository.ToListAsync().ConfigureAwait(false);
        var pepObstacles = MapToPepObstacles(qfus, obstacleTypes, obstacles);

        // Tables are appended in this order. The first three come from fixed instance sets, and
        // the last four are appended by type alone with no data passed.
        return await MsAccessExporter
            .AppendAsync(
                PepDbVersionMsAccessDto.Instances
            ).AppendAsync(
                PepApplicabilityMsAccessDto.Instances
            ).AppendAsync(
                PepEntryAngleMsAccessDto.Instances
            ).AppendAsync(
                pepStates
            ).AppendAsync(
                pepCities
            ).AppendAsync(
                pepAirports
            ).AppendAsync(
                pepRunways
            ).AppendAsync(
                pepQfuReferences
            ).AppendAsync(
                pepRunwayToQfus
            ).AppendAsync(
                pepQfus
            ).AppendAsync(
                pepObstacleNatures
            ).AppendAsync(
                pepObstacles
            ).AppendAsync<PepGoaObstaclesMsAccessDto>(
            ).AppendAsync<PepQfuSetMsAccessDto>(
            ).AppendAsync<PepQfuSetElementsMsAccessDto>(
            ).AppendAsync<PepSidConstraintsMsAccessDto>(
            ).ExportAppendDataAsync(
                    "AirbusAptMgr.mdb"
                ).ConfigureAwait(false);
    }

    [Authorize("AirportManagement.AirbusAirportLibrary.Export")]
    public virtual async Task<DownloadTokenResultDto> GetExportDownloadTokenAsync()
    {
        // The "N" format gives 32 hex digits with no hyphens.
        var token = Guid.NewGuid().ToString("N");

        await EntitiesDownloadTokenCache.SetAsync(
            token,
            new PepAirportLibraryMsAccessDownloadTokenCacheItem
            {
                Token = token,
                TokenType = DownloadTokenType.Export
            },
            new DistributedCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30)
            }).ConfigureAwait(false);

        return new DownloadTokenResultDto
        {
            Token = token
        };
    }

    /// <summary>
    /// Has no policy of its own, so the class-level policy applies. The token is typed Import, so
    /// the export download check rejects it.
    /// </summary>
    public virtual async Task<DownloadTokenResultDto> GetImportDownloadTokenAsync()
    {
        var token = Guid.NewGuid().ToString("N");

        await EntitiesDownloadTokenCache.SetAsync(
            token,
            new PepAirportLibraryMsAccessDownloadTokenCacheItem
            {
                Token = token,
                TokenType = DownloadTokenType.Import
            },
            new DistributedCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30)
            }).ConfigureAwait(false);

        return new DownloadTokenResultDto
        {
            Token = token
        };
    }

    /// <summary>
    /// Runs three upserts, each with delete enabled: runways from the runway table, QFUs from the
    /// QFU table, and Airbus QFUs from the same QFU rows. Stored rows whose key is missing from the
    /// file are removed. Each pass reloads the repository the next pass needs, so new rows have
    /// their ids.
    /// </summary>
    protected virtual async Task ImportRunwaysAndQfusAsync(SheetImportResult<PepAptMgrMsAccessImportDto> tblImportResult)
    {
        var airports = await AirportRepository.ToListAsync().ConfigureAwait(false);
        // Throws on duplicate airport codes, as do the other ToDictionary lookups on duplicate
        // keys.
        var airportLookup = airports.ToDictionary(x => x.AirportCode);
        var qfuReferenceLookup = tblImportResult.Underlying<PepQfuReferenceMsAccessDto>().Data.Values
            .ToDictionary(x => x.QfuRefCode, x => x.Designation);
        var pepQfuToRefCodesData = tblImportResult.Underlying<PepRunwayToQfusMsAccessDto>().Data;
        // Both groupings come from the link table. For example, rows (runway 5, QFU 11, ref 1) and
        // (runway 5, QFU 12, ref 2) give runway 5 the ref codes [1, 2] and the QFU codes [11, 12].
        var runwayToQfuRefCodesLookup = pepQfuToRefCodesData.Values.GroupBy(
            x => x.RunwayCode,
            x => x.QfuRefCode).ToDictionary(
            x => x.Key,
            x => x.ToList());
        var runwayToQfuCodesLookup = pepQfuToRefCodesData.Values.GroupBy(
            x => x.RunwayCode,
            x => x.QfuCode).ToDictionary(
            x => x.Key,
            x => x.ToList());
        var pepRunwaysData = tblImportResult.Underlying<PepRunwayMsAccessDto>().Data;
        var pepQfusData = tblImportResult.Underlying<PepQfuMsAccessDto>().Data;
        var pepQfuLookup = pepQfusData.Values.ToDictionary(x => x.QfuCode);
        // Each QFU code may appear only once in the link table, or building these lookups throws.
        var pepQfuToRunwayCodeLookup = pepQfuToRefCodesData.Values.ToDictionary(x => x.QfuCode, x => x.RunwayCode);
        var pepQfuToRefCodeLookup = pepQfuToRefCodesData.Values.ToDictionary(x => x.QfuCode, x => x.QfuRefCode);

        // Serves as both the before-insert and the before-update hook. On update, the helper calls
        // it twice: once on a freshly mapped copy for comparison, and once on the stored entity.
        void SetRunwayProperties(Runway entity)
        {
            // The insert filter guarantees the airport exists, but updates are not filtered, so an
            // unknown airport code throws here.
            entity.AirportId = airportLookup[entity.AirportCode].Id;

            // Designations are sorted and de-duplicated before joining, so refs naming "27" and
            // "09" give "09/27".
            var runwayIdents = runwayToQfuRefCodesLookup[entity.RunwayCode]
                .Where(code => qfuReferenceLookup.ContainsKey(code))
                .Select(code => qfuReferenceLookup[code])
                .OrderBy(x => x)
                .Distinct().ToList();
            entity.RunwayIdentification = runwayIdents.JoinAsString("/");
            // Throws if none of the runway's ref codes is in the QFU reference table.
            var firstRunwayIdent = runwayIdents.First();
            // The bearing stays if it lies within 15 degrees of either end of the runway.
            // Otherwise it is replaced by the first designation's bearing.
            if (!InMagneticBearingRange(firstRunwayIdent, entity.MagneticBearing) &&
                !InMagneticBearingRange(firstRunwayIdent.GetOppositeRunwayIdentifier(), entity.MagneticBearing))
            {
                entity.MagneticBearing = firstRunwayIdent.ToMagneticBearing().To<short>();
            }

            // Link rows whose QFU code has no QFU row are skipped.
            var runwayCodes = runwayToQfuCodesLookup[entity.RunwayCode].Where(pepQfuLookup.ContainsKey).ToList();
            if (runwayCodes.Any())
            {
                // Takes the longest TORA as the runway length, so TORAs of 3000 and 2700 give
                // 3000. A QFU with no TORA throws here.
                entity.LengthInMeters = runwayCodes.Select(code => pepQfuLookup[code].ToraInMeters!.Value).Max();
                var runwayPavements = runwayCodes.Select(code => pepQfuLookup[code].RunwayPavement).Distinct()
                    .ToList();
                // Every QFU of a runway must share one pavement, or the import stops and names the
                // QFU codes.
                if (runwayPavements.Count > 1)
                {
                    throw new BusinessException(AirportManagementDomainErrorCodes.MixedRunwayPavements)
                        .WithData("qfuCodes", runwayCodes.JoinAsString(","));
                }

                entity.RunwayPavement = runwayPavements.Any() ? runwayPavements.First() : RunwayPavement.Concrete;
            }
        }

        // New runways are inserted only when their airport exists and the link table lists them.
        // There is no consistency check.
        await InsertOrUpdateRecordsAsync<Runway, Guid, PepRunwayMsAccessDto, int>(
            pepRunwaysData,
            entity => entity.RunwayCode,
            importDto => importDto.RunwayCode,
            null,
            import => airportLookup.ContainsKey(import.AirportCode) &&
                      runwayToQfuRefCodesLookup.ContainsKey(import.RunwayCode) &&
                      runwayToQfuCodesLookup.ContainsKey(import.RunwayCode),
            SetRunwayProperties,
            SetRunwayProperties,
            true).ConfigureAwait(false);

        // Reloaded so that runways inserted above have ids for the QFU pass.
        var runways = await RunwayRepository.ToListAsync().ConfigureAwait(false);
        var runwayLookup = runways.ToDictionary(x => x.RunwayCode);

        // A new QFU is inserted only if the link table names a runway that is now stored.
        await InsertOrUpdateRecordsAsync<Qfu, Guid, PepQfuMsAccessDto, int>(
            pepQfusData,
            entity => entity.QfuCode,
            importDto => importDto.QfuCode,
            null,
            import => pepQfuToRunwayCodeLookup.TryGetValue(import.QfuCode, out var runwayCode) &&
                      runwayLookup.ContainsKey(runwayCode),
            entity =>
            {
                // On insert, runway, runway code and airport come from the stored runway that the
                // link table names, not from the QFU row.
                var runwayCode = pepQfuToRunwayCodeLookup[entity.QfuCode];
                var runway = runwayLookup[runwayCode];
                entity.RunwayId = runway.Id;
                entity.RunwayCode = runway.RunwayCode;
                entity.AirportId = runway.AirportId;

                var qfuRefCode = pepQfuToRefCodeLookup[entity.QfuCode];
                entity.RunwayIdentifier = qfuReferenceLookup[qfuRefCode];
                // Ghost and departure-only QFUs, and QFUs without an ident, keep their type.
                // Otherwise a TORA equal to the runway length means a normal QFU with the ident and
                // shift cleared. Any other TORA gives a redeclared QFU whose takeoff shift is runway
                // length minus TORA; for example 3000 and 2700 give a shift of 300.
                if (entity.QfuType != QfuType.Ghost && entity.QfuType != QfuType.DepatureOnly &&
                    !entity.Ident.IsNullOrWhiteSpace())
                {
                    if (entity.ToraInMeters == runway.LengthInMeters)
                    {
                        entity.QfuType = QfuType.Normal;
                        entity.Ident = null;
                        entity.TakeoffShiftInMeters = null;
                    }
                    else
                    {
                        entity.QfuType = QfuType.Redeclared;
                        entity.TakeoffShiftInMeters = runway.LengthInMeters - entity.ToraInMeters;
                    }
                }

                // A QFU whose designation lies within 15 degrees of the runway bearing takes that
                // bearing; otherwise it takes the reciprocal, kept in 1 to 360. For example,
                // runway 70 gives 250, and runway 180 gives 360 rather than 0.
                if (!InMagneticBearingRange(entity.RunwayIdentifier, runway.MagneticBearing))
                {
                    entity.MagneticBearing = runway.MagneticBearing == 180
                        ? 360.To<short>()
                        : (runway.MagneticBearing + 180) % 360 == 0 ? 360.To<short>() : ((runway.MagneticBearing + 180) % 360).To<short>();
                }
                else
                {
                    entity.MagneticBearing = runway.MagneticBearing;
                }
            },
            entity =>
            {
                // Falls back to the link table's runway when the mapped runway code is not stored.
                // Updates are not filtered, so a QFU missing from both still throws on the
                // lookups.
                if (!runwayLookup.ContainsKey(entity.RunwayCode))
                {
                    entity.RunwayCode = pepQfuToRunwayCodeLookup[entity.QfuCode];
                }

                var runway = runwayLookup[entity.RunwayCode];
                var qfuRefCode = pepQfuToRefCodeLookup[entity.QfuCode];
                entity.RunwayIdentifier = qfuReferenceLookup[qfuRefCode];
                // Gives the same bearing as the insert path, including 360 for a runway bearing of
                // 180.
                entity.MagneticBearing = InMagneticBearingRange(entity.RunwayIdentifier, runway.MagneticBearing)
                    ? runway.MagneticBearing
                    : (runway.MagneticBearing == 180 ? 360 : (runway.MagneticBearing + 180) % 360).To<short>();

                if (entity.QfuType != QfuType.Ghost && entity.QfuType != QfuType.DepatureOnly &&
                    !entity.Ident.IsNullOrWhiteSpace())
                {
                    if (entity.ToraInMeters == runway.LengthInMeters)
                    {
                        entity.QfuType = QfuType.Normal;
                        entity.Ident = null;
                        entity.TakeoffShiftInMeters = null;
                    }
                    else
                    {
                        entity.QfuType = QfuType.Redeclared;
                        entity.TakeoffShiftInMeters = runway.LengthInMeters - entity.ToraInMeters;
                    }
                }
            },
            true).ConfigureAwait(false);

        // Reloaded so Airbus QFUs can point at the ids of QFUs inserted above.
        var qfus = await QfuRepository.ToListAsync().ConfigureAwait(false);
        var qfuLookup = qfus.ToDictionary(x => x.QfuCode);

        // Links run only on insert, because there is no update hook. Existing Airbus QFUs keep
        // their stored QFU, runway and airport ids.
        await InsertOrUpdateRecordsAsync<AirbusQfu, Guid, PepQfuMsAccessDto, int>(
            pepQfusData,
            entity => entity.QfuCode,
            importDto => importDto.QfuCode,
            null,
            import => pepQfuToRefCodeLookup.ContainsKey(import.QfuCode) &&
                      qfuLookup.ContainsKey(import.QfuCode),
            entity =>
            {
                var qfu = qfuLookup[entity.QfuCode];
                var runway = runwayLookup[qfu.RunwayCode];
                entity.QfuId = qfu.Id;
                entity.RunwayId = runway.Id;
                entity.AirportId = runway.AirportId;
            },
            null,
            true).ConfigureAwait(false);
    }

    /// <summary>
    /// Obstacles are matched on obstacle code. New ones need a QFU code that is stored, and stored
    /// obstacles missing from the file are deleted.
    /// </summary>
    protected virtual async Task ImportObstaclesAsync(Dictionary<int, PepObstaclesMsAccessDto> data)
    {
        var qfus = await QfuRepository.ToListAsync().ConfigureAwait(false);
        var qfuLookup = qfus.ToDictionary(x => x.QfuCode);
        await InsertOrUpdateRecordsAsync<Obstacle, Guid, PepObstaclesMsAccessDto, int>(
            data,
            entity => entity.ObstacleCode,
            importDto => importDto.ObstacleCode,
            null,
            import => import.QfuCode.HasValue && qfuLookup.ContainsKey(import.QfuCode.Value),
            entity =>
            {
                var qfu = qfuLookup[entity.QfuCode];
                entity.QfuId = qfu.Id;
                entity.RunwayId = qfu.RunwayId;
                entity.AirportId = qfu.AirportId;

                // Rebases height and distance by the QFU's runway end elevation and TORA. For
                // example, a distance of 3500 with a TORA of 3000 becomes 500.
                entity.HeightInFeetToEoT -= qfu.RunwayEndElevationInFeet;
                entity.DistanceInMetersToEoT -= qfu.ToraInMeters;
            },
            entity =>
            {
                var qfu = qfuLookup[entity.QfuCode];
                // Updates are not filtered, so an unknown QFU code throws here. The helper maps
                // the import row onto the entity before this runs, so each subtraction starts from
                // the imported values.
                entity.HeightInFeetToEoT -= qfu.RunwayEndElevationInFeet;
                entity.DistanceInMetersToEoT -= qfu.ToraInMeters;
            },
            true).ConfigureAwait(false);
    }

    /// <summary>
    /// Fetches every country and filters in memory against the id list, with one linear scan of the
    /// list per country.
    /// </summary>
    private async Task<List<CountryCommonDto>> GetCountriesAsync(
        IReadOnlyList<Guid?> countryIds)
    {
        var countries = (await AdministrativeDivisionLookupAppService.GetCountriesAsync().ConfigureAwait(false)).Items;

        return countries.Where(x => countryIds.Contains(x.Id)).ToList();
    }

    /// <summary>
    /// Follows the same pattern as countries: every city is fetched, then filtered to the given
    /// ids.
    /// </summary>
    private async Task<List<CityCommonDto>> GetCitiesAsync(IReadOnlyList<Guid?> cityIds)
    {
        var cities = (await AdministrativeDivisionLookupAppService.GetCitiesAsync().ConfigureAwait(false)).Items;

        return cities.Where(x => cityIds.Contains(x.Id)).ToList();
    }

    /// <summary>
    /// Fills each airport DTO's city code by going back from airport code to airport id to city id.
    /// An airport with no city, or an empty city id, gets no code. A city id the lookup service did
    /// not return throws.
    /// </summary>
    private List<PepAirportMsAccessDto> MapToPepAirports(
        IReadOnlyList<CityCommonDto> cities,
        List<Airport> airports)
    {
        var cityIdToCodeLookup = cities.ToDictionary(x => x.Id, x => x.CityCode);
        var airportCodeToIdLookup = airports.ToDictionary(x => x.AirportCode, x => x.Id);
        var airportIdToCityIdLookup = airports.ToDictionary(x => x.Id, x => x.CityId);
        var pepAirports = ObjectMapper.Map<List<Airport>, List<PepAirportMsAccessDto>>(airports);
        foreach (var pepAirport in pepAirports)
        {
            var airportId = airportCodeToIdLookup[pepAirport.AirportCode];
            var cityId = airportIdToCityIdLookup[airportId];
            if (cityId is not null && cityId != Guid.Empty)
            {
                pepAirport.CityCode = cityIdToCodeLookup[cityId.Value];
            }
        }

        return pepAirports;
    }

    /// <summary>
    /// Starts each DTO from the QFU, then writes the runway and, where one exists, the Airbus QFU
    /// onto the same object. Any member that several mappings set ends with the last value written.
    /// A QFU whose runway is not in the runway list throws.
    /// </summary>
    private List<PepQfuMsAccessDto> MapToPepQfus(
        IReadOnlyList<Runway> runways,
        IReadOnlyList<AirbusQfu> airbusQfus,
        List<Qfu> qfus)
    {
        var qfuCodeToRunwayIdLookup = qfus.ToDictionary(x => x.QfuCode, x => x.RunwayId);
        var runwayIdToRunwayLookup = runways.ToDictionary(x => x.Id);
        var qfuCodeToAirbusQfu = airbusQfus.ToDictionary(x => x.QfuCode);

        var pepQfus = ObjectMapper.Map<List<Qfu>, List<PepQfuMsAccessDto>>(qfus);

        foreach (var pepQfu in pepQfus)
        {
            var runwayId = qfuCodeToRunwayIdLookup[pepQfu.QfuCode];
            var runway = runwayIdToRunwayLookup[runwayId];
            ObjectMapper.Map(runway, pepQfu);

            var airbusQfu = qfuCodeToAirbusQfu.GetValueOrDefault(pepQfu.QfuCode);
            if (airbusQfu is not null)
            {
                ObjectMapper.Map(airbusQfu, pepQfu);
            }
        }

        return pepQfus;
    }

    /// <summary>
    /// Turns each QFU's runway identifier back into a ref code through the designation. An
    /// identifier with no matching reference, or two references sharing a designation, throws.
    /// </summary>
    private List<PepRunwayToQfusMsAccessDto> MapToPepRunwayToQfus(
        IReadOnlyList<Qfu> qfus,
        IReadOnlyList<QfuReference> qfuReferences)
    {
        var runwayIdentifierToQfuRefCode = qfuReferences.ToDictionary(x => x.Designation, x => x.QfuRefCode);
        return qfus
            .Select(qfu => new PepRunwayToQfusMsAccessDto
            {
                QfuCode = qfu.QfuCode,
                RunwayCode = qfu.RunwayCode,
                QfuRefCode = runwayIdentifierToQfuRefCode[qfu.RunwayIdentifier],
            })
            .ToList();
    }

    /// <summary>
    /// Sets the obstacle nature code from the obstacle type, then adds back the QFU's threshold
    /// elevation, converted from feet to metres and rounded to 5 places, and its TORA. For example,
    /// 100 ft adds 30.48 m. An obstacle whose QFU is not stored throws.
    /// </summary>
    private List<PepObstaclesMsAccessDto> MapToPepObstacles(
        IReadOnlyList<Qfu> qfus,
        IReadOnlyList<ObstacleType> obstacleTypes,
        List<Obstacle> obstacles)
    {
        var results = new List<PepObstaclesMsAccessDto>();

        var obstacleTypeIdToCodeLookup = obstacleTypes.ToDictionary(x => x.Id, x => x.ObstacleTypeCode);
        var qfuCodeToQfuLookup = qfus.ToDictionary(x => x.QfuCode);
        foreach (var obstacle in obstacles)
        {
            var pepObstacle = ObjectMapper.Map<Obstacle, PepObstaclesMsAccessDto>(obstacle);
            if (obstacle.ObstacleTypeId is not null && obstacle.ObstacleTypeId != Guid.Empty)
            {
                pepObstacle.ObstacleNatureCode = obstacleTypeIdToCodeLookup[obstacle.ObstacleTypeId.Value];
            }

            var qfu = qfuCodeToQfuLookup[obstacle.QfuCode];
            pepObstacle.ElevationInMetersOfBoT = pepObstacle.ElevationInMetersOfBoT +
                                                 Math.Round(Length.FromFeet(qfu.ThresholdElevationInFeet).Meters, 5);
            pepObstacle.DistanceInMetersToBoT = pepObstacle.DistanceInMetersToBoT + qfu.ToraInMeters;

            results.Add(pepObstacle);
        }

        return results;
    }

    /// <summary>
    /// Warnings are ignored. Each table with error-level errors adds one block headed "table -&gt;
    /// ", with one "message: col1, col2" line per error. All blocks are thrown together as one
    /// user-facing message.
    /// </summary>
    protected virtual void CheckImportResult(
        SheetImportResult<PepAptMgrMsAccessImportDto> tableImportResult)
    {
        var errorBuilder = new StringBuilder();
        foreach (var result in tableImportResult)
        {
            if (!result.Value.HasError)
            {
                continue;
            }

            var errorGroups = result.Value.TemplateErrors.Where(err =>
                err.ErrorLevel == TemplateErrorLevel.Error).ToList();
            if (!errorGroups.Any())
            {
                continue;
            }

            errorBuilder.AppendFormat("{0} -> ", result.Key);
            // Aggregate needs a non-empty sequence, which the check above guarantees.
            var sameSheetErrors = errorGroups.Select(err =>
                err.Message + ": "
                            + string.Join(", ", err.ColumnNames)).Aggregate((res, ite) =>
                res + Environment.NewLine + ite);

            errorBuilder.AppendLine(sameSheetErrors);
        }

        var errorMsg = errorBuilder.ToString();
        if (!errorMsg.IsNullOrWhiteSpace())
        {
            throw new UserFriendlyException(errorMsg);
        }
    }

    /// <summary>
    /// Accepts bearings within 15 degrees of the designation's bearing, wrapping at north. For 10,
    /// start is 355 and end is 25, so 355 to 360 or 0 to 25 passes. For 90, the window is 75 to
    /// 105.
    /// </summary>
    internal static bool InMagneticBearingRange(string runwayIdentifier, short magneticBearing)
    {
        var realBearing = runwayIdentifier.ToMagneticBearing();
        var start = (realBearing - 15 + 360) % 360;
        var end = (realBearing + 15) % 360;

        return start <= end
            ? magneticBearing >= start && magneticBearing <= end
            : magneticBearing >= start && magneticBearing <= 360 || magneticBearing >= 0 && magneticBearing <= end;
    }

    /// <summary>
    /// Generic upsert with an optional delete, matched on a key computed from both the stored
    /// entity and the import row. It does nothing at all for empty data, deletes included. Both key
    /// sets must be unique, or building the lookups throws. The filter applies only to new rows, so
    /// existing rows are updated whatever it would say.
    /// </summary>
    private async Task InsertOrUpdateRecordsAsync<TEntity, TKey, TMsAccessImportDto, TCompositeKey>(
        Dictionary<int, TMsAccessImportDto> data,
        Func<TEntity, TCompositeKey> entityCompositeKeyFactory,
        Func<TMsAccessImportDto, TCompositeKey> importCompositeKeyFactory,
        Action<TEntity, TMsAccessImportDto>? checkConsistencyAction = null,
        Func<TMsAccessImportDto, bool>? importFilterAction = null,
        Action<TEntity>? beforeInsertAction = null,
        Action<TEntity>? beforeUpdateAction = null,
        bool enableDeleteAction = false,
        Action<List<TEntity>>? beforeDeleteAction = null) where TEntity : class, IEntity<TKey> where TMsAccessImportDto : class
    {
        if (data.Any())
        {
            // Resolved per entity type at call time, so it reads and writes the repository for
            // TEntity.
            var repository = LazyServiceProvider.LazyGetRequiredService<IRepository<TEntity, TKey>>();
            var entityLookup =
                (await repository.ToListAsync().ConfigureAwait(false))
                .ToDictionary(entityCompositeKeyFactory);

            var importLookup = data.Values
                .ToDictionary(importCompositeKeyFactory);

            var existingItems = importLookup.Where(x => entityLookup.ContainsKey(x.Key)).ToList();
            if (existingItems.Any())
            {
                var updateEntities = new List<TEntity>();
                foreach (var existingItem in existingItems)
                {
                    var entity = entityLookup[existingItem.Key];
                    // The fresh copy passes through the same update hook before comparison, so
                    // derived fields do not count as changes and unchanged rows are not written.
                    var newEntity = ObjectMapper.Map<TMsAccessImportDto, TEntity>(existingItem.Value);
                    beforeUpdateAction?.Invoke(newEntity);
                    if (!ComparerFactory.IsEqual(entity, newEntity))
                    {
                        // Runs only for rows that changed, and before the stored entity is
                        // touched, so a throw leaves that entity unmodified.
                        checkConsistencyAction?.Invoke(entity, existingItem.Value);

                        ObjectMapper.Map(existingItem.Value, entity);
                        beforeUpdateAction?.Invoke(entity);

                        updateEntities.Add(entity);
                    }
                }

                if (updateEntities.Any())
                {
                    await repository.UpdateManyAsync(updateEntities).ConfigureAwait(false);
                }
            }

            // New rows get an id before the insert hook runs, so hooks see the final id.
            var newEntities = importLookup
                .Where(x => !entityLookup.ContainsKey(x.Key))
                .Select(x => x.Value)
                .WhereIf(importFilterAction != null, importFilterAction!)
                .Select(x =>
                {
                    var newEntity = ObjectMapper.Map<TMsAccessImportDto, TEntity>(x);
                    SetIdForGuids(newEntity);
                    beforeInsertAction?.Invoke(newEntity);
                    return newEntity;
                }).ToList();

            if (newEntities.Any())
            {
                await repository.InsertManyAsync(newEntities).ConfigureAwait(false);
            }

            // Runs after the inserts. It removes stored entities whose key is absent from the
            // import, and the delete hook sees that list first.
            if (enableDeleteAction)
            {
                var deleteEntities = entityLookup
                    .Where(x => !importLookup.ContainsKey(x.Key))
                    .Select(x => x.Value)
                    .ToList();

                beforeDeleteAction?.Invoke(deleteEntities);

                await repository.DeleteManyAsync(deleteEntities).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Fills in an id only for Guid-keyed entities that still have an empty one, using the
    /// service's Guid generator.
    /// </summary>
    protected virtual void SetIdForGuids<TEntity>(TEntity entity) where TEntity : class
    {
        if (entity is IEntity<Guid> entityWithGuidId && entityWithGuidId.Id == Guid.Empty)
        {
            EntityHelper.TrySetId(
                entityWithGuidId,
                () => GuidGenerator.Create(),
                true
            );
        }
    }
}
