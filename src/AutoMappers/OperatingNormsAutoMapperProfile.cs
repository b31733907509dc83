/*
 * Sets up an AutoMapper profile mapping an authorized airport with navigation properties to its
 * DTO, filling the aircraft type list by hand after the default mapping.
 */
using System.Linq;
using Volo.Abp.AutoMapper;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.OperatingNorms;

namespace IxbeRio.AirportManagement.AutoMappers
{
    public class OperatingNormsAutoMapperProfile : AutoMapper.Profile
    {
        public OperatingNormsAutoMapperProfile()
        {
            CreateMap<AuthorizedAirportWithNavigationProperties, AuthorizedAirportWithNavigationPropertiesDto>()
                .Ignore(x => x.AircraftTypes)
                .AfterMap((src, dest) =>
                {
                    // Each aircraft type link becomes a DTO holding only its AircraftTypeId; other
                    // DTO fields stay at defaults.
                    dest.AircraftTypes = src.AuthorizedAirport.AircraftTypes.Select(x =>
                        new AircraftTypeDto {Id = x.AircraftTypeId}).ToList();
                });
        }
    }
}
