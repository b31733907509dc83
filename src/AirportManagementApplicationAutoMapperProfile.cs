/*
 * Registers the AutoMapper maps that turn this module's airport, runway, QFU, obstacle, airspace
 * and operating-norm entities into DTOs. The plain CreateMap pairs copy members that share a name.
 * Each map to LookupDto names the source property that fills DisplayName, which gives an id and
 * label pair. The module's assembly scan picks up this profile and validates its maps.
 */
using IxbeRio.AirportManagement.Airspace;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.Ddd.Application.Contracts.Shared;
using AutoMapper;
using System.Text.Json;
using IxbeRio.AirportManagement.OperatingNorms;
using System;

namespace IxbeRio.AirportManagement;

public class AirportManagementApplicationAutoMapperProfile : Profile
{
    public AirportManagementApplicationAutoMapperProfile()
    {
            //Airport
            CreateMap<Runway, RunwayDto>();
            // Nested entity members of the WithNavigationProperties types are mapped through the
            // matching entity-to-DTO maps declared here.
            CreateMap<RunwayWithNavigationProperties, RunwayWithNavigationPropertiesDto>();
            // Airports are labelled by their ICAO identifier, and the id member is matched by
            // name.
            CreateMap<Airport, LookupDto<Guid>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.IcaoIdentifier));
            CreateMap<Qfu, QfuDto>();
            CreateMap<QfuWithNavigationProperties, QfuWithNavigationPropertiesDto>();
            // Runway labels come from RunwayIdentification.
            CreateMap<Runway, LookupDto<Guid>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.RunwayIdentification));
            CreateMap<Airport, LookupDto<Guid?>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.IcaoIdentifier));
            CreateMap<ObstacleType, ObstacleTypeDto>();
            CreateMap<AerodromeObstacle, AerodromeObstacleDto>();
            CreateMap<AerodromeObstacleWithNavigationProperties, AerodromeObstacleWithNavigationPropertiesDto>();
            // Obstacle types are labelled by their abbreviation and use a nullable id type.
            CreateMap<ObstacleType, LookupDto<Guid?>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.Abbreviation));
            CreateMap<Obstacle, ObstacleDto>();
            CreateMap<ObstacleWithNavigationProperties, ObstacleWithNavigationPropertiesDto>();
            // Qfu labels here come from Ident.
            CreateMap<Qfu, LookupDto<Guid>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.Ident));
            CreateMap<Runway, LookupDto<Guid?>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.RunwayIdentification));
            CreateMap<QfuAvailableLimit, QfuAvailableLimitDto>();
            CreateMap<Airport, LookupDto<Guid?>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.IcaoIdentifier));
            CreateMap<Airport, LookupDto<Guid?>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.IcaoIdentifier));
            CreateMap<Qfu, LookupDto<Guid>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.RunwayIdentifier));
            //Airspace
            CreateMap<FlightInformationRegion, FlightInformationRegionDto>();
            //Operating Norms
            CreateMap<AuthorizedAirport, AuthorizedAirportDto>();
            CreateMap<Airport, LookupDto<Guid?>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.IcaoIdentifier));
            CreateMap<Runway, LookupDto<Guid?>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.RunwayIdentification));
            CreateMap<Qfu, LookupDto<Guid>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.RunwayIdentifier));
            // This map and the other plain maps rely only on matching member names, so renaming a
            // property on either side changes what is copied or can trip validation.
            CreateMap<QfuEosidSetting, QfuEosidSettingDto>();
            CreateMap<Airport, LookupDto<Guid?>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.IcaoIdentifier));
            CreateMap<Qfu, LookupDto<Guid>>().ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.RunwayIdentifier));

    }
}
