/*
 * Drives the application services through AirportManagementHost.HandleAsync. That method takes one
 * text line naming an interface method, followed by a JSON array of its arguments. It answers with
 * one line: either the JSON result, or "error: " followed by the exception type and message. The
 * first test saves an airport over this channel and reads it back through the read-only service,
 * and the second checks the error line.
 */
using System.Text.Json;

namespace IxbeRio.AirportManagement;

public class HostTests : AirportManagementTestBase
{
    [Fact]
    public async Task Saved_airport_is_read_back_through_the_read_only_api()
    {
        // Saves one airport with one runway and its two directions; the returned JSON carries the
        // generated runway id that the direction query below needs.
        var saved = await HandleAsync("""IAirportsAppService.SaveWithHierarchicalDataAsync [{"name": "Beijing Capital", "icaoIdentifier": "ZBAA", "elevationInFeet": 116, "runways": [{"runwayIdentification": "01/19", "widthInMeters": 50, "lengthInMeters": 3800, "magneticBearing": 10, "runwayPavement": "Concrete", "qfuNavigations": [{"qfu": {"runwayIdentifier": "01", "magneticBearing": 10, "qfuType": "Normal", "toraInMeters": 3800}}, {"qfu": {"runwayIdentifier": "19", "magneticBearing": 190, "qfuType": "Normal", "toraInMeters": 3800}}]}]}]""");
        var runwayId = saved.GetProperty("runways")[0].GetProperty("id").GetString();

        var list = await HandleAsync("""IAirportsAppService.GetListAsync [{"maxResultCount": 5}]""");
        var airport = await HandleAsync("""IReadonlyAirportInformationAppService.GetAirportAsync ["ZBAA"]""");
        var runways = await HandleAsync("""IReadonlyAirportInformationAppService.GetRunwaysAsync ["ZBAA"]""");
        // The $$ prefix makes {{runwayId}} the interpolation hole, so single braces in the request
        // text stay literal.
        var qfus = await HandleAsync($$"""IReadonlyAirportInformationAppService.GetQfusAsync ["{{runwayId}}"]""");

        Assert.Equal(1, list.GetProperty("totalCount").GetInt32());
        Assert.Equal("Beijing Capital", airport.GetProperty("name").GetString());
        Assert.Equal("01/19", runways[0].GetProperty("runwayIdentification").GetString());
        Assert.Equal(["01", "19"], qfus.EnumerateArray().Select(x => x.GetProperty("runwayIdentifier").GetString()).Order());
    }

    [Fact]
    public async Task A_refused_call_prints_the_exception()
    {
        var line = await AirportManagementHost.HandleAsync(Application.ServiceProvider, """IReadonlyAirportInformationAppService.GetAirportAsync ["ZZZZ"]""");

        Assert.StartsWith("error: EntityNotFoundException:", line);
    }

    /// <summary>
    /// Fails the test on any error line before parsing, so a refused call shows up as an assertion
    /// failure rather than as a JSON parse error.
    /// </summary>
    private async Task<JsonElement> HandleAsync(string request)
    {
        var line = await AirportManagementHost.HandleAsync(Application.ServiceProvider, request);
        Assert.DoesNotContain("error:", line);
        return JsonDocument.Parse(line).RootElement;
    }
}
