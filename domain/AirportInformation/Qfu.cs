/*
 * Tenant-scoped, fully audited entity for one Qfu of a runway: bearing, type, declared distances
 * in whole metres, elevations, slope, threshold position and surfaces. ObstacleManager reads its
 * threshold, bearing, Tora and runway-end elevation to place linked obstacles, and copies its
 * QfuCode, runway and airport ids onto each Obstacle.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class Qfu : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid RunwayId { get; set; }

    public virtual Guid? AirportId { get; set; }

    public virtual int RunwayCode { get; set; }

    public virtual int QfuCode { get; set; }

    public virtual string RunwayIdentifier { get; set; }

    public virtual short MagneticBearing { get; set; }

    public virtual string? Ident { get; set; }

    public virtual QfuType QfuType { get; set; }

    public virtual int ToraInMeters { get; set; }

    public virtual int AsdaInMeters { get; set; }

    public virtual int TodaInMeters { get; set; }

    public virtual int LdaInMeters { get; set; }

    public virtual double RunwayEndElevationInFeet { get; set; }

    public virtual double ThresholdElevationInFeet { get; set; }

    public virtual double SlopeInPercent { get; set; }

    /// <summary>
    /// LinkAsync offsets obstacles from the threshold only when both threshold coordinates and the
    /// airport's are set; otherwise it measures from the airport reference point.
    /// </summary>
    public virtual double? ThresholdLatitude { get; set; }

    public virtual double? ThresholdLongitude { get; set; }

    public virtual int? TakeoffShiftInMeters { get; set; }

    public virtual EntryAngle? EntryAngle { get; set; }

    public virtual RunwaySurface? TakeoffRunwaySurface { get; set; }

    public virtual RunwaySurface? StopwayRunwaySurface { get; set; }

    public virtual RunwaySurface? LandingRunwaySurface { get; set; }

    /// <summary>
    /// Falls back to CreationTime for a row that was never modified.
    /// </summary>
    public DateTime LastModificationDate => LastModificationTime ?? CreationTime;

    public Qfu()
    {
    }

    public Qfu(Guid id)
        : base(id)
    {
    }
}
