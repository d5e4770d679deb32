/*
 * Treats Profile objects as equal when their Guids match. Orders profiles with different Guids by
 * ascending Priority for sorting.
 */
using System.Collections.Generic;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    /// <summary>
    /// Profile comparer to compare priority
    /// </summary>
    public class ProfileComparer : IComparer<Profile>, IEqualityComparer<Profile>
    {
        public bool Equals(Profile x, Profile y)
        {
            return System.Object.Equals(x?.Guid, y?.Guid);
        }

        public int GetHashCode(Profile profile)
        {
            return System.StringComparer.OrdinalIgnoreCase.GetHashCode(profile.Guid);
        }

        public int Compare(Profile x, Profile y)
        {
            if (System.Object.Equals(x?.Guid, y?.Guid))
            {
                return 0;
            }

            // Never returns 0 here. Equal priorities, or a null on either side, give 1.
            return x?.Priority < y?.Priority ? -1 : 1;
        }
    }

}
