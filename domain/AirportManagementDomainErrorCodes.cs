/*
 * Error code constants for this module's domain rule failures.
 */
namespace IxbeRio.AirportManagement;

public static class AirportManagementDomainErrorCodes
{
    public const string MixedRunwayPavements = "AirportManagement:010006";
    public const string AirportCodeChanged = "AirportManagement:010007";
}
