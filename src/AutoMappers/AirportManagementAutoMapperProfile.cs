/*
 * Registers AutoMapper maps from airport, runway, QFU, obstacle and limit entities to their DTOs,
 * and to LookupDto entries whose DisplayName is a composed label. Most maps copy same-named
 * members by convention. Navigation collections and related entities are left out, and a few
 * members are built by hand in AfterMap.
 */
using AutoMapper;
using IxbeRio.AircraftManagement;
using IxbeRio.AdministrativeDivision.Globalization;
using IxbeRio.AdministrativeDivision.Lookup;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Dtos;
using IxbeRio.AirportManagement.Bombardier;
using IxbeRio.Ddd.Application.Contracts.Shared;

namespace IxbeRio.AirportManagement.AutoMappers
{
    public class AirportManagementAutoMapperProfile : Profile
    {
        public AirportManagementAutoMapperProfile()
        {
            CreateMap<Airport, AirportDto>();

            // These related entities and collections are left out of the automatic mapping, so the
            // DTO's versions keep their defaults unless something sets them later.
            CreateMap<AirportWithNavigationProperties, AirportWithNavigationPropertiesDto>()
                .Ignore(x => x.Runways)
                .Ignore(x => x.AerodromeObstacles)
                .Ignore(x => x.Country)
                .Ignore(x => x.Province)
                .Ignore(x => x.City)
                .Ignore(x => x.District)
                .Ignore(x => x.Timezone);

            CreateMap<Runway, RunwayQfusDto>()
                .Ignore(x => x.QfuNavigations);

            CreateMap<Qfu, QfuModelDto>();
            
            CreateMap<AirbusQfu, AirbusQfuModelDto>();

            CreateMap<BombardierQfu, BombardierQfuModelDto>();

            CreateMap<ManufacturerQfuNavigationProperties,
                ManufacturerQfuNavigationPropertiesDto>();

            CreateMap<AerodromeObstacle, AerodromeObstacleModelDto>()
                .Ignore(x => x.LinkedQfuIds);

            // The label joins serial number, bearing, distance and elevation: serial 3, bearing
            // 120, 450 m and 210 ft give "3. DEG 120 DIST 450m ELEV 210ft".
            CreateMap<AerodromeObstacle, LookupDto<Guid?>>()
                .ForMember(dest => dest.DisplayName, options => options.MapFrom(src =>
                    $"{src.SerialNumber}. DEG {src.MagneticBearing} DIST {src.DistanceInMeters}m ELEV {src.ElevationInFeet}ft" ));

            // Runway identifier and Ident are joined with no separator, so "09" and "L" give
            // "09L".
            CreateMap<Qfu, LookupDto<Guid>>()
                .ForMember(dest => dest.DisplayName, options => options.MapFrom(src =>
                    $"{src.RunwayIdentifier}{src.Ident}"));

            // Maps the fleet module's AircraftTypeDto onto this namespace's same-named DTO.
            CreateMap<IxbeRio.AircraftManagement.Fleet.AircraftTypeDto, AircraftTypeDto>();

            CreateMap<QfuAvailableLimitWithNavigationProperties, QfuAvailableLimitWithNavigationPropertiesDto>()
                .Ignore(x => x.AircraftTypes)
                .AfterMap((src, dest) =>
                {
                    // Each aircraft-type link becomes a DTO carrying only its AircraftTypeId as
                    // Id, and its other fields stay unset.
                    dest.AircraftTypes = src.QfuAvailableLimit.AircraftTypes.Select(x => new AircraftTypeDto()
                        { Id = x.AircraftTypeId }).ToList();
                });

            CreateMap<QfuEosidSettingWithNavigationProperties, QfuEosidSettingWithNavigationPropertiesDto>()
                .Ignore(x => x.AircraftTypes)
                .AfterMap((src, dest) =>
                {
                    // This is the same id-only rebuild as above, for the EOSID setting's aircraft
                    // types.
                    dest.AircraftTypes = src.QfuEosidSetting.AircraftTypes.Select(x => new AircraftTypeDto()
                        { Id = x.AircraftTypeId }).ToList();
                });
        }
    }
}
