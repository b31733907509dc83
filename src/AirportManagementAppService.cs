/*
 * Base class for the module's application services; it sets the localization resource and the
 * object-mapper context they use.
 */
using IxbeRio.AirportManagement.Localization;
using Volo.Abp.Application.Services;

namespace IxbeRio.AirportManagement;

/* Inherit your application services from this class.
 */
public abstract class AirportManagementAppService : ApplicationService
{
    protected AirportManagementAppService()
    {
        LocalizationResource = typeof(AirportManagementResource);
        ObjectMapperContext = typeof(AirportManagementApplicationModule);
    }
}
