/*
 * Detects the hardware context for the proximity sensor plugin and keeps its persistent settings
 * usable. It binds the PersistentSettings type to an XML file under local application data,
 * identifies the platform by matching PCI device IDs reported through WMI, and probes two sensors
 * by fixed GUIDs. It also reconciles the BIOS CameraVisionSensing setting with the human-presence
 * privacy flag. Each method logs through _Logger and, on failure, falls back to a default result
 * (Others, None or false), except the retry path in SavePersistentSettingsFile.
 */
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Selector;
using Torritix.Obviria.Configuration.Storage;
using System;
using System.IO;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using LorveVan;
using RalveZa.Contract;
using RalveZa.Contract.ProximitySensor;
using RalveZa.Plugin.ProximitySensor.Container;
using RalveZa.Plugin.ProximitySensor.Extensions;
using RalveZa.Plugin.ProximitySensor.Settings;
using RalveZa.Contract.Settings;
using Windows7.Sensors;
using System.Management;

namespace RalveZa.Plugin.ProximitySensor
{
    /// <summary>
    /// ProximitySensor plugin.
    /// </summary>
    public sealed partial class ProximitySensor : Plugin<ProximitySensor>, IProximitySensor, IContract
    {
        #region Constructor

        #endregion

        #region Methods

        /// <summary>
        /// Creates a configuration file from the persistent setting and
        /// loads the content of said file.
        /// </summary>
        private void SavePersistentSettingsFile()
        {
            // The first attempt binds PersistentSettings to whatever file already exists; if that
            // fails, for example because the file cannot be read as XML storage, the catch path
            // starts over from an empty file.
            try
            {
                XmlFileStorage storage = new XmlFileStorage(ApplicationData.GetLocalPathName("ProximitySensor.cfg"));
                // FirstReadLastWriteSelector wraps the single storage, so PersistentSettings reads
                // and writes go to this one file.
                ConfigManager.Configure(typeof(PersistentSettings), new FirstReadLastWriteSelector(storage), true);
                _Logger.Info($"{PluginName} - Persistent settings file configured.");
            }
            catch (Exception exp)
            {
                _Logger.Error($"{PluginName} - SavePersistentSettingsFile: Exception: ", exp);
                // The file is deleted before the storage is rebuilt, so any stored persistent
                // settings are lost and the configuration starts fresh. This retry has no try
                // block of its own, so an exception here reaches the caller.
                string fname = ApplicationData.GetLocalPathName("ProximitySensor.cfg");
                File.Delete(fname);
                XmlFileStorage storage = new XmlFileStorage(fname);
                ConfigManager.Configure(typeof(PersistentSettings), new FirstReadLastWriteSelector(storage), true);
                _Logger.Info($"{PluginName} - Persistent settings file configured.");
            }
        }

