using System;
using Torritix.Obviria.Configuration;
using Torritix.Client.Framework.AutoUpdate.Interfaces;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Settings;

namespace RalveZa.Plugin.Update
{
    internal sealed class Settings : Config<Settings>
    {
        /// <summary>
        /// The current configuration state for Torritix Optimizer Automatic-update component. When false, the nightly updates feature should be disabled.
        /// This plugin as a state as well which can be queried independently. This config value as consumed by the UI allows the overall application
        /// configuration to indicate that updates are enabled or disabled.
        /// </summary>
        public static ConfigItem<bool> State => Get(true, UpdateStateMetadata());

        /// <summary>
        /// Gets flag for indicating update is available for Availability of New Version Manifest download and verification
        /// </summary>
        public static ConfigItem<bool> UpdateAvailable => Get(false, new SettingsMetadata("For Manually installing updates if true.", new[] { "True", "False" }, false, true, false));

        /// <summary>
        /// Gets flag for indicating update is in progress or completed. currently in prour Download of New Version and Installation on system
        /// </summary>
        public static ConfigItem<bool> UpdateInProgress => Get(false, new SettingsMetadata("For Manually installing updates if false.", new[] { "True", "False" }, false, true, false));

        /// <summary>
        /// Gets flag for indicating update should apply automatically after manifest download and verify
        /// False - manifest downloaded and verified for new version available (UpdateAvailable = true)
        /// </summary>
        public static ConfigItem<bool> AutoApply => Get(false, new SettingsMetadata("Automatically installing updates if true.", new[] { "True", "False" }, false, true, false));

        /// <summary>
        /// Gets flag to check deferred Installation
        /// </summary>
        public static ConfigItem<bool> DeferredInstallation => Get(false, new SettingsMetadata("User has clicked on not now if true.", new[] { "True", "False" }, false, true, false));

        /// <summary>
        /// Gets integer value to check for update period.
        /// </summary>
        public static ConfigItem<int> TimeInterval => Get(30, new SettingsMetadata("Every 30 days, by default, plugin downloads and verifies manifest and check for updates.", null, false, true, false));

        /// <summary>
        /// DCF does not maintain the state so we will track this.
        /// </summary>
        public static ConfigItem<AutoUpdateStatus> DcfAutoUpdateStatus => Get(AutoUpdateStatus.Startup, new SettingsMetadata("DCF does not maintain the state so we will track this.", null, false, true, false));
        
        /// <summary>
        /// Gets flag for indicating update request from UI
        /// </summary>
        public static ConfigItem<bool> UpdateFromUi => Get(true, new SettingsMetadata("To know request is from UI or from Toast, default value will be false.", new[] { "True", "False" }, false, true, false));

        /// <summary>
        /// Gets the version info kept before installing an update
        /// </summary>
        public static ConfigItem<string> UpgradableVersion => Get(string.Empty, new SettingsMetadata("To keep version info.", new[] { "True", "False" }, false, true, false));
        
        /// <summary>
        /// Method to handle update options
        /// </summary>
        /// <returns></returns>
        private static ConfigMetadata UpdateStateMetadata()
        {
            var supportedValues = new[] { "True", "False" };
            return new SettingsMetadata("State of Update", supportedValues, false, false, false);
        }

        /// <summary>
        /// Lock or unlock update on UI
        /// </summary>
        /// <param name="isLocked">True to lock, False to UnLock</param>
        internal static void LockState(bool isLocked)
        {
            var stateMetaData = ((SettingsMetadata)State.Metadata);
            var settingsMetadata = new SettingsMetadata(stateMetaData.Description, stateMetaData.SupportedValues, stateMetaData.IsReadOnly, stateMetaData.IsInternal, isLocked);
            State.Metadata = settingsMetadata;
        }
    }
}
