/*
 * Registers AutoMapper maps that turn cached airport data into integration DTOs. Airport, runway,
 * QFU and obstacle items map one-to-one by member name. Each manufacturer's QFU DTO is built from
 * two sources: the generic QfuCacheItem supplies runway and threshold data, and the manufacturer's
 * cache item supplies performance settings. Each of the two maps ignores the members the other one
 * fills, so mapping both onto the same existing DTO merges them. The EqualityComparison calls let
 * AutoMapper's equivalency support match collection items by QFU id, so existing DTOs are updated
 * in place rather than replaced.
 */
using AutoMapper;
using AutoMapper.EquivalencyExpression;
using IxbeRio.AirportManagement.Airbus.Caching;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.Bombardier.Caching;
using IxbeRio.AirportManagement.Integration.Dtos;
using Volo.Abp.AutoMapper;

namespace IxbeRio.AirportManagement.AutoMappers
{
    /// <summary>
    /// Constructing the profile registers every map; it holds no state beyond the configuration
    /// built here.
    /// </summary>
    public class IntegrationAutoMapperProfile : Profile
    {
        public IntegrationAutoMapperProfile()
        {
            // These four maps rely only on matching member names, with no ignores or custom member
            // rules.
            CreateMap<AirportCacheItem, AirportDataDto>();
            CreateMap<RunwayCacheItem, RunwayDataDto>();
            CreateMap<QfuCacheItem, QfuDataDto>();
            CreateMap<ObstacleCacheItem, ObstacleDataDto>();

            // Airbus
            CreateMap<QfuCacheItem, AirbusQfuDataDto>()
                .Ignore(x => x.Id)
                .Ignore(x => x.V2MinType)
                .Ignore(x => x.V2MinValue)
                .Ignore(x => x.V2MaxType)
                .Ignore(x => x.V2MaxValue)
                .Ignore(x => x.MinEoAccHeightInFeet)
                .Ignore(x => x.TransitionAltitudeInFeet)
                .Ignore(x => x.EnableAecgComputation)
                .Ignore(x => x.ThrustReductionHeightInFeet)
                .Ignore(x => x.AccHeightInFeet)
                .Ignore(x => x.InitialClimbSpeedInKt)
                .Ignore(x => x.SpeedLimitAltitudeInFeet)
                .Ignore(x => x.FinalClimbSpeedInKt)
                .Ignore(x => x.IlsGlideSlopeInDegrees)
                .Ignore(x => x.GoAroundMethod)
                .Ignore(x => x.GaGradientInPercent)
                .Ignore(x => x.DeltaHeightInFeet)
                .Ignore(x => x.TargetAltitudeInFeet)
                .Ignore(x => x.DecisionAltitudeInFeet)
                .Ignore(x => x.MinGaAccHeightInFeet)
                .Ignore(x => x.GaSpeedOptimizationFlag)
                .Ignore(x => x.MaxGaKvSpeedRatio)
                .Ignore(x => x.MaxGaDistanceInMeters)
                .ForMember(dest => dest.QfuId, opt => opt.MapFrom(src => src.Id))
                .EqualityComparison((src, dest) => src.Id == dest.QfuId);

            // Fills only the Airbus performance members; the runway geometry ignored here comes
            // from the QfuCacheItem map above. RunwayId is ignored as well, so any value already
            // on the DTO is kept. Matching uses the source's QfuId, while the generic map matches
            // on the source's Id. For example, a QfuCacheItem with Id 7 and an AirbusQfuCacheItem
            // with QfuId 7 both land on the same DTO whose QfuId is 7.
            CreateMap<AirbusQfuCacheItem, AirbusQfuDataDto>()
                .Ignore(x => x.RunwayIdentifier)
                .Ignore(x => x.MagneticBearing)
                .Ignore(x => x.Ident)
                .Ignore(x => x.QfuType)
                .Ignore(x => x.ToraInMeters)
                .Ignore(x => x.AsdaInMeters)
                .Ignore(x => x.TodaInMeters)
                .Ignore(x => x.LdaInMeters)
                .Ignore(x => x.TakeoffShiftInMeters)
                .Ignore(x => x.RunwayEndElevationInFeet)
                .Ignore(x => x.ThresholdElevationInFeet)
                .Ignore(x => x.SlopeInPercent)
                .Ignore(x => x.ThresholdLatitude)
                .Ignore(x => x.ThresholdLongitude)
                .Ignore(x => x.EntryAngle)
                .Ignore(x => x.TakeoffRunwaySurface)
                .Ignore(x => x.StopwayRunwaySurface)
                .Ignore(x => x.LandingRunwaySurface)
                .ForMember(dest => dest.RunwayId, opt => opt.Ignore())
                .EqualityComparison((src, dest) => src.QfuId == dest.QfuId);

            // Bombardier
            CreateMap<QfuCacheItem, BombardierQfuDataDto>()
                .Ignore(x => x.FixedGrossLevelOffHeightFlag)
                .Ignore(x => x.GrossLevelOffHeightInFeet)
                .Ignore(x => x.ApproachClimbGrossGradientInPercent)
                .Ignore(x => x.LandingClimbGrossGradientInPercent)
                .ForMember(dest => dest.QfuId, opt => opt.MapFrom(src => src.Id))
                .EqualityComparison((src, dest) => src.Id == dest.QfuId);

            // Mirrors the Airbus merge: runway geometry and RunwayId are left untouched, and items
            // are paired with the DTO whose QfuId equals the source's QfuId. The Bombardier
            // generic map above ignores only four members, so any other same-named members on
            // QfuCacheItem are still copied by convention.
            CreateMap<BombardierQfuCacheItem, BombardierQfuDataDto>()
                .Ignore(x => x.RunwayIdentifier)
                .Ignore(x => x.MagneticBearing)
                .Ignore(x => x.Ident)
                .Ignore(x => x.QfuType)
                .Ignore(x => x.ToraInMeters)
                .Ignore(x => x.AsdaInMeters)
                .Ignore(x => x.TodaInMeters)
                .Ignore(x => x.LdaInMeters)
                .Ignore(x => x.TakeoffShiftInMeters)
                .Ignore(x => x.RunwayEndElevationInFeet)
                .Ignore(x => x.ThresholdElevationInFeet)
                .Ignore(x => x.SlopeInPercent)
                .Ignore(x => x.ThresholdLatitude)
                .Ignore(x => x.ThresholdLongitude)
                .Ignore(x => x.EntryAngle)
                .Ignore(x => x.TakeoffRunwaySurface)
                .Ignore(x => x.StopwayRunwaySurface)
                .Ignore(x => x.LandingRunwaySurface)
                .ForMember(dest => dest.RunwayId, opt => opt.Ignore())
                .EqualityComparison((src, dest) => src.QfuId == dest.QfuId);
        }
    }
}
