/*
 * Tests the read-only airport information service, whose queries accept an optional retrieve time
 * and leave out rows created after it. PauseAsync takes that time between two short delays, so
 * rows saved before and after fall clearly on either side. SaveAirportAsync builds one airport
 * with runway 09/27 and four directions, all carrying Airbus values and all but 09-EOSID carrying
 * Bombardier values. SaveAirportWithNormsAsync adds limits and EOSID settings that close or open
 * directions per aircraft type. The Names helpers sort by Ident, falling back to the designator,
 * so lists compare independently of order.
 */
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Dtos;
using IxbeRio.AirportManagement.Integration;
using IxbeRio.AirportManagement.Integration.Dtos;
using Volo.Abp.Domain.Entities;

namespace IxbeRio.AirportManagement;

public class ReadonlyAirportInformationTests : AirportManagementTestBase
{
    /// <summary>
    /// The tests pass these id strings in place of a type name and expect the same result for both
    /// forms.
    /// </summary>
    private const string A320 = "a0000000-0000-0000-0000-000000000001";
    private const string Crj900 = "a0000000-0000-0000-0000-000000000004";

    private IReadonlyAirportInformationAppService Api => Get<IReadonlyAirportInformationAppService>();

    [Fact]
    public async Task Airport_and_runways_by_icao_and_by_id_leave_out_what_was_created_after_retrieveTime()
    {
        // beforeAirport comes before everything else, so asking for the airport at that time must
        // fail as not found.
        var beforeAirport = await PauseAsync();
        var saved = await SaveAirportAsync();
        var afterFirstRunway = await PauseAsync();
        // Added after afterFirstRunway, so this runway is left out of queries made at that time.
        await Get<IRunwaysAppService>().CreateAsync(new RunwayCreateDto
        {
            AirportId = saved.Airport.Id, RunwayIdentification = "18/36", WidthInMeters = 45, LengthInMeters = 3000, MagneticBearing = 180
        });

        var airport = await Api.GetAirportAsync("LFPG");
        Assert.Equal((saved.Airport.Id, "Paris CDG", 392d), (airport.Id, airport.Name, airport.ElevationInFeet));
        // The airport was saved before afterFirstRunway, so it is found at that time too.
        Assert.Equal(saved.Airport.Id, (await Api.GetAirportAsync("LFPG", afterFirstRunway)).Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Api.GetAirportAsync("LFPG", beforeAirport));

        Assert.Equal(["09/27", "18/36"], (await Api.GetRunwaysAsync("LFPG")).Select(x => x.RunwayIdentification).Order());
        Assert.Equal(["09/27"], (await Api.GetRunwaysAsync("LFPG", afterFirstRunway)).Select(x => x.RunwayIdentification));
        Assert.Equal(["09/27", "18/36"], (await Api.GetRunwaysAsync(saved.Airport.Id)).Select(x => x.RunwayIdentification).Order());
        // At afterFirstRunway only 09/27 exists, with the length 4200 given in SaveAirportAsync.
        var runway = Assert.Single(await Api.GetRunwaysAsync(saved.Airport.Id, afterFirstRunway));
        Assert.Equal((saved.Runways[0].Id!.Value, saved.Airport.Id, 4200), (runway.Id, runway.AirportId, runway.LengthInMeters));
    }

