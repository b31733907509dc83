/*
 * Read models that pair one entity with the entities its ids point to, in the shape the
 * repositories' WithNavigationProperties methods return. The main entity property is non-nullable
 * while each related one is nullable, since a link may be empty or point at nothing, so callers
 * must test related entities before use.
 */
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.Airspace;
using IxbeRio.AirportManagement.Bombardier;

namespace IxbeRio.AirportManagement.AirportInformation;

public class AirportWithNavigationProperties
{
    public Airport Airport { get; set; }

    public FlightInformationRegion? FlightInformationRegion { get; set; }
}

public class RunwayWithNavigationProperties
{
    public Runway Runway { get; set; }

    public Airport? Airport { get; set; }
}

public class QfuWithNavigationProperties
{
    public Qfu Qfu { get; set; }

    public Runway? Runway { get; set; }

    public Airport? Airport { get; set; }
}

/// <summary>
/// One Qfu with its manufacturer-specific Airbus and Bombardier records; either or both may be
/// null.
/// </summary>
public class ManufacturerQfuNavigationProperties
{
    public Qfu Qfu { get; set; }

    public AirbusQfu? AirbusQfu { get; set; }

    public BombardierQfu? BombardierQfu { get; set; }
}

public class AerodromeObstacleWithNavigationProperties
{
    public AerodromeObstacle AerodromeObstacle { get; set; }

    public ObstacleType? ObstacleType { get; set; }

    public Airport? Airport { get; set; }
}

public class ObstacleWithNavigationProperties
{
    public Obstacle Obstacle { get; set; }

    public Qfu? Qfu { get; set; }

    public Runway? Runway { get; set; }

    public Airport? Airport { get; set; }

    public AerodromeObstacle? AerodromeObstacle { get; set; }

    public ObstacleType? ObstacleType { get; set; }
}

public class QfuAvailableLimitWithNavigationProperties
{
    public QfuAvailableLimit QfuAvailableLimit { get; set; }

    public Airport? Airport { get; set; }

    public Qfu? Qfu { get; set; }
}

public class QfuEosidSettingWithNavigationProperties
{
    public QfuEosidSetting QfuEosidSetting { get; set; }

    public Airport? Airport { get; set; }

    /// <summary>
    /// Initialised empty, so the list is never null on a new instance even when no Qfus are linked.
    /// </summary>
    public List<Qfu> Qfus { get; set; } = new();
}
