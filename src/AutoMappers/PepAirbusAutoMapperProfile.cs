/*
 * Registers AutoMapper type maps that move airport data between the application's entities
 * (Airport, Runway, Qfu, Obstacle, countries and cities) and the flat rows of an MS Access store,
 * mostly in both directions. Maps from rows to entities decode integer-coded coordinates and
 * magnetic variation into Dms strings and build names. Maps from entities to rows pack those
 * strings back into integers with PepCoordinatesExtensions and turn nullable dates into yyyymmdd
 * integers. Several members are parsed from text on the way, so malformed strings make mapping
 * throw instead of yielding defaults. Airport country and city Ids come from objects the caller
 * places in the mapping context Items.
 */
using AutoMapper;
using System;
using Magicodes.Next.Extensions;
using IxbeRio.AdministrativeDivision.Lookup;
using IxbeRio.AircraftManagement.PerfGroups;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.Airbus.MsAccess;
using IxbeRio.RunwayUtils;
using Volo.Abp.AutoMapper;
using static IxbeRio.AirportManagement.AirportInformation.AirportInformations;

namespace IxbeRio.AirportManagement.AutoMappers;

public partial class PepAirbusAutoMapperProfile : Profile
{
    /// <summary>
    /// All maps are registered once, when the profile is built. Where one chain configures the same
    /// member twice, AutoMapper applies the configurations in order, so the later ForMember is the
    /// one that takes effect.
    /// </summary>
    public PepAirbusAutoMapperProfile()
    {
        #region 机场基本信息

        // Reads an Airport from an Access airport row. The Name comes from PepAirportUtils by ICAO
        // code, not from the row. The packed latitude and longitude integers are decoded with
        // FromLatLonInt and stored as Dms strings. CountryId and CityId are read from
        // CountryCommonDto and CityCommonDto objects the caller passes in the context Items, keyed
        // by those type names. If an entry holds null or another type, the Id stays at its
        // default.
        NormalMapping<PepAirportMsAccessDto, Airport>(src => src.LastModificationTime != null
                ? src.LastModificationTime.ToPepDateInt()
                : 0)
            .ForMember(des => des.Id, opt => opt.MapFrom(src => src.AirportId))
            .ForMember(des => des.Code, opt => opt.MapFrom(src => src.IcaoCode))
            .ForMember(des => des.Name, opt => opt.MapFrom(src => PepAirportUtils.GetAirportName(src.IcaoCode)))
            .ForMember(des => des.Description, opt => opt.MapFrom(src => src.AltName))
            .ForMember(des => des.ReferencePoint,
                opt => opt.MapFrom(src => src.GeoReferenceLat.FromLatLonInt().ToString()))
            .ForMember(des => des.XrpPoint,
                opt => opt.MapFrom(src => src.GeoReferenceLon.FromLatLonInt().ToString()))
            .ForMember(des => des.ElevationOfXrp, opt => opt.MapFrom(src => (double)src.GeoreferenceElev))
            .ForMember(des => des.Iata, opt => opt.MapFrom(src => src.IataCode))
            .ForMember(des => des.Icao, opt => opt.MapFrom(src => src.IcaoCode))
            .ForMember(d => d.CountryId,
                opt => opt.MapFrom((src, dst, o,
                    ctx) => ctx.Items[nameof(CountryCommonDto)] is CountryCommonDto country
                    ? country.Id
                    : default))
            .ForMember(d => d.CityId,
                opt => opt.MapFrom((src, dst, o,
                    ctx) => ctx.Items[nameof(CityCommonDto)] is CityCommonDto city
                    ? city.Id
                    : default))
            .ForMember(des => des.Fplq, opt => opt.MapFrom(src => src.Fpl))
            .ForMember(des => des.TransAlt, opt => opt.MapFrom(src => src.Talt))
            .ForMember(des => des.TransLvl, opt => opt.MapFrom(src => src.Tl))
            .ForMember(des => des.Remarks, opt => opt.MapFrom(src => src.Remarks))
            .BidirectionalForMember(a => a.LastModificationTime,
                b => b.LastModificationTime != null ? b.LastModificationTime.ToPepDateInt() : 0)
            .ReverseMap();

        #endregion 机场基本信息

        #region 跑道参数

        // The runway name is built as "Runway" plus the row's Number, so Number "05" yields
        // "Runway05". The entity-to-row map further down strips this prefix again.
        NormalMapping<PepRunwayMsAccessDto, Runway>(src => src.LastModificationTime != null
                ? src.LastModificationTime.ToPepDateInt()
                : 0)
            .ForMember(des => des.Id, opt => opt.MapFrom(src => src.RunwayId))
            .ForMember(des => des.AirportId, opt => opt.MapFrom(src => src.AirportId))
            .ForMember(des => des.Name, opt => opt.MapFrom(src => $"Runway{src.Number}"))
            .ReverseMap();

        // Builds a Qfu from a QFU row. A blank or null Ident gives a null Name; otherwise the
        // ident is upper-cased. Surface "GRADED DIRT" maps to GrassedDirt. Any other text has
        // spaces and hyphens turned into underscores and is parsed case-insensitively, so text
        // naming no RunwaySurface member makes Enum.Parse throw, while a null surface stays null.
        // Elevation and gradient are written with two decimals in the current culture, e.g. 12.5
        // becomes "12.50". Threshold values go into the nested TH object through ForPath.
        NormalMapping<PepQfuMsAccessDto, Qfu>()
            .ForMember(des => des.RunwayId, opt => opt.MapFrom(src => src.RunwayId))
            .ForMember(d => d.Name, opt => opt.MapFrom(src => !string.IsNullOrWhiteSpace(src.Ident)
                ? src.Ident.EnsureStartsWith('-', StringComparison.InvariantCulture).ToUpper()
                : null))
            .ForMember(des => des.Length, opt => opt.MapFrom(src => src.Length))
            .ForMember(des => des.Width, opt => opt.MapFrom(src => src.Width))
            .ForMember(des => des.Heading, opt => opt.MapFrom(src => src.Heading))
            .ForMember(des => des.Surface, opt => opt.MapFrom(src => src.Surface != null
                ? src.Surface == "GRADED DIRT"
                    ? RunwaySurface.GrassedDirt
                    : (RunwaySurface)Enum.Parse(typeof(RunwaySurface), src.Surface.Replace(' ', '_').Replace('-', '_'),
                        true)
                : (RunwaySurface?)null))
            .ForMember(des => des.LdaRemaining, opt => opt.MapFrom(src => src.LdaRemaining))
            .ForMember(des => des.DisplacedThresh, opt => opt.MapFrom(src => src.DisplacedThresh))
            .ForMember(des => des.Lda, opt => opt.MapFrom(src => src.Lda))
            .ForMember(des => des.Latitude, opt => opt.MapFrom(src => src.Latitude.FromLatLonInt().ToString()))
            .ForMember(des => des.Longitude, opt => opt.MapFrom(src => src.Longitude.FromLatLonInt().ToString()))
            .ForMember(des => des.Altitude,
                opt => opt.MapFrom(src => src.ThreshElev != null ? ((double)src.ThreshElev).ToString("0.00") : null))
            .ForMember(des => des.Gradient,
                opt => opt.MapFrom(src => src.Gradient != null ? ((double)src.Gradient).ToString("0.00") : null))
            .ForMember(des => des.Tora, opt => opt.MapFrom(src => src.Tora))
            .ForMember(des => des.Toda, opt => opt.MapFrom(src => src.Toda))
            .ForMember(des => des.Asda, opt => opt.MapFrom(src => src.Asda))
            .ForMember(des => des.ThresholdDisplaced, opt => opt.MapFrom(src => src.DisplacedThresh))
            .ForMember(des => des.ThresholdCrossHeight, opt => opt.MapFrom(src => src.TchValue))
            .ForMember(des => des.Thr_Longitude, opt => opt.MapFrom(src => src.Longitude.FromLatLonInt().ToString()))
            .ForMember(des => des.Thr_Latitude, opt => opt.MapFrom(src => src.Latitude.FromLatLonInt().ToString()))
            .ForPath(des => des.TH.Slopes, opt => opt.MapFrom(src => src.Gradient))
            .ForPath(des => des.TH.Isa, opt => opt.MapFrom(src => src.Isa))
            .ForPath(des => des.TH.Qfe, opt => opt.MapFrom(src => src.Qfe))
            .ForPath(des => des.TH.Magvar, opt => opt.MapFrom(src => src.MagVar.FromMagVarInt().ToString()))
            .ForPath(des => des.TH.Efto, opt => opt.MapFrom(src => src.Efoto))
            .ForPath(des => des.TH.Ceiling, opt => opt.MapFrom(src => src.Ceiling))
            .ForPath(des => des.TH.Tailwind, opt => opt.MapFrom(src => src.Tailwind))
            .ForPath(des => des.TH.Crosswind, opt => opt.MapFrom(src => src.Crosswind))
            .ForMember(des => des.Dara, opt => opt.MapFrom(src => src.DaraLength));

        // Fills AirbusQfu from the same QFU row. ExcessLength, DaraLength and PilotDefinedPoint
        // are text: blank gives null, and anything else goes through double.Parse with the current
        // culture, so non-numeric text throws. PilotDefinedPoint feeds both PdPoint and
        // RwyPilotDefinedPoint. A null StripWidth becomes NaN rather than null.
        // DumpThrustDeratedAllowed is true only for the exact, case-sensitive "YES".
        // ReverserCredit is true for any non-zero ReversCredit.
        NormalMapping<PepQfuMsAccessDto, AirbusQfu>()
            .ForMember(des => des.ExcessLength,
                opt => opt.MapFrom(src => !string.IsNullOrWhiteSpace(src.ExcessLength)
                    ? double.Parse(src.ExcessLength)
                    : (double?)null))
            .ForMember(des => des.EffectiveRwyLength,
                opt => opt.MapFrom(src => !string.IsNullOrWhiteSpace(src.DaraLength)
                    ? double.Parse(src.DaraLength)
                    : (double?)null))
            .ForMember(des => des.PdPoint,
                opt => opt.MapFrom(src => !string.IsNullOrWhiteSpace(src.PilotDefinedPoint)
                    ? double.Parse(src.PilotDefinedPoint)
                    : (double?)null))
            .ForMember(des => des.StandardSlope,
                opt => opt.MapFrom(src => src.StandardSlope))
            .ForMember(des => des.Gsgp,
                opt => opt.MapFrom(src => src.Gsgp))
            .ForMember(des => des.PshStandardRwyPiPoint,
                opt => opt.MapFrom(src => src.PiPoint))
            .ForMember(des => des.DesignatorSide,
                opt => opt.MapFrom(src => src.DesignatorAlignment))
            .ForMember(des => des.RwyPilotDefinedPoint,
                opt => opt.MapFrom(src => !string.IsNullOrWhiteSpace(src.PilotDefinedPoint)
                    ? double.Parse(src.PilotDefinedPoint)
                    : (double?)null))
            .ForMember(des => des.RwySafetyStrip,
                opt => opt.MapFrom(src => src.StripWidth != null ? src.StripWidth : double.NaN))
            .ForMember(des => des.RwyWidthUsed,
                opt => opt.MapFrom(src => src.RwyWidthUsed))
            .ForMember(des => des.DumpThrustDeratedAllowed,
                opt => opt.MapFrom(src => !string.IsNullOrWhiteSpace(src.DumpThrustDeratedAllowed) &&
                                          src.DumpThrustDeratedAllowed == "YES"))
            .ForMember(des => des.DumpPShStandardRelaxing,
                opt => opt.MapFrom(src => src.DumpPShStandardRelaxing))
            .ForMember(des => des.ReverserCredit,
                opt => opt.MapFrom(src => src.ReversCredit != 0));

        #endregion 跑道参数

        #region 障碍物参数

        // Obstacle rows map TypeChId onto TypeId, and the other members are matched by name. The
        // lambda given for LastModificationTime yields the yyyymmdd date integer, or 0 when no
        // date is set.
        NormalMapping<PepObstaclesMsAccessDto, Obstacle>()
            .ForMember(des => des.AirportId, opt => opt.MapFrom(src => src.AirportId))
            .ForMember(d => d.TypeId, opt => opt.MapFrom(src => src.TypeChId))
            .BidirectionalForMember(a => a.LastModificationTime,
                b => b.LastModificationTime != null ? b.LastModificationTime.ToPepDateInt() : 0);

        #endregion

        #region
        // Countries correspond to Access state rows, with the country Code stored as StateId.
        // ReverseMap lets those rows be read back into CountryCommonDto.
        NormalMapping<CountryCommonDto, PepStateMsAccessDto>()
            .ForMember(des => des.Id, opt => opt.MapFrom(src => src.Id))
            .ForMember(des => des.StateId, opt => opt.MapFrom(src => src.Code))
            .ReverseMap();
        // CityId carries the city name, and StateChId takes the Id of the city's country.
        NormalMapping<CityCommonDto, PepCityMsAccessDto>()
            .ForMember(des => des.Id, opt => opt.MapFrom(src => src.Id))
            .ForMember(des => des.CityId, opt => opt.MapFrom(src => src.Name))
            .ForMember(des => des.StateChId, opt => opt.MapFrom(src => src.CountryId))
            .ReverseMap();
        #endregion

        // Writes an Airport back into an Access row. MemberList.Source makes configuration
        // validation require every Airport member to be mapped or ignored. XrpCoordinatesFilled is
        // true whenever ReferencePoint is set. ReferencePoint and XrpPoint are parsed as Dms and
        // packed with ToLatLonInt, undoing the row-to-entity map, and a null string gives null.
        // IcaoCode and IataCode are set first from Code and Name and then again from Icao and
        // Iata; the later settings are used. The date becomes a yyyymmdd integer, e.g. 27 April
        // 2012 gives 20120427, or 0 when unset.
        CreateMap<Airport, PepAirportMsAccessDto>(MemberList.Source)
            .ForMember(src => src.XrpCoordinatesFilled, opt => opt.MapFrom(des => des.ReferencePoint != null))
            .ForMember(src => src.IcaoCode, opt => opt.MapFrom(des => des.Code))
            .ForMember(src => src.IataCode, opt => opt.MapFrom(des => des.Name))
            .ForMember(src => src.AltName, opt => opt.MapFrom(des => des.Description))
            .ForMember(src => src.GeoReferenceLat,
                opt => opt.MapFrom(des => des.ReferencePoint != null
                    ? des.ReferencePoint.FromString<Dms>().ToLatLonInt()
                    : default(double?)))
            .ForMember(src => src.GeoReferenceLon,
                opt => opt.MapFrom(des => des.XrpPoint != null
                    ? des.XrpPoint.FromString<Dms>().ToLatLonInt()
                    : default(double?)))
            .ForMember(src => src.GeoreferenceElev, opt => opt.MapFrom(src => (decimal)src.ElevationOfXrp))
            .ForMember(src => src.IataCode, opt => opt.MapFrom(des => des.Iata))
            .ForMember(src => src.IcaoCode, opt => opt.MapFrom(des => des.Icao))
            .ForMember(src => src.Fpl, opt => opt.MapFrom(des => des.Fplq))
            .ForMember(src => src.Talt, opt => opt.MapFrom(des => des.TransAlt))
            .ForMember(src => src.Tl, opt => opt.MapFrom(des => des.TransLvl))
            .ForMember(src => src.Hdg, opt => opt.Ignore())
            .ForMember(src => src.LastModificationTime,
                opt => opt.MapFrom(src => src.LastModificationTime != null
                    ? src.LastModificationTime.Value.ToPepDateInt()
                    : 0))
            .ReverseMap();

        // Strips "Runway" from the name. A single character left gets a leading zero, so
        // "Runway5" is stored as "05". Longer numbers are kept unchanged.
        CreateMap<Runway, PepRunwayMsAccessDto>(MemberList.Source)
            .ForMember(src => src.AirportId, opt => opt.MapFrom(des => des.AirportId))
            .ForMember(src => src.Number, opt => opt.MapFrom(src => src.Name.Replace("Runway", string.Empty).Length > 1
                ? src.Name.Replace("Runway", string.Empty)
                : $"0{src.Name.Replace("Runway", string.Empty)}"))
            .ForMember(src => src.LastModificationTime,
                opt => opt.MapFrom(src => src.LastModificationTime != null
                    ? src.LastModificationTime.Value.ToPepDateInt()
                    : 0))
            .ReverseMap();

        // IncludeMembers lets members of TH flatten onto the DTO. Null latitude or longitude
        // becomes 0. Altitude and Gradient go through decimal.Parse: a null value stays null, an
        // empty Gradient gives 0, and unparseable text throws. A TH.EngineOut value of "AEO" maps
        // to 0; any other value must parse as a number.
        CreateMap<Qfu, PepQfuMsAccessDto>(MemberList.Source)
            .IncludeMembers(src => src.TH)
            .ForMember(src => src.Surface, opt => opt.MapFrom(des => GetRunwaySurface(des.Surface)))
            .ForMember(src => src.DaraLength, opt => opt.MapFrom(src => src.Dara))
            .ForMember(src => src.Ident, opt => opt.MapFrom(src => src.Name))
            .ForMember(src => src.RunwayId, opt => opt.MapFrom(src => src.RunwayId))
            .ForMember(src => src.Length, opt => opt.MapFrom(src => src.Length))
            .ForMember(src => src.Width, opt => opt.MapFrom(src => src.Width))
            .ForMember(src => src.Heading, opt => opt.MapFrom(src => src.Heading))
            .ForMember(src => src.LdaRemaining, opt => opt.MapFrom(src => src.LdaRemaining))
            .ForMember(src => src.DisplacedThresh, opt => opt.MapFrom(src => src.DisplacedThresh))
            .ForMember(src => src.Lda, opt => opt.MapFrom(src => src.Lda))
            .ForMember(src => src.Latitude,
                opt => opt.MapFrom(src => src.Latitude != null ? src.Latitude.FromString<Dms>().ToLatLonInt() : 0))
            .ForMember(src => src.Longitude,
                opt => opt.MapFrom(src => src.Longitude != null ? src.Longitude.FromString<Dms>().ToLatLonInt() : 0))
            .ForMember(src => src.ThreshElev, opt => opt.MapFrom(src => src.Altitude != null ? decimal.Parse(src.Altitude) : (decimal?)null))
            .ForMember(src => src.Gradient, opt => opt.MapFrom(src => src.Gradient == string.Empty ? 0 : decimal.Parse(src.Gradient)))
            .ForMember(src => src.Tora, opt => opt.MapFrom(src => src.Tora))
            .ForMember(src => src.Toda, opt => opt.MapFrom(src => src.Toda))
            .ForMember(src => src.Asda, opt => opt.MapFrom(src => src.Asda))
            .ForMember(src => src.DisplacedThresh, opt => opt.MapFrom(src => src.ThresholdDisplaced))
            .ForMember(src => src.TchValue, opt => opt.MapFrom(src => (decimal)src.ThresholdCrossHeight))
            .ForMember(src => src.Thr_Longitude,
                opt => opt.MapFrom(src => src.Thr_Longitude.FromString<Dms>().ToLatLonInt()))
            .ForMember(src => src.Thr_Latitude, opt => opt.MapFrom(src => src.Thr_Latitude.FromString<Dms>().ToLatLonInt()))
            .ForMember(src => src.Gradient, opt => opt.MapFrom(src => src.Gradient == null ? (decimal?)null : src.Gradient == string.Empty ? 0 : decimal.Parse(src.Gradient)))
            .ForMember(src => src.Isa, opt => opt.MapFrom(src => src.TH.Isa))
            .ForMember(src => src.Qfe, opt => opt.MapFrom(src => (int)src.TH.Qfe))
            .ForMember(src => src.MagVar, opt => opt.MapFrom(src => src.TH.Magvar.FromString<Dms>().ToMagVarInt()))
            .ForMember(src => src.Efoto,
                opt => opt.MapFrom(src => src.TH.EngineOut != "AEO" ? double.Parse(src.TH.EngineOut) : 0))
            .ForMember(src => src.Ceiling, opt => opt.MapFrom(src => src.TH.Ceiling))
            .ForMember(src => src.Tailwind, opt => opt.MapFrom(src => src.TH.Tailwind))
            .ForMember(src => src.Crosswind, opt => opt.MapFrom(src => src.TH.Crosswind))
            .ForMember(src => src.LastModificationTime,
                opt => opt.MapFrom(src => src.LastModificationTime != null
                    ? src.LastModificationTime.Value.ToPepDateInt()
                    : 0))
            .ReverseMap();

        // Maps the intermediate QFU DTO onto Qfu. QfuId becomes the Guid, Ident becomes the Name
        // and DaraLength becomes Dara. TH is filled from the whole source object, which relies on
        // a type map from Qfu2PepQfuDto to the type of TH.
        CreateMap<Qfu2PepQfuDto, Qfu>().BidirectionalMap()
            .MapSourceMember(des => des.Requerying)
            .MapSourceMember(des => des.DesignatorSide)
            .MapSourceMember(des => des.Direction)
            .MapSourceMember(des => des.DesignatorNumberSign)
            .MapSourceMember(des => des.NormalAutoLoad)
            .MapSourceMember(des => des.CriticalAutoLoad)
            .MapSourceMember(des => des.PlanningArea)
            .MapSourceMember(des => des.PlanningAreaState)
            .MapSourceMember(des => des.UtilisationPenaltyPerKm)
            .MapSourceMember(des => des.DumpPShStandardRelaxing)
            .MapSourceMember(des => des.DumpThrustDeratedAllowed)
            .MapSourceMember(des => des.StripWidth)
            .MapSourceMember(des => des.ReversCredit)
            .MapSourceMember(des => des.ErrorMessages)
            .MapSourceMember(des => des.RemarksOnFile)
            .MapSourceMember(des => des.DescentSlopeGradient)
            .MapSourceMember(des => des.TimeStampMax)
            .MapSourceMember(des => des.TimeStampMin)
            .MapSourceMember(des => des.CentrelineDistancePerpendicular)
            .MapSourceMember(des => des.BurnOffStartTime)
            .MapSourceMember(des => des.BurnOffEndTime)
            .MapSourceMember(des => des.PermissibleBurnOffStartTime)
            .MapSourceMember(des => des.PerformancePath)
            .MapSourceMember(des => des.Efoto)
            .MapSourceMember(des => des.Toda)
            .MapSourceMember(des => des.Asda)
            .MapSourceMember(des => des.FlaggedForRebalancing)
            .MapSourceMember(des => des.FlaggedForLabelCheck)
            .MapSourceMember(des => des.LengthOfTorAfterTakeoffSlopeReaches5)
            .MapSourceMember(des => des.LengthOfTorPriorTakeoffSlopeReaches5)
            .ForMember(des => des.Guid, opt => opt.MapFrom(src => src.QfuId))
            .ForMember(des => des.Name, opt => opt.MapFrom(src => src.Ident))
            .ForMember(des => des.Dara, opt => opt.MapFrom(src => src.DaraLength))
            .ForMember(des => des.TH, opt => opt.MapFrom(src => src));
        // These self-maps copy PshStandardRwyPiPointType and RwyDim. MaxDepth(1) stops AutoMapper
        // from following nested members of the same map beyond the first level.
        CreateMap<PshStandardRwyPiPointType, PshStandardRwyPiPointType>().MaxDepth(1).ReverseMap();
        CreateMap<RwyDim, RwyDim>().MaxDepth(1).ReverseMap();
        // AirbusQfu and the intermediate QFU DTO are matched only by member names.
        // MemberList.Source makes validation check that each AirbusQfu member finds a target.
        CreateMap<AirbusQfu, Qfu2PepQfuDto>(MemberList.Source).ReverseMap();

        #region 障碍物参数

        // Obstacle types become Access nature rows, with Id written as ChId and Name written as
        // Nature.
        CreateMap<ObstacleType, PepObstaclesNatureMsAccessDto>(MemberList.Source)
            .ForMember(src => src.ChId, opt => opt.MapFrom(src => src.Id))
            .ForMember(src => src.Nature, opt => opt.MapFrom(src => src.Name));
        // Writes an Obstacle back, storing TypeId as TypeChId and the date as a yyyymmdd integer,
        // or 0 when unset. No ReverseMap is applied here, so reading rows into Obstacle uses the
        // map registered near the top.
        CreateMap<Obstacle, PepObstaclesMsAccessDto>(MemberList.Source)
            .ForMember(src => src.AirportId, opt => opt.MapFrom(src => src.AirportId))
            .ForMember(src => src.TypeChId, opt => opt.MapFrom(des => des.TypeId))
            .ForMember(src => src.LastModificationTime,
                opt => opt.MapFrom(src => src.LastModificationTime != null
                    ? src.LastModificationTime.Value.ToPepDateInt()
                    : 0));

        #endregion
    }

    /// <summary>
    /// 获取跑道道面代码
    /// </summary>
    /// <param name="surface">跑道道面</param>
    /// <returns>道面代码</returns>
    public static string? GetRunwaySurface(RunwaySurface? surface) => surface switch
    {
        RunwaySurface.GrassedDirt => RunwaySurfaceCodes.GRADED_DIRT,
        RunwaySurface.Sand => RunwaySurfaceCodes.SAND,
        RunwaySurface.RockSoil => RunwaySurfaceCodes.ROCK_SOIL,
        RunwaySurface.Gravel => RunwaySurfaceCodes.GRAVEL,
        RunwaySurface.Tarmac => RunwaySurfaceCodes.TARMAC,
        RunwaySurface.Snow => RunwaySurfaceCodes.SNOW,
        RunwaySurface.Grass => RunwaySurfaceCodes.GRASS,
        RunwaySurface.Ice => RunwaySurfaceCodes.ICE,
        RunwaySurface.Wet => RunwaySurfaceCodes.WET,
        RunwaySurface.Concrete => RunwaySurfaceCodes.CONCRETE,
        _ => null
    };
}
