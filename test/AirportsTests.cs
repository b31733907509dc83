/*
 * Tests the airport application service, above all SaveWithHierarchicalDataAsync, which takes an
 * airport with its runways, their Qfus with optional manufacturer settings, and its aerodrome
 * obstacles in one call. The usual pattern is to save, turn the returned tree back into input with
 * Resave, edit it and save again. That second save must add, update and remove exactly what
 * changed. Links from aerodrome obstacles to Qfus can only be sent once the Qfus have ids. Row
 * counts per entity type confirm what was stored, and the static helpers here are shared with
 * AirportInformationTests.
 */
using System.Text.Json;
using IxbeRio.AdministrativeDivision.Shared;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Dtos;
using IxbeRio.AirportManagement.Airspace;
using IxbeRio.AirportManagement.Bombardier;
using IxbeRio.Ddd.Application.Contracts.Shared;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement;

public class AirportsTests : AirportManagementTestBase
{
    /// <summary>
    /// Fixed administrative-division ids; Get and the lookups below expect a name behind each of
    /// them.
    /// </summary>
    private static readonly Guid China = Guid.Parse("10000000-0000-0000-0000-000000000086"), France = Guid.Parse("10000000-0000-0000-0000-000000000033"),
        Province = Guid.Parse("20000000-0000-0000-0000-000000000861"), City = Guid.Parse("30000000-0000-0000-0000-000000000861"),
        District = Guid.Parse("40000000-0000-0000-0000-000000008612"), Timezone = Guid.Parse("50000000-0000-0000-0000-000000000861");

    private IAirportsAppService Airports => Get<IAirportsAppService>();

    /// <summary>
    /// Builds one direction for a hierarchical save with TORA 3000 and the same surface for takeoff
    /// and landing. The type defaults to Normal, but null can be passed to test refusal. Each
    /// manufacturer setting is attached only when its flag is set.
    /// </summary>
    internal static ManufacturerQfuNavigationPropertiesDto Dir(string identifier, short bearing, QfuType? type = QfuType.Normal, bool airbus = false, bool bombardier = false, RunwaySurface? surface = null) => new()
    {
        Qfu = new() { RunwayIdentifier = identifier, MagneticBearing = bearing, QfuType = type, ToraInMeters = 3000, TakeoffRunwaySurface = surface, LandingRunwaySurface = surface },
        AirbusQfu = airbus ? new() { V2MinValue = 1.1 } : null,
        BombardierQfu = bombardier ? new() { FixedGrossLevelOffHeightFlag = true } : null
    };

    /// <summary>
    /// Every runway built here is 45 m wide, which the width check after an update relies on.
    /// </summary>
    internal static RunwayQfusDto Rwy(string identification, RunwayPavement pavement, params ManufacturerQfuNavigationPropertiesDto[] directions)
        => new() { RunwayIdentification = identification, WidthInMeters = 45, RunwayPavement = pavement, QfuNavigations = directions.ToList() };

    /// <summary>What a client sends back: the airport as it came, with its runways and obstacles.</summary>
    internal static AirportRunwaysSaveDto Resave(AirportWithNavigationPropertiesDto saved)
    {
        // Copies the airport part by serializing it and reading it back as the save type, so
        // matching properties carry over by name. The runway and obstacle lists are assigned, not
        // copied, so edits to the input also change saved.
        var input = JsonSerializer.Deserialize<AirportRunwaysSaveDto>(JsonSerializer.Serialize(saved.Airport))!;
        (input.Runways, input.AerodromeObstacles) = (saved.Runways, saved.AerodromeObstacles);
        return input;
    }

    /// <summary>
    /// Sorting makes id lists comparable whatever order the service returns them in, e.g. [b, a]
    /// and [a, b] both print "a,b".
    /// </summary>
    internal static string Ids(IEnumerable<Guid> ids) => string.Join(",", ids.Order());

