/*
 * Covers three operating-norm services (QFU available limits, QFU EOSID settings and authorized
 * airports), each tying an airport or runway direction to an optional list of aircraft types. Each
 * CRUD test saves two airports through SaveAirportAsync and creates one fully specified record and
 * one with defaults. It then checks totals, each list filter, the read with navigation properties,
 * an update and a delete. Further tests cover the lookups each service offers and the refusals on
 * create and update. The expected results show that aircraft type ids naming no known type are
 * dropped when a record is stored.
 */
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Dtos;
using IxbeRio.AirportManagement.OperatingNorms;
using IxbeRio.Ddd.Application.Contracts.Shared;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;

namespace IxbeRio.AirportManagement;

public class OperatingNormsTests : AirportManagementTestBase
{
    /// <summary>
    /// The tests expect A320 and A330 to name existing aircraft types and Unknown to match none, so
    /// Unknown never appears in a stored type list.
    /// </summary>
    private static readonly Guid A320 = Guid.Parse("a0000000-0000-0000-0000-000000000001");
    private static readonly Guid A330 = Guid.Parse("a0000000-0000-0000-0000-000000000002");
    private static readonly Guid Unknown = Guid.Parse("a0000000-0000-0000-0000-000000000099");

    [Fact]
    public async Task QfuAvailableLimits_are_created_listed_read_updated_and_deleted()
    {
        var service = Get<IQfuAvailableLimitsAppService>();
        // Each call returns the airport id and the ids of directions 01 and 19; here both
        // directions are Normal.
        var (zbaa, q01, _) = await SaveAirportAsync("ZBAA", QfuType.Normal);
        var (lfpg, lfpg01, _) = await SaveAirportAsync("LFPG", QfuType.Normal);
        var limit = await service.CreateAsync(new QfuAvailableLimitCreateDto
        {
            AirportId = zbaa, QfuId = q01, RunwayAvailableStage = RunwayAvailableStage.Landing, IsEnabled = true,
            SpecifyAircraftTypes = true, AircraftTypeIds = [A320, Unknown]
        });
        // Created with defaults only, this record must match none of the filters below, so each
        // filter isolates the first limit.
        var other = await service.CreateAsync(new QfuAvailableLimitCreateDto { AirportId = lfpg, QfuId = lfpg01 });

        var all = await service.GetListAsync(new GetQfuAvailableLimitsInput());
        Assert.Equal(2, all.TotalCount);
        // Both A320 and Unknown were sent, but only A320 is expected back, since Unknown names no
        // stored type.
        Assert.Equal(["A320"], Names(all.Items.Single(x => x.QfuAvailableLimit.Id == limit.Id).AircraftTypes));
        // Each input sets a single filter, and every one must yield exactly the first limit and
        // never the default one.
        foreach (var input in new GetQfuAvailableLimitsInput[]
                 {
                     new() { RunwayAvailableStage = RunwayAvailableStage.Landing }, new() { IsEnabled = true }, new() { SpecifyAircraftTypes = true },
                     new() { AirportId = zbaa }, new() { QfuId = q01 }, new() { AircraftTypeId = Unknown }
                 })
        {
            Assert.Equal(limit.Id, (await service.GetListAsync(input)).Items.Single().QfuAvailableLimit.Id);
        }

        var read = await service.GetWithNavigationPropertiesAsync(limit.Id);
        // The tuple comparison checks the airport's ICAO code, the direction designator and the
        // stage in one assertion.
        Assert.Equal(("ZBAA", "01", RunwayAvailableStage.Landing), (read.Airport!.IcaoIdentifier, read.Qfu!.RunwayIdentifier, read.QfuAvailableLimit.RunwayAvailableStage));
        Assert.Equal(["A320"], Names(read.AircraftTypes));

        // The update passes the stamp returned on creation; a different stamp is refused as a
        // concurrency conflict, as the update refusal test shows.
        var updated = await service.UpdateAsync(limit.Id, new QfuAvailableLimitUpdateDto
        {
            RunwayAvailableStage = RunwayAvailableStage.Takeoff, SpecifyAircraftTypes = true, AircraftTypeIds = [A330, Unknown], ConcurrencyStamp = limit.ConcurrencyStamp
        });
        Assert.Equal(RunwayAvailableStage.Takeoff, updated.RunwayAvailableStage);
        Assert.Equal(["A330"], Names((await service.GetWithNavigationPropertiesAsync(limit.Id)).AircraftTypes));
        // Filtering on Unknown found the limit before the update. After the update the limit lists
        // only A330, and the same filter returns nothing.
        Assert.Empty((await service.GetListAsync(new GetQfuAvailableLimitsInput { AircraftTypeId = Unknown })).Items);

        // Deletes the default record and confirms it is gone, both by the not-found exception and
        // by the total dropping from two to one.
        await service.DeleteAsync(other.Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => service.GetAsync(other.Id));
        Assert.Equal(1, (await service.GetListAsync(new GetQfuAvailableLimitsInput())).TotalCount);
    }

