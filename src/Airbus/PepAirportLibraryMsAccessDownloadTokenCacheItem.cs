/*
 * Plain data holder pairing a token string with its DownloadTokenType; both properties are freely
 * settable.
 */
using Magicodes.Next.Application.Shared;

namespace IxbeRio.AirportManagement.Airbus
{
    public class PepAirportLibraryMsAccessDownloadTokenCacheItem : IHasToken, IHasDownloadTokenType
    {
        public string Token { get; set; }

        public DownloadTokenType TokenType { get; set; }
    }
}