    /// <summary>
    /// Prints the total before the items, so a paged call can give "2:LFPG": two matches, one item
    /// shown.
    /// </summary>
    internal static string Show<T>(PagedResultDto<T> page, Func<T, object?> item) => $"{page.TotalCount}:{string.Join(",", page.Items.Select(item))}";

    internal static async Task<string> Names<T>(Task<PagedResultDto<LookupDto<T>>> lookup) => Show(await lookup, x => x.DisplayName);

    /// <summary>
    /// Counts stored rows of one entity type through its generic repository.
    /// </summary>
    private Task<long> Count<T>() where T : class, IEntity<Guid> => Get<IRepository<T, Guid>>().GetCountAsync();

    /// <summary>
    /// The order is runways, Qfus, the two manufacturer-setting types, aerodrome obstacles, then
    /// obstacles.
    /// </summary>
    private async Task<string> CountsAsync()
        => string.Join(",", await Count<Runway>(), await Count<Qfu>(), await Count<AirbusQfu>(), await Count<BombardierQfu>(), await Count<AerodromeObstacle>(), await Count<Obstacle>());

    /// <summary>Runway 01/19 (Airbus and Bombardier settings on 01), obstacles 2 and 1, linked in a second save: 1 to 01, 2 to both.</summary>
    private async Task<AirportWithNavigationPropertiesDto> SaveLinkedAsync(AirportRunwaysSaveDto input)
    {
        input.Runways = [Rwy("01/19", RunwayPavement.Concrete, Dir("01", 10, airbus: true, bombardier: true), Dir("19", 190))];
        input.AerodromeObstacles = [new() { SerialNumber = 2 }, new() { SerialNumber = 1 }];
        // The first save gives the directions the ids that the links need.
        var saved = Resave(await Airports.SaveWithHierarchicalDataAsync(input));
        // Take(SerialNumber) links serial 1 to 01 only and serial 2 to both, so one airport stores
        // three obstacles.
        saved.AerodromeObstacles.ForEach(x => x.LinkedQfuIds = saved.Runways[0].QfuNavigations.Select(n => n.Qfu.Id!.Value).Take(x.SerialNumber).ToList());
        return await Airports.SaveWithHierarchicalDataAsync(saved);
    }

    /// <summary>
    /// Inserts a region for one country straight through the repository.
    /// </summary>
    private async Task<Guid> FirAsync(string icao, string name, Guid country)
        => (await Get<IRepository<FlightInformationRegion, Guid>>().InsertAsync(new FlightInformationRegion(Guid.NewGuid(), icao, name, null, [country]))).Id;

