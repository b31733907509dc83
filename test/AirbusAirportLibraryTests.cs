/*
 * Exercises the Airbus airport library from end to end: seed two airports and an obstacle, export
 * them with a download token, read the archive into one JSON array per table, edit rows, pack them
 * back and import. The archive is the one MsAccessExporter and MsAccessImporter use, a ZIP with
 * one JSON array per table DTO, so ReadAsync and File only strip or add the "MsAccessDto.json"
 * suffix of each entry. SnapshotAsync flattens a store into sorted text lines, so one assertion
 * can compare a whole store before and after an import. Every test that exports must call
 * SeedAsync first, and every export needs a token from GetExportDownloadTokenAsync.
 */
using System.IO.Compression;
using System.Text.Json.Nodes;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Dtos;
using IxbeRio.AirportManagement.Integration;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Internal;
using Microsoft.Extensions.Options;
using Volo.Abp;
using Volo.Abp.Authorization;
using Volo.Abp.Content;

namespace IxbeRio.AirportManagement;

public class AirbusAirportLibraryTests : AirportManagementTestBase
{
    /// <summary>
    /// Resolved from the test host on each access; the test that imports into an empty store uses
    /// the service from its own host instead.
    /// </summary>
    private IAirbusAirportLibraryAppService Library => Get<IAirbusAirportLibraryAppService>();

    [Fact]
    public async Task Export_writes_the_legacy_tables()
    {
        // ZBAA is seeded before LFPG, and the expected lines pair ZBAA with airport and runway
        // code 1 and LFPG with code 2.
        await SeedAsync();

        var file = await Library.ExportMsAccessFileAsync((await Library.GetExportDownloadTokenAsync()).Token);
        var tables = await ReadAsync(file);

        Assert.Equal("AirbusAptMgr.mdb", file.FileName);
        // Names and row counts are compared in the order the archive lists its entries;
        // PepObstacles has 2 rows because the one seeded obstacle is linked to both ZBAA
        // directions.
        Assert.Equal(["PepDbVersion 1", "PepApplicability 1", "PepEntryAngle 3", "PepState 2", "PepCity 2", "PepAirport 2", "PepRunway 2", "PepQfuReference 144",
            "PepRunwayToQfus 4", "PepQfu 4", "PepObstaclesNature 1", "PepObstacles 2", "PepGoaObstacles 0", "PepQfuSet 0", "PepQfuSetElements 0", "PepSidConstraints 0"],
            tables.Select(x => $"{x.Key} {x.Value.Count}"));
        Assert.Equal(["CN China", "FR France"], Lines(tables, "PepState", "StateCode", "Name"));
        Assert.Equal(["PAR Paris FR", "PEK Beijing CN"], Lines(tables, "PepCity", "CityCode", "Name", "StateCode"));
        // Latitude is written as degree, minute and second digits followed by two more digits:
        // 40.08° is 40°04'48", giving 40044800, and 49.01° is 49°00'36", giving 49003600.
        Assert.Equal(["1 ZBAA PEK 40044800", "2 LFPG PAR 49003600"], Lines(tables, "PepAirport", "AirportCode", "IcaoIdentifier", "CityCode", "Latitude"));
        // The length is the largest TORA of the runway's directions (3800 and 4200), and the
        // heading is the runway's magnetic bearing from SeedAsync.
        Assert.Equal(["1 1 3800 10", "2 2 4200 90"], Lines(tables, "PepRunway", "RunwayCode", "AirportCode", "MaxLengthInMeters", "MagneticHeading"));
        Assert.Equal(["1 1 1", "1 2 73", "2 3 34", "2 4 108"], Lines(tables, "PepRunwayToQfus", "RunwayCode", "QfuCode", "QfuRefCode"));
        // Empty columns print as nothing, hence the double spaces: 19 and 27R carry no GA gradient
        // or thrust reduction height, and only 27R has an ident (B) and a takeoff shift (300).
        Assert.Equal(["1  3800  Concrete 2.5 1500", "2  3800  Concrete  ", "3  4200  Asphalt 2.5 1500", "4 B 3900 300 Asphalt  "],
            Lines(tables, "PepQfu", "QfuCode", "Ident", "ToraInMeters", "TakeoffShiftInMeters", "RunwayPavement", "GaGradient", "ThrustReductionHeightInMeters"));
        Assert.Equal(["1 TWR"], Lines(tables, "PepObstaclesNature", "ObstaclesNatureCode", "Designation"));
        // 5000 m on true bearing 13°, direction 01 on true bearing 3°: 4924.04 m along it, 868.24 m to its right.
        Assert.Equal(["1 1 1 4924.04 868.24", "2 2 1 -4924.04 -868.24"], tables["PepObstacles"]
            .Select(x => $"{x!["ObstacleCode"]} {x["QfuCode"]} {x["ObstacleNatureCode"]} {(double)x["DistanceInMetersToBoT"]!:F2} {(double)x["LatDistanceInMeters"]!:F2}"));
    }

