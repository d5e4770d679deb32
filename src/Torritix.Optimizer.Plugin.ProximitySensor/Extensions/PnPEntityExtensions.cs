using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Management;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Plugin.ProximitySensor.Constants;

namespace RalveZa.Plugin.ProximitySensor.Extensions
{
    /// <summary>
    /// Class for Win32_PnPEntity specific properties and methods
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal static class PnPEntityExtensions
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PnPEntityExtensions));

        /// <summary>
        /// To get WMI monitor count
        /// </summary>
        /// <returns></returns>
        public static int GetWmiMonitorCount()
        {
            ManagementObjectSearcher deviceSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity where service =\"monitor\"");
            return deviceSearcher.Get().Count;
        }

        #region IsDTTDriverInstalled()
        /// <summary>
        /// This method checks if the DTT driver is installed or not based on the presence of the device in the platform.
        /// When the device is not found in the DTT platform then it indicates the driver is not installed.
        /// DeviceID: PCI\VEN_8086&DEV_9A03 ; Driver provider name: Intel
        /// </summary>
        /// <returns></returns>
        internal static bool IsDTTDriverInstalled()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPSignedDriver");

                // The first matching driver returns true at once; the rest of the list is not
                // scanned.
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    // A null DeviceID throws here, which ends the whole scan through the outer
                    // catch and yields false.
                    string deviceID = queryObj["DeviceID"].ToString();

                    string driverProvider = string.Empty;

                    // A missing DriverProviderName counts as empty, so that entry simply fails the
                    // match and the scan continues.
                    try
                    {
                        driverProvider = queryObj["DriverProviderName"].ToString();
                    }
                    catch (Exception)
                    {
                        driverProvider = string.Empty;
                    }

                    // The device ID match is case-sensitive; the provider name is upper-cased
                    // first, so any casing of "intel" matches.
                    if (deviceID.Contains("PCI\\VEN_8086&DEV_9A03") && driverProvider.ToUpper().Contains("INTEL"))
                    {
                        _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - DeviceID: " + queryObj["DeviceID"] + " with driver version " + queryObj["DriverVersion"] + " is found on the device which indicates DTT driver is installed");
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, and the method then falls through to returning
                // false.
                _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - Exception occurred in IsDTTDriverInstalled() method.", ex);
            }

            // Also logged after a failed query, not only when the device is absent.
            _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - DeviceID: PCI\\VEN_8086&DEV_9A03 is not found on the device which indicates DTT driver is not installed");
            return false;
        }
        #endregion
    }
}