    [Fact]
    public async Task Hierarchical_save_creates_and_a_resave_of_what_came_back_applies_exactly_its_changes()
    {
        var first = await Airports.SaveWithHierarchicalDataAsync(new()
        {
            Name = "Beijing Capital", IcaoIdentifier = "ZBAA",
            Runways = [Rwy("01/19", RunwayPavement.Concrete, Dir("01", 10, airbus: true, bombardier: true), Dir("19", 190, airbus: true, surface: RunwaySurface.Grooved)),
                Rwy("18/36", RunwayPavement.None, Dir("18", 180, surface: RunwaySurface.Grooved))],
            AerodromeObstacles = [new() { SerialNumber = 2 }, new() { SerialNumber = 1 }]
        });
        var main = first.Runways[0].QfuNavigations;
        var bare = first.Runways[1].QfuNavigations.Single().Qfu;
        // Only 01 has both manufacturer settings; 19 has one.
        Assert.Equal("01 True True,19 True False", string.Join(",", main.Select(x => $"{x.Qfu.RunwayIdentifier} {x.AirbusQfu != null} {x.BombardierQfu != null}")));
        Assert.Equal(RunwaySurface.Grooved, main[1].Qfu.TakeoffRunwaySurface);
        // 18 was built without a surface, so both surfaces stay null.
        Assert.Equal((null, null), (bare.TakeoffRunwaySurface, bare.LandingRunwaySurface));
        // Obstacles come back in serial order although they were sent as 2, then 1.
        Assert.Equal([1, 2], first.AerodromeObstacles.Select(x => x.SerialNumber));
        Guid q01 = main[0].Qfu.Id!.Value, q18 = bare.Id!.Value;

        // Directions get their ids in the first save, so links come with the second.
        var input = Resave(first);
        // Index 0 is therefore serial 1, linked to two directions, and index 1 is serial 2, linked
        // to one.
        input.AerodromeObstacles[0].LinkedQfuIds = [q01, q18];
        input.AerodromeObstacles[1].LinkedQfuIds = [q01];
        var linked = await Airports.SaveWithHierarchicalDataAsync(input);
        Assert.Equal([Ids([q01, q18]), Ids([q01])], linked.AerodromeObstacles.Select(x => Ids(x.LinkedQfuIds)));

        // A runway widened, 19 removed with its settings, 19R added, 01 without Bombardier, obstacle 2 removed, 1 relinked.
        input = Resave(linked);
        var runway = input.Runways[0];
        runway.WidthInMeters = 60;
        // Leaving 19 out of the list is how a save deletes it, with its settings.
        runway.QfuNavigations.RemoveAt(1);
        // Nulling one setting removes only that one from 01.
        runway.QfuNavigations[0].BombardierQfu = null;
        // A direction without an id is created.
        runway.QfuNavigations.Add(Dir("19R", 191, QfuType.Redeclared));
        // Index 1 is serial 2.
        input.AerodromeObstacles.RemoveAt(1);
        input.AerodromeObstacles[0].LinkedQfuIds = [q18];
        var second = await Airports.SaveWithHierarchicalDataAsync(input);

        // Only the edited runway changes width; the other keeps 45.
        Assert.Equal([60, 45], second.Runways.Select(x => x.WidthInMeters));
        // 01 keeps the id q01 and its values, so it was updated in place.
        Assert.Equal("01 True 10 Normal True False,19R False 191 Redeclared False False", string.Join(",", second.Runways[0].QfuNavigations.Select(x =>
            $"{x.Qfu.RunwayIdentifier} {x.Qfu.Id == q01} {x.Qfu.MagneticBearing} {x.Qfu.QfuType} {x.AirbusQfu != null} {x.BombardierQfu != null}")));
        // The remaining obstacle keeps serial 1's id and now links only to q18.
        Assert.Equal((first.AerodromeObstacles[0].Id, Ids([q18])), (second.AerodromeObstacles.Single().Id, Ids(second.AerodromeObstacles.Single().LinkedQfuIds)));
        // Worked: 2 runways; 3 Qfus (01, 19R, 18); one setting left on 01 and none of the other
        // kind; 1 aerodrome obstacle; 1 obstacle for its single link.
        Assert.Equal("2,3,1,0,1,1", await CountsAsync());
    }

    [Fact]
    public async Task Hierarchical_save_refuses_a_new_direction_without_type_and_keeps_nothing_of_it()
    {
        var before = $"{await Count<Airport>()} {await CountsAsync()}";
        await Assert.ThrowsAsync<InvalidOperationException>(() => Airports.SaveWithHierarchicalDataAsync(new()
        {
            Name = "Beijing Capital", IcaoIdentifier = "ZBAA", Runways = [Rwy("01/19", RunwayPavement.Concrete, Dir("01", 10, type: null))]
        }));
        // Nothing of the refused save is stored, not even the airport or its runway.
        Assert.Equal(before, $"{await Count<Airport>()} {await CountsAsync()}");
    }