    [Fact]
    public async Task QfuEosidSettings_are_created_listed_read_updated_and_deleted()
    {
        var service = Get<IQfuEosidSettingsAppService>();
        // Direction 19 is EOSID here, since the EOSID lookup offers only directions of that type.
        var (zbaa, _, q19) = await SaveAirportAsync("ZBAA", QfuType.EOSID);
        var (lfpg, _, lfpg19) = await SaveAirportAsync("LFPG", QfuType.EOSID);
        // Unlike a limit, a setting takes a list of direction ids rather than a single one.
        var setting = await service.CreateAsync(new QfuEosidSettingCreateDto
        {
            AirportId = zbaa, QfuIds = [q19], IsEnabled = true, SpecifyAircraftTypes = true, AircraftTypeIds = [A320, Unknown]
        });
        var other = await service.CreateAsync(new QfuEosidSettingCreateDto { AirportId = lfpg, QfuIds = [lfpg19] });

        var all = await service.GetListAsync(new GetQfuEosidSettingsInput());
        Assert.Equal(2, all.TotalCount);
        Assert.Equal(["A320"], Names(all.Items.Single(x => x.QfuEosidSetting.Id == setting.Id).AircraftTypes));
        // There is no stage filter here; the remaining filters mirror the limits test and must
        // each isolate the first setting.
        foreach (var input in new GetQfuEosidSettingsInput[]
                 {
                     new() { IsEnabled = true }, new() { SpecifyAircraftTypes = true }, new() { AirportId = zbaa }, new() { QfuId = q19 }, new() { AircraftTypeId = Unknown }
                 })
        {
            Assert.Equal(setting.Id, (await service.GetListAsync(input)).Items.Single().QfuEosidSetting.Id);
        }

        var read = await service.GetWithNavigationPropertiesAsync(setting.Id);
        Assert.Equal("ZBAA", read.Airport!.IcaoIdentifier);
        // The read returns the referenced directions as a collection, and only 19 was given.
        Assert.Equal(["19"], read.Qfus.Select(x => x.RunwayIdentifier));
        Assert.Equal(["A320"], Names(read.AircraftTypes));

        var updated = await service.UpdateAsync(setting.Id, new QfuEosidSettingUpdateDto
        {
            IsEnabled = false, QfuIds = [q19], SpecifyAircraftTypes = true, AircraftTypeIds = [A330, Unknown], ConcurrencyStamp = setting.ConcurrencyStamp
        });
        Assert.False(updated.IsEnabled);
        Assert.Equal(["A330"], Names((await service.GetWithNavigationPropertiesAsync(setting.Id)).AircraftTypes));
        Assert.Empty((await service.GetListAsync(new GetQfuEosidSettingsInput { AircraftTypeId = Unknown })).Items);

        await service.DeleteAsync(other.Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => service.GetAsync(other.Id));
        Assert.Equal(1, (await service.GetListAsync(new GetQfuEosidSettingsInput())).TotalCount);
    }

