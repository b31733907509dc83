/*
 * Airbus-specific settings stored for one QFU, scoped to a tenant and fully audited with soft
 * delete. AirportId, RunwayId, QfuId and QfuCode locate the QFU and are set when the manager
 * creates the record. The remaining fields are the settings themselves, all overwritten together
 * on every update. The manager builds new records through the constructor that takes a generated
 * id.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.Airbus;

public class AirbusQfu : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid? AirportId { get; set; }

    public virtual Guid RunwayId { get; set; }

    public virtual Guid QfuId { get; set; }

    /// <summary>
    /// Copied from the Qfu when the record is created; UpdateAsync leaves it as it was.
    /// </summary>
    public virtual int QfuCode { get; set; }

    public virtual V2Type? V2MinType { get; set; }

    public virtual V2Type? V2MaxType { get; set; }

    public virtual bool EnableAecgComputation { get; set; }

    public virtual GoAroundMethod? GoAroundMethod { get; set; }

    public virtual bool GaSpeedOptimizationFlag { get; set; }

    public virtual double? V2MinValue { get; set; }

    public virtual double? V2MaxValue { get; set; }

    public virtual double? MinEoAccHeightInFeet { get; set; }

    public virtual double? TransitionAltitudeInFeet { get; set; }

    public virtual double? ThrustReductionHeightInFeet { get; set; }

    public virtual double? AccHeightInFeet { get; set; }

    public virtual double? InitialClimbSpeedInKt { get; set; }

    public virtual double? SpeedLimitAltitudeInFeet { get; set; }

    public virtual double? FinalClimbSpeedInKt { get; set; }

    public virtual double? IlsGlideSlopeInDegrees { get; set; }

    public virtual double? GaGradientInPercent { get; set; }

    public virtual double? DeltaHeightInFeet { get; set; }

    public virtual double? TargetAltitudeInFeet { get; set; }

    public virtual double? DecisionAltitudeInFeet { get; set; }

    public virtual double? MinGaAccHeightInFeet { get; set; }

    public virtual double? MaxGaKvSpeedRatio { get; set; }

    public virtual double? MaxGaDistanceInMeters { get; set; }

    public AirbusQfu()
    {
    }

    public AirbusQfu(Guid id)
        : base(id)
    {
    }
}
