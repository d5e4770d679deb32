using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.Notification;
using RalveZa.Contract.ProximitySensor;
using RalveZa.Plugin.ProximitySensor.Container;
using RalveZa.Plugin.ProximitySensor.Settings;

namespace RalveZa.Plugin.ProximitySensor
{
    /// <summary>
    /// ProximitySensor.cs
    /// Main object for Proximity Sensor plugin
    /// </summary>
    public sealed partial class ProximitySensor : Plugin<ProximitySensor>, IProximitySensor
    {
        #region IProximitySensor implementation

        /// <summary>
        /// Triggered on plugin exit.
        /// </summary>
        protected override void OnDeactivate()
        {
            PluginSettings.ValueChanging -= PluginSettings_ValueChanging;
            PluginSettings.ValueChanged -= PluginSettings_ValueChanged;
        }

        /// <summary>
        /// Callback called when notification is received
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="source"></param>
        /// <param name="eventType"></param>
        /// <param name="args"></param>
        protected override void OnNotification(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            //no defined use case to use
        }

        /// <summary>
        /// Triggered on plugin OnServiceStop
        /// </summary>
        protected override void OnStop()
        {
            SettingsHandler.Timer?.Dispose();
            if (Settings.Settings.SnoozeTimer.Value != 0)
            {
                ProximitySensorConfiguration.HumanPresenceClient.LockSettings.SetIsEnabled(true);
            }
        }

        /// <summary>
        /// Sets the onboarding status for PP and AP
        /// </summary>
        /// <param name="value"></param>
        public void SetOnboardingCompletionStatus(bool value)
        {
            PersistentSettings.OnboardingCompletionStatus = value;
        }

        /// <summary>
        /// Determines Proximity Manager key is supported or not
        /// </summary>
        /// <returns></returns>
        public bool IsCVFPlatform()
        {
            return PersistentSettings.IsCVFPlatform;
        }
        
        #endregion IProximitySensor implementation

        #region private plugin settings event handler

        /// <summary>
        /// Event handler for Value Changing of plugin settings.
        /// If the feature is being disabled while snoozed, the lock settings are re-enabled and the snooze timer is reset.
        /// If 'Lock on detection loss' is being enabled while the service is running, the snooze timer is reset.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PluginSettings_ValueChanging(object sender, ValueChangingEventArgs e)
        {
            if (e.Name.ToString().Equals("State"))
            {
                if (Convert.ToBoolean(e.ValueTo).Equals(Convert.ToBoolean(Settings.Settings.State.Value)))
                {
                    return;
                }
                if (Convert.ToBoolean(e.ValueTo)) // enabled from snooze mode
                    {
                    return;
                }
                if (Settings.Settings.SnoozeTimer.Value == 0) // snooze timer is 0 and power manager is being updated. no action req
                {
                    return;
                }

            // proximitypower disabled intentionally. unlocking system and resetting snooze time.
            ProximitySensorConfiguration.HumanPresenceClient.LockSettings.SetIsEnabled(true);
                Settings.Settings.SnoozeTimer.SetValue(0);
            }

            else if (e.Name.ToString().Equals("WalkAwayLock"))
            {
                if (!ProximitySensorConfiguration.WindowsServiceManager.IsServiceAvailable())
                {
                    return;
                }
                if (ProximitySensorConfiguration.WindowsServiceManager.GetCurrentServiceStatus() != System.ServiceProcess.ServiceControllerStatus.Running)
                {
                    return;
                }

                if (Convert.ToBoolean(e.ValueTo))
                {
                    Settings.Settings.SnoozeTimer.SetValue(0);
                }
            }
        }

        /// <summary>
        /// Event handler for Value Changed of plugin settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PluginSettings_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // No action is required as of now.
        }

        #endregion private plugin settings event handler

    }
}
