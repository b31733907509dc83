/*
 * Row shapes for tables whose contents are fixed in code: each static Instances array is the
 * complete row set. The entry-angle maps translate between the file's integer codes and the
 * EntryAngle enum.
 */
using IxbeRio.AirportManagement.AirportInformation;

namespace IxbeRio.AirportManagement.Airbus.MsAccess;

public class PepDbVersionMsAccessDto
{
    public static readonly PepDbVersionMsAccessDto[] Instances = [new() { Version = "1.0" }];

    public string Version { get; set; }
}

public class PepApplicabilityMsAccessDto
{
    public static readonly PepApplicabilityMsAccessDto[] Instances = [new() { ApplicabilityCode = 1, Designation = "ALL" }];

    public int ApplicabilityCode { get; set; }

    public string Designation { get; set; }
}

public class PepEntryAngleMsAccessDto
{
    public static readonly PepEntryAngleMsAccessDto[] Instances =
    [
        new() { EntryAngleCode = 0, Designation = "0" },
        new() { EntryAngleCode = 90, Designation = "90" },
        new() { EntryAngleCode = 180, Designation = "180" }
    ];

    public static readonly Dictionary<int, EntryAngle> EntryAngleMap = new()
    {
        [0] = EntryAngle.Angle0,
        [90] = EntryAngle.Angle90,
        [180] = EntryAngle.Angle180
    };

    /// <summary>
    /// Built from EntryAngleMap during static initialization, so it must stay declared after that
    /// field. For example, EntryAngle.Angle90 maps back to 90.
    /// </summary>
    public static readonly Dictionary<EntryAngle, int> EntryAngleReverseMap = EntryAngleMap.ToDictionary(x => x.Value, x => x.Key);

    public int EntryAngleCode { get; set; }

    public string Designation { get; set; }
}
