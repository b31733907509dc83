/*
 * Checks how flight information regions are seeded and then maintained. Publishing a
 * SupportedCountriesUpdatedEvent adds the regions bundled for each named country. A region shared
 * by two countries is added when either is published, and a later event adds only regions not yet
 * stored, leaving edited ones alone. The other tests cover reading, updating under concurrency
 * stamps, deleting, the country lookup, and list filters, sorting and paging.
 */
using IxbeRio.AdministrativeDivision.Events;
using IxbeRio.AirportManagement.Airspace;
using IxbeRio.Ddd.Application.Contracts.Shared;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EventBus.Distributed;

namespace IxbeRio.AirportManagement;

public class FlightInformationRegionsTests : AirportManagementTestBase
{
    /// <summary>
    /// These China and France ids are the same as in AirportsTests.
    /// </summary>
    private static readonly Guid China = Guid.Parse("10000000-0000-0000-0000-000000000086");
    private static readonly Guid France = Guid.Parse("10000000-0000-0000-0000-000000000033");
    private static readonly Guid UnitedKingdom = Guid.Parse("10000000-0000-0000-0000-000000000044");
    private static readonly Guid Ireland = Guid.Parse("10000000-0000-0000-0000-000000000353");

    [Fact]
    public async Task Supported_countries_event_adds_the_bundled_regions_of_those_countries()
    {
        await PublishAsync((China, "China"));

        var regions = await ListAsync(new GetFlightInformationRegionsInput());
        // Regions are listed in ICAO order, and the country filter returns the same three.
        Assert.Equal(["ZBPE", "ZGZU", "ZSHA"], regions.Select(x => x.IcaoIdentifier));
        Assert.Equal(["ZBPE", "ZGZU", "ZSHA"], (await ListAsync(new GetFlightInformationRegionsInput { CountryId = China })).Select(x => x.IcaoIdentifier));
        var beijing = regions[0];
        Assert.Equal(("Beijing FIR", "124.575"), (beijing.Name, beijing.Frequency));
    }

    [Theory]
    [InlineData("United Kingdom", "10000000-0000-0000-0000-000000000044", new[] { "EGGX", "EGPX", "EGTT" })]
    [InlineData("Ireland", "10000000-0000-0000-0000-000000000353", new[] { "EGGX", "EISN" })]
    public async Task A_region_of_two_countries_is_added_for_either(string name, string id, string[] expected)
    {
        // One country is published per case, yet EGGX appears for either, as it belongs to both.
        await PublishAsync((Guid.Parse(id), name));

        Assert.Equal(expected, (await ListAsync(new GetFlightInformationRegionsInput())).Select(x => x.IcaoIdentifier));
        Assert.Equal(expected, (await ListAsync(new GetFlightInformationRegionsInput { CountryId = Guid.Parse(id) })).Select(x => x.IcaoIdentifier));
    }

    [Fact]
    public async Task A_second_event_adds_only_the_new_country_regions_and_leaves_existing_ones()
    {
        var service = Get<IFlightInformationRegionsAppService>();
        await PublishAsync((Ireland, "Ireland"), (France, "France"));
        var shanwick = (await ListAsync(new GetFlightInformationRegionsInput { IcaoIdentifier = "EGGX" })).Single();
        // Renames EGGX so the next event can be checked against the edit; the update carries the
        // current stamp.
        var edited = await service.UpdateAsync(shanwick.Id, new FlightInformationRegionUpdateDto
        {
            IcaoIdentifier = "EGGX", Name = "Shanwick", ConcurrencyStamp = shanwick.ConcurrencyStamp
        });

        // France is published again and the United Kingdom for the first time.
        await PublishAsync((UnitedKingdom, "United Kingdom"), (France, "France"));

        // France's regions are not doubled, and EGGX is not added a second time.
        Assert.Equal(["EGGX", "EGPX", "EGTT", "EISN", "LFFF", "LFMM"], (await ListAsync(new GetFlightInformationRegionsInput())).Select(x => x.IcaoIdentifier));
        // EGGX, already stored for Ireland, does not gain the United Kingdom, so this country
        // filter leaves it out.
        Assert.Equal(["EGPX", "EGTT"], (await ListAsync(new GetFlightInformationRegionsInput { CountryId = UnitedKingdom })).Select(x => x.IcaoIdentifier));
        var stored = await service.GetAsync(shanwick.Id);
        // The name and stamp are unchanged, so the event did not write the existing region again.
        Assert.Equal(("Shanwick", edited.ConcurrencyStamp), (stored.Name, stored.ConcurrencyStamp));
    }

