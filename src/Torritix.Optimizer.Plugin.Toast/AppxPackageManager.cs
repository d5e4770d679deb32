/*
 * Decides whether a packaged bridge app can be launched for the user who owns the shell, and
 * pre-launches it through the COM application activation manager. IsAppReadyToLaunch takes the
 * owner SID of an explorer.exe process found via WMI. It asks IsAppPackageInstalledAndReady
 * whether the package is registered, installed and verified for that SID. It then finds the user's
 * profile folder, from the registry or built from the OS drive and user name, and requires the
 * package's AppData\Local\Packages folder to exist. The folder creation time and boot time are
 * logged but do not change the result.
 */
using Torritix.Obviria.Logger;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace Torritix.Enterprise.Client.Framework.Plugin.Toast
{
    /// <summary>
    /// Failed means no shell owner SID, NotInstalled, Staged and VerifyIsFailed come from the
    /// package checks, Installed is the inner success value, FIDA means the local data folder is
    /// missing, and OkToLanuch means every check passed.
    /// </summary>
    public enum AppLaunchStatus
    {
        OkToLanuch,
        Installed,
        NotInstalled,
        Failed,
        Staged,
        VerifyIsFailed,
        FIDA
    }

    public class AppxPackageManager
    {
        [DllImport("kernel32")]
        private static extern ulong GetTickCount64();
        /// <summary>
        /// GetTickCount64 counts milliseconds since boot, so this is the uptime, and the 64-bit
        /// counter does not wrap as the 32-bit one does.
        /// </summary>
        private static TimeSpan GetSystemUpTime() => TimeSpan.FromMilliseconds(GetTickCount64());

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppxPackageManager));

        /// <summary>
        ///  Check if the bridge app is ready to launch.
        /// </summary>
        /// <param name="packageName"></param>
        /// <returns>AppLaunchStatus</returns>
        public static AppLaunchStatus IsAppReadyToLaunch(string packageName)
        {
            // Get the current user sid
            string sid = GetLoginUserSid();
            // An empty SID means no explorer.exe process with an executable path was found, and
            // the package lookup needs a SID.
            if (string.IsNullOrEmpty(sid))
            {
                _Logger.Error("Unable to get sid");
                return AppLaunchStatus.Failed;
            }

            // Check if the bridge app is installed and ready to launch
            var status = IsAppPackageInstalledAndReady(sid, packageName);
            // Any result other than Installed is passed through unchanged, so callers see which
            // package check stopped the launch.
            if (status != AppLaunchStatus.Installed)
            {
                return status;
            }

            // Determine the user name
            string userName = ConvertSidToUsername(sid);

            // Determine the drive that OS is installed
            var osDrive = Path.GetPathRoot(Environment.SystemDirectory + ".");

            // Generate the path points to the bridge app local folder
            string bridgeAppLocalFolder = string.Format(GetUserProfilePath(sid, osDrive, userName) + "\\AppData\\Local\\Packages\\" + packageName);
            // A registered package whose per-user data folder does not exist yet yields FIDA
            // rather than OkToLanuch.
            if (!Directory.Exists(bridgeAppLocalFolder))
            {
                _Logger.Error($"The bridge app local folder is not existed: {bridgeAppLocalFolder}");
                return AppLaunchStatus.FIDA;
            }

            // Determine the bridge app local folder creation time
            DirectoryInfo info = new DirectoryInfo(bridgeAppLocalFolder);
            DateTime appLocalFolderCreationTime = info.CreationTime;
            _Logger.Info($"The app local folder creation time: {appLocalFolderCreationTime.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

            // Determine the system upTime
            TimeSpan upTime = GetSystemUpTime();
            // Boot time is local now minus uptime, e.g. an uptime of 2 h 30 min read at 10:00
            // gives 07:30.
            DateTime systemBootTime = DateTime.Now - upTime;
            _Logger.Info($"The last system boot time: {systemBootTime.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

            return AppLaunchStatus.OkToLanuch;
        }

        /// <summary>
        ///  Check if the bridge app is ready to launch.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="packageName"></param>
        /// <returns>AppLaunchStatus</returns>
        public static AppLaunchStatus IsAppPackageInstalledAndReady(string sid, string packageName)
        {
            // Check if the bridge app is installed or not
            PackageManager packageManager = new PackageManager();
            // This overload of FindPackagesForUser matches by package family name for the SID, and
            // only the first match is used.
            Package package = new List<Package>(packageManager.FindPackagesForUser(sid, packageName)).FirstOrDefault();
            if (package == null)
            {
                _Logger.Error($"The bridge app is not found");
                return AppLaunchStatus.NotInstalled;
            }
            _Logger.Info($"The bridge app InstalledLocation: {package.InstalledLocation.Path}, DateCreated: {package.InstalledLocation.DateCreated.DateTime}");

            // Check if the bridge app is finished registering and installing
            var bridgeAppUser = packageManager.FindUsers(package.Id.FullName)?.FirstOrDefault(x => x.UserSecurityId.ToLowerInvariant() == sid.ToLowerInvariant());
            // FindUsers lists each user the full package name is registered for, and the SID match
            // ignores case. A package present for the user but not in the Installed state is
            // reported as Staged.
            if (bridgeAppUser is null || bridgeAppUser.InstallState != PackageInstallState.Installed)
            {
                _Logger.Error($"The owner of the bridge app is not found or the bridge app is not in Installed state");
                return AppLaunchStatus.Staged;
            }

            // Check if the bridge app is in good condition
            if (!package.Status.VerifyIsOK())
            {
                // VerifyIsOK is false when the package status reports a problem such as tampering,
                // modification or servicing, so a registered package can still fail here.
                _Logger.Error($"The bridge app has not been in the good condition yet");
                return AppLaunchStatus.VerifyIsFailed;
            }

            return AppLaunchStatus.Installed;
        }

        /// <summary>
        /// Activate the bridge app.
        /// </summary>
        /// <param name="aumid"></param>       
        /// <returns>bool</returns>
        public static bool PreLaunchUwpApp(string aumid)
        {
            // Any failure while creating the COM object or activating is logged and returned as
            // false, and the process id written to pid is not used.
            try
            {
                 _Logger.Info("Activate app [" + aumid + "]");
                var appActiveManager = new ApplicationActivationManager();
                appActiveManager.ToString();
                uint pid;
                // AO_PRELAUNCH activates the app for prelaunch, and no launch arguments are
                // passed.
                appActiveManager.ActivateApplication(aumid, string.Empty, ActivateOptions.AO_PRELAUNCH, out pid);
                return true;
            }
            catch (Exception e)
            {
                _Logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Find the current login explorer process user
        /// </summary>
        /// <returns></returns>
        private static string GetLoginUserSid()
        {
            System.Management.ManagementObjectSearcher managementObjSearcher = new System.Management.ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Process");
            System.Management.ManagementObjectCollection objSearcherCollection = managementObjSearcher.Get();

            foreach (System.Management.ManagementObject managementObj in objSearcherCollection)
            {
                if (managementObj["ExecutablePath"] != null)
                {
                    // The name is lower-cased before comparing, so EXPLORER.EXE matches too, and
                    // the first match in WMI enumeration order wins.
                    if (Path.GetFileName(managementObj["ExecutablePath"].ToString()).ToLower() == "explorer.exe")
                    {
                        // WMI copies GetOwnerSid's output parameter back into the args array, so
                        // args[0] holds the SID string after the call.
                        var args = new string[1];
                        managementObj.InvokeMethod("GetOwnerSid", args);
                        return args[0];
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Convert SID to user AD name
        /// </summary>
        /// <returns></returns>
        private static string ConvertSidToUsername(string sid)
        {
            var securityIdentifier = new SecurityIdentifier(sid);
            string name = securityIdentifier.Translate(typeof(NTAccount)).Value;
            int pos = name.IndexOf(@"\");
            if (pos >= 0 && pos != name.Length - 1)
            {
                name = name.Substring(pos + 1);
            }
            return name;
        }

        /// <summary>
        /// Get the profile folder of the user with the given SID
        /// </summary>
        /// <returns></returns>
        private static string GetUserProfilePath(string sid, string osDrive, string userName)
        {
            // ProfileList has one subkey per profile SID. A missing key gives null and falls
            // through to the constructed path.
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\" + sid))
            {
                var path = key?.GetValue("ProfileImagePath") as string;
                if (!string.IsNullOrEmpty(path))
                {
                    return Environment.ExpandEnvironmentVariables(path).TrimEnd('\\');
                }
            }
            return osDrive + "\\Users\\" + userName;
        }

        #region "Activate Bridge App"

        /// <summary>
        /// Values are passed straight to the COM activation call, so they must match the Windows
        /// ACTIVATEOPTIONS flags.
        /// </summary>
        enum ActivateOptions
        {
            None = 0x00000000,
            DesignMode = 0x00000001,
            NoErrorUI = 0x00000002,
            NoSplashScreen = 0x00000004,
            AO_PRELAUNCH = 0x02000000
        } // ACTIVATEOPTIONS;

        /// <summary>
        /// Represents the application activation manager.  
        /// Activates the application and provides process information. Also enables enumeration of the Apps running in the process.
        /// </summary>
        [ComImport, Guid("2e941141-7f97-4756-ba1d-9decde894a3d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IApplicationActivationManager
        {
            /// <summary>
            /// For this IUnknown-based interface, declaration order defines the COM vtable slots,
            /// so these methods must keep this order.
            /// </summary>
            IntPtr ActivateApplication([In] String appUserModelId, [In] String arguments,
                [In] ActivateOptions options, out UInt32 processId);

            IntPtr ActivateForFile([In] String appUserModelId, [In] IntPtr itemArray,
                [In] String verb, out UInt32 processId);

            IntPtr ActivateForProtocol([In] String appUserModelId, [In] IntPtr itemArray,
                 out UInt32 processId);
        }

        /// <summary>
        /// Creating this class with new instantiates the COM object by its CLSID, and its extern
        /// members dispatch to the interface above.
        /// </summary>
        [ComImport, Guid("45BA127D-10A8-46EA-8AB7-56EA9078943C")]//Application Activation Manager
        class ApplicationActivationManager : IApplicationActivationManager
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IntPtr ActivateApplication([In] String appUserModelId, [In] String arguments, [In] ActivateOptions options, out UInt32 processId);

            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IntPtr ActivateForFile([In] String appUserModelId, [In] IntPtr itemArray, [In] String verb, out UInt32 processId);

            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IntPtr ActivateForProtocol([In] String appUserModelId, [In] IntPtr itemArray, out UInt32 processId);
        }

        #endregion

    }
}
