/*
 * Holds one constant: the path of a .7z archive under /Airspace/Data.
 */
namespace IxbeRio.AirportManagement.Airspace;

public static class FirFilterListDataVFSItems
{
    public const string ZipFile = "/Airspace/Data/FirFilterList.7z";
}