    [Fact]
    public async Task Regions_are_read_updated_refused_for_a_stale_stamp_deleted_and_countries_looked_up()
    {
        var service = Get<IFlightInformationRegionsAppService>();
        await PublishAsync((France, "France"), (Ireland, "Ireland"));
        var paris = (await ListAsync(new GetFlightInformationRegionsInput { IcaoIdentifier = "LFFF" })).Single();

        Assert.Equal("Paris FIR", (await service.GetAsync(paris.Id)).Name);
        var updated = await service.UpdateAsync(paris.Id, new FlightInformationRegionUpdateDto
        {
            IcaoIdentifier = "LFFF", Type = FlightInformationRegionType.Uir, Name = "Paris UIR", ConcurrencyStamp = paris.ConcurrencyStamp
        });
        // The frequency is not sent in the update yet keeps its value.
        Assert.Equal((FlightInformationRegionType.Uir, "Paris UIR", "128.100"), (updated.Type, updated.Name, updated.Frequency));
        // Reusing the stamp from before the first update is refused with a concurrency exception.
        await Assert.ThrowsAsync<AbpDbConcurrencyException>(() => service.UpdateAsync(paris.Id, new FlightInformationRegionUpdateDto
        {
            IcaoIdentifier = "LFXX", Name = "Stale", ConcurrencyStamp = paris.ConcurrencyStamp
        }));
        var stored = await service.GetAsync(paris.Id);
        // The refused update changed nothing.
        Assert.Equal(("LFFF", "Paris UIR", updated.ConcurrencyStamp), (stored.IcaoIdentifier, stored.Name, stored.ConcurrencyStamp));

        await service.DeleteAsync(paris.Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => service.GetAsync(paris.Id));
        Assert.Equal(["EGGX", "EISN", "LFMM"], (await ListAsync(new GetFlightInformationRegionsInput())).Select(x => x.IcaoIdentifier));

        var countries = await service.GetCountryLookupAsync(new LookupRequestDto { Filter = "an", MaxResultCount = 2 });
        Assert.Equal(3, countries.TotalCount);
        // Three countries contain "an", and the first two by name are returned.
        Assert.Equal(["France", "Germany"], countries.Items.Select(x => x.DisplayName));
    }

    [Fact]
    public async Task List_filters_by_text_identifier_type_name_and_country()
    {
        var service = Get<IFlightInformationRegionsAppService>();
        await PublishAsync((France, "France"), (Ireland, "Ireland"));
        var paris = (await ListAsync(new GetFlightInformationRegionsInput { IcaoIdentifier = "LFFF" })).Single();
        // Only the type changes here; the name stays Paris FIR.
        await service.UpdateAsync(paris.Id, new FlightInformationRegionUpdateDto { IcaoIdentifier = "LFFF", Type = FlightInformationRegionType.Uir, Name = "Paris FIR", ConcurrencyStamp = paris.ConcurrencyStamp });

        // The text filter ignores case and here matches two regions.
        Assert.Equal(["EGGX", "EISN"], (await ListAsync(new GetFlightInformationRegionsInput { FilterText = "SHAN" })).Select(x => x.IcaoIdentifier));
        Assert.Equal(["LFMM"], (await ListAsync(new GetFlightInformationRegionsInput { FilterText = "128.4" })).Select(x => x.IcaoIdentifier));
        Assert.Equal(["LFFF"], (await ListAsync(new GetFlightInformationRegionsInput { Type = FlightInformationRegionType.Uir })).Select(x => x.IcaoIdentifier));
        Assert.Equal(["LFMM"], (await ListAsync(new GetFlightInformationRegionsInput { Name = "Marseille FIR" })).Select(x => x.IcaoIdentifier));
        Assert.Equal(["LFFF", "LFMM"], (await ListAsync(new GetFlightInformationRegionsInput { CountryId = France })).Select(x => x.IcaoIdentifier));

        var page = await service.GetListAsync(new GetFlightInformationRegionsInput { Sorting = "Name desc", MaxResultCount = 1, SkipCount = 1 });
        // Of four regions sorted by name descending, skipping one leaves EISN; the total still
        // counts all four.
        Assert.Equal((4L, "EISN"), (page.TotalCount, page.Items.Single().IcaoIdentifier));
    }

    /// <summary>
    /// Wraps the tuples into one event; the assertions after each call rely on the regions being
    /// stored once the publish returns.
    /// </summary>
    private Task PublishAsync(params (Guid Id, string Name)[] countries) => Get<IDistributedEventBus>().PublishAsync(new SupportedCountriesUpdatedEvent
    {
        Countries = countries.Select(x => new SupportedCountryEto { Id = x.Id, Name = x.Name }).ToList()
    });

    /// <summary>
    /// Returns only the page's items and drops the total.
    /// </summary>
    private async Task<IReadOnlyList<FlightInformationRegionDto>> ListAsync(GetFlightInformationRegionsInput input) =>
        (await Get<IFlightInformationRegionsAppService>().GetListAsync(input)).Items;
}
