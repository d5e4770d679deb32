/*
 * Asks WMI for the Name of each Win32_VideoController and reports whether any of those names
 * contains the given vendor text.
 */
using System;
using System.Management;

namespace RalveZa.Plugin.DiscreteGraphicsPlugin
{
    /// <summary>
    /// Video controller information
    /// </summary>
    internal sealed class VideoControllerInformation
    {
        /// <summary>
        /// Check if the specific vendor graphic card is existed
        /// </summary>
        /// <param name="vendor"></param>
        /// <returns></returns>
        public static bool IsGraphicCardExisted(string vendor)
        {
            string typeProperty = "Name";
            using (var searcher = new ManagementObjectSearcher("SELECT " + typeProperty + " FROM Win32_VideoController"))
            {
                foreach (ManagementObject adapter in searcher.Get())
                {
                    // The match is a case-insensitive substring search under the current culture,
                    // so "nvidia" matches a name containing "NVIDIA". The first match returns
                    // true; no controllers, or none that match, give false.
                    if ((adapter.Properties.Count > 0) && (adapter.Properties[typeProperty].Value.ToString().IndexOf(vendor, StringComparison.CurrentCultureIgnoreCase) >= 0))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
