/*
 * Declares the module that backs the domain module with ABP's in-memory database module.
 */
using Volo.Abp.MemoryDb;
using Volo.Abp.Modularity;

namespace IxbeRio.AirportManagement.MemoryDb;

[DependsOn(
    typeof(AirportManagementDomainModule),
    typeof(AbpMemoryDbModule)
    )]
public class AirportManagementMemoryDbModule : AbpModule
{
}
