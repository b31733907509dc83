/*
 * Permission names for the module, each built by string concatenation from GroupName. For example,
 * QfusPermissions.Create is "AirportManagement.Qfus.Create" and
 * ReadonlyAirportInformation.Obstacle is "AirportManagement.ReadonlyAirportInformation.Obstacle".
 * Renaming any segment changes every name under it, and grants already stored under the old string
 * no longer match.
 */
namespace IxbeRio.AirportManagement.Permissions;

public static class AirportManagementPermissions
{
    public const string GroupName = "AirportManagement";

    public static class QfusPermissions
    {
        public const string Default = GroupName + ".Qfus";
        public const string Create = Default + ".Create";
        public const string Edit = Default + ".Edit";
        public const string Delete = Default + ".Delete";
    }

    public static class QfuEosidSettingsPermissions
    {
        public const string Default = GroupName + ".QfuEosidSettings";
        public const string Create = Default + ".Create";
        public const string Edit = Default + ".Edit";
        public const string Delete = Default + ".Delete";
    }

    public static class AuthorizedAirports
    {
        public const string Default = GroupName + ".AuthorizedAirports";
        public const string Create = Default + ".Create";
        public const string Edit = Default + ".Edit";
        public const string Delete = Default + ".Delete";
    }

    /// <summary>
    /// Has one child per kind of data served by the read-only integration service, instead of
    /// create, edit and delete children.
    /// </summary>
    public static class ReadonlyAirportInformation
    {
        public const string Default = GroupName + ".ReadonlyAirportInformation";
        public const string Airport = Default + ".Airport";
        public const string Runway = Default + ".Runway";
        public const string Qfu = Default + ".Qfu";
        public const string AirbusQfu = Default + ".AirbusQfu";
        public const string BombardierQfu = Default + ".BombardierQfu";
        public const string Obstacle = Default + ".Obstacle";
    }
}
