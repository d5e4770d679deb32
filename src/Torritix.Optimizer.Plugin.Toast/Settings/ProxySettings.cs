/*
 * Exposes the toast component's global notification switch as a proxy setting. The array holds a
 * single item named after PersistentSetting.GlobalNotification, offering only "True" or "False".
 * Its setter converts the incoming value to bool and forwards it to the toast, and its getter
 * reads the toast's current state.
 */
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.Enterprise.Client.Framework.Plugin.Toast.Settings
{
    internal class ProxySettings
    {
        /// <summary>
        /// create ProxySettingItem[] 
        /// </summary>
        /// <param name="toast">The toast.</param>
        /// <returns>ProxySettingsItem[]</returns>
        public static ProxySettingsItem[] CreateProxySettings(IToast toast)
        {
            return CreateProxySettingsItem(toast);
        }

        /// <summary>
        /// Creates proxy settings item
        /// </summary>
        /// <param name="toast">Toast object</param>
        /// <returns>ProxySettingsItem[]()</returns>
        private static ProxySettingsItem[] CreateProxySettingsItem(IToast toast)
        {
            var proxysettings = new List<ProxySettingsItem>();

            // Add the proxy functions
            proxysettings.Add(new ProxySettingsItem(
                new SettingsName(nameof(PersistentSetting.GlobalNotification)),
                (object value) =>
                {
                    // Convert.ToBoolean takes a bool, or the strings "True" and "False" in any
                    // case. Other strings throw FormatException out of this setter instead of
                    // returning a failure result.
                    toast.SetGlobalNotificationsEnabled(Convert.ToBoolean(value));
                    return SettingsChangeResult.Success();
                },
                () =>
                {
                    return toast.GetGlobalNotificationsEnabled();
                },
                new SettingsMetadata("Enable notifications from Torritix Optimizer", new string[] { "True", "False" }, false)));

            return proxysettings.ToArray();
        }
    }
}