    /// <summary>
    /// A null token, a token never issued and a valid import token are all refused, so export
    /// checks the kind of the token and not only that it exists.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("unknown")]
    [InlineData("import")]
    public async Task Export_refuses_a_missing_unknown_or_import_token(string? token)
    {
        if (token == "import")
        {
            token = (await Library.GetImportDownloadTokenAsync()).Token;
        }

        await Assert.ThrowsAsync<AbpAuthorizationException>(() => Library.ExportMsAccessFileAsync(token!));
    }

    [Fact]
    public async Task Export_token_expires_after_thirty_seconds()
    {
        var clock = new Clock();
        // Expiry follows the clock of the in-memory distributed cache, so replacing that clock
        // lets the test move time forward without waiting.
        Get<IOptions<MemoryDistributedCacheOptions>>().Value.Clock = clock;
        var token = (await Library.GetExportDownloadTokenAsync()).Token;

        // 29 seconds is still inside the 30-second lifetime; two more seconds (31 in all) is past
        // it.
        clock.UtcNow += TimeSpan.FromSeconds(29);
        Assert.NotNull(await Library.ExportMsAccessFileAsync(token));
        clock.UtcNow += TimeSpan.FromSeconds(2);
        await Assert.ThrowsAsync<AbpAuthorizationException>(() => Library.ExportMsAccessFileAsync(token));
    }

    [Fact]
    public async Task Import_of_an_export_into_an_empty_store_gives_back_the_library_and_a_second_import_keeps_it()
    {
        await SeedAsync();
        var tables = await ExportAsync();
        // The second host starts with an empty store, and the using disposes it when the test
        // ends.
        using var empty = await AirportManagementHost.StartAsync();
        var library = empty.ServiceProvider.GetRequiredService<IAirbusAirportLibraryAppService>();

        Assert.True(await library.ImportMsAccessFileAsync(File(tables)));
        var first = await SnapshotAsync(empty.ServiceProvider);
        // Importing the same file again must leave the store exactly as the first import left it,
        // which the second assertion below checks.
        await library.ImportMsAccessFileAsync(File(tables));

        // Obstacle lines are kept out of the comparison with the source store, which holds one
        // obstacle linked to two directions; the imported store has one per exported row, and the
        // last assertion counts two.
        Assert.Equal((await SnapshotAsync(Application.ServiceProvider)).Where(x => !x.StartsWith("obstacle")), first.Where(x => !x.StartsWith("obstacle")));
        Assert.Equal(first, await SnapshotAsync(empty.ServiceProvider));
        Assert.Equal(2, first.Count(x => x.StartsWith("obstacle")));
    }