    [Fact]
    public async Task Unknown_icao_identifier_is_refused()
    {
        await SaveAirportAsync();

        await Assert.ThrowsAsync<EntityNotFoundException>(() => Api.GetAirportAsync("ZZZZ"));
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Api.GetRunwaysAsync("ZZZZ"));
    }

    [Fact]
    public async Task Directions_and_obstacles_leave_out_what_was_created_after_retrieveTime()
    {
        var saved = await SaveAirportAsync();
        var runwayId = saved.Runways[0].Id!.Value;
        var q09 = QfuId(saved, "09");
        // This obstacle exists before time and the next one only after it, so the query at time
        // returns only this one (500 m, 50 ft).
        await Get<IObstaclesAppService>().CreateAsync(new ObstacleCreateDto { QfuId = q09, DistanceInMetersToEoT = 500, HeightInFeetToEoT = 50 });
        var time = await PauseAsync();
        // This direction is created after time, so it appears in the unrestricted list but not in
        // the list at time.
        await Get<IQfusAppService>().CreateAsync(new QfuCreateDto { RunwayId = runwayId, RunwayIdentifier = "09", Ident = "09-LATE", ToraInMeters = 3000 });
        await Get<IObstaclesAppService>().CreateAsync(new ObstacleCreateDto { QfuId = q09, DistanceInMetersToEoT = 900, HeightInFeetToEoT = 90 });

        Assert.Equal(["09", "09-EOSID", "09-LATE", "27", "27-EOSID"], Names(await Api.GetQfusAsync(runwayId)));
        var qfus = await Api.GetQfusAsync(runwayId, time);
        Assert.Equal(["09", "09-EOSID", "27", "27-EOSID"], Names(qfus));
        var qfu = qfus.Single(x => x.Id == q09);
        // Bearing 90 comes from Direction, which multiplies the designator by ten (09 gives 90).
        Assert.Equal((runwayId, (short)90, 4200, QfuType.Normal), (qfu.RunwayId, qfu.MagneticBearing, qfu.ToraInMeters, qfu.QfuType));

        Assert.Equal([500d, 900d], (await Api.GetObstaclesAsync(q09)).Select(x => x.DistanceInMetersToEoT).Order());
        var obstacle = Assert.Single(await Api.GetObstaclesAsync(q09, time));
        Assert.Equal((q09, 500d, 50d), (obstacle.QfuId, obstacle.DistanceInMetersToEoT, obstacle.HeightInFeetToEoT));
    }

    [Fact]
    public async Task Airbus_and_Bombardier_directions_carry_general_and_maker_values_together()
    {
        var saved = await SaveAirportAsync();
        var runwayId = saved.Runways[0].Id!.Value;

        var airbus = await Api.GetAirbusQfusAsync(runwayId);
        var bombardier = await Api.GetBombardierQfusAsync(runwayId);

        Assert.Equal(["09", "09-EOSID", "27", "27-EOSID"], Names(airbus));
        // Each Airbus entry must combine the general direction values with the maker values saved
        // for the same direction, matched through QfuId.
        foreach (var dto in airbus)
        {
            var nav = Navigation(saved, dto.QfuId);
            Assert.Equal((runwayId, nav.Qfu.ToraInMeters, nav.Qfu.MagneticBearing), (dto.RunwayId, dto.ToraInMeters, dto.MagneticBearing));
            Assert.Equal((nav.AirbusQfu!.Id!.Value, nav.AirbusQfu.V2MinValue, nav.AirbusQfu.AccHeightInFeet), (dto.Id, dto.V2MinValue, dto.AccHeightInFeet));
        }
        // 09-EOSID was saved without Bombardier values, so it is missing from the Bombardier list.
        Assert.Equal(["09", "27", "27-EOSID"], Names(bombardier));
        foreach (var dto in bombardier)
        {
            var nav = Navigation(saved, dto.QfuId);
            Assert.Equal((runwayId, nav.Qfu.ToraInMeters, nav.Qfu.RunwayIdentifier), (dto.RunwayId, dto.ToraInMeters, dto.RunwayIdentifier));
            Assert.Equal((nav.BombardierQfu!.Id!.Value, nav.BombardierQfu.GrossLevelOffHeightInFeet), (dto.Id, dto.GrossLevelOffHeightInFeet));
        }
    }

    /// <summary>
    /// The A320 loses 09 to its own limit and 27-EOSID to the CRJ900-only setting. The CRJ900 keeps
    /// 09 and gains 27-EOSID. XXX and the last id are expected to match no type, so they keep only
    /// 09 and 09-EOSID.
    /// </summary>
    [Theory]
    [InlineData("A320", new[] { "09-EOSID" })]
    [InlineData(A320, new[] { "09-EOSID" })]
    [InlineData("CRJ900", new[] { "09", "09-EOSID", "27-EOSID" })]
    [InlineData(Crj900, new[] { "09", "09-EOSID", "27-EOSID" })]
    [InlineData("XXX", new[] { "09", "09-EOSID" })]
    [InlineData("a0000000-0000-0000-0000-000000000099", new[] { "09", "09-EOSID" })]
    public async Task Available_directions_follow_the_limits_and_EOSID_settings_for_the_aircraft_type(string aircraftType, string[] expected)
    {
        var saved = await SaveAirportWithNormsAsync();

        var qfus = await Api.GetAvailableQfusAsync(saved.Runways[0].Id!.Value, new GetAvailableQfusInput { AircraftTypeIdOrName = aircraftType });

        Assert.Equal(expected, Names(qfus));
    }

    [Fact]
    public async Task Available_directions_of_each_maker_keep_to_retrieveTime_with_a_fresh_context_per_call()
    {
        var saved = await SaveAirportWithNormsAsync();
        var runwayId = saved.Runways[0].Id!.Value;
        var time = await PauseAsync();
        // After time, a new direction 09-LATE and Bombardier values for 09-EOSID are added to the
        // returned DTO and saved again over the same airport id.
        saved.Runways[0].QfuNavigations.Add(Direction("09", "09-LATE", QfuType.Normal, 3000, 1.5, 1100));
        Navigation(saved, QfuId(saved, "09-EOSID")).BombardierQfu = new BombardierQfuModelDto { GrossLevelOffHeightInFeet = 1200 };
        await SaveAirportAsync(saved.Airport.Id, saved.Runways);

        // At time, only 09-EOSID is available for the A320, with its original TORA of 3900 and V2
        // min of 1.4.
        var airbus = await Api.GetAvailableAirbusQfusAsync(runwayId, new GetAvailableQfusInput { AircraftTypeIdOrName = "A320", RetrieveTime = time });
        // At time, 09-EOSID still has no Bombardier values, so the CRJ900 gets only 09 and
        // 27-EOSID, with GLO heights 800 and 1000.
        var bombardier = await Api.GetAvailableBombardierQfusAsync(runwayId, new GetAvailableQfusInput { AircraftTypeIdOrName = Crj900, RetrieveTime = time });
        // Without a retrieve time, the later 09-LATE is included with its V2 min of 1.5.
        var airbusForCrj = await Api.GetAvailableAirbusQfusAsync(runwayId, new GetAvailableQfusInput { AircraftTypeIdOrName = "CRJ900" });
        // B737 is covered by neither the A320 limit nor the CRJ900 setting, so it gets 09 and
        // 09-EOSID like an unknown type.
        var general = await Api.GetAvailableQfusAsync(runwayId, new GetAvailableQfusInput { AircraftTypeIdOrName = "B737", RetrieveTime = time });

        var only = Assert.Single(airbus);
        Assert.Equal(("09-EOSID", 3900, 1.4), (only.Ident, only.ToraInMeters, only.V2MinValue));
        Assert.Equal(["09", "27-EOSID"], Names(bombardier));
        Assert.Equal([800d, 1000d], bombardier.Select(x => x.GrossLevelOffHeightInFeet!.Value).Order());
        Assert.Equal(["09", "09-EOSID", "09-LATE", "27-EOSID"], Names(airbusForCrj));
        Assert.Equal([1.1, 1.3, 1.4, 1.5], airbusForCrj.Select(x => x.V2MinValue!.Value).Order());
        Assert.Equal(["09", "09-EOSID"], Names(general));
    }

    /// <summary>
    /// 09 is closed for the A320 (a disabled limit for all types changes nothing), 27 for every type; 27-EOSID is listed for
    /// the CRJ900 only (a disabled setting for all types changes nothing), 09-EOSID for every type.
    /// </summary>
    private async Task<AirportWithNavigationPropertiesDto> SaveAirportWithNormsAsync()
    {
        var saved = await SaveAirportAsync();
        var limits = Get<IQfuAvailableLimitsAppService>();
        var settings = Get<IQfuEosidSettingsAppService>();
        // Enabled and limited to the A320, this closes 09 for that type only.
        await limits.CreateAsync(new QfuAvailableLimitCreateDto { QfuId = QfuId(saved, "09"), IsEnabled = true, SpecifyAircraftTypes = true, AircraftTypeIds = [Guid.Parse(A320)] });
        // Disabled, so it has no effect even though it covers all types.
        await limits.CreateAsync(new QfuAvailableLimitCreateDto { QfuId = QfuId(saved, "09"), IsEnabled = false });
        // Enabled for all types, this closes 27 for everyone.
        await limits.CreateAsync(new QfuAvailableLimitCreateDto { QfuId = QfuId(saved, "27"), IsEnabled = true });
        await settings.CreateAsync(new QfuEosidSettingCreateDto { QfuIds = [QfuId(saved, "27-EOSID")], IsEnabled = true, SpecifyAircraftTypes = true, AircraftTypeIds = [Guid.Parse(Crj900)] });
        // Disabled, so 27-EOSID remains open only through the CRJ900 setting above.
        await settings.CreateAsync(new QfuEosidSettingCreateDto { QfuIds = [QfuId(saved, "27-EOSID")], IsEnabled = false });
        await settings.CreateAsync(new QfuEosidSettingCreateDto { QfuIds = [QfuId(saved, "09-EOSID")], IsEnabled = true });
        return saved;
    }

    /// <summary>By default runway 09/27 with directions 09, 27, 27-EOSID and 09-EOSID; each has Airbus values, all but 09-EOSID Bombardier values.</summary>
    private Task<AirportWithNavigationPropertiesDto> SaveAirportAsync(Guid? id = null, List<RunwayQfusDto>? runways = null)
        => Get<IAirportsAppService>().SaveWithHierarchicalDataAsync(new AirportRunwaysSaveDto
        {
            Id = id, Name = "Paris CDG", IcaoIdentifier = "LFPG", ElevationInFeet = 392,
            Runways = runways ??
            [
                new RunwayQfusDto
                {
                    RunwayIdentification = "09/27", WidthInMeters = 45, LengthInMeters = 4200, MagneticBearing = 90,
                    QfuNavigations =
                    [
                        Direction("09", null, QfuType.Normal, 4200, 1.1, 800),
                        Direction("27", null, QfuType.Normal, 4100, 1.2, 900),
                        Direction("27", "27-EOSID", QfuType.EOSID, 4000, 1.3, 1000),
                        Direction("09", "09-EOSID", QfuType.EOSID, 3900, 1.4, null)
                    ]
                }
            ]
        });

    /// <summary>
    /// MagneticBearing is the designator times ten, e.g. "27" gives 270. AccHeightInFeet is tora /
    /// 3 in integer division, e.g. 4100 gives 1366. A null glo leaves the direction without
    /// Bombardier values.
    /// </summary>
    private static ManufacturerQfuNavigationPropertiesDto Direction(string designator, string? ident, QfuType type, int tora, double v2Min, double? glo) => new()
    {
        Qfu = new QfuModelDto { RunwayIdentifier = designator, Ident = ident, QfuType = type, MagneticBearing = (short)(int.Parse(designator) * 10), ToraInMeters = tora },
        AirbusQfu = new AirbusQfuModelDto { V2MinValue = v2Min, AccHeightInFeet = tora / 3 },
        BombardierQfu = glo == null ? null : new BombardierQfuModelDto { GrossLevelOffHeightInFeet = glo }
    };

    /// <summary>
    /// The delays on both sides keep rows saved just before or just after the returned time from
    /// sharing its clock reading; DateTime.Now reads local time.
    /// </summary>
    private static async Task<DateTime> PauseAsync()
    {
        await Task.Delay(20);
        var time = DateTime.Now;
        await Task.Delay(20);
        return time;
    }

    private static ManufacturerQfuNavigationPropertiesDto Navigation(AirportWithNavigationPropertiesDto saved, Guid qfuId)
        => saved.Runways.SelectMany(x => x.QfuNavigations).Single(x => x.Qfu.Id == qfuId);

    /// <summary>
    /// Finds a direction by Ident, falling back to its designator as the Names helper does; Single
    /// fails on a missing or duplicate name.
    /// </summary>
    private static Guid QfuId(AirportWithNavigationPropertiesDto saved, string name)
        => saved.Runways.SelectMany(x => x.QfuNavigations).Single(x => (x.Qfu.Ident ?? x.Qfu.RunwayIdentifier) == name).Qfu.Id!.Value;

    private static IEnumerable<string> Names(IEnumerable<QfuDataDto> qfus) => qfus.Select(x => x.Ident ?? x.RunwayIdentifier).Order();
}
