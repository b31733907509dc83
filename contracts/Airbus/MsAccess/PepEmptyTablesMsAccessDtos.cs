/*
 * Row shapes for four tables that hold only integer codes, plus an optional designation for QFU
 * sets. Three of them tie their own code to a QfuCode.
 */
namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepGoaObstaclesMsAccessDto
{
    public int GoaObstacleCode { get; set; }

    public int QfuCode { get; set; }
}

public class PepQfuSetMsAccessDto
{
    public int QfuSetCode { get; set; }

    public string? Designation { get; set; }
}

public class PepQfuSetElementsMsAccessDto
{
    public int QfuSetCode { get; set; }

    public int QfuCode { get; set; }
}

public class PepSidConstraintsMsAccessDto
{
    public int SidConstraintCode { get; set; }

    public int QfuCode { get; set; }
}
