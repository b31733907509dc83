/*
 * Pairs a cached QFU with its settings record. PairAsync builds one only when a record exists.
 */
using IxbeRio.AirportManagement.AirportInformation.Caching;

namespace IxbeRio.AirportManagement.Bombardier.Caching;

[Serializable]
public class BombardierQfuWithQfuCacheItem
{
    public QfuCacheItem Qfu { get; set; }

    public BombardierQfuCacheItem BombardierQfu { get; set; }
}
