/*
 * Enumerations for QFU kinds, runway pavement and surface, entry angle and aerodrome
 * classification.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public enum QfuType
{
    Normal,
    Redeclared,
    Ghost,
    DepatureOnly,
    /// <summary>
    /// EOSID is an alias with the same value 3 as DepatureOnly, so a stored 3 can print under
    /// either name.
    /// </summary>
    EOSID = DepatureOnly
}

public enum RunwayPavement
{
    None,
    Concrete,
    Asphalt,
    Grass,
    Gravel
}

public enum RunwaySurface
{
    Smooth,
    Grooved,
    Pfc
}

public enum EntryAngle
{
    Angle0,
    Angle90,
    Angle180
}

public enum TrafficPermittedType
{
    Ifr,
    Vfr,
    IfrAndVfr
}

public enum MilitaryOrCivilType
{
    Civil,
    Military,
    Joint
}

public enum AerodromeReferenceNumericCode
{
    /// <summary>
    /// Starts at 1, so the default value 0 has no name here; the same holds for
    /// FireFightingCategory.
    /// </summary>
    Code1 = 1,
    Code2,
    Code3,
    Code4
}

public enum AerodromeReferenceLetterCode
{
    A,
    B,
    C,
    D,
    E,
    F
}

public enum FireFightingCategory
{
    Category1 = 1,
    Category2,
    Category3,
    Category4,
    Category5,
    Category6,
    Category7,
    Category8,
    Category9,
    Category10
}

public enum RunwayAvailableStage
{
    Takeoff,
    Landing
}
