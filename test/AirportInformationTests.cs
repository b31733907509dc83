/*
 * Exercises the runway, Qfu, obstacle-type, aerodrome-obstacle and obstacle application services.
 * Each test builds its own airports and children, then checks list filters, lookups, updates and
 * deletes. Results are compared as compact strings made by Show and Names, which come from
 * AirportsTests through the static import along with Dir, Rwy and Resave. A string such as "2:a,b"
 * means a total of 2 followed by the items in returned order. Entities are created parent first,
 * because every create refuses a missing parent. The last test saves a whole airport
 * hierarchically and checks where the service places linked obstacles.
 */
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Dtos;
using Volo.Abp;
using static IxbeRio.AirportManagement.AirportsTests;

namespace IxbeRio.AirportManagement;

public class AirportInformationTests : AirportManagementTestBase
{
    /// <summary>
    /// Shortcuts that resolve each application service through the base class's Get on every
    /// access.
    /// </summary>
    private IRunwaysAppService Runways => Get<IRunwaysAppService>();
    private IQfusAppService Qfus => Get<IQfusAppService>();
    private IObstacleTypesAppService Types => Get<IObstacleTypesAppService>();
    private IAerodromeObstaclesAppService Aero => Get<IAerodromeObstaclesAppService>();
    private IObstaclesAppService Obstacles => Get<IObstaclesAppService>();

    /// <summary>
    /// Creates two airports with one runway each: r1 on ZBAA with Strength "PCN 80", and r2 on LFPO
    /// with asphalt pavement. The filter checks pick one or the other by these values. The runway
    /// creates run left to right inside the tuple, so r1 always gets RunwayCode 1 and r2 gets
    /// RunwayCode 2.
    /// </summary>
    private async Task<(AirportDto Zbaa, AirportDto Lfpo, RunwayDto R1, RunwayDto R2)> AirportsAsync()
    {
        var zbaa = await Get<IAirportsAppService>().CreateAsync(new() { Name = "Beijing Capital", IcaoIdentifier = "ZBAA", IataCode = "PEK" });
        var lfpo = await Get<IAirportsAppService>().CreateAsync(new() { Name = "Paris Orly", IcaoIdentifier = "LFPO", IataCode = "ORY" });
        return (zbaa, lfpo, await Runways.CreateAsync(new() { AirportId = zbaa.Id, RunwayIdentification = "01/19", Strength = "PCN 80" }),
            await Runways.CreateAsync(new() { AirportId = lfpo.Id, RunwayIdentification = "06/24", RunwayPavement = RunwayPavement.Asphalt }));
    }

    /// <summary>
    /// Sets EntryAngle to Angle90 only when an ident is given, which lets the EntryAngle filter
    /// single out the Qfu that has one.
    /// </summary>
    private Task<QfuDto> QfuAsync(Guid runwayId, string identifier, string? ident = null, QfuType type = QfuType.Normal)
        => Qfus.CreateAsync(new() { RunwayId = runwayId, RunwayIdentifier = identifier, Ident = ident, QfuType = type, EntryAngle = ident == null ? null : EntryAngle.Angle90 });

    [Fact]
    public async Task Creates_without_their_parent_are_refused()
    {
        var messages = new List<string>();
        // Each create gets an empty input, so its parent id is missing; the thrown messages are
        // collected in order and compared at once.
        foreach (var create in new Func<Task>[] { () => Runways.CreateAsync(new()), () => Qfus.CreateAsync(new()), () => Aero.CreateAsync(new()), () => Obstacles.CreateAsync(new()) })
            messages.Add((await Assert.ThrowsAsync<UserFriendlyException>(create)).Message);

        // Runways and aerodrome obstacles need an airport, Qfus need a runway and obstacles need a
        // Qfu.
        Assert.Equal(["The Airport field is required.", "The Runway field is required.", "The Airport field is required.", "The Qfu field is required."], messages);
    }

