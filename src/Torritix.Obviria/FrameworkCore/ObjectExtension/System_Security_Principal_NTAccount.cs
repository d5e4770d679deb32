using System.Security.Principal;


namespace Torritix.Obviria.FrameworkCore.ObjectExtension
{
    public static class System_Security_Principal_NTAccount
    {

        /// <summary>
        ///     The user principal name of a <c>DOMAIN\user</c> account: <c>user@DOMAIN</c>.
        /// </summary>
        public static string GetUserPrincipalName(this NTAccount account)
        {

            var parts = account.Value.Split('\\');

            return parts.Length == 2 ? parts[1] + "@" + parts[0] : account.Value;

        }

    }

}
