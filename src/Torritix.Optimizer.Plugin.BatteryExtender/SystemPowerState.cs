using system = System;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework.Extension;
using LorveVan.ManagementEvent;

namespace RalveZa.Plugin.BatteryExtender
{
    /// <summary>
    /// class to manage detection and changes of system power state.
    /// </summary>
    public class SystemPowerState : ISystemPowerState
    {
        /// <summary>
        /// IsSystemOSAC
        /// </summary>
        /// <returns></returns>
        public bool IsSystemOnAC()
        {
            // The power source is queried on every call; this class keeps no cached state between
            // calls.
            return SystemPowerWatcher.IsSystemPluggedIn();
        }
    }
}