    [Fact]
    public async Task Runways_list_get_look_up_create_update_and_delete()
    {
        var (zbaa, _, r1, r2) = await AirportsAsync();
        async Task Is(string expected, GetRunwaysInput input)
            => Assert.Equal(expected, Show(await Runways.GetListAsync(input), x => $"{x.Runway.RunwayIdentification}@{x.Airport?.IcaoIdentifier}"));

        // Runway and airport codes are numbered from 1 in creation order.
        Assert.Equal((1, 1, 2, 2), (r1.RunwayCode, r1.AirportCode, r2.RunwayCode, r2.AirportCode));
        await Is("2:01/19@ZBAA,06/24@LFPO", new());
        // The text filter matches "pcn" against "PCN 80" regardless of case.
        await Is("1:01/19@ZBAA", new() { FilterText = "pcn" });
        await Is("1:06/24@LFPO", new() { RunwayIdentification = "06/24" });
        await Is("1:06/24@LFPO", new() { RunwayPavement = RunwayPavement.Asphalt });
        await Is("1:01/19@ZBAA", new() { AirportId = zbaa.Id });
        // The airport lookup shows the ICAO identifier, and "LF" matches LFPO only.
        Assert.Equal("1:LFPO", await Names(Runways.GetAirportLookupAsync(new() { Filter = "LF" })));

        await Runways.UpdateAsync(r1.Id, new() { WidthInMeters = 60, RunwayPavement = RunwayPavement.Grass });
        var got = await Runways.GetAsync(r1.Id);
        // Strength, left out of the update, comes back null, while the identification is kept as
        // created.
        Assert.Equal(("01/19", 60, RunwayPavement.Grass, null), (got.RunwayIdentification, got.WidthInMeters, got.RunwayPavement, got.Strength));
        await Runways.DeleteAsync(r2.Id);
        // The deleted runway drops out, and the total falls to 1.
        await Is("1:01/19@ZBAA", new());
    }

    [Fact]
    public async Task Directions_get_legacy_codes_list_look_up_update_and_delete_with_their_obstacles()
    {
        var (zbaa, lfpo, r1, r2) = await AirportsAsync();
        // q1 is the only Qfu with an ident, so it is the only one with an EntryAngle.
        var q1 = await QfuAsync(r1.Id, "01", "-EOSID", QfuType.EOSID);
        var q2 = await QfuAsync(r2.Id, "06");
        var q3 = await QfuAsync(r1.Id, "19");
        async Task Is(string expected, GetQfusInput input)
            => Assert.Equal(expected, Show(await Qfus.GetListAsync(input), x => $"{x.Qfu.RunwayIdentifier}@{x.Runway?.RunwayIdentification}@{x.Airport?.IcaoIdentifier}"));

        // QfuCode counts every Qfu in creation order across airports, while RunwayCode and
        // AirportId come from the parent runway; q3 is the third Qfu but sits on runway 1 of ZBAA.
        Assert.Equal([(1, 1, zbaa.Id), (2, 2, lfpo.Id), (3, 1, zbaa.Id)], new[] { q1, q2, q3 }.Select(x => (x.QfuCode, x.RunwayCode, x.AirportId!.Value)));
        await Is("3:01@01/19@ZBAA,06@06/24@LFPO,19@01/19@ZBAA", new());
        await Is("1:01@01/19@ZBAA", new() { FilterText = "eosid" });
        await Is("1:06@06/24@LFPO", new() { RunwayIdentifier = "06" });
        await Is("1:01@01/19@ZBAA", new() { Ident = "-EOSID" });
        // The DepatureOnly type filter is expected to return q1, which was created as EOSID.
        await Is("1:01@01/19@ZBAA", new() { QfuType = QfuType.DepatureOnly });
        await Is("1:01@01/19@ZBAA", new() { EntryAngle = EntryAngle.Angle90 });
        await Is("1:06@06/24@LFPO", new() { RunwayId = r2.Id });
        // The airport filter reaches Qfus through their runway, so both directions of 01/19 are
        // listed.
        await Is("2:01@01/19@ZBAA,19@01/19@ZBAA", new() { AirportId = zbaa.Id });
        // The runway lookup shows the runway identification.
        Assert.Equal("1:06/24", await Names(Qfus.GetRunwayLookupAsync(new() { Filter = "06" })));
        Assert.Equal("1:ZBAA", await Names(Qfus.GetAirportLookupAsync(new() { Filter = "ZB" })));

        await Qfus.UpdateAsync(q1.Id, new() { MagneticBearing = 12, TakeoffRunwaySurface = RunwaySurface.Pfc });
        var got = await Qfus.GetAsync(q1.Id);
        // QfuType and Ident, not set in the update, keep their created values.
        Assert.Equal(((short)12, RunwaySurface.Pfc, QfuType.EOSID, "-EOSID"), (got.MagneticBearing, got.TakeoffRunwaySurface, got.QfuType, got.Ident));

        await Obstacles.CreateAsync(new() { QfuId = q1.Id });
        await Obstacles.CreateAsync(new() { QfuId = q3.Id });
        // q1 has an obstacle at this point, and it is deleted with the Qfu.
        await Qfus.DeleteAsync(q1.Id);
        await Is("2:06@06/24@LFPO,19@01/19@ZBAA", new());
        // Only q3's obstacle remains, so deleting a Qfu takes its obstacles along.
        Assert.Equal([q3.Id], (await Obstacles.GetListAsync(new())).Items.Select(x => x.Obstacle.QfuId));
    }

