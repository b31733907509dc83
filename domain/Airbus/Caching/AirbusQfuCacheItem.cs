/*
 * Serializable snapshot of one Airbus QFU setting, filled by PairAsync from the stored entity. It
 * keeps Id, QfuId and every setting value. It leaves out the entity's tenant, airport, runway and
 * QfuCode fields, so a reader locates the QFU through the paired QfuCacheItem.
 */
namespace IxbeRio.AirportManagement.Airbus.Caching;

[Serializable]
public class AirbusQfuCacheItem
{
    public Guid Id { get; set; }

    public Guid QfuId { get; set; }

    /// <summary>
    /// V2MinType decides how V2MinValue is read, and V2MaxType does the same for V2MaxValue.
    /// </summary>
    public V2Type? V2MinType { get; set; }

    public double? V2MinValue { get; set; }

    public V2Type? V2MaxType { get; set; }

    public double? V2MaxValue { get; set; }

    public double? MinEoAccHeightInFeet { get; set; }

    public double? TransitionAltitudeInFeet { get; set; }

    public bool EnableAecgComputation { get; set; }

    public double? ThrustReductionHeightInFeet { get; set; }

    public double? AccHeightInFeet { get; set; }

    public double? InitialClimbSpeedInKt { get; set; }

    public double? SpeedLimitAltitudeInFeet { get; set; }

    public double? FinalClimbSpeedInKt { get; set; }

    public double? IlsGlideSlopeInDegrees { get; set; }

    public GoAroundMethod? GoAroundMethod { get; set; }

    public double? GaGradientInPercent { get; set; }

    public double? DeltaHeightInFeet { get; set; }

    public double? TargetAltitudeInFeet { get; set; }

    public double? DecisionAltitudeInFeet { get; set; }

    public double? MinGaAccHeightInFeet { get; set; }

    public bool GaSpeedOptimizationFlag { get; set; }

    public double? MaxGaKvSpeedRatio { get; set; }

    public double? MaxGaDistanceInMeters { get; set; }
}