    [Fact]
    public async Task AuthorizedAirports_are_created_listed_read_updated_and_deleted()
    {
        var service = Get<IAuthorizedAirportsAppService>();
        var (zbaa, _, _) = await SaveAirportAsync("ZBAA", QfuType.Normal);
        var (lfpg, _, _) = await SaveAirportAsync("LFPG", QfuType.Normal);
        // An authorized airport references an airport only, with no direction.
        var authorized = await service.CreateAsync(new AuthorizedAirportCreateDto
        {
            AirportId = zbaa, AuthorizedAirportType = AuthorizedAirportType.Alternate, SpecifyAircraftTypes = true, AircraftTypeIds = [A320, Unknown]
        });
        var other = await service.CreateAsync(new AuthorizedAirportCreateDto { AirportId = lfpg });

        var all = await service.GetListAsync(new GetAuthorizedAirportsInput());
        Assert.Equal(2, all.TotalCount);
        Assert.Equal(["A320"], Names(all.Items.Single(x => x.AuthorizedAirport.Id == authorized.Id).AircraftTypes));
        // The filters here are the authorized airport type, the aircraft type flag, the airport
        // and the aircraft type; each must again return only the first record.
        foreach (var input in new GetAuthorizedAirportsInput[]
                 {
                     new() { AuthorizedAirportType = AuthorizedAirportType.Alternate }, new() { SpecifyAircraftTypes = true }, new() { AirportId = zbaa },
                     new() { AircraftTypeId = Unknown }
                 })
        {
            Assert.Equal(authorized.Id, (await service.GetListAsync(input)).Items.Single().AuthorizedAirport.Id);
        }

        var read = await service.GetWithNavigationPropertiesAsync(authorized.Id);
        Assert.Equal("ZBAA", read.Airport!.IcaoIdentifier);
        Assert.Equal(["A320"], Names(read.AircraftTypes));

        var updated = await service.UpdateAsync(authorized.Id, new AuthorizedAirportUpdateDto
        {
            AuthorizedAirportType = AuthorizedAirportType.Special, SpecifyAircraftTypes = true, AircraftTypeIds = [A330, Unknown], ConcurrencyStamp = authorized.ConcurrencyStamp
        });
        Assert.Equal(AuthorizedAirportType.Special, updated.AuthorizedAirportType);
        Assert.Equal(["A330"], Names((await service.GetWithNavigationPropertiesAsync(authorized.Id)).AircraftTypes));
        Assert.Empty((await service.GetListAsync(new GetAuthorizedAirportsInput { AircraftTypeId = Unknown })).Items);

        await service.DeleteAsync(other.Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => service.GetAsync(other.Id));
        Assert.Equal(1, (await service.GetListAsync(new GetAuthorizedAirportsInput())).TotalCount);
    }

    [Fact]
    public async Task Lookups_offer_the_airports_directions_and_aircraft_types_each_service_allows()
    {
        var limits = Get<IQfuAvailableLimitsAppService>();
        var eosid = Get<IQfuEosidSettingsAppService>();
        var authorized = Get<IAuthorizedAirportsAppService>();
        var (zbaa, _, _) = await SaveAirportAsync("ZBAA", QfuType.EOSID);
        var (lfpg, _, _) = await SaveAirportAsync("LFPG", QfuType.Normal);

        // Only ZBAA has an EOSID direction, and only that direction is offered.
        Assert.Equal(["ZBAA"], (await eosid.GetAirportLookupAsync(new LookupRequestDto())).Items.Select(x => x.DisplayName));
        // Filtering on LF finds nothing, since LFPG's directions are both Normal.
        Assert.Empty((await eosid.GetAirportLookupAsync(new LookupRequestDto { Filter = "LF" })).Items);
        Assert.Equal(["19"], (await eosid.GetQfuLookupAsync(new LookupRequestWithAirportIdDto { AirportId = zbaa })).Items.Select(x => x.DisplayName));
        Assert.Empty((await eosid.GetQfuLookupAsync(new LookupRequestWithAirportIdDto { AirportId = lfpg })).Items);

        // Limits offer every airport whatever its direction types, so both appear; Order makes the
        // check independent of the returned order.
        Assert.Equal(["LFPG", "ZBAA"], (await limits.GetAirportLookupAsync(new LookupRequestDto())).Items.Select(x => x.DisplayName).Order());
        // Authorized airports likewise offer LFPG even though it has no EOSID direction.
        Assert.Equal(["LFPG"], (await authorized.GetAirportLookupAsync(new LookupRequestDto { Filter = "LF" })).Items.Select(x => x.DisplayName));
        Assert.Equal(["01", "19"], (await limits.GetQfuLookupAsync(new LookupRequestWithAirportIdDto { AirportId = zbaa })).Items.Select(x => x.DisplayName).Order());
        // Without an airport id, neither service offers any direction.
        Assert.Empty((await limits.GetQfuLookupAsync(new LookupRequestWithAirportIdDto())).Items);
        Assert.Empty((await eosid.GetQfuLookupAsync(new LookupRequestWithAirportIdDto())).Items);

        // The test expects three aircraft types matching A3 in all. With a page size of two,
        // TotalCount stays 3 while only A320 and A330 come back, and all three services must agree
        // on this.
        var request = new LookupRequestDto { Filter = "A3", MaxResultCount = 2 };
        foreach (var page in new[]
                 {
                     await limits.GetAircraftTypeLookupAsync(request), await eosid.GetAircraftTypeLookupAsync(request), await authorized.GetAircraftTypeLookupAsync(request)
                 })
        {
            Assert.Equal(3, page.TotalCount);
            Assert.Equal(["A320", "A330"], page.Items.Select(x => x.DisplayName));
        }
    }

