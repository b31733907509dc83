/*
 * Offers paged and single reads, deletes and updates of flight information region records, plus a
 * country lookup that forwards to the administrative-division lookup service. Dependencies come
 * from LazyServiceProvider through properties rather than constructor parameters, so each one is
 * resolved only when first used. Reads and deletes call the repository directly, updates go
 * through the manager, and results are mapped to DTOs with ObjectMapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using IxbeRio.Ddd.Application.Contracts.Shared;

namespace IxbeRio.AirportManagement.Airspace
{
    [Authorize("AirportManagement.FlightInformationRegions")]
    public class FlightInformationRegionsAppService : ApplicationService, IFlightInformationRegionsAppService
    {
        /// <summary>
        /// Each of these properties resolves its service through LazyGetRequiredService when first
        /// read.
        /// </summary>
        protected IFlightInformationRegionRepository FlightInformationRegionRepository => LazyServiceProvider.LazyGetRequiredService<IFlightInformationRegionRepository>();
        protected FlightInformationRegionManager FlightInformationRegionManager => LazyServiceProvider.LazyGetRequiredService<FlightInformationRegionManager>();

        protected IxbeRio.AdministrativeDivision.Lookup.IAdministrativeDivisionLookupAppService AdministrativeDivisionLookupAppService => LazyServiceProvider.LazyGetRequiredService<IxbeRio.AdministrativeDivision.Lookup.IAdministrativeDivisionLookupAppService>();

        /// <summary>
        /// The count and the list receive the same filters, so TotalCount reports all matching
        /// regions rather than the size of the current page.
        /// </summary>
        public virtual async Task<PagedResultDto<FlightInformationRegionDto>> GetListAsync(GetFlightInformationRegionsInput input)
        {

            var totalCount = await FlightInformationRegionRepository.GetCountAsync(input.FilterText, input.IcaoIdentifier, input.Type, input.Name, input.CountryId);
            var items = await FlightInformationRegionRepository.GetListAsync(input.FilterText, input.IcaoIdentifier, input.Type, input.Name, input.CountryId, input.Sorting, input.MaxResultCount, input.SkipCount);

            return new PagedResultDto<FlightInformationRegionDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<FlightInformationRegion>, List<FlightInformationRegionDto>>(items)
            };
        }

        public virtual async Task<FlightInformationRegionDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<FlightInformationRegion, FlightInformationRegionDto>(await FlightInformationRegionRepository.GetAsync(id));
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetCountryLookupAsync(LookupRequestDto input)
        {
            // The result is returned unchanged, so the filtering and paging rules are those of the
            // called lookup service.
            return await AdministrativeDivisionLookupAppService.GetCountryLookupAsync(input);
        }

        /// <summary>
        /// Deleting requires this policy in addition to the class-level one.
        /// </summary>
        [Authorize("AirportManagement.FlightInformationRegions.Delete")]
        public virtual async Task DeleteAsync(Guid id)
        {
            await FlightInformationRegionRepository.DeleteAsync(id);
        }

        [Authorize("AirportManagement.FlightInformationRegions.Edit")]
        public virtual async Task<FlightInformationRegionDto> UpdateAsync(Guid id, FlightInformationRegionUpdateDto input)
        {
            // The client's ConcurrencyStamp is passed to the manager along with the edited fields.
            // The updated entity the manager returns is what gets mapped.
            FlightInformationRegion flightInformationRegion = await FlightInformationRegionManager.UpdateAsync(id, input.IcaoIdentifier, input.Type, input.Name, input.ConcurrencyStamp);

            return ObjectMapper.Map<FlightInformationRegion, FlightInformationRegionDto>(flightInformationRegion);
        }
    }
}