    [Fact]
    public async Task Obstacle_types_aerodrome_obstacles_and_obstacles_list_get_look_up_create_update_and_delete()
    {
        var (zbaa, lfpo, r1, r2) = await AirportsAsync();
        var q1 = await QfuAsync(r1.Id, "01", "L");
        var q2 = await QfuAsync(r2.Id, "06");
        var tower = await Types.CreateAsync(new() { Name = "Tower", Abbreviation = "TWR" });
        var mast = await Types.CreateAsync(new() { Name = "Mast", Abbreviation = "MST" });
        // a2 is created first but carries serial 2; a1 has serial 1 and no type, and the list
        // later shows them in serial order.
        var a2 = await Aero.CreateAsync(new() { AirportId = zbaa.Id, ObstacleTypeId = tower.Id, SerialNumber = 2, MagneticBearing = 90, DistanceInMeters = 1000, ElevationInFeet = 300, Lighted = true });
        var a1 = await Aero.CreateAsync(new() { AirportId = zbaa.Id, SerialNumber = 1 });
        async Task IsT(string expected, GetObstacleTypesInput input) => Assert.Equal(expected, Show(await Types.GetListAsync(input), x => $"{x.Name}#{x.ObstacleTypeCode}"));
        async Task IsA(string expected, GetAerodromeObstaclesInput input)
            => Assert.Equal(expected, Show(await Aero.GetListAsync(input), x => $"{x.AerodromeObstacle.SerialNumber}@{x.Airport?.IcaoIdentifier}@{x.ObstacleType?.Name}"));

        // Types are listed by name, Mast before Tower, while their codes follow creation order:
        // Tower#1, Mast#2.
        await IsT("2:Mast#2,Tower#1", new());
        await IsT("1:Tower#1", new() { FilterText = "tw" });
        await IsT("1:Mast#2", new() { Name = "Mast" });
        await IsT("1:Tower#1", new() { Abbreviation = "TWR" });
        // a1 has no type, so nothing follows its last @.
        await IsA("2:1@ZBAA@,2@ZBAA@Tower", new());
        await IsA("1:2@ZBAA@Tower", new() { Lighted = true });
        await IsA("1:2@ZBAA@Tower", new() { ObstacleTypeId = tower.Id });
        // An empty page prints as "0:".
        await IsA("0:", new() { AirportId = lfpo.Id });
        Assert.Equal("1:TWR", await Names(Aero.GetObstacleTypeLookupAsync(new() { Filter = "tow" })));
        Assert.Equal("1:LFPO", await Names(Aero.GetAirportLookupAsync(new() { Filter = "orly" })));
        // The Qfu lookup joins runway identifier and ident, so "01" and "L" give "01L"; q2 is
        // excluded by the airport.
        Assert.Equal("1:01L", await Names(Aero.GetQfuLookupAsync(new() { AirportId = zbaa.Id })));
        // Without an airport, the Qfu lookup returns nothing rather than every Qfu.
        Assert.Equal("0:", await Names(Aero.GetQfuLookupAsync(new())));
        await Aero.UpdateAsync(a1.Id, new() { ObstacleTypeId = mast.Id, SerialNumber = 5, MagneticBearing = 10, DistanceInMeters = 700, ElevationInFeet = 250 });
        var a1Now = await Aero.GetAsync(a1.Id);
        // The airport is kept although the update does not name it.
        Assert.Equal((5, mast.Id, zbaa.Id), (a1Now.SerialNumber, a1Now.ObstacleTypeId, a1Now.AirportId));

        var o1 = await Obstacles.CreateAsync(new() { QfuId = q1.Id, ObstacleTypeId = mast.Id });
        var o2 = await Obstacles.CreateAsync(new() { QfuId = q2.Id, AerodromeObstacleId = a2.Id });
        // Obstacle codes follow creation order, and each obstacle takes QfuCode, RunwayId and
        // AirportId from its Qfu.
        Assert.Equal([(1, 1, r1.Id, zbaa.Id), (2, 2, r2.Id, lfpo.Id)], new[] { o1, o2 }.Select(x => (x.ObstacleCode, x.QfuCode, x.RunwayId, x.AirportId!.Value)));
        // The type part comes only from the obstacle's own ObstacleTypeId: o2 points at a2, a
        // tower, yet its type part is empty.
        const string first = "1@01@01/19@ZBAA@@Mast", second = "2@06@06/24@LFPO@2@";
        async Task Is(string expected, GetObstaclesInput input) => Assert.Equal(expected, Show(await Obstacles.GetListAsync(input),
            x => $"{x.Obstacle.ObstacleCode}@{x.Qfu?.RunwayIdentifier}@{x.Runway?.RunwayIdentification}@{x.Airport?.IcaoIdentifier}@{x.AerodromeObstacle?.SerialNumber}@{x.ObstacleType?.Name}"));
        await Is($"2:{first},{second}", new());
        await Is($"1:{first}", new() { QfuId = q1.Id });
        await Is($"1:{second}", new() { RunwayId = r2.Id });
        // The airport filter reaches obstacles through their Qfu.
        await Is($"1:{first}", new() { AirportId = zbaa.Id });
        await Is($"1:{second}", new() { AerodromeObstacleId = a2.Id });
        await Is($"1:{first}", new() { ObstacleTypeId = mast.Id });
        Assert.Equal("1:01L", await Names(Obstacles.GetQfuLookupAsync(new() { RunwayId = r1.Id, Filter = "L" })));
        // As with the aerodrome-obstacle lookup, these child lookups return nothing when the
        // parent filter is absent.
        Assert.Equal("0:", await Names(Obstacles.GetQfuLookupAsync(new())));
        Assert.Equal("1:06/24", await Names(Obstacles.GetRunwayLookupAsync(new() { AirportId = lfpo.Id })));
        Assert.Equal("0:", await Names(Obstacles.GetRunwayLookupAsync(new())));
        Assert.Equal("1:ZBAA", await Names(Obstacles.GetAirportLookupAsync(new() { Filter = "pek" })));
        // Shows serial, bearing, distance and elevation in serial order; a1 now appears with its
        // updated serial 5.
        Assert.Equal("2:2. DEG 90 DIST 1000m ELEV 300ft,5. DEG 10 DIST 700m ELEV 250ft", await Names(Obstacles.GetAerodromeObstacleLookupAsync(new() { AirportId = zbaa.Id })));
        Assert.Equal("1:MST", await Names(Obstacles.GetObstacleTypeLookupAsync(new() { Filter = "MS" })));

        await Obstacles.UpdateAsync(o1.Id, new() { DistanceInMetersToEoT = 110, HeightInFeetToEoT = 60, LatDistanceInMeters = 30 });
        var o1Now = await Obstacles.GetAsync(o1.Id);
        // ObstacleTypeId reads null although o1 was created with mast, because the update sent
        // none.
        Assert.Equal((110d, 60d, 30d, null), (o1Now.DistanceInMetersToEoT, o1Now.HeightInFeetToEoT, o1Now.LatDistanceInMeters, o1Now.ObstacleTypeId));
        await Obstacles.DeleteAsync(o1.Id);
        await Aero.DeleteAsync(a1.Id);
        await Is($"1:{second}", new());
        // Only serial 2 is left after a1 is deleted.
        await IsA("1:2@ZBAA@Tower", new());
        await Types.UpdateAsync(tower.Id, new() { Name = "Tall tower", Abbreviation = "TT" });
        Assert.Equal("TT", (await Types.GetAsync(tower.Id)).Abbreviation);
        await Types.DeleteAsync(mast.Id);
        // Nothing uses mast any more, and the renamed tower keeps code 1.
        await IsT("1:Tall tower#1", new());
    }

