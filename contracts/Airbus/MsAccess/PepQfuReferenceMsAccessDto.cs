/*
 * Row shape for a QFU reference code and its designation, referenced by QfuRefCode in
 * runway-to-QFU rows.
 */
namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepQfuReferenceMsAccessDto
{
    public int QfuRefCode { get; set; }

    public string Designation { get; set; }
}
