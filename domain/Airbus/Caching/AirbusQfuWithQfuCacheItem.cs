/*
 * Pairs one QFU with its Airbus setting; PairAsync never builds one without a setting.
 */
using IxbeRio.AirportManagement.AirportInformation.Caching;

namespace IxbeRio.AirportManagement.Airbus.Caching;

[Serializable]
public class AirbusQfuWithQfuCacheItem
{
    public QfuCacheItem Qfu { get; set; }

    public AirbusQfuCacheItem AirbusQfu { get; set; }
}