    [Fact]
    public async Task Import_matches_by_icao_and_code_derives_the_runway_and_direction_values_and_removes_what_the_file_lacks()
    {
        await SeedAsync();
        // Kept to show that the import matches LFPG by its ICAO identifier and updates that
        // airport in place, keeping its id.
        var lfpg = (await Get<IReadonlyAirportInformationAppService>().GetAirportAsync("LFPG")).Id;
        var tables = await ExportAsync();
        // Rows are found by code: airport 2 and runway 2 belong to LFPG, and directions 3 and 4
        // are 09L and 27R.
        Row(tables["PepAirport"], 2)["Name"] = "Roissy";
        Row(tables["PepRunway"], 2)["MagneticHeading"] = 95;
        Row(tables["PepQfu"], 3)["ToraInMeters"] = 4300;
        Row(tables["PepQfu"], 3)["GaGradient"] = 3.5;
        // 09L becomes an engine-out departure with its own minimum acceleration height and threshold.
        (Row(tables["PepQfu"], 3)["Ident"], Row(tables["PepQfu"], 3)["MinEoAccHeightInMeters"]) = ("A-EOSID", 800);
        (Row(tables["PepQfu"], 3)["ThresholdLatitude"], Row(tables["PepQfu"], 3)["ThresholdLongitude"]) = (49003600, 2330000);
        // Both LFPG directions change pavement together; changing only one of them is the
        // mixed-pavement failure tested below.
        foreach (var code in new[] { 3, 4 })
        {
            Row(tables["PepQfu"], code)["RunwayPavement"] = "Grass";
        }

        // The Beijing runway, its directions and their obstacles leave the file; a new obstacle joins 09L.
        tables["PepRunway"].RemoveAll(x => (int)x!["RunwayCode"]! == 1);
        // Directions 1 and 2 are ZBAA's 01 and 19, so removing them, the runway and its links
        // takes all of ZBAA's runway data out of the file.
        tables["PepRunwayToQfus"].RemoveAll(x => (int)x!["RunwayCode"]! == 1);
        tables["PepQfu"].RemoveAll(x => (int)x!["QfuCode"]! < 3);
        var obstacle = Row(tables["PepObstacles"], 1).DeepClone();
        // Replacing the whole table drops both ZBAA obstacle rows; the clone keeps the lateral
        // distance 868.24 of the first row.
        tables["PepObstacles"] = [obstacle];
        (obstacle["ObstacleCode"], obstacle["QfuCode"], obstacle["ElevationInMetersOfBoT"], obstacle["DistanceInMetersToBoT"]) = (9, 3, 500, 5000);

        Assert.True(await Library.ImportMsAccessFileAsync(File(tables)));

        var snapshot = await SnapshotAsync(Application.ServiceProvider);
        var qfu3 = (await Get<IQfusAppService>().GetListAsync(new GetQfusInput { MaxResultCount = 100 })).Items.Single(x => x.Qfu.QfuCode == 3).Qfu;
        // The runway length becomes 4300, the new largest TORA. 09L takes the runway heading 95
        // and 27R its reverse, 275. 27R's shift of 400 matches the runway length less its TORA of
        // 3900, as 300 matched 4200 less 3900 before. The obstacle's distance to the end of
        // takeoff is 5000 less 4300, which is 700, and its height is 500 less the runway end
        // elevation in feet.
        Assert.Equal(
        [
            $"LFPG 2 Roissy | 2 09L/27R 4300 45 95 Grass | 3 09L 95 {QfuType.EOSID} 4300 ",
            "LFPG 2 Roissy | 2 09L/27R 4300 45 95 Grass | 4 27R 275 Redeclared 3900 400",
            $"obstacle 9 3 700.00 {500 - qfu3.RunwayEndElevationInFeet:F2} 868.24"
        ], snapshot);
        Assert.Equal(lfpg, qfu3.AirportId);
        // The threshold values 49003600 and 2330000 read back as 49.01 and 2.55, that is 49°00'36"
        // and 2°33'00".
        Assert.Equal(("A-EOSID", 49.01, 2.55), (qfu3.Ident, Math.Round(qfu3.ThresholdLatitude!.Value, 6), Math.Round(qfu3.ThresholdLongitude!.Value, 6)));
        // Only the LFPG runway remains, because the file no longer holds the ZBAA runway.
        Assert.Equal(1, (await Get<IRunwaysAppService>().GetListAsync(new GetRunwaysInput())).TotalCount);
        var airbus = await Get<IReadonlyAirportInformationAppService>().GetAirbusQfusAsync(qfu3.RunwayId);
        // Airbus data is kept per direction: 09L gets the edited GA gradient and minimum
        // engine-out acceleration height, and 27R still has none.
        Assert.Equal([(3.5, 800), (null, null)], airbus.OrderBy(x => x.RunwayIdentifier).Select(x => (x.GaGradientInPercent, x.MinEoAccHeightInFeet)));
    }

