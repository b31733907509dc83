/*
 * Registers AutoMapper maps in both directions between the Pep…MsAccessDto records and the airport
 * domain model: airports, runways, runway directions (Qfu) and their Airbus data, obstacles and
 * obstacle types, plus country and city lookups. Incoming maps ignore ids, tenant, concurrency,
 * audit and foreign-key members, so these stay at their defaults, and they turn integer-coded
 * coordinates and magnetic variation into decimal degrees and metres into feet. Outgoing maps
 * reverse those conversions and write creation and modification times as integer date and time
 * fields. One PepQfuMsAccessDto draws on three domain maps (Qfu, Runway, AirbusQfu), and each
 * ignores the members the others supply. Any member not configured is filled by AutoMapper's
 * same-name convention.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using ObjectsComparer;
using Volo.Abp.AutoMapper;
using System.Linq.Dynamic.Core;
using IxbeRio.AdministrativeDivision.Lookup;
using IxbeRio.AirportManagement.Airbus.MsAccess;
using IxbeRio.RunwayUtils;
using UnitsNet;

namespace IxbeRio.AirportManagement.AutoMappers;

public partial class PepAirbusAutoMapperProfile : Profile
{
    /// <summary>
    /// AutoMapper runs this constructor when it builds its configuration, so every map must be
    /// declared here. Chained Ignore calls come from the ABP AutoMapper extensions. Each Ignore has
    /// the same effect as ForMember with opt.Ignore(). An ignored member keeps whatever value the
    /// destination already has, or its default for a new object.
    /// </summary>
    public PepAirbusAutoMapperProfile()
    {
        //Dto to Domain
        CreateMap<PepAirportMsAccessDto, AirportInformation.Airport>()
            .IgnoreFullAuditedObjectProperties()
            .Ignore(x => x.ExtraProperties)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.Id)
            .Ignore(x => x.TenantId)
            .Ignore(x => x.DistrictId)
            .Ignore(x => x.CityId)
            .Ignore(x => x.ProvinceId)
            .Ignore(x => x.CountryId)
            .Ignore(x => x.TimezoneId)
            .Ignore(x => x.FlightInformationRegionId)
            .Ignore(x => x.Latitude)
            .Ignore(x => x.Longitude)
            .Ignore(x => x.MagneticVariation)
            .ForMember(dest => dest.ElevationInFeet, opt =>
                opt.MapFrom(src => Length.FromMeters(src.ElevationInMeters!.Value).Feet))
            .Ignore(x => x.TrafficPermittedTypes)
            .Ignore(x => x.MilitaryOrCivilTypes)
            .Ignore(x => x.AerodromeReferenceNumericCode)
            .Ignore(x => x.AerodromeReferenceLetterCode)
            .Ignore(x => x.FireFightingCategory)
            .AfterMap((src, dest) =>
            {
                // The coordinate members are ignored in the member list, so this AfterMap is the
                // only place that sets them. FromLatLonInt decodes the integer-coded value, and
                // DecimalDegrees reads it back as a plain number. The ?. keeps a null source
                // coordinate null rather than turning it into zero degrees.
                dest.Latitude = src.Latitude?.FromLatLonInt().DecimalDegrees;
                dest.Longitude = src.Longitude?.FromLatLonInt().DecimalDegrees;
                // Magnetic variation uses its own integer encoding, so it is decoded with
                // FromMagVarInt instead of FromLatLonInt. A null source value again leaves the
                // destination null.
                dest.MagneticVariation = src.MagneticVariation?.FromMagVarInt().DecimalDegrees;
            });
        // For runways, the id, tenant, airport link, identification and pavement members are
        // ignored and left at their defaults. Width, length and bearing are ignored in the member
        // list and then set in the AfterMap. Any other member is copied by name.
        CreateMap<PepRunwayMsAccessDto, AirportInformation.Runway>()
            .IgnoreFullAuditedObjectProperties()
            .Ignore(x => x.ExtraProperties)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.Id)
            .Ignore(x => x.TenantId)
            .Ignore(x => x.AirportId)
            .Ignore(x => x.WidthInMeters)
            .Ignore(x => x.LengthInMeters)
            .Ignore(x => x.MagneticBearing)
            .Ignore(x => x.RunwayIdentification)
            .Ignore(x => x.RunwayPavement)
            .AfterMap((src, dest) =>
            {
                // A null width becomes 0 through GetValueOrDefault before it is converted to int.
                // The reverse runway map turns a width of 0 back into null, so a missing width
                // round-trips: null becomes 0 here and null again on the way out.
                dest.WidthInMeters = src.WidthInMeters.GetValueOrDefault().To<int>();
                // A missing maximum length becomes 0. No unit conversion is applied, because both
                // sides hold metres.
                dest.LengthInMeters = src.MaxLengthInMeters.GetValueOrDefault();
                // A missing magnetic heading becomes 0 and is then narrowed to short. The reverse
                // map casts the bearing back to int.
                dest.MagneticBearing = src.MagneticHeading.GetValueOrDefault().To<short>();
            });

        //Qfu
        CreateMap<PepQfuMsAccessDto, AirportInformation.Qfu>()
            .IgnoreFullAuditedObjectProperties()
            .Ignore(x => x.ExtraProperties)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.Id)
            .Ignore(x => x.TenantId)
            .Ignore(x => x.RunwayId)
            .Ignore(x => x.AirportId)
            .Ignore(x => x.RunwayCode)
            .Ignore(x => x.RunwayEndElevationInFeet)
            .Ignore(x => x.ThresholdElevationInFeet)
            .Ignore(x => x.ThresholdLatitude)
            .Ignore(x => x.ThresholdLongitude)
            .ForMember(dest => dest.Ident, opt =>
                opt.MapFrom(src => src.Ident + src.PepQfuMsAccessDtoType))
            .ForMember(dest => dest.SlopeInPercent, opt =>
                opt.MapFrom(src => src.Slope))
            .Ignore(x => x.EntryAngle)
            .Ignore(x => x.MagneticBearing)
            .ForMember(dest => dest.TakeoffRunwaySurface, opt =>
                opt.MapFrom(src => src.TakeoffGroovedPfcSurface))
            .ForMember(dest => dest.StopwayRunwaySurface, opt =>
                opt.MapFrom(src => src.StopwayGroovedPfcSurface))
            .ForMember(dest => dest.LandingRunwaySurface, opt =>
                opt.MapFrom(src => src.LandingGroovedPfcSurface))
            .Ignore(x => x.RunwayIdentifier)
            .Ignore(x => x.QfuType)
            .ForMember(dest => dest.TakeoffShiftInMeters, opt =>
                opt.MapFrom(src => src.TakeoffShiftInMeters))
            .AfterMap((src, dest) =>
            {
                // Every member mapping, including SlopeInPercent and ToraInMeters, has already run
                // when this AfterMap starts, so those destination values can be used below. The
                // threshold elevation is dereferenced with !.Value. A Qfu row with no threshold
                // elevation therefore throws here instead of mapping.
                dest.ThresholdElevationInFeet =
                    Length.FromMeters(src.ThresholdElevationInMeters!.Value).Feet;
                // The runway end elevation is worked out in metres: the threshold elevation plus
                // the slope in percent times TORA divided by 100. Example: a 100 m threshold, a
                // 0.5 % slope and a 3000 m TORA give 100 + 0.5 × 3000 / 100 = 115 m.
                var runwayEndElevationInFeet = src.ThresholdElevationInMeters!.Value +
                                               (dest.SlopeInPercent * dest.ToraInMeters / 100);
                // The metre result from the line above is converted to feet only here, at the end.
                // In the example, 115 m becomes about 377.3 ft.
                dest.RunwayEndElevationInFeet = Length.FromMeters(runwayEndElevationInFeet).Feet;

                // The source entry angle is a code that is looked up in EntryAngleMap to get the
                // domain value. When the source is null, EntryAngle keeps the default it had,
                // because the member is ignored above. The reverse map further down uses
                // EntryAngleReverseMap for the opposite lookup.
                if (src.EntryAngle != null)
                    dest.EntryAngle =
                        PepEntryAngleMsAccessDto.EntryAngleMap[src.EntryAngle!.Value];

                // Threshold coordinates are ignored above so that they are converted here from the
                // integer format, as the airport's are. A null value stays null.
                dest.ThresholdLatitude = src.ThresholdLatitude?.FromLatLonInt().DecimalDegrees;
                dest.ThresholdLongitude = src.ThresholdLongitude?.FromLatLonInt().DecimalDegrees;

                // Ident here is the source Ident with PepQfuMsAccessDtoType appended. Any result
                // containing "-EOSID" marks the direction as departure only, and the Ident is kept
                // whole, so several such directions stay apart.
                if (!string.IsNullOrWhiteSpace(dest.Ident) && dest.Ident.Contains("-EOSID"))
                {
                    // QfuType is ignored in the member list, so this branch is the only place that
                    // sets it. An Ident without the marker leaves QfuType at its default.
                    dest.QfuType = AirportInformation.QfuType.DepatureOnly;
                }
            });
        //AirbusQfu
        CreateMap<PepQfuMsAccessDto, Airbus.AirbusQfu>()
            .IgnoreFullAuditedObjectProperties()
            .Ignore(x => x.ExtraProperties)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.Id)
            .Ignore(x => x.TenantId)
            .Ignore(x => x.QfuId)
            .Ignore(x => x.RunwayId)
            .Ignore(x => x.AirportId)
            .Ignore(x => x.EnableAecgComputation)
            .ForMember(dest => dest.MinEoAccHeightInFeet, opt =>
                opt.MapFrom(src => src.MinEoAccHeightInMeters))
            .ForMember(dest => dest.TransitionAltitudeInFeet, opt =>
                opt.MapFrom(src => src.TransitionAltitudeInMeters))
            .ForMember(dest => dest.EnableAecgComputation,
                opt => opt.MapFrom(src => src.ThrustReductionHeightInMeters != null
                                          && src.AccelerationHeightInMeters != null
                                          && src.ClimbSpeedLimitStatus
                                          && src.InitialClimbSpeedInKt != null
                                          && src.SpeedLimitAltitudeInMeters != null
                                          && src.FinalClimbSpeedInKt != null))
            .ForMember(dest => dest.ThrustReductionHeightInFeet, opt =>
                opt.MapFrom(src => src.ThrustReductionHeightInMeters))
            .ForMember(dest => dest.AccHeightInFeet, opt =>
                opt.MapFrom(src => src.AccelerationHeightInMeters))
            .ForMember(dest => dest.SpeedLimitAltitudeInFeet, opt =>
                opt.MapFrom(src => src.SpeedLimitAltitudeInMeters))
            .ForMember(dest => dest.IlsGlideSlopeInDegrees, opt =>
                opt.MapFrom(src => src.IlsGlideSlope))
            .ForMember(dest => dest.GaGradientInPercent, opt =>
                opt.MapFrom(src => src.GaGradient))
            .ForMember(dest => dest.DeltaHeightInFeet, opt =>
                opt.MapFrom(src => src.IncrementGaHeightInMeters))
            .ForMember(dest => dest.TargetAltitudeInFeet, opt =>
                opt.MapFrom(src => src.TargetAltitudeInMeters))
            .ForMember(dest => dest.DecisionAltitudeInFeet, opt =>
                opt.MapFrom(src => src.DecisionAltitudeInMeters))
            .ForMember(dest => dest.MinGaAccHeightInFeet, opt =>
                opt.MapFrom(src => src.MinGaEoAccHeightInMeters))
            .ForMember(dest => dest.MaxGaKvSpeedRatio, opt =>
                opt.MapFrom(src => src.MaxGaKvs))
            .ForMember(dest => dest.MaxGaDistanceInMeters, opt =>
                opt.MapFrom(src => src.MaxAccDistanceInMeters));

        // For obstacles, the foreign keys and the obstacle type id are ignored, so the obstacle is
        // not linked to its Qfu, runway, airport or type by this map. The two measurement members
        // have different names on each side, so they are paired here by hand. Every other member
        // is copied by name.
        CreateMap<PepObstaclesMsAccessDto, AirportInformation.Obstacle>()
                .IgnoreFullAuditedObjectProperties()
                .Ignore(x => x.ExtraProperties)
                .Ignore(x => x.ConcurrencyStamp)
                .Ignore(x => x.Id)
                .Ignore(x => x.TenantId)
                .Ignore(x => x.QfuId)
                .Ignore(x => x.RunwayId)
                .Ignore(x => x.AirportId)
                .Ignore(x => x.ObstacleTypeId)
                .Ignore(x => x.AerodromeObstacleId)
                .ForMember(dest => dest.HeightInFeetToEoT, opt =>
                    opt.MapFrom(src => src.ElevationInMetersOfBoT))
                .ForMember(dest => dest.DistanceInMetersToEoT, opt =>
                    opt.MapFrom(src => src.DistanceInMetersToBoT));
        // The country lookup fills a state DTO, and CountryCode is the value that becomes
        // StateCode. The remaining members map by name.
        CreateMap<CountryCommonDto, PepStateMsAccessDto>()
            .ForMember(dest => dest.StateCode, opt
                => opt.MapFrom(src => src.CountryCode));
        // For cities, StateCode is also taken from the country code of the city lookup, so each
        // city row carries its country's code.
        CreateMap<CityCommonDto, PepCityMsAccessDto>()
            .ForMember(dest => dest.StateCode, opt
                => opt.MapFrom(src => src.CountryCode));
        //Domain Dto
        CreateMap<AirportInformation.Airport, PepAirportMsAccessDto>()
            .Ignore(x => x.CityCode)
            .Ignore(x => x.Comments)
            .Ignore(x => x.Crc)
            .ForMember(dest => dest.ElevationInMeters, opt =>
                opt.MapFrom(src => Length.FromFeet(src.ElevationInFeet).Meters))
            .ForMember(dest => dest.CreationDate, opt =>
                opt.MapFrom(src => src.CreationTime.ToPepDateInt()))
            .ForMember(dest => dest.UpdateDate, opt =>
                opt.MapFrom(src => src.LastModificationDate.ToPepDateInt()))
            .ForMember(dest => dest.LastUpdate, opt =>
                opt.MapFrom(src => src.LastModificationDate.ToPepDateInt()))
            .Ignore(x => x.UpdateTime)
            //https://github.com/AutoMapper/AutoMapper/issues/3755
            .ForMember(dest => dest.Latitude, opt => opt.Ignore())
            .ForMember(dest => dest.Longitude, opt => opt.Ignore())
            .ForMember(dest => dest.MagneticVariation, opt => opt.Ignore())
            .AfterMap((src, dest) =>
            {
                // Coordinates are ignored in the member list and written only here.
                // Dms.FromDecimalDegrees converts decimal degrees and ToLatLonInt encodes the
                // result as an integer, which is the reverse of the incoming airport map. When the
                // source value is null, the destination member keeps its default.
                if (src.Latitude != null)
                    dest.Latitude = Dms.FromDecimalDegrees(src.Latitude.Value).ToLatLonInt();
                // Longitude uses the same integer encoding as latitude.
                if (src.Longitude != null)
                    dest.Longitude = Dms.FromDecimalDegrees(src.Longitude.Value).ToLatLonInt();
                // Magnetic variation uses ToMagVarInt, its own encoding, which mirrors
                // FromMagVarInt in the incoming map.
                if (src.MagneticVariation != null)
                    dest.MagneticVariation = Dms.FromDecimalDegrees(src.MagneticVariation.Value)
                       .ToMagVarInt();

                // UpdateTime falls back to the creation time when the airport has never been
                // modified, so a new airport still gets a time value.
                dest.UpdateTime = (src.LastModificationTime ?? src.CreationTime)
                   .ToPepTimeInt();
            });
        // For runways going out, the comments and the magnetic heading date are ignored. The
        // bearing is widened to int, and the date and time fields are derived from the audit
        // times. UpdateTime uses the creation time when LastModificationTime is null.
        CreateMap<AirportInformation.Runway, PepRunwayMsAccessDto>()
            .Ignore(x => x.MagneticHeadingDate)
            .Ignore(x => x.Comments)
            .ForMember(dest => dest.MagneticHeading, opt =>
                opt.MapFrom(src => (int)src.MagneticBearing))
            .ForMember(dest => dest.MaxLengthInMeters, opt =>
                opt.MapFrom(src => src.LengthInMeters))
            .ForMember(dest => dest.WidthInMeters, opt =>
                opt.MapFrom(src => src.WidthInMeters == 0
                    ? (int?)null
                    : (int?)src.WidthInMeters))
            .ForMember(dest => dest.CreationDate, opt =>
                opt.MapFrom(src => src.CreationTime.ToPepDateInt()))
            .ForMember(dest => dest.UpdateDate, opt =>
                opt.MapFrom(src => src.LastModificationDate.ToPepDateInt()))
            .ForMember(dest => dest.LastUpdate, opt =>
                opt.MapFrom(src => src.LastModificationDate.ToPepDateInt()))
            .ForMember(dest => dest.UpdateTime, opt =>
                opt.MapFrom(src =>
                    (src.LastModificationTime ?? src.CreationTime).ToPepTimeInt()))
            .Ignore(x => x.Crc);
        // Every QfuReference member is copied by name, with no member configured by hand.
        CreateMap<AirportInformation.QfuReference, PepQfuReferenceMsAccessDto>();
        // The map is kept in a variable so that its AfterMap can be attached separately below. The
        // climb, go-around, speed and comment members are ignored. When an existing DTO is passed
        // to Map, ignored members keep their values, so the Runway map and the AirbusQfu map below
        // can fill those members on the same DTO. A null runway surface is written as the enum's
        // default value. Applicability is always written as 1.
        var domainQfu2PepQfuDtoMap = CreateMap<AirportInformation.Qfu, PepQfuMsAccessDto>()
            .Ignore(x => x.EntryAngle)
            .Ignore(x => x.ThresholdLatitude)
            .Ignore(x => x.ThresholdLongitude)
            .ForMember(dest => dest.TakeoffGroovedPfcSurface, opt =>
                opt.MapFrom(src => src.TakeoffRunwaySurface ?? default(AirportInformation.RunwaySurface)))
            .ForMember(dest => dest.StopwayGroovedPfcSurface, opt =>
                opt.MapFrom(src => src.StopwayRunwaySurface ?? default(AirportInformation.RunwaySurface)))
            .ForMember(dest => dest.LandingGroovedPfcSurface, opt =>
                opt.MapFrom(src => src.LandingRunwaySurface ?? default(AirportInformation.RunwaySurface)))
            .ForMember(dest => dest.Slope, opt =>
                opt.MapFrom(src => src.SlopeInPercent))
            .ForMember(dest => dest.ThresholdElevationInMeters, opt =>
                opt.MapFrom(src => Length.FromFeet(src.ThresholdElevationInFeet).Meters))
            .ForMember(dest => dest.CreationDate, opt =>
                opt.MapFrom(src => src.CreationTime.ToPepDateInt()))
            .ForMember(dest => dest.UpdateDate, opt =>
                opt.MapFrom(src => src.LastModificationDate.ToPepDateInt()))
            .ForMember(dest => dest.LastUpdate, opt =>
                opt.MapFrom(src =>
                    (src.LastModificationTime ?? src.CreationTime).ToPepDateInt()))
            .ForMember(dest => dest.UpdateTime, opt =>
                opt.MapFrom(src =>
                    (src.LastModificationTime ?? src.CreationTime).ToPepTimeInt()))
            .ForMember(dest => dest.GoAroundMethod, opt => opt.Ignore())
            .ForMember(dest => dest.GaGradient, opt => opt.Ignore())
            .ForMember(dest => dest.IlsGlideSlope, opt => opt.Ignore())
            .ForMember(dest => dest.IncrementGaHeightInMeters, opt => opt.Ignore())
            .ForMember(dest => dest.TargetAltitudeInMeters, opt => opt.Ignore())
            .ForMember(dest => dest.DecisionAltitudeInMeters, opt => opt.Ignore())
            .ForMember(dest => dest.RunwayPavement, opt => opt.Ignore())
            .ForMember(dest => dest.ThrustReductionHeightInMeters, opt => opt.Ignore())
            .ForMember(dest => dest.AccelerationHeightInMeters, opt => opt.Ignore())
            .ForMember(dest => dest.ClimbSpeedLimitStatus, opt => opt.Ignore())
            .ForMember(dest => dest.InitialClimbSpeedInKt, opt => opt.Ignore())
            .ForMember(dest => dest.SpeedLimitAltitudeInMeters, opt => opt.Ignore())
            .ForMember(dest => dest.FinalClimbSpeedInKt, opt => opt.Ignore())
            .ForMember(dest => dest.MinGaEoAccHeightInMeters, opt => opt.Ignore())
            .ForMember(dest => dest.GaSpeedOptimizationFlag, opt => opt.Ignore())
            .ForMember(dest => dest.MaxGaKvs, opt => opt.Ignore())
            .ForMember(dest => dest.MaxAccDistanceInMeters, opt => opt.Ignore())
            .ForMember(dest => dest.TransitionAltitudeInMeters, opt => opt.Ignore())
            .ForMember(dest => dest.IsFlightLevelConversion, opt => opt.Ignore())
            .ForMember(dest => dest.MinEoAccHeightInMeters, opt => opt.Ignore())
            .ForMember(dest => dest.EntryOf, opt => opt.Ignore())
            .ForMember(dest => dest.V2MinType, opt => opt.Ignore())
            .ForMember(dest => dest.V2MinValue, opt => opt.Ignore())
            .ForMember(dest => dest.V2MaxType, opt => opt.Ignore())
            .ForMember(dest => dest.V2MaxValue, opt => opt.Ignore())
            .ForMember(dest => dest.MinKvs, opt => opt.Ignore())
            .ForMember(dest => dest.MaxKvs, opt => opt.Ignore())
            .ForMember(dest => dest.Applicability, opt => opt.MapFrom(src => 1))
            .ForMember(dest => dest.EntryComments, opt => opt.Ignore())
            .ForMember(dest => dest.EntryLastUpdate, opt => opt.Ignore())
            .ForMember(dest => dest.Crc, opt => opt.Ignore())
            .ForMember(dest => dest.Comments, opt => opt.Ignore())
            .ForMember(dest => dest.ToComments, opt => opt.Ignore())
            .ForMember(dest => dest.LdComments, opt => opt.Ignore())
            .ForMember(dest => dest.RunwayPavementCbr, opt => opt.Ignore());
        // This AfterMap runs after the member mappings. It sets the three members ignored above,
        // and in each case a null source leaves the destination value as it is.
        domainQfu2PepQfuDtoMap.AfterMap((src, dest) =>
        {
            // The reverse entry-angle lookup turns the domain value back into the stored code.
            if (src.EntryAngle != null)
                dest.EntryAngle =
                    PepEntryAngleMsAccessDto.EntryAngleReverseMap[src.EntryAngle.Value];

            // Threshold coordinates are encoded the same way as airport coordinates, through Dms
            // and ToLatLonInt.
            if (src.ThresholdLatitude != null)
                dest.ThresholdLatitude = Dms.FromDecimalDegrees(src.ThresholdLatitude.Value)
                   .ToLatLonInt();
            // Longitude takes the same path as latitude: the value is converted only when it is
            // not null.
            if (src.ThresholdLongitude != null)
                dest.ThresholdLongitude = Dms.FromDecimalDegrees(src.ThresholdLongitude.Value)
                   .ToLatLonInt();
        });

        // This map ignores every Qfu-specific, Airbus-specific, date and comment member, and maps
        // RunwayPavement explicitly. Any remaining DTO member that has a same-named Runway member
        // is still filled by convention. Mapping a runway onto a DTO that the Qfu map has already
        // filled therefore adds the pavement and leaves the Qfu values in place.
        CreateMap<AirportInformation.Runway,
                PepQfuMsAccessDto>()
            .Ignore(x => x.EntryAngle)
            .Ignore(x => x.ThresholdLatitude)
            .Ignore(x => x.ThresholdLongitude)
            .Ignore(x => x.TakeoffGroovedPfcSurface)
            .Ignore(x => x.StopwayGroovedPfcSurface)
            .Ignore(x => x.LandingGroovedPfcSurface)
            .Ignore(x => x.QfuCode)
            .Ignore(x => x.Ident)
            .Ignore(x => x.ToraInMeters)
            .Ignore(x => x.TodaInMeters)
            .Ignore(x => x.AsdaInMeters)
            .Ignore(x => x.LdaInMeters)
            .Ignore(x => x.TakeoffShiftInMeters)
            .Ignore(x => x.Slope)
            .Ignore(x => x.ThresholdElevationInMeters)
            .Ignore(x => x.CreationDate)
            .Ignore(x => x.UpdateDate)
            .Ignore(x => x.LastUpdate)
            .Ignore(x => x.UpdateTime)
            .Ignore(x => x.GoAroundMethod)
            .Ignore(x => x.GaGradient)
            .Ignore(x => x.IlsGlideSlope)
            .Ignore(x => x.IncrementGaHeightInMeters)
            .Ignore(x => x.TargetAltitudeInMeters)
            .Ignore(x => x.DecisionAltitudeInMeters)
            .ForMember(dest => dest.RunwayPavement, opt =>
                opt.MapFrom(src => src.RunwayPavement))
            .Ignore(x => x.ThrustReductionHeightInMeters)
            .Ignore(x => x.AccelerationHeightInMeters)
            .Ignore(x => x.ClimbSpeedLimitStatus)
            .Ignore(x => x.InitialClimbSpeedInKt)
            .Ignore(x => x.SpeedLimitAltitudeInMeters)
            .Ignore(x => x.FinalClimbSpeedInKt)
            .Ignore(x => x.MinGaEoAccHeightInMeters)
            .Ignore(x => x.GaSpeedOptimizationFlag)
            .Ignore(x => x.MaxGaKvs)
            .Ignore(x => x.MaxAccDistanceInMeters)
            .Ignore(x => x.TransitionAltitudeInMeters)
            .Ignore(x => x.IsFlightLevelConversion)
            .Ignore(x => x.MinEoAccHeightInMeters)
            .Ignore(x => x.EntryOf)
            .Ignore(x => x.V2MinType)
            .Ignore(x => x.V2MinValue)
            .Ignore(x => x.V2MaxType)
            .Ignore(x => x.V2MaxValue)
            .Ignore(x => x.MinKvs)
            .Ignore(x => x.MaxKvs)
            .Ignore(x => x.Applicability)
            .Ignore(x => x.EntryComments)
            .Ignore(x => x.EntryLastUpdate)
            .Ignore(x => x.Comments)
            .Ignore(x => x.ToComments)
            .Ignore(x => x.LdComments)
            .Ignore(x => x.Crc)
            .Ignore(x => x.RunwayPavementCbr);

        // This map fills only the climb, go-around and speed members of a PepQfuMsAccessDto. The
        // Qfu identity, distances, threshold, surface and date members are ignored, so the Qfu map
        // can supply them. The meaning of members such as MinKvs, MaxKvs, V2 and Applicability is
        // not set here.
        CreateMap<Airbus.AirbusQfu, PepQfuMsAccessDto>()
            .Ignore(x => x.QfuCode)
            .Ignore(x => x.Ident)
            .Ignore(x => x.ToraInMeters)
            .Ignore(x => x.TodaInMeters)
            .Ignore(x => x.AsdaInMeters)
            .Ignore(x => x.LdaInMeters)
            .Ignore(x => x.TakeoffShiftInMeters)
            .Ignore(x => x.EntryAngle)
            .Ignore(x => x.Slope)
            .Ignore(x => x.ThresholdLatitude)
            .Ignore(x => x.ThresholdLongitude)
            .Ignore(x => x.ThresholdElevationInMeters)
            .Ignore(x => x.TakeoffGroovedPfcSurface)
            .Ignore(x => x.StopwayGroovedPfcSurface)
            .Ignore(x => x.LandingGroovedPfcSurface)
            .Ignore(x => x.CreationDate)
            .Ignore(x => x.UpdateDate)
            .Ignore(x => x.LastUpdate)
            .Ignore(x => x.UpdateTime)
            .ForMember(dest => dest.ClimbSpeedLimitStatus, opt =>
                opt.MapFrom(src =>
                    src.InitialClimbSpeedInKt != null &&
                    src.SpeedLimitAltitudeInFeet != null))
            .ForMember(dest => dest.GaGradient, opt =>
                opt.MapFrom(src => src.GaGradientInPercent))
            .ForMember(dest => dest.IlsGlideSlope, opt =>
                opt.MapFrom(src => src.IlsGlideSlopeInDegrees))
            .ForMember(dest => dest.IncrementGaHeightInMeters, opt =>
                opt.MapFrom(src => src.DeltaHeightInFeet))
            .ForMember(dest => dest.TargetAltitudeInMeters, opt =>
                opt.MapFrom(src => src.TargetAltitudeInFeet))
            .ForMember(dest => dest.DecisionAltitudeInMeters, opt =>
                opt.MapFrom(src => src.DecisionAltitudeInFeet))
            .ForMember(dest => dest.ThrustReductionHeightInMeters, opt =>
                opt.MapFrom(src => src.ThrustReductionHeightInFeet))
            .ForMember(dest => dest.AccelerationHeightInMeters, opt =>
                opt.MapFrom(src => src.AccHeightInFeet))
            .ForMember(dest => dest.SpeedLimitAltitudeInMeters, opt =>
                opt.MapFrom(src => src.SpeedLimitAltitudeInFeet))
            .ForMember(dest => dest.MinGaEoAccHeightInMeters, opt =>
                opt.MapFrom(src => src.MinGaAccHeightInFeet))
            .ForMember(dest => dest.MaxGaKvs, opt =>
                opt.MapFrom(src => src.MaxGaKvSpeedRatio))
            .ForMember(dest => dest.MaxAccDistanceInMeters, opt =>
                opt.MapFrom(src => src.MaxGaDistanceInMeters))
            .ForMember(dest => dest.TransitionAltitudeInMeters, opt =>
                opt.MapFrom(src => src.TransitionAltitudeInFeet))
            .ForMember(dest => dest.IsFlightLevelConversion, opt =>
                opt.MapFrom(src => false))
            .ForMember(dest => dest.MinEoAccHeightInMeters, opt =>
                opt.MapFrom(src => src.MinEoAccHeightInFeet))
            .Ignore(x => x.Applicability)
            .Ignore(x => x.EntryOf)
            .Ignore(x => x.EntryComments)
            .ForMember(dest => dest.EntryLastUpdate, opt =>
                opt.MapFrom(src =>
                    (src.LastModificationTime ?? src.CreationTime).ToPepDateInt()))
            .Ignore(x => x.Comments)
            .Ignore(x => x.ToComments)
            .Ignore(x => x.LdComments)
            .Ignore(x => x.Crc)
            .Ignore(x => x.MinKvs)
            .Ignore(x => x.MaxKvs)
            .Ignore(x => x.RunwayPavement)
            .Ignore(x => x.RunwayPavementCbr);

        // An obstacle type becomes a nature row: the type code becomes ObstaclesNatureCode and the
        // abbreviation becomes Designation.
        CreateMap<AirportInformation.ObstacleType, PepObstaclesNatureMsAccessDto>()
            .ForMember(dest => dest.ObstaclesNatureCode, opt =>
                opt.MapFrom(src => src.ObstacleTypeCode))
            .ForMember(dest => dest.Designation, opt =>
                opt.MapFrom(src => src.Abbreviation));

        // The nature code is ignored here, so it keeps any existing or default value. The two
        // measurement members are paired by hand, as in the incoming obstacle map. UpdateDate,
        // LastUpdate and UpdateTime use the creation time when the obstacle has never been
        // modified.
        CreateMap<AirportInformation.Obstacle, PepObstaclesMsAccessDto>()
            .Ignore(x => x.ObstacleNatureCode)
            .ForMember(dest => dest.ElevationInMetersOfBoT, opt =>
                opt.MapFrom(src => src.HeightInFeetToEoT))
            .ForMember(dest => dest.DistanceInMetersToBoT, opt =>
                opt.MapFrom(src => src.DistanceInMetersToEoT))
            .Ignore(x => x.Comments)
            .Ignore(x => x.Crc)
            .ForMember(dest => dest.CreationDate, opt =>
                opt.MapFrom(src => src.CreationTime.ToPepDateInt()))
            .ForMember(dest => dest.UpdateDate, opt =>
                opt.MapFrom(src =>
                    (src.LastModificationTime ?? src.CreationTime).ToPepDateInt()))
            .ForMember(dest => dest.LastUpdate, opt =>
                opt.MapFrom(src =>
                    (src.LastModificationTime ?? src.CreationTime).ToPepDateInt()))
            .ForMember(dest => dest.UpdateTime, opt =>
                opt.MapFrom(src =>
                    (src.LastModificationTime ?? src.CreationTime).ToPepTimeInt()));
    }
}