        /// <summary>
        /// This Function detect the Platform of the Device 
        /// Returns what platform Device is of
        /// </summary>
        private Constants.Platform DetectPlatform()
        {
            try
            {
                // Enumerates every Plug and Play entity known to WMI and scans their DeviceID
                // strings for one of a fixed set of PCI IDs.
                ManagementObjectSearcher search = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");
                ManagementObjectCollection collection = search.Get();
                // The first entity whose ID matches decides the result, so the WMI enumeration
                // order matters if more than one known ID is present.
                foreach (var obj in collection)
                {
                    // Convert.ToString turns a missing DeviceID into an empty string, so such
                    // entities fail every Contains test and are skipped.
                    string deviceId = Convert.ToString(obj["DeviceID"]);
                    // This vendor prefix is only a pre-filter. Entities with the prefix but none
                    // of the listed device IDs are passed over and the loop continues.
                    if (deviceId.Contains("PCI\\VEN_8086"))
                    {
                        if (deviceId.Contains("PCI\\VEN_8086&DEV_02FC"))
                        {
                            _Logger.Info(string.Format("{0} - Chipset: CML-U and Device ID: {1}", PluginName, obj["DeviceID"]));
                            return Constants.Platform.CMLU;
                        }
                        else if (deviceId.Contains("PCI\\VEN_8086&DEV_06FC"))
                        {
                            _Logger.Info(string.Format("{0} - Chipset: CML-H and Device ID: {1}", PluginName, obj["DeviceID"]));
                            return Constants.Platform.CMLH;
                        }
                        else if (deviceId.Contains("PCI\\VEN_8086&DEV_9DFC"))
                        {
                            _Logger.Info(string.Format("{0} - Chipset: WHL-U and Device ID: {1}", PluginName, obj["DeviceID"]));
                            return Constants.Platform.WHLU;
                        }
                        else if (deviceId.Contains("PCI\\VEN_8086&DEV_A0FC") || deviceId.Contains("PCI\\VEN_8086&DEV_43FC"))
                        {
                            // Two different device IDs both map to TGL, although the log labels
                            // them as Others.
                            _Logger.Info(string.Format("{0} - Chipset: Others and Device ID: {1}", PluginName, obj["DeviceID"]));
                            return Constants.Platform.TGL;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{PluginName} - Exception occurred in DetectPlatform() method.", ex);
            }
            // Reached when no entity matches or when the WMI query throws; both cases give
            // Platform.Others.
            return Constants.Platform.Others;
        }

        /// <summary>
        /// This Function detect the Sensor present on the Device 
        /// Returns what Sensor Type Device has
        /// </summary>
        internal Constants.SensorType DetectSensor()
        {
            // Both references are declared outside the try blocks so a failed lookup leaves them
            // null, which the later checks treat as the sensor being absent.
            Sensor sensor = null;
            Sensor sensorcvf = null;
            try
            {
                bool isTof;
                // A lookup failure is only logged. It does not abort detection, so the second
                // sensor is still probed.
                try
                {
                    sensor = SensorManager.GetSensorByID(new Guid("D3557FC2C9FF403FBC155D1A6A06CE32"));
                }
                catch (Exception ex)
                {
                    _Logger.Warn($"{PluginName} - Exception occurred while finding ToF Sensor.", ex);
                }
                if (sensor != null)
                {
                    // Events are turned off on the found sensor because it is used here only to
                    // test for presence.
                    sensor.DisableEvents();
                    _Logger.Info($"{PluginName} - Sensor is available. Sensor Type is ToF.");
                    isTof = true;
                }
                else
                {
                    isTof = false;
                    _Logger.Warn($"{PluginName} - ToF Sensor is not available.");
                }

                // Same pattern as the first sensor. Note that a failure here is logged as an
                // error, while the first sensor's failure is logged as a warning.
                bool isCvf;
                try
                {
                    sensorcvf = SensorManager.GetSensorByID(new Guid("EB019CD6822749158D2460C414B79815"));
                }
                catch (Exception ex)
                {
                    _Logger.Error($"{PluginName} - Exception occurred while finding CvF Sensor.", ex);
                }

                if (sensorcvf != null)
                {
                    sensorcvf.DisableEvents();
                    _Logger.Info($"{PluginName} - Sensor is available. Sensor Type is CvF.");
                    isCvf = true;
                }
                else
                {
                    isCvf = false;
                    _Logger.Warn($"{PluginName} - CvF Sensor is not available.");
                }

                // The two flags map to four results. For example, ToF found and CvF not found
                // gives SensorType.ToF, and neither found gives None.
                if (isTof && isCvf)
                {
                    _Logger.Info(string.Format("{0} - Sensor Type is {1}.", PluginName, Constants.SensorType.ToFandCvF));
                    return Constants.SensorType.ToFandCvF;
                }
                else if (isTof)
                {
                    _Logger.Info(string.Format("{0} - Sensor Type is {1}.", PluginName, Constants.SensorType.ToF));
                    return Constants.SensorType.ToF;
                }
                else if (isCvf)
                {
                    _Logger.Info(string.Format("{0} - Sensor Type is {1}.", PluginName, Constants.SensorType.CvF));
                    return Constants.SensorType.CvF;
                }
                else
                {
                    _Logger.Info(string.Format("{0} - Sensor Type is {1}.", PluginName, Constants.SensorType.None));
                    return Constants.SensorType.None;
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{PluginName} - Exception occurred in DetectSensor() method.", ex);
            }
            // Reached only if the outer try throws, for example from logging or DisableEvents; the
            // result is then None.
            return Constants.SensorType.None;
        }

        /// <summary>
        /// This Function checks that the camera vision sensing setting matches the privacy setting
        /// and updates it if not. Returns true if they match or the update succeeded else False
        /// </summary> 
        private static bool ValidateCameraVisionSensing()
        {
            try
            {
                // Reads the setting owned by the BIOS attributes plugin through the string key; a
                // null or empty value is treated as unavailable.
                string cameraVisionSensingValue = "IBiosAttributes.Settings.CameraVisionSensing".GetSetting();

                if (!string.IsNullOrEmpty(cameraVisionSensingValue))
                {
                    // The comparison ignores case, so "Enabled" or "ENABLED" count as enabled. Any
                    // other non-empty value, such as "Disabled", counts as disabled.
                    bool isCameraVisionSensingEnabled = cameraVisionSensingValue.ToLower().Equals("enabled");

                    // The privacy flag is the source of truth; when the two differ, the BIOS
                    // setting is changed to match it, never the other way round.
                    var privacyEnabled = ProximitySensorConfiguration.HumanPresenceClient.ApplicationSettings.GetPrivacyEnabled();
                    _Logger.Debug(string.Format("Privacy enabled value is {0}", privacyEnabled));
                    // Privacy true maps to "Enabled". So if the BIOS value is "Disabled" and
                    // privacy is true, SetSetting is called with "Enabled".
                    string privacyAsString = privacyEnabled ? "Enabled" : "Disabled";
                    if (isCameraVisionSensingEnabled == privacyEnabled)
                    {
                        _Logger.Info($"CameraVisionSensing setting in BIOSAttributes plugin and PrivacyEnabled value in ProximitySensor plugin are same.");
                        return true;
                    }
                    else
                    {
                        _Logger.Info($"CameraVisionSensing setting in BIOSAttributes plugin and PrivacyEnabled value in ProximitySensor plugin are not same and so updating the value.");
                        Result result = "IBiosAttributes.Settings.CameraVisionSensing".SetSetting(privacyAsString);
                        // The result is checked as succeeded, then failed, then cancelled.
                        // Succeeded returns true; failed or cancelled return false.
                        if (SettingsChangeResultEx.IsSucceeded(result))
                        {
                            return true;
                        }
                        else if (SettingsChangeResultEx.IsFailed(result, out DisplayableValue<string>? reason))
                        {
                            _Logger.Error($"Failed to set CameraVisionSensing setting in BIOSAttributes plugin. Reason: {reason}");
                            return false;
                        }
                        else if (SettingsChangeResultEx.IsCancelled(result))
                        {
                            _Logger.Info($"Set operation for CameraVisionSensing setting in BIOSAttributes plugin is cancelled.");
                            return false;
                        }
                    }
                }
                // Reached when the value is null or empty, and also when the set result is none of
                // succeeded, failed or cancelled. In that second case the message says unavailable
                // even though a value was read.
                _Logger.Error($"CameraVisionSensing from IBIOSAttributes plugin is unavailable. {cameraVisionSensingValue}");
            }
            catch (Exception ex)
            {
                _Logger.Error($"Exception occurred while validating camera vision sensing with CameraBasedDetection.", ex);
            }
            // Returns false for every path that did not return a result above, including
            // exceptions.
            return false;
        }

        #endregion
    }
}