    /// <summary>
    /// Each case breaks the file in one way, and the expected text is searched in the business code
    /// or the message, whichever the failure carries.
    /// </summary>
    [Theory]
    [InlineData("airport code", "AirportManagement:010007")]
    [InlineData("mixed pavements", "AirportManagement:010006")]
    [InlineData("missing table", "The table PepRunwayMsAccessDto is missing")]
    [InlineData("malformed column", "does not fit column ToraInMeters (Nullable`1): ToraInMeters")]
    public async Task Import_refuses_a_changed_airport_code_mixed_pavements_and_template_errors(string fault, string expected)
    {
        await SeedAsync();
        var tables = await ExportAsync();
        var before = await SnapshotAsync(Application.ServiceProvider);
        var airport = Row(tables["PepAirport"], 2);
        switch (fault)
        {
            // LFPG keeps its ICAO identifier but gets airport code 7, which the import refuses.
            case "airport code":
                (airport["AirportCode"], airport["Name"]) = (7, "Roissy");
                break;
            // 09L turns to grass while 27R stays asphalt, so the runway's directions no longer
            // share one pavement.
            case "mixed pavements":
                (airport["Name"], Row(tables["PepQfu"], 3)["RunwayPavement"]) = ("Partial", "Grass");
                break;
            // Without PepRunway, the importer reports the table as missing under its DTO type
            // name.
            case "missing table":
                tables.Remove("PepRunway");
                break;
            // A string in an int? column fails to deserialize; Type.Name of int? is Nullable`1,
            // and that name appears in the message.
            default:
                Row(tables["PepQfu"], 3)["ToraInMeters"] = "long";
                break;
        }

        var exception = await Assert.ThrowsAnyAsync<Exception>(() => Library.ImportMsAccessFileAsync(File(tables)));

        Assert.Contains(expected, $"{(exception as BusinessException)?.Code} {exception.Message}");
        // A refused import must leave the store unchanged.
        Assert.Equal(before, await SnapshotAsync(Application.ServiceProvider));
    }

    private async Task SeedAsync()
    {
        // The abbreviation TWR is what the export writes as the obstacle nature designation.
        var tower = await Get<IObstacleTypesAppService>().CreateAsync(new ObstacleTypeCreateDto { Name = "Tower", Abbreviation = "TWR" });
        var airports = Get<IAirportsAppService>();
        var zbaa = Airport("ZBAA", 40.08, 116.58, "086", "0861", "01/19", 10, RunwayPavement.Concrete, Qfu("01", 10, 3800, true), Qfu("19", 190, 3800, false));
        // The first save returns the stored airport and runways, and the obstacle needs their
        // direction ids.
        var saved = await airports.SaveWithHierarchicalDataAsync(zbaa);
        await airports.SaveWithHierarchicalDataAsync(Airport("LFPG", 49.01, 2.55, "033", "0331", "09L/27R", 90, RunwayPavement.Asphalt,
            Qfu("09L", 90, 4200, true), Qfu("27R", 270, 3900, false, "B", 300)));
        // With Id and the saved runways set, the third save applies to the stored ZBAA and adds
        // its obstacle.
        zbaa.Id = saved.Airport.Id;
        zbaa.Runways = saved.Runways;
        // The export's along and across distances come from the 10° between the obstacle's true
        // bearing 13 (magnetic 20 plus variation -7) and runway 01's true bearing 3: 5000 × cos
        // 10° = 4924.04 and 5000 × sin 10° = 868.24. Direction 19 points the other way, so both
        // values change sign.
        zbaa.AerodromeObstacles =
        [
            new() { ObstacleTypeId = tower.Id, SerialNumber = 1, MagneticBearing = 20, DistanceInMeters = 5000, ElevationInFeet = 300,
                LinkedQfuIds = saved.Runways[0].QfuNavigations.Select(x => x.Qfu.Id!.Value).ToList() }
        ];
        await airports.SaveWithHierarchicalDataAsync(zbaa);
    }

    // Country and city ids of the stand-in data end in their calling code.
    private static AirportRunwaysSaveDto Airport(string icao, double latitude, double longitude, string country, string city,
        string identification, short bearing, RunwayPavement pavement, params ManufacturerQfuNavigationPropertiesDto[] qfus) => new()
    {
        Name = icao, IcaoIdentifier = icao, ElevationInFeet = 100, Latitude = latitude, Longitude = longitude, MagneticVariation = -7,
        CountryId = Guid.Parse("10000000-0000-0000-0000-000000000" + country), CityId = Guid.Parse("30000000-0000-0000-0000-00000000" + city),
        Runways =
        [
            new() { RunwayIdentification = identification, WidthInMeters = 45, LengthInMeters = qfus.Max(x => x.Qfu.ToraInMeters), MagneticBearing = bearing,
                RunwayPavement = pavement, QfuNavigations = qfus.ToList() }
        ]
    };

    /// <summary>
    /// An ident makes the direction redeclared, and without one it is normal. All four declared
    /// distances equal the TORA, and only directions flagged as Airbus get Airbus data, with GA
    /// gradient 2.5 and thrust reduction height 1500.
    /// </summary>
    private static ManufacturerQfuNavigationPropertiesDto Qfu(string identifier, short bearing, int tora, bool airbus, string? ident = null, int? shift = null) => new()
    {
        Qfu = new()
        {
            RunwayIdentifier = identifier, MagneticBearing = bearing, Ident = ident, QfuType = ident == null ? QfuType.Normal : QfuType.Redeclared,
            ToraInMeters = tora, AsdaInMeters = tora, TodaInMeters = tora, LdaInMeters = tora, TakeoffShiftInMeters = shift,
            ThresholdElevationInFeet = 100, RunwayEndElevationInFeet = 110, SlopeInPercent = 0.1
        },
        AirbusQfu = airbus ? new() { GaGradientInPercent = 2.5, ThrustReductionHeightInFeet = 1500 } : null
    };

