/*
 * Composes the host from the application module, the in-memory database module and Autofac as the
 * dependency injection container.
 */
using IxbeRio.AirportManagement.MemoryDb;
using Volo.Abp.Autofac;
using Volo.Abp.Modularity;

namespace IxbeRio.AirportManagement;

[DependsOn(
    typeof(AirportManagementApplicationModule),
    typeof(AirportManagementMemoryDbModule),
    typeof(AbpAutofacModule)
    )]
public class AirportManagementHostModule : AbpModule
{
}
