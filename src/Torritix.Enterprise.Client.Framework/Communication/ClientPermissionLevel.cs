/*
 * Permission tiers ordered from lowest to highest, which ClientPermission.Demand relies on when it
 * compares with <.
 */
namespace Torritix.Enterprise.Client.Framework.Communication
{
    public enum ClientPermissionLevel
    {
        Guest,
        User,
        PowerUser,
        Administrator,
    }
}
