using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Torritix.Client.Framework.AutoUpdate.Common;
using Torritix.Client.Framework.AutoUpdate.Common.Utilities;
using Torritix.Client.Framework.AutoUpdate.Interfaces;
using IO = System.IO;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    public static class RegistryUtility
    {
        /// <summary>
        ///   Examines the exit code from the HAMS to determine if the application was 
        ///   installed successfully and whether or not a reboot is required if installed.
        /// </summary>
        /// <param name="installReturnCode"> HAMS Return code</param>
        /// <param name="rebootRequired"> variable to store whether or not reboot is required  after a successful install. </param>
        /// <returns> Returns true if the Package was successfully installed, returns false if the package did not install</returns>
        public static bool AnalyzeInstallerReturnCode(int installReturnCode, ref bool rebootRequired)
        {
            bool retVal;

            // -1 is treated as a failed install with no reboot, before any enum mapping.
            if (installReturnCode != -1)
            {
                switch ((MsiReturnCodes)installReturnCode)
                {
                    //Pending restart due to some scenario like KernelMode driver is being installed by HAM behind the scenes but the return code is 0 or 3010
                    case MsiReturnCodes.ERROR_INSTALL_ALREADY_RUNNING:
                        rebootRequired = false;
                        retVal = false;
                        break;
                    //Application is installing with no Reboot
                    case MsiReturnCodes.Success:
                        rebootRequired = false;
                        retVal = true;
                        break;
                    //Application is discovered in a running state and needs to be closed before HAM will install it
                    case MsiReturnCodes.ERROR_ALREADY_RUNNING:
                        rebootRequired = false;
                        retVal = false;
                        break;
                    //If the Application cannot be installed in the background
                    case MsiReturnCodes.ERROR_INSTALL_FAILURE:
                        rebootRequired = false;
                        retVal = false;
                        break;
                    //Incorrect/Not-available File type, Patch package for an Update,
                    //Query for existing product failed (command line * is not supported)
                    case MsiReturnCodes.ERROR_INSTALL_PACKAGE_INVALID:
                        rebootRequired = false;
                        retVal = false;
                        break;
                    //If HAM does not contain the Application
                    case MsiReturnCodes.ERROR_INSTALL_ALREADY_INSTALLED:
                        rebootRequired = false;
                        retVal = false;
                        break;
                    //Update does not apply to the machine
                    case MsiReturnCodes.ERROR_PATCH_PACKAGE_REJECTED:
                        rebootRequired = false;
                        retVal = false;
                        break;
                    //Pending restart due to some scenario like KernelMode driver is being installed by HAM behind the scenes
                    case MsiReturnCodes.ERROR_SHELLEXEC_CANNOT_FIND_LIST:
                        rebootRequired = false;
                        retVal = false;
                        break;
                    //Requires Restart.
                    case MsiReturnCodes.REBOOT_SCHEDULED:
                        rebootRequired = true;
                        retVal = true;
                        break;
                    // Any code not listed here, including other non-zero MSI codes, counts as a
                    // failure.
                    default:
                        rebootRequired = false;
                        //Reason for Failure unknown
                        retVal = false;
                        break;
                }
            }
            else
            {
                rebootRequired = false;
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        ///  Get a binary value from the registry
        /// </summary>
        /// <param name="key">Name of the key to read</param>
        /// <param name="value">Name of the value to read</param>
        /// <returns>The value present under the specified key binary value</returns>
        [ExcludeFromCodeCoverage]
        public static byte[] GetBinaryValueFromRegistry(string key, string value, Architecture osArchitecture)
        {
            byte[] regValue = null;

            try
            {
                using (var regKey = RegistryHelper.GetRegBaseKey(osArchitecture))
                using (var subKey = regKey.OpenSubKey(key, false))
                {
                    //if sub key doesn't exist throw error
                    if (subKey?.GetValue(value) != null)
                        regValue = (byte[])subKey.GetValue(value);
                    else
                        Log.Error(@"Utilities.GetStringValueFromRegistry: Registry entry """ + key + @"\" + value + @""" does not exist");
                }

            }
            catch (Exception exc)
            {
                Log.Error("Utilities.GetBinaryValueFromRegistry: " + exc.ToString());
                Log.Error("Utilities.GetBinaryValueFromRegistry: Registry key likely does not exist or service does not have access");
            }

            return regValue;
        }

        /// <summary>
        /// To get all value names under a single registry key.
        /// </summary>
        /// <param name="key">Registry key from which to collect values.</param>
        /// <returns>An array of strings containing all of the value names.</returns>
        [ExcludeFromCodeCoverage]
        public static string[] GetValueNamesFromRegistryKey(string key, Architecture osArchitecture)
        {
            string[] regValues = null;

            try
            {
                using (var regKey = RegistryHelper.GetRegBaseKey(osArchitecture))
                using (var subKey = regKey.OpenSubKey(key, false))
                {
                    //if sub key doesn't exist throw error
                    if (subKey != null)
                        regValues = subKey.GetValueNames();
                    else
                        Log.Error(@"Utilities.GetStringValueFromRegistry: Registry entry """ + key + @""" does not exist");
                }

            }
            catch (Exception exc)
            {
                Log.Error("Utilities.GetValueNamesFromRegistry: " + exc.ToString());
                Log.Error("Utilities.GetValueNamesFromRegistry: Registry key likely does not exist or service does not have access");
            }

            return regValues;
        }

        /// <summary>
        /// Deletes a value from a key.
        /// </summary>
        /// <param name="key">Registry key that the value exists under.</param>
        /// <param name="name">Value name to delete.</param>
        /// <returns>True if the value was deleted, false if not.</returns>
        [ExcludeFromCodeCoverage]
        public static bool DeleteValueNameFromRegistryKey(string key, string name, Architecture osArchitecture)
        {
            bool deleted;

            try
            {
                using (var regKey = RegistryHelper.GetRegBaseKey(osArchitecture))
                using (var subKey = regKey.OpenSubKey(key, true))
                {
                    //if sub key doesn't exist throw error
                    if (subKey != null)
                    {
                        subKey.DeleteValue(name);
                        deleted = true;
                        Log.Info("Successfully deleted " + name + " from registry.");
                    }
                    else
                    {
                        Log.Error(@"Utilities.DeleteValueFromRegistry: Registry entry """ + key + @""" does not exist");
                        deleted = false;
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error("Utilities.DeleteValueFromRegistry: " + exc.ToString());
                Log.Error("Utilities.DeleteValueFromRegistry: Registry key likely does not exist or service does not have access");
                deleted = false;
            }

            return deleted;
        }

        /// <summary>
        /// Set install status regkey for app that is being installed as part of update job.
        /// </summary>
        public static void SetInstallStatusRegKey(InstallStatus installStatus, string productName, Architecture osArchitecture)
        {
            const string installStatusRegKeyPath = "Software\\Torritix\\AutoUpdatePlugin\\UpdateManager";

            try
            {
                // The UpdateManager key is only opened, never created, so it must already exist.
                using (var regkey = RegistryHelper.GetRegBaseKey(osArchitecture).OpenSubKey(installStatusRegKeyPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (regkey == null)
                    {
                        Log.Error(@"Could not open key: " + installStatusRegKeyPath + productName);
                        throw new Exception(@"Could not open key: " + installStatusRegKeyPath + productName);
                    }
                    regkey.SetValue(productName + "-InstallStatus", (Int32)installStatus);
                    Log.Info(productName + " installation status is " + installStatus);
                }
            }
            catch (Exception ex)
            {
                Log.Error("An error occured while trying to set the InstallStatus registry key.");
                Log.Trace(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Get install status registry key for app
        /// </summary>
        public static InstallStatus GetInstallStatusRegKey(string productName, Architecture architecture)
        {
            var installStatus = default(InstallStatus);
            const string installStatusRegKeyPath = "Software\\Torritix\\AutoUpdatePlugin\\UpdateManager";

            var installStatusRegKey = productName + "-InstallStatus";

            try
            {
                using (var regKey = RegistryHelper.GetRegBaseKey(architecture).OpenSubKey(installStatusRegKeyPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (regKey == null)
                    {
                        Log.Trace("GetInstallStatusRegKey - does not exist: " + installStatusRegKeyPath);
                        return installStatus;
                    }

                    if (regKey.GetValue(installStatusRegKey) == null)
                    {
                        Log.Trace("GetInstallStatusRegKey - " + installStatusRegKey + " does not exist in registry.");
                        return installStatus;
                    }

                    var installStatusKeyValue = regKey.GetValue(installStatusRegKey);

                    // Guards the cast so a stale or foreign number in the registry is never turned
                    // into an undefined enum value.
                    if (Enum.IsDefined(typeof(InstallStatus), installStatusKeyValue))
                    {
                        installStatus = (InstallStatus)installStatusKeyValue;
                    }
                    else
                    {
                        throw new Exception(String.Format("Could not get value from path: {0}, installStatusKeyValue: {1}", installStatusRegKeyPath, installStatusKeyValue));
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Error("An error occured while trying to get the InstallStatus regkey for " + productName);
                Log.Trace(ex.ToString());
                throw;
            }
            return installStatus;
        }
    }
}
