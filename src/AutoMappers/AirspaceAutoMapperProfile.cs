/*
 * Maps flight information regions to lookup entries whose DisplayName is built by hand after the
 * default mapping.
 */
using System.Text;
using AutoMapper;
using IxbeRio.AirportManagement.Airspace;
using IxbeRio.Ddd.Application.Contracts.Shared;

namespace IxbeRio.AirportManagement.AutoMappers
{
    public class AirspaceAutoMapperProfile : Profile
    {
        public AirspaceAutoMapperProfile()
        {
            CreateMap<FlightInformationRegion, LookupDto<Guid?>>()
                .Ignore(x => x.DisplayName)
                .AfterMap((src, dest) =>
                {
                    // The label starts with the ICAO identifier and adds " | Name" only when Name
                    // has text, for example "ABCD | North".
                    var sb = new StringBuilder(src.IcaoIdentifier);

                    if (!src.Name.IsNullOrWhiteSpace())
                    {
                        sb.AppendFormat(" | {0}", src.Name);
                    }
                    dest.DisplayName = sb.ToString();
                });

        }
    }
}