    [Fact]
    public async Task Create_refuses_a_missing_direction_or_airport_and_missing_aircraft_types()
    {
        var limits = Get<IQfuAvailableLimitsAppService>();
        var authorized = Get<IAuthorizedAirportsAppService>();
        var (zbaa, q01, _) = await SaveAirportAsync("ZBAA", QfuType.Normal);

        // Refused because no direction is given.
        await Assert.ThrowsAsync<UserFriendlyException>(() => limits.CreateAsync(new QfuAvailableLimitCreateDto { AirportId = zbaa }));
        // Refused because SpecifyAircraftTypes is set but no aircraft types are given.
        await Assert.ThrowsAsync<UserFriendlyException>(() => limits.CreateAsync(new QfuAvailableLimitCreateDto { AirportId = zbaa, QfuId = q01, SpecifyAircraftTypes = true }));
        // Refused because no airport is given.
        await Assert.ThrowsAsync<UserFriendlyException>(() => authorized.CreateAsync(new AuthorizedAirportCreateDto()));
        await Assert.ThrowsAsync<UserFriendlyException>(() => authorized.CreateAsync(new AuthorizedAirportCreateDto { AirportId = zbaa, SpecifyAircraftTypes = true }));

        // The zero totals show that no refused create stored a partial row.
        Assert.Equal(0, (await limits.GetListAsync(new GetQfuAvailableLimitsInput())).TotalCount);
        Assert.Equal(0, (await authorized.GetListAsync(new GetAuthorizedAirportsInput())).TotalCount);
    }

