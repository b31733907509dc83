/*
 * Declares the contracts module, which ABP starts only after the domain module it depends on.
 */
using Volo.Abp.Modularity;

namespace IxbeRio.AirportManagement;

[DependsOn(typeof(AirportManagementDomainModule))]
public class AirportManagementApplicationContractsModule : AbpModule
{
}