    [Fact]
    public async Task List_filters_sorts_and_pages_with_a_total_of_all_matches()
    {
        var fir = await FirAsync("ZBPE", "Beijing FIR", China);
        await Airports.SaveWithHierarchicalDataAsync(new()
        {
            Name = "Beijing Capital", IcaoIdentifier = "ZBAA", IataCode = "PEK", CountryId = China, ProvinceId = Province, CityId = City,
            DistrictId = District, TimezoneId = Timezone, FlightInformationRegionId = fir, TrafficPermittedTypes = TrafficPermittedType.IfrAndVfr
        });
        await Airports.CreateAsync(new() { Name = "Paris Orly", IcaoIdentifier = "LFPO", IataCode = "ORY", ElevationInFeet = 291, CountryId = France,
            MilitaryOrCivilTypes = MilitaryOrCivilType.Civil, FireFightingCategory = FireFightingCategory.Category10 });
        await Airports.CreateAsync(new() { Name = "Paris Charles de Gaulle", IcaoIdentifier = "LFPG", IataCode = "CDG", ElevationInFeet = 392, CountryId = France,
            AerodromeReferenceNumericCode = AerodromeReferenceNumericCode.Code4, AerodromeReferenceLetterCode = AerodromeReferenceLetterCode.F });

        // Without a sort, the list comes in ICAO order. For "PARIS" sorted by name descending,
        // LFPO comes first, so skipping one leaves LFPG while the total stays 2.
        foreach (var (input, expected) in new (GetAirportsInput, string)[]
                 {
                     (new(), "3:LFPG,LFPO,ZBAA"), (new() { FilterText = "PARIS", Sorting = "name desc", SkipCount = 1, MaxResultCount = 1 }, "2:LFPG"),
                     (new() { FilterText = "pek" }, "1:ZBAA"), (new() { Name = "Paris Orly" }, "1:LFPO"), (new() { IcaoIdentifier = "LFPG" }, "1:LFPG"),
                     (new() { IataCode = "ORY" }, "1:LFPO"), (new() { TrafficPermittedTypes = TrafficPermittedType.IfrAndVfr }, "1:ZBAA"),
                     (new() { MilitaryOrCivilTypes = MilitaryOrCivilType.Civil }, "1:LFPO"), (new() { AerodromeReferenceNumericCode = AerodromeReferenceNumericCode.Code4 }, "1:LFPG"),
                     (new() { AerodromeReferenceLetterCode = AerodromeReferenceLetterCode.F }, "1:LFPG"), (new() { FireFightingCategory = FireFightingCategory.Category10 }, "1:LFPO"),
                     (new() { CountryId = France }, "2:LFPG,LFPO"), (new() { ProvinceId = Province }, "1:ZBAA"), (new() { CityId = City }, "1:ZBAA"),
                     (new() { DistrictId = District }, "1:ZBAA"), (new() { TimezoneId = Timezone }, "1:ZBAA"), (new() { FlightInformationRegionId = fir }, "1:ZBAA")
                 })
            Assert.Equal(expected, Show(await Airports.GetListAsync(input), x => x.Airport.IcaoIdentifier));
    }

    [Fact]
    public async Task Get_gives_the_airport_with_its_divisions_region_runways_and_obstacles_in_serial_order()
    {
        var saved = await SaveLinkedAsync(new()
        {
            Name = "Beijing Capital", IcaoIdentifier = "ZBAA", CountryId = China, ProvinceId = Province, CityId = City, DistrictId = District,
            TimezoneId = Timezone, FlightInformationRegionId = await FirAsync("ZBPE", "Beijing FIR", China)
        });

        var got = await Airports.GetAsync(saved.Airport.Id);

        // Region, division names and the city code are resolved from the stored ids.
        Assert.Equal(("Beijing FIR", "China", "Beijing", "PEK", "Shunyi", "Asia/Shanghai"),
            (got.FlightInformationRegion?.Name, got.Country?.Name, got.Province?.Name, got.City?.CityCode, got.District?.Name, got.Timezone?.Name));
        var directions = got.Runways.Single().QfuNavigations;
        // 19 has no settings, so both null values print empty, leaving two trailing spaces.
        Assert.Equal("01 1.1 True,19  ", string.Join(",", directions.Select(x => $"{x.Qfu.RunwayIdentifier} {x.AirbusQfu?.V2MinValue} {x.BombardierQfu?.FixedGrossLevelOffHeightFlag}")));
        // Obstacles come in serial order: 1 is linked to the first direction, 2 to both.
        Assert.Equal([$"1 {directions[0].Qfu.Id}", $"2 {Ids(directions.Select(x => x.Qfu.Id!.Value))}"], got.AerodromeObstacles.Select(x => $"{x.SerialNumber} {Ids(x.LinkedQfuIds)}"));
    }