    // One line per direction with its airport and runway, then one per obstacle.
    private static async Task<List<string>> SnapshotAsync(IServiceProvider services)
    {
        // 100 covers all the rows seeded here in a single page.
        var qfus = await services.GetRequiredService<IQfusAppService>().GetListAsync(new GetQfusInput { MaxResultCount = 100 });
        var obstacles = await services.GetRequiredService<IObstaclesAppService>().GetListAsync(new GetObstaclesInput { MaxResultCount = 100 });
        // The lines are sorted, so comparisons do not depend on the order in which the services
        // return rows.
        return qfus.Items.Select(x => $"{x.Airport!.IcaoIdentifier} {x.Airport.AirportCode} {x.Airport.Name} | {x.Runway!.RunwayCode} {x.Runway.RunwayIdentification} " +
                                      $"{x.Runway.LengthInMeters} {x.Runway.WidthInMeters} {x.Runway.MagneticBearing} {x.Runway.RunwayPavement} | " +
                                      $"{x.Qfu.QfuCode} {x.Qfu.RunwayIdentifier} {x.Qfu.MagneticBearing} {x.Qfu.QfuType} {x.Qfu.ToraInMeters} {x.Qfu.TakeoffShiftInMeters}")
            .Concat(obstacles.Items.Select(x => x.Obstacle).Select(x =>
                $"obstacle {x.ObstacleCode} {x.QfuCode} {x.DistanceInMetersToEoT:F2} {x.HeightInFeetToEoT:F2} {x.LatDistanceInMeters:F2}"))
            .Order().ToList();
    }

    private async Task<Dictionary<string, JsonArray>> ExportAsync() =>
        await ReadAsync(await Library.ExportMsAccessFileAsync((await Library.GetExportDownloadTokenAsync()).Token));

    private static async Task<Dictionary<string, JsonArray>> ReadAsync(IRemoteStreamContent file)
    {
        using var zip = new ZipArchive(file.GetStream(), ZipArchiveMode.Read);
        var tables = new Dictionary<string, JsonArray>();
        foreach (var entry in zip.Entries)
        {
            await using var stream = entry.Open();
            // Removing the suffix turns the entry PepStateMsAccessDto.json into the key PepState.
            tables[entry.Name.Replace("MsAccessDto.json", "")] = (JsonArray)(await JsonNode.ParseAsync(stream))!;
        }

        return tables;
    }

    private static PepAirportLibraryStreamInput File(Dictionary<string, JsonArray> tables)
    {
        var stream = new MemoryStream();
        // leaveOpen keeps the memory stream usable after the archive is disposed, since disposing
        // is what completes the archive.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            foreach (var (name, rows) in tables)
            {
                // The suffix that ReadAsync removed is added back, so the importer finds each
                // table under its DTO type name.
                using var writer = new StreamWriter(zip.CreateEntry(name + "MsAccessDto.json").Open());
                writer.Write(rows.ToJsonString());
            }
        }

        // Rewinds the stream so the importer reads from the start.
        stream.Position = 0;
        return new PepAirportLibraryStreamInput { File = new RemoteStreamContent(stream, "AirbusAptMgr.mdb") };
    }

    // Rows are found by their first column, their code.
    private static JsonNode Row(JsonArray rows, int code) => rows.Single(x => (int)x!.AsObject().First().Value! == code)!;

    /// <summary>
    /// A column that is missing from a row or holds null prints as empty, which gives the double
    /// spaces in the expected lines; the lines are sorted so row order does not matter.
    /// </summary>
    private static IEnumerable<string> Lines(Dictionary<string, JsonArray> tables, string table, params string[] columns) =>
        tables[table].Select(x => string.Join(" ", columns.Select(c => x![c]?.ToString()))).Order();

    /// <summary>
    /// Settable clock for the cache that starts at the real current time, so a test can move it
    /// forward.
    /// </summary>
    private sealed class Clock : ISystemClock
    {
        public DateTimeOffset UtcNow { get; set; } = DateTimeOffset.UtcNow;
    }
}
