/*
 * Reacts to a change in the set of supported countries by seeding flight information regions from
 * spreadsheets packed in a 7z archive held in the virtual file system. For each .xlsx entry it
 * imports the rows and drops any whose ICAO identifier is already stored or whose country field
 * names no supported country. It inserts the rest with fresh ids, each linked to the supported
 * countries it names.
 */
using Magicodes.Next.Core.Models;
using Magicodes.Next.Excel;
using Microsoft.Extensions.FileProviders;
using SharpCompress.Archives.SevenZip;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Uni.Tools;
using IxbeRio.AdministrativeDivision.Events;
using IxbeRio.AirportManagement.Airspace;
using IxbeRio.AirportManagement.Airspace.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Guids;
using Volo.Abp.VirtualFileSystem;
using static IxbeRio.AirportManagement.AirportManagementDomainErrorCodes;

namespace IxbeRio.AirportManagement.EventHandlers
{
    public class SupportedCountriesUpdatedForFirEventHandler
        : IDistributedEventHandler<SupportedCountriesUpdatedEvent>,
        ITransientDependency
    {
        private readonly IGuidGenerator _guidGenerator;
        private readonly IExcelImporter _excelImporter;
        private readonly IVirtualFileProvider _virtualFileProvider;
        private readonly IFlightInformationRegionRepository _flightInformationRegionRepository;

        public SupportedCountriesUpdatedForFirEventHandler(
            IGuidGenerator guidGenerator,
            IExcelImporter excelImporter,
            IVirtualFileProvider virtualFileProvider,
            IFlightInformationRegionRepository flightInformationRegionRepository)
        {
            _guidGenerator = guidGenerator;
            _excelImporter = excelImporter;
            _virtualFileProvider = virtualFileProvider;
            _flightInformationRegionRepository = flightInformationRegionRepository;
        }

        public async Task HandleEventAsync(SupportedCountriesUpdatedEvent eventData)
        {
            // Keyed by country name because the spreadsheet's country column holds names;
            // ToDictionary throws if the event carries two countries with the same name.
            Dictionary<string, Guid> countryMap = eventData.Countries.ToDictionary(x => x.Name, x => x.Id);

            // 从压缩包中获取对应的 Excel 文件
            byte[] zipContent = await _virtualFileProvider.
                GetFileInfo(FirFilterListDataVFSItems.ZipFile).
                ReadBytesAsync().
                ConfigureAwait(false);

            using Stream zipStream = StreamExtensions.FromCapacity(zipContent);
            using SevenZipArchive zipArchive = SevenZipArchive.Open(zipStream);

            // Only file entries whose key ends in ".xlsx" are imported; EndsWith here is
            // case-sensitive, so an entry ending in ".XLSX" is skipped.
            foreach (SevenZipArchiveEntry entry in zipArchive.Entries.Where(x => !x.IsDirectory && x.Key.EndsWith(".xlsx")))
            {
                // 导入当前 Excel 文件中的数据
                using Stream stream = entry.OpenEntryStream();
                using MemoryStream memoryStream = StreamExtensions.FromCapacity(stream);
                // Rows are parsed from an in-memory copy of the entry, which, unlike the archive
                // entry stream, is seekable.
                ImportResult<FlightInformationRegionExcelDto> importResult = await _excelImporter.
                    Import<FlightInformationRegionExcelDto>(memoryStream).
                    ConfigureAwait(false);

                // 获取所有已存在的管制情报区并形成字典
                var firMap = (await _flightInformationRegionRepository.
                    GetListAsync().
                    ConfigureAwait(false)).ToDictionary(x => x.IcaoIdentifier);

                // 用导入的数据创建管制情报区并添加到仓储
                var firs = importResult.Data.
                    // 过滤掉已经存在的管制情报区
                    Where(x => !firMap.ContainsKey(x.IcaoIdentifier)).
                    // 过滤掉不支持的国家或地区
                    Where(x => x.CountryOrTerritory.Split("/", StringSplitOptions.RemoveEmptyEntries).
                    Select(e => e.Trim()).
                    Any(e => countryMap.ContainsKey(e))).
                    Select(x => new FlightInformationRegion(_guidGenerator.Create(), x.IcaoIdentifier, x.Name, x.Frequency,
                        x.CountryOrTerritory.Split("/").Select(e => e.Trim()).Where(countryMap.ContainsKey).Select(e => countryMap[e]))).
                    ToList();

                // Existing regions are re-read on each pass, so regions inserted from an earlier
                // workbook are skipped in later ones. A row is kept when any trimmed part of its
                // slash-separated country field is a supported name. For example, "A / B" with
                // only B supported gives a region linked to B's id alone. Each stored region gets
                // a new id from the GUID generator.
                await _flightInformationRegionRepository.
                    InsertManyAsync(firs).
                    ConfigureAwait(false);
            }
        }
    }
}
