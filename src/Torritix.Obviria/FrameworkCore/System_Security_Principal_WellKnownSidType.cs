using System.Security.Principal;


namespace Torritix.Obviria.FrameworkCore
{
    public static class System_Security_Principal_WellKnownSidType
    {

        /// <summary>
        ///     The SID string (<c>S-1-5-…</c>) of a well-known account that needs no domain.
        /// </summary>
        public static string ToIdentifier(this WellKnownSidType sidType)
        {

            return new SecurityIdentifier(sidType, null).Value;

        }

    }

}
