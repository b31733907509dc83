/*
 * Join row linking one runway to one QFU, tagged with a QFU reference code.
 */
namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepRunwayToQfusMsAccessDto
{
    public int RunwayCode { get; set; }

    public int QfuCode { get; set; }

    public int QfuRefCode { get; set; }
}
