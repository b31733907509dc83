/*
 * Wires the application layer into ABP. It declares the modules it builds on and registers object
 * comparison, the AutoMapper mapper with this assembly's profiles, collection mappers and embedded
 * files.
 */
using AutoMapper.EquivalencyExpression;
using Microsoft.Extensions.DependencyInjection;
using IxbeRio.AdministrativeDivision;
using IxbeRio.AircraftManagement;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;
using Magicodes.Next;
using IxbeRio.ObjectsComparer;
using Volo.Abp.VirtualFileSystem;
using Microsoft.Extensions.FileProviders;

namespace IxbeRio.AirportManagement;

[DependsOn(
    typeof(AirportManagementDomainModule),
    typeof(AirportManagementApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule),
    typeof(AdministrativeDivisionHttpApiClientModule),
    typeof(AircraftManagementHttpApiClientModule),
    typeof(ObjectsComparerModule),
    typeof(MagicodesNextApplicationModule)
    )]
public class AirportManagementApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddObjectsComparer<AirportManagementApplicationModule>();
        context.Services.AddAutoMapperObjectMapper<AirportManagementApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            // Scans this assembly for Profile classes. With validate set to true, ABP checks the
            // mapping configuration, so an unmapped destination member fails when the mapper is
            // built rather than at mapping time.
            options.AddMaps<AirportManagementApplicationModule>(validate:true);

            options.Configurators.Add(mapperContext =>
            {
                // Lets a source collection be mapped onto an existing destination collection by
                // matching items instead of replacing the whole collection.
                mapperContext.MapperConfiguration.AddCollectionMappers();
            });
        });
        Configure<AbpVirtualFileSystemOptions>(options =>
        {
            // Makes files embedded in this assembly readable through ABP's virtual file system.
            options.FileSets.AddEmbedded<AirportManagementApplicationModule>();
        });
    }
}
