/*
 * Receives callbacks from the human presence service client for the proximity sensor plugin and
 * turns them into result properties, plugin state changes and onboarding toasts. OnSuccess and
 * OnError record the outcome of a feature request in Success, ErrorType and ErrorDescription, and
 * OnError also signals the reset event. OnEvent handles only user-detected and
 * external-monitor-connected events, each gated by feature settings and a persisted counter that
 * caps how many toasts are shown. Reset clears Success and unsignals the event before the listener
 * is reused.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract.Common;
using RalveZa.Contract.Toast;
using RalveZa.Plugin.ProximitySensor.Container;
using RalveZa.Plugin.ProximitySensor.Settings;
using HumanPresenceServiceClient;

namespace RalveZa.Plugin.ProximitySensor.Library.IUASLibrary
{
    [ExcludeFromCodeCoverage]
    public class FeatureListener : IFeatureCallBackListener, IFeatureCallback
    {
        /// <summary>
        /// One logger shared by every instance, since it is static.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(FeatureListener));
        /// <summary>
        /// Starts unsignalled and is signalled only in OnError; it stays signalled until Reset is
        /// called.
        /// </summary>
        private readonly ManualResetEvent _FeatureResponse;

        /// <summary>
        /// True after OnSuccess, false after Reset or OnError.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Written only by OnError and not cleared by Reset, so it keeps the last error's value
        /// even after a later success.
        /// </summary>
        public string ErrorType { get; set; }

        public string ErrorDescription { get; set; }

        public FeatureListener()
        {
            _FeatureResponse = new ManualResetEvent(false);
            // The event was just created unsignalled, so this call mainly puts Success into its
            // known false state.
            Reset();
        }

        /// <summary>
        /// Prepares for a new request by clearing Success and unsignalling the event; ErrorType and
        /// ErrorDescription keep their previous values.
        /// </summary>
        public void Reset()
        {
            Success = false;
            _FeatureResponse.Reset();
        }

        /// <summary>
        /// OnSuccess method to list the details once the feature is success
        /// </summary>
        /// <param name="featureType"></param> FeatureType
        /// <param name="responseType"></param> ResponseType
        public void OnSuccess(FeatureType featureType, ResponseType responseType)
        {
            // Success is set for every response type, including ones the switch below does not
            // list; only the logging depends on the type.
            Success = true;

            // Response types other than these two are accepted without a log line.
            switch (responseType)
            {
                case ResponseType.EnableSuccess:
                    _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Feature Type: {featureType}, Response Status: Enable Success");
                    break;

                case ResponseType.DisableSuccess:
                    _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Feature Type: {featureType}, Response Status: Disable Success");
                    break;
            }
        }

        /// <summary>
        /// OnEvent to get the callback when the feature is triggered
        /// </summary>
        /// <param name="featureType"></param> FeatureType
        /// <param name="eventType"></param> EventType
        /// <param name="eventPayload"></param> EventPayload
        public void OnEvent(FeatureType featureType, EventType eventType, object eventPayload)
        {
            // Any other event type is ignored.
            if (eventType == EventType.ExternalMonitorConnected)
            {
                _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Event Type: {eventType}");
                ExternalMonitorConnectedCallback();
            }
            else if (eventType == EventType.UserDetected)
            {
                _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Event Type: {eventType}");

                // The count is read once here and reused for the increments below, so the value
                // written is always this starting value plus one.
                ConfigValue<int> WOAEventCount = PersistentSettings.WOAEventCount;
                _Logger.Debug($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event Count: {WOAEventCount}");

                // Toasts are allowed while the count is 0, 1 or 2; for example, a count of 2
                // passes, a toast raises it to 3, and the next event fails this check, so from 0
                // at most three toasts are counted.
                if ((int)PersistentSettings.WOAEventCount <= 2)
                {
                    var isWALEnabled = ProximitySensorConfiguration.HumanPresenceClient.LockSettings.GetIsEnabled();
                    var isWOAEnabled = ProximitySensorConfiguration.HumanPresenceClient.WakeSettings.GetIsEnabled();

                    _Logger.Debug($"{Plugin<ProximitySensor>.Instance.PluginName} - WAL status: {isWALEnabled} and WOA status: {isWOAEnabled}");

                    // Unlike the external monitor path, both lock and wake settings must be
                    // enabled here, and nothing is counted when either is off.
                    if (!isWALEnabled || !isWOAEnabled)
                    {
                        return;
                    }

                    // Send WOA event Toast to user

                    if ((bool)PersistentSettings.IsFirstToast)
                    {
                        // The first toast is sent whatever the onboarding status is; if sending
                        // fails, IsFirstToast stays true and the count is unchanged, so the next
                        // event tries again.
                        if (SendWOAEventToast())
                        {
                            _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - WOA Event - Toast triggered successfully.");

                            // Increment the WOA event count
                            PersistentSettings.WOAEventCount = WOAEventCount + 1;
                            _Logger.Debug($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event Count is incremented: {PersistentSettings.WOAEventCount}");

                            // Toast triggered successfully. Set first Toast flag to false
                            PersistentSettings.IsFirstToast = false;
                            _Logger.Debug(Plugin<ProximitySensor>.Instance.PluginName + " - WOA Event - First Toast is set to false.");
                        }
                        else
                        {
                            _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - Failure occurred when triggering WOA Event Toast.");
                        }
                    }
                    else if (!(bool)PersistentSettings.IsFirstToast)
                    {
                        // Later toasts go out only while onboarding is not completed.
                        _Logger.Debug(Plugin<ProximitySensor>.Instance.PluginName + " - WOA Event - This is not the first Toast.");

                        // Check if onboarding has already been completed
                        // If yes - no more toast needed
                        // If no - send toast
                        if ((bool)PersistentSettings.OnboardingCompletionStatus)
                        {
                            // No toast and no count change, so later events keep landing here
                            // while the count stays at or below 2.
                            _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - WOA Event - Onboarding has been completed by the user and so Toast will not be triggered.");
                        }
                        else
                        {
                            _Logger.Debug(Plugin<ProximitySensor>.Instance.PluginName + " - WOA Event - Onboarding has not been completed by the user.");

                            // Send toast
                            if (SendWOAEventToast())
                            {
                                _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - WOA Event Toast triggered successfully.");

                                // Increment the WOA event count
                                PersistentSettings.WOAEventCount = WOAEventCount + 1;
                                _Logger.Debug($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event Count is incremented: {PersistentSettings.WOAEventCount}");
                            }
                            else
                            {
                                _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - Failure occurred when triggering WOA Event Toast.");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// OnError to get the callback with error type if any.
        /// </summary>
        /// <param name="featureType"></param> FeatureType
        /// <param name="state"></param> ErrorState
        public void OnError(FeatureType featureType, Error state)
        {
            Success = false;
            // The state argument must not be null, since its members are read here.
            ErrorType = state.ErrorType.ToString();
            ErrorDescription = state.Description;

            // Error occurs check if it is because of service not installed/stopped
            if (ErrorType.Equals(HumanPresenceServiceClient.ErrorType.ContextSensingNotInstalled.ToString()) && !Plugin<ProximitySensor>.Instance.IsServiceStoppedByUser)
            {
                // A ContextSensingNotInstalled error that did not follow a user-initiated stop
                // puts the plugin into soft dependency failure; the match compares the enum
                // value's name as a string.
                Plugin<ProximitySensor>.Instance.ProximityPluginState = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.ProximitySensorICSSUnavailable);
                _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - ProximitySensor Plugin state is changed to SoftDependencyFailure due to Intel Context Sensing Service is Stopped/Uninstalled");
            }
            else if (ErrorType.Equals(HumanPresenceServiceClient.ErrorType.ContextSensingNotInstalled.ToString()) && Plugin<ProximitySensor>.Instance.IsServiceStoppedByUser)
            {
                // The same error after a user-initiated stop is expected, so only an informational
                // line is logged and the plugin state is left alone.
                _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - Service is stopped because Proximity Sensor plugin feature is disabled.");
            }
            else
            {
                _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - Some error occurred. Error type: " + ErrorType + ". Details: " + ErrorDescription);
            }

            // The flag is cleared after every error, so it excuses only one error; a later
            // ContextSensingNotInstalled without a fresh stop is treated as a failure.
            Plugin<ProximitySensor>.Instance.IsServiceStoppedByUser = false;
            // Wakes any thread waiting on the event; it stays signalled until Reset.
            _FeatureResponse.Set();
        }

        /// <summary>
        /// Method to send WOA Event Toast
        /// </summary>
        private static bool SendWOAEventToast()
        {
            // Any exception while building or adding the toast is logged and turned into false, so
            // the caller leaves its counters unchanged.
            try
            {
                // Send a toast to user
                OneButtonToastTemplate toast = new OneButtonToastTemplate(
                    Guid.NewGuid(),
                    "ProximityWOAEvent",
                    "IProximitySensor",
                    string.Empty,
                    "Toast_ProximityWOAEvent_Notification",
                    GenericToastAction.OptimizerOnboarding.ToString(),
                    "Toast_ProximityWOAEvent_Button");

                IToast toastHelper = Plugin<ProximitySensor>.Instance.CommandRouter.Get<IToast>();
                var toastNotification = toast.ToToast();
                // True only when the toast service reports Success; any other Add result counts as
                // a failure.
                return toastHelper.Add(toastNotification) == ToastAddRemoveResult.Success;
            }
            catch (Exception e)
            {
                _Logger.Error("Some error occurred while trying to send Toast event.", e);
                return false;
            }
        }

        /// <summary>
        /// External monitor connected based on the registered value of Persistent settings.
        /// </summary>
        private void ExternalMonitorConnectedCallback()
        {
            // WAL or WOA and ExternalMonitor need to be enabled and
            // the count should be less than 3 to display a toast

            var isWALEnabled = ProximitySensorConfiguration.HumanPresenceClient.LockSettings.GetIsEnabled();
            var isWOAEnabled = ProximitySensorConfiguration.HumanPresenceClient.WakeSettings.GetIsEnabled();

            // The external monitor setting is read from the lock settings object.
            var isExternalMonFeatureEnabled = ProximitySensorConfiguration.HumanPresenceClient.LockSettings.GetIsExternalMonitorEnabled();

            var extMonitorCount = PersistentSettings.ExtMonitorConnectedCounter;

            // Either lock or wake must be on, plus the external monitor setting, and fewer than
            // three prior toasts; counts 0, 1 and 2 pass, so a count of 2 shows a toast, becomes
            // 3, and later events reach the else branch.
            if ((isWALEnabled || isWOAEnabled) && isExternalMonFeatureEnabled && extMonitorCount < 3)
            {
                // Send external monitor Toast to user
                OneButtonToastTemplate toast1 = new OneButtonToastTemplate(
                    Guid.NewGuid(),
                    "ProximityExternalMonitorSetting",
                    "IProximitySensor",
                    string.Empty,
                    "Toast_ProximityExtMon_PrimaryMon_Notification",
                    GenericToastAction.OptimizerOnboarding.ToString(),
                    "Toast_ProximityExtMon_PrimaryMon_Button");

                IToast toastHelper1 = Plugin<ProximitySensor>.Instance.CommandRouter.Get<IToast>();
                var ext_monitor_notification_toast = toast1.ToToast();
                // The Add result is not checked here, so the counter below counts attempts rather
                // than confirmed toasts.
                toastHelper1.Add(ext_monitor_notification_toast);

                PersistentSettings.ExtMonitorConnectedCounter = extMonitorCount + 1;
                _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Proximity Sensor: External monitor notification sent to user ({PersistentSettings.ExtMonitorConnectedCounter} of 3)");
            }
            else
            {
                // One message covers every failing case of the condition, whether the limit was
                // reached or a setting was off.
                _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - Proximity Sensor: External monitor notification limit of 3 reached or either of ( WAL or WOA ) or External Monitor settings are disabled.");
            }
        }
    }
}
