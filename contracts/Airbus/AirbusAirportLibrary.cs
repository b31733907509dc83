/*
 * Declares the remote service that moves airport data in and out of an MS Access file. Import
 * takes an uploaded stream and returns a bool. Export takes a string token, and two separate calls
 * hand out download tokens.
 */
using Magicodes.Next.Application.Shared;
using Volo.Abp.Content;

namespace IxbeRio.AirportManagement.Airbus;

public class PepAirportLibraryStreamInput
{
    public IRemoteStreamContent File { get; set; }
}

public interface IAirbusAirportLibraryAppService : IApplicationService
{
    Task<bool> ImportMsAccessFileAsync(PepAirportLibraryStreamInput input);
    Task<IRemoteStreamContent> ExportMsAccessFileAsync(string token);
    Task<DownloadTokenResultDto> GetExportDownloadTokenAsync();
    Task<DownloadTokenResultDto> GetImportDownloadTokenAsync();
}
