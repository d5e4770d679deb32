using System.Windows.Forms;
using LorveVan.ManagementEvent;

namespace RalveZa.Plugin.Update
{
    /// <summary>
    /// Class implements ISystemPowerState interface.
    /// Provides methods to query 
    /// 1. the system power status(battery percentage) 
    /// 2. System plugged in AC or not
    /// </summary>
    public class SystemPowerState : ISystemPowerState
    {
        /// <summary>
        /// Method to check is plugged-in or not.
        /// </summary>
        /// <returns></returns>
        public bool IsSystemOnAC()
        {
            return SystemPowerWatcher.IsSystemPluggedIn();
        }

        /// <summary>
        /// Method to Get battery percentage
        /// </summary>
        /// <returns></returns>
        public float GetPowerStatus()
        {
            return SystemInformation.PowerStatus.BatteryLifePercent;
        }
    }
}