    [Fact]
    public async Task Create_update_and_delete_which_takes_everything_of_the_airport_along()
    {
        var orly = await Airports.CreateAsync(new() { Name = "Paris Orly", IcaoIdentifier = "LFPO", IataCode = "ORY", ElevationInFeet = 291, Latitude = 48.7 });
        await Airports.UpdateAsync(orly.Id, new() { Name = "Orly", ElevationInFeet = 300, MagneticVariation = 1.5 });
        var got = (await Airports.GetAsync(orly.Id)).Airport;
        // ICAO and IATA stay as created, but Latitude, not sent in the update, reads null;
        // AirportCode is 1 as the first airport.
        Assert.Equal((1, "Orly", 300d, "LFPO", "ORY", null, 1.5), (got.AirportCode, got.Name, got.ElevationInFeet, got.IcaoIdentifier, got.IataCode, got.Latitude, got.MagneticVariation));

        await SaveLinkedAsync(new() { Name = "Paris Charles de Gaulle", IcaoIdentifier = "LFPG" });
        var gone = await SaveLinkedAsync(new() { Name = "Beijing Capital", IcaoIdentifier = "ZBAA" });
        // Only the second of the two linked airports is deleted.
        await Airports.DeleteAsync(gone.Airport.Id);

        await Assert.ThrowsAsync<EntityNotFoundException>(() => Airports.GetAsync(gone.Airport.Id));
        // What is left is exactly one SaveLinkedAsync airport: 1 runway, 2 Qfus, one of each
        // setting, 2 aerodrome obstacles and 3 obstacles. So the delete removed every child of the
        // other airport.
        Assert.Equal("1,2,1,1,2,3", await CountsAsync());
    }

    [Fact]
    public async Task Form_lookups_answer_from_the_administrative_divisions_and_the_regions()
    {
        await FirAsync("ZBPE", "Beijing FIR", China);
        await FirAsync("ZSHA", "Shanghai FIR", China);
        // A region for a third country gives the country filter something to exclude.
        await FirAsync("EGTT", "London FIR", Guid.Parse("10000000-0000-0000-0000-000000000044"));

        // Three countries match "an"; skipping one and taking two leaves Germany and Ireland, with
        // the total still 3.
        Assert.Equal("3:Germany,Ireland", await Names(Airports.GetCountryLookupAsync(new() { Filter = "an", SkipCount = 1, MaxResultCount = 2 })));
        Assert.Equal("1:Shanghai", await Names(Airports.GetProvinceLookupAsync(new() { CountryId = China, Filter = "sh" })));
        Assert.Equal("1:Beijing", await Names(Airports.GetCityLookupAsync(new() { CountryId = China, ProvinceId = Province })));
        Assert.Equal("2:Chaoyang,Shunyi", await Names(Airports.GetDistrictLookupAsync(new() { CountryId = China, CityId = City })));
        Assert.Equal("2:Asia/Shanghai,Asia/Urumqi", await Names(Airports.GetTimezoneLookupAsync(new() { CountryId = China })));
        // Both Chinese regions match but only one is returned; the display reads "ICAO | name".
        Assert.Equal("2:ZBPE | Beijing FIR", await Names(Airports.GetFlightInformationRegionLookupAsync(new() { CountryId = China, MaxResultCount = 1 })));
        Assert.Equal("1:EGTT | London FIR", await Names(Airports.GetFlightInformationRegionLookupAsync(new() { Filter = "lon" })));
        // Guid.Empty as country does not narrow the result, so the filter alone finds ZSHA.
        Assert.Equal("1:ZSHA | Shanghai FIR", await Names(Airports.GetFlightInformationRegionLookupAsync(new() { Filter = "zs", CountryId = Guid.Empty })));
    }
}