    [Fact]
    public async Task Update_is_refused_when_no_known_type_is_left_or_the_stamp_is_stale_and_the_row_stays()
    {
        var limits = Get<IQfuAvailableLimitsAppService>();
        var eosid = Get<IQfuEosidSettingsAppService>();
        var authorized = Get<IAuthorizedAirportsAppService>();
        // Direction 19 is EOSID, so one airport serves both a limit on 01 and an EOSID setting on
        // 19.
        var (zbaa, q01, q19) = await SaveAirportAsync("ZBAA", QfuType.EOSID);
        // Apart from A320, these records are created with defaults, so the final assertions
        // compare against the default stage, enabled flag and airport type.
        var limit = await limits.CreateAsync(new QfuAvailableLimitCreateDto { AirportId = zbaa, QfuId = q01, SpecifyAircraftTypes = true, AircraftTypeIds = [A320] });
        var setting = await eosid.CreateAsync(new QfuEosidSettingCreateDto { AirportId = zbaa, QfuIds = [q19], SpecifyAircraftTypes = true, AircraftTypeIds = [A320] });
        var auth = await authorized.CreateAsync(new AuthorizedAirportCreateDto { AirportId = zbaa, SpecifyAircraftTypes = true, AircraftTypeIds = [A320] });

        // Each delegate updates one record with the given type list. A null stamp means the stamp
        // returned on creation; any other string is sent as given.
        Func<List<Guid>, string?, Task>[] updates =
        [
            (types, stamp) => limits.UpdateAsync(limit.Id, new QfuAvailableLimitUpdateDto
            {
                RunwayAvailableStage = RunwayAvailableStage.Landing, SpecifyAircraftTypes = true, AircraftTypeIds = types, ConcurrencyStamp = stamp ?? limit.ConcurrencyStamp
            }),
            (types, stamp) => eosid.UpdateAsync(setting.Id, new QfuEosidSettingUpdateDto
            {
                IsEnabled = true, SpecifyAircraftTypes = true, AircraftTypeIds = types, ConcurrencyStamp = stamp ?? setting.ConcurrencyStamp
            }),
            (types, stamp) => authorized.UpdateAsync(auth.Id, new AuthorizedAirportUpdateDto
            {
                AuthorizedAirportType = AuthorizedAirportType.Special, SpecifyAircraftTypes = true, AircraftTypeIds = types, ConcurrencyStamp = stamp ?? auth.ConcurrencyStamp
            })
        ];
        foreach (var update in updates)
        {
            // A list holding only Unknown leaves no known type, so the update is refused just as
            // if no types were given.
            await Assert.ThrowsAsync<UserFriendlyException>(() => update([Unknown], null));
            // A330 is a valid type, but the string "stale" does not match the stored stamp, so the
            // update fails with a concurrency exception.
            await Assert.ThrowsAsync<AbpDbConcurrencyException>(() => update([A330], "stale"));
        }

        var storedLimit = await limits.GetWithNavigationPropertiesAsync(limit.Id);
        var storedSetting = await eosid.GetWithNavigationPropertiesAsync(setting.Id);
        var storedAuth = await authorized.GetWithNavigationPropertiesAsync(auth.Id);
        // These values show that neither refused update was stored. The stage keeps its default
        // Takeoff, the stamp is unchanged, the setting stays disabled and the airport type stays
        // Regular. Each type list still holds only A320.
        Assert.Equal((RunwayAvailableStage.Takeoff, limit.ConcurrencyStamp), (storedLimit.QfuAvailableLimit.RunwayAvailableStage, storedLimit.QfuAvailableLimit.ConcurrencyStamp));
        Assert.False(storedSetting.QfuEosidSetting.IsEnabled);
        Assert.Equal(AuthorizedAirportType.Regular, storedAuth.AuthorizedAirport.AuthorizedAirportType);
        Assert.All([storedLimit.AircraftTypes, storedSetting.AircraftTypes, storedAuth.AircraftTypes], x => Assert.Equal(["A320"], Names(x)));
    }

    /// <summary>
    /// Sorts the names so that the assertions do not depend on the order in which types are
    /// returned.
    /// </summary>
    private static IEnumerable<string> Names(IEnumerable<AircraftTypeDto> types) => types.Select(x => x.Name).Order();

    /// <summary>An airport with one runway: direction 01 (Normal) and direction 19 of the given type.</summary>
    private async Task<(Guid Airport, Guid Qfu01, Guid Qfu19)> SaveAirportAsync(string icao, QfuType type19)
    {
        // Saves the whole hierarchy in one call, and the returned DTO carries the generated ids of
        // the airport and of each direction.
        var saved = await Get<IAirportsAppService>().SaveWithHierarchicalDataAsync(new AirportRunwaysSaveDto
        {
            Name = icao, IcaoIdentifier = icao, ElevationInFeet = 100,
            Runways =
            [
                new RunwayQfusDto
                {
                    RunwayIdentification = "01/19", WidthInMeters = 45, LengthInMeters = 3000, MagneticBearing = 10,
                    QfuNavigations =
                    [
                        new() { Qfu = new QfuModelDto { RunwayIdentifier = "01", MagneticBearing = 10, QfuType = QfuType.Normal, ToraInMeters = 3000 } },
                        new() { Qfu = new QfuModelDto { RunwayIdentifier = "19", MagneticBearing = 190, QfuType = type19, ToraInMeters = 3000 } }
                    ]
                }
            ]
        });
        // Keyed by designator, which is unique here (01 and 19); the direction ids are expected to
        // be set once saved.
        var qfus = saved.Runways.Single().QfuNavigations.ToDictionary(x => x.Qfu.RunwayIdentifier, x => x.Qfu.Id!.Value);
        return (saved.Airport.Id, qfus["01"], qfus["19"]);
    }
}
