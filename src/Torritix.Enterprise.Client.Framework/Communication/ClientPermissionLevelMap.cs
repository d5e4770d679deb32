/*
 * Converts between Windows built-in roles and client permission levels in both directions.
 * ExternalRequestContext uses the role-to-level direction to rank a caller's group memberships.
 */
using System;
using System.Security.Principal;

namespace Torritix.Enterprise.Client.Framework.Communication
{
    internal static class ClientPermissionLevelMap
    {
        /// <summary>
        /// Every named WindowsBuiltInRole maps to a level. Only values outside the enum reach the
        /// default case and throw.
        /// </summary>
        public static ClientPermissionLevel Translate(WindowsBuiltInRole builtInRole)
        {
            switch (builtInRole)
            {
                case WindowsBuiltInRole.Administrator:
                    return ClientPermissionLevel.Administrator;
                case WindowsBuiltInRole.User:
                    return ClientPermissionLevel.User;
                case WindowsBuiltInRole.Guest:
                    return ClientPermissionLevel.Guest;
                case WindowsBuiltInRole.PowerUser:
                    return ClientPermissionLevel.PowerUser;
                // The operator and replicator roles grant no more than the ordinary User level.
                case WindowsBuiltInRole.AccountOperator:
                case WindowsBuiltInRole.SystemOperator:
                case WindowsBuiltInRole.PrintOperator:
                case WindowsBuiltInRole.BackupOperator:
                case WindowsBuiltInRole.Replicator:
                    return ClientPermissionLevel.User;
                default:
                    throw new ArgumentOutOfRangeException("builtInRole", builtInRole, null);
            }
        }

        /// <summary>
        /// The reverse mapping covers only the four matching roles, so a round trip loses operator
        /// roles. For example, AccountOperator becomes User, which translates back to
        /// WindowsBuiltInRole.User.
        /// </summary>
        public static WindowsBuiltInRole Translate(ClientPermissionLevel permissionLevel)
        {
            switch (permissionLevel)
            {
                case ClientPermissionLevel.Guest:
                    return WindowsBuiltInRole.Guest;
                case ClientPermissionLevel.User:
                    return WindowsBuiltInRole.User;
                case ClientPermissionLevel.PowerUser:
                    return WindowsBuiltInRole.PowerUser;
                case ClientPermissionLevel.Administrator:
                    return WindowsBuiltInRole.Administrator;
                default:
                    throw new ArgumentOutOfRangeException("permissionLevel", permissionLevel, null);
            }
        }
    }
}
