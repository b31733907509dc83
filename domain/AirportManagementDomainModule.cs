/*
 * Hooks QfuFilterContextInterceptorRegistrar into service registration during pre-configuration,
 * so each service registered afterwards is checked for marked methods.
 */
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Intercept;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain;
using Volo.Abp.Modularity;

namespace IxbeRio.AirportManagement;

[DependsOn(typeof(AbpDddDomainModule))]
public class AirportManagementDomainModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.OnRegistered(QfuFilterContextInterceptorRegistrar.RegisterIfNeeded);
    }
}
