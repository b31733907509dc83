/*
 * Marker type that names the module's localization resource.
 */
using Volo.Abp.Localization;

namespace IxbeRio.AirportManagement.Localization;

[LocalizationResourceName("AirportManagement")]
public class AirportManagementResource
{
}
