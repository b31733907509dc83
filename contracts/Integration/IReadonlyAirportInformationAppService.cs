/*
 * Read-only entry points for integrations: an airport by ICAO identifier, its runways by ICAO
 * identifier or by airport id, the QFUs of a runway in generic, Airbus and Bombardier forms, and
 * the obstacles of a QFU. Every method takes an optional retrieveTime. The "available" variants
 * take it inside GetAvailableQfusInput together with the aircraft type.
 */
using IxbeRio.AirportManagement.Integration.Dtos;

namespace IxbeRio.AirportManagement.Integration;

public interface IReadonlyAirportInformationAppService : IApplicationService
{
    Task<AirportDataDto> GetAirportAsync(string airportIcaoIdentifier, DateTime? retrieveTime = null);
    Task<RunwayDataDto[]> GetRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime = null);
    Task<RunwayDataDto[]> GetRunwaysAsync(Guid airportId, DateTime? retrieveTime = null);
    Task<QfuDataDto[]> GetQfusAsync(Guid runwayId, DateTime? retrieveTime = null);
    Task<QfuDataDto[]> GetAvailableQfusAsync(Guid runwayId, GetAvailableQfusInput input);
    Task<AirbusQfuDataDto[]> GetAirbusQfusAsync(Guid runwayId, DateTime? retrieveTime = null);
    Task<AirbusQfuDataDto[]> GetAvailableAirbusQfusAsync(Guid runwayId, GetAvailableQfusInput input);
    Task<BombardierQfuDataDto[]> GetBombardierQfusAsync(Guid runwayId, DateTime? retrieveTime = null);
    Task<BombardierQfuDataDto[]> GetAvailableBombardierQfusAsync(Guid runwayId, GetAvailableQfusInput input);
    Task<ObstacleDataDto[]> GetObstaclesAsync(Guid qfuId, DateTime? retrieveTime = null);
}
