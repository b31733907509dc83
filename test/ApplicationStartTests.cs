/*
 * Resolves the application module's object mapper and maps a bare Runway to RunwayQfusDto,
 * checking that the identification and length come through, which needs the module and its mapping
 * to start.
 */
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Dtos;
using Volo.Abp.ObjectMapping;

namespace IxbeRio.AirportManagement;

public class ApplicationStartTests : AirportManagementTestBase
{
    [Fact]
    public void Application_starts_with_its_profiles_validated_and_mapping()
    {
        var mapper = Get<IObjectMapper<AirportManagementApplicationModule>>();

        var dto = mapper.Map<Runway, RunwayQfusDto>(new Runway { RunwayIdentification = "09/27", LengthInMeters = 3000 });

        Assert.Equal("09/27", dto.RunwayIdentification);
        Assert.Equal(3000, dto.LengthInMeters);
    }
}