    [Fact]
    public async Task A_link_places_the_obstacle_on_the_direction_as_worked_by_hand_and_a_resave_refreshes_it()
    {
        var airports = Get<IAirportsAppService>();
        var tower = await Types.CreateAsync(new() { Name = "Tower", Abbreviation = "TWR" });
        var mast = await Types.CreateAsync(new() { Name = "Mast", Abbreviation = "MST" });
        // Reference point 45N 10E, variation +5. A degree of latitude is 111 194.93 m, of longitude at 45N 78 626.38 m.
        // 09: threshold 45N 9.99364084E, 500 m west of the point; true bearing 85 + 5 = 90 (east); TORA 1000; end elevation 120 ft.
        // 36: no threshold, so it starts at the point; true bearing 355 + 5 = 0 (north); TORA 500; end elevation 100 ft.
        // The obstacle: magnetic 40 (true 45) at 1000·√2 m, so 1000 m east and 1000 m north of the point; 300 ft.
        var (east, north) = (Dir("09", 85), Dir("36", 355));
        (east.Qfu.ToraInMeters, east.Qfu.RunwayEndElevationInFeet, east.Qfu.ThresholdLatitude, east.Qfu.ThresholdLongitude) = (1000, 120, 45, 9.99364084);
        (north.Qfu.ToraInMeters, north.Qfu.RunwayEndElevationInFeet) = (500, 100);
        // The first save creates the airport, runways, Qfus and the still unlinked obstacle;
        // Resave turns the result into the next input.
        var saved = Resave(await airports.SaveWithHierarchicalDataAsync(new()
        {
            Name = "Grid", IcaoIdentifier = "ZZZZ", Latitude = 45, Longitude = 10, MagneticVariation = 5,
            Runways = [Rwy("09/27", RunwayPavement.Concrete, east), Rwy("18/36", RunwayPavement.Concrete, north)],
            AerodromeObstacles = [new() { SerialNumber = 1, ObstacleTypeId = tower.Id, MagneticBearing = 40, DistanceInMeters = 1000 * Math.Sqrt(2), ElevationInFeet = 300 }]
        }));
        // Qfu ids exist only after the first save, so the links to both directions go out in a
        // second save.
        Guid q09 = saved.Runways[0].QfuNavigations[0].Qfu.Id!.Value, q36 = saved.Runways[1].QfuNavigations[0].Qfu.Id!.Value;
        var obstacle = saved.AerodromeObstacles[0];
        obstacle.LinkedQfuIds = [q09, q36];
        saved = Resave(await airports.SaveWithHierarchicalDataAsync(saved));
        // Keys the obstacles derived from the aerodrome obstacle by QfuId, one per linked
        // direction.
        async Task<Dictionary<Guid, ObstacleDto>> LinkedAsync()
            => (await Obstacles.GetListAsync(new() { AerodromeObstacleId = obstacle.Id })).Items.ToDictionary(x => x.Obstacle.QfuId, x => x.Obstacle);
        static void Near(ObstacleDto o, double toEoT, double lateral, double height, Guid typeId)
        {
            // Each value is compared within 0.01 absolute.
            Assert.Equal(toEoT, o.DistanceInMetersToEoT, 0.01);
            Assert.Equal(lateral, o.LatDistanceInMeters, 0.01);
            Assert.Equal(height, o.HeightInFeetToEoT, 0.01);
            Assert.Equal(typeId, o.ObstacleTypeId);
        }

        var linked = await LinkedAsync();
        // 09: 1500 m along from the threshold − 1000 = 500; 1000 m north of an eastward run is to its left: −1000; 300 − 120 = 180.
        Near(linked[q09], 500, -1000, 180, tower.Id);
        // 36: 1000 m along − 500 = 500; 1000 m east of a northward run is to its right: +1000; 300 − 100 = 200.
        Near(linked[q36], 500, 1000, 200, tower.Id);

        // Moved to magnetic 130 (true 135): 1000 m east and 1000 m south of the point; 400 ft; now a mast.
        (saved.AerodromeObstacles[0].MagneticBearing, saved.AerodromeObstacles[0].ElevationInFeet, saved.AerodromeObstacles[0].ObstacleTypeId) = (130, 400, mast.Id);
        // saved still carries the links, so this third save keeps them and recomputes the derived
        // obstacles from the moved position; its result is not needed.
        await airports.SaveWithHierarchicalDataAsync(saved);

        // The same obstacles, refreshed (a second one per direction would break the dictionary).
        var refreshed = await LinkedAsync();
        // For 09, the threshold is 500 m west, so 1000 m east lies 1500 along, and 1500 − 1000
        // gives 500. South of an eastward run is to its right, giving +1000. Elevation gives 400 −
        // 120 = 280.
        Near(refreshed[q09], 500, 1000, 280, mast.Id);
        // For 36, the run starts at the point heading north, so 1000 m south is −1000 along, and
        // −1000 − 500 gives −1500. East of a northward run is to its right, giving +1000.
        // Elevation gives 400 − 100 = 300.
        Near(refreshed[q36], -1500, 1000, 300, mast.Id);
    }
}
