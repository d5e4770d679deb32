/*
 * Receives callbacks from the context sensing client and turns them into plugin state changes and
 * toast notifications. OnSuccess and OnError record the outcome of an enable or disable request in
 * Success, ErrorType and ErrorDescription. OnError also sets a ManualResetEvent, and Reset clears
 * that event along with Success before a new request. OnEvent handles EVENT_EXTMON and EVENT_WOA
 * by reading the lock and wake settings from the shared HumanPresenceClient and the persisted
 * counters. It then posts a one-button toast through the plugin's IToast command, with each kind
 * capped by its counter. Other event types are ignored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using ContextSensingClient;
using Torritix.Obviria;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract.Common;
using RalveZa.Contract.Toast;
using RalveZa.Plugin.ProximitySensor.Container;
using RalveZa.Plugin.ProximitySensor.Settings;

namespace RalveZa.Plugin.ProximitySensor.Library.ICSSLibrary
{
    [ExcludeFromCodeCoverage]
    public class FeatureListener : IFeatureCallBackListener, IFeatureCallback
    {

        /// <summary>
        /// Static, so every listener instance writes to the same logger.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(FeatureListener));
        /// <summary>
        /// Starts unsignaled and is set only in OnError, so anyone waiting on it is released by an
        /// error callback, not by OnSuccess.
        /// </summary>
        private readonly ManualResetEvent _FeatureResponse;

        /// <summary>
        /// True after OnSuccess; false after construction, Reset or OnError.
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// Not cleared by Reset, so after a later success it still holds the last error's text.
        /// </summary>
        public string ErrorType { get; set; }
        public string ErrorDescription { get; set; }

        public FeatureListener()
        {
            _FeatureResponse = new ManualResetEvent(false);
            // Repeats the initial state so construction and reuse go through the same path.
            Reset();
        }

        /// <summary>
        /// Meant to run before a new request so an earlier result or signal is not mistaken for the
        /// new one.
        /// </summary>
        public void Reset()
        {
            Success = false;
            _FeatureResponse.Reset();
        }

        /// <summary>
        /// Success is set for any response type; only enable and disable responses are logged.
        /// </summary>
        public void OnSuccess(FeatureType featureType, ResponseType responseType)
        {
            Success = true;
            switch (responseType)
            {
                case ResponseType.ENABLE_RESPONSE:
                    _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Feature Type: {featureType}, Response Status: Enable Success");
                    break;
                case ResponseType.DISABLE_RESPONSE:
                    _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Feature Type: {featureType}, Response Status: Disable Success");
                    break;
            }
        }

        public void OnEvent(FeatureType featureType, EventType eventType, object eventPayload)
        {
            if (eventType == EventType.EVENT_EXTMON)
            {
                _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Event Type: {eventType}");
                ExternalMonitorConnectedCallback();
            }
            else if (eventType == EventType.EVENT_WOA)
            {
                _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Event Type: {eventType}");

                // The count is read once here, and both increments below add one to this snapshot,
                // for example 1 is stored back as 2.
                ConfigValue<int> woaEventCount = PersistentSettings.WOAEventCount;
                _Logger.Debug($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event Count: {woaEventCount}");

                // Counts 0, 1 and 2 go on, so at most three successful WOA toasts are counted
                // before events are dropped.
                if ((int)PersistentSettings.WOAEventCount > 2)
                {
                    return;
                }

                // The results are dynamic, so the negations below are resolved at runtime; both
                // settings must be enabled to continue.
                dynamic walStatus = ProximitySensorConfiguration.HumanPresenceClient.LockSettings.GetIsEnabled();
                dynamic woaStatus = ProximitySensorConfiguration.HumanPresenceClient.WakeSettings.GetIsEnabled();
                _Logger.Debug($"{Plugin<ProximitySensor>.Instance.PluginName} - WAL status: {walStatus} and WOA status: {woaStatus}");

                if (!walStatus || !woaStatus)
                {
                    return;
                }

                // The first toast is sent whatever the onboarding status. If sending fails,
                // IsFirstToast stays true, so the next WOA event takes this branch again.
                if (PersistentSettings.IsFirstToast)
                {
                    if (SendWOAEventToast())
                    {
                        _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event - Toast triggered successfully.");
                        PersistentSettings.WOAEventCount = woaEventCount + 1;
                        _Logger.Debug($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event Count is incremented: {PersistentSettings.WOAEventCount}");

                        PersistentSettings.IsFirstToast = false;
                        _Logger.Debug($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event - First Toast is set to false.");
                    }
                    else
                    {
                        _Logger.Error($"{Plugin<ProximitySensor>.Instance.PluginName} - Failure occurred when triggering WOA Event Toast.");
                    }
                    return;
                }

                if (PersistentSettings.IsFirstToast)
                {
                    return;
                }
                _Logger.Debug($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event - This is not the first Toast.");

                // After the first toast, further toasts are sent only while onboarding is not
                // marked complete.
                if (PersistentSettings.OnboardingCompletionStatus)
                {
                    _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event - Onboarding has been completed by the user and so Toast will not be triggered.");
                    return;
                }

                _Logger.Debug($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event - Onboarding has not been completed by the user.");

                // A failed send leaves the count unchanged, so failures do not use up the
                // three-toast limit.
                if (SendWOAEventToast())
                {
                    _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event Toast triggered successfully.");
                    PersistentSettings.WOAEventCount = woaEventCount + 1;
                    _Logger.Debug($"{Plugin<ProximitySensor>.Instance.PluginName} - WOA Event Count is incremented: {PersistentSettings.WOAEventCount}");
                }
                else
                {
                    _Logger.Error($"{Plugin<ProximitySensor>.Instance.PluginName} - Failure occurred when triggering WOA Event Toast.");
                }
            }
        }

        /// <summary>
        /// Sorts errors by comparing the enum name text of state.ErrorType with the client's
        /// ErrorType values.
        /// </summary>
        public void OnError(FeatureType featureType, Error state)
        {
            Success = false;
            ErrorType = state.ErrorType.ToString();
            ErrorDescription = state.Description;

            if (ErrorType.Equals(global::ContextSensingClient.ErrorType.ERROR_DEPENDENCY_MISSING.ToString()))
            {
                // A missing dependency sets a soft dependency failure whether or not the service
                // was stopped by the user.
                Plugin<ProximitySensor>.Instance.ProximityPluginState = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.ProximitySensorDTTDriverUnavailable);
                _Logger.Error($"{Plugin<ProximitySensor>.Instance.PluginName} - Plugin state is changed to SoftDependencyFailure as DTT driver is unavailable/uninstalled at this moment. Details: {ErrorDescription}");
            }
            else if (ErrorType.Equals(global::ContextSensingClient.ErrorType.ERROR_SERVICE_NOT_READY.ToString()) && !Plugin<ProximitySensor>.Instance.IsServiceStoppedByUser)
            {
                // Service not ready without a user stop is treated as the service being
                // unavailable and changes the plugin state.
                Plugin<ProximitySensor>.Instance.ProximityPluginState = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.ProximitySensorICSSUnavailable);
                _Logger.Error($"{Plugin<ProximitySensor>.Instance.PluginName} - Plugin state is changed to SoftDependencyFailure due to Intel Context Sensing service is Stopped/Uninstalled.");
            }
            else if (ErrorType.Equals(global::ContextSensingClient.ErrorType.ERROR_SERVICE_NOT_READY.ToString()) && Plugin<ProximitySensor>.Instance.IsServiceStoppedByUser)
            {
                // A user-initiated stop leaves the plugin state untouched and logs at info level
                // only.
                _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Service is stopped because Proximity Sensor plugin feature is disabled.");
            }
            else
            {
                _Logger.Error($"{Plugin<ProximitySensor>.Instance.PluginName} - Some error occurred. Error type: {ErrorType}. Details: {ErrorDescription}");
            }
            // Cleared after every error, so the user-stop flag covers only the next error reported
            // after it is set.
            Plugin<ProximitySensor>.Instance.IsServiceStoppedByUser = false;
            // Signaled last, so a waiter that wakes sees Success, ErrorType and ErrorDescription
            // already written.
            _FeatureResponse.Set();
        }

        /// <summary>
        /// Returns true only when IToast.Add reports Added. Any exception while building or adding
        /// the toast is logged and turned into false, so OnEvent never sees it.
        /// </summary>
        private static bool SendWOAEventToast()
        {
            try
            {
                OneButtonToastTemplate toast = new OneButtonToastTemplate(
                  Guid.NewGuid(),
                  "ProximityWOAEvent",
                  "IProximitySensor",
                  string.Empty,
                  "Toast_ProximityWOAEvent_Notification",
                  GenericToastAction.ReceiveData.ToString(),
                  "Toast_ProximityWOAEvent_Button");

                // The IToast command is looked up on each call from the plugin's command router
                // instead of being cached.
                IToast Toast = Plugin<ProximitySensor>.Instance.CommandRouter.Get<IToast>();

                ToastNotificationModel kwidgetProximityToast = toast.ToToast();
                return Toast.Add(kwidgetProximityToast) == ToastAddRemoveResult.Added;
            }
            catch (Exception exception)
            {
                _Logger.Error("Some error occurred while trying to send Toast event.", exception);
                return false;
            }
        }

        /// <summary>
        /// Shows the external monitor toast when either the lock or wake setting is on, the
        /// external monitor setting is on, and fewer than three have been sent. Counters 0, 1 and 2
        /// send a toast; counter 3 logs the limit message.
        /// </summary>
        private void ExternalMonitorConnectedCallback()
        {
            dynamic walEnabled = ProximitySensorConfiguration.HumanPresenceClient.LockSettings.GetIsEnabled();
            dynamic woaEnabled = ProximitySensorConfiguration.HumanPresenceClient.WakeSettings.GetIsEnabled();
            // Read from LockSettings, the same settings object that supplies the lock status
            // above.
            dynamic externalMonitorEnabled = ProximitySensorConfiguration.HumanPresenceClient.LockSettings.GetIsExternalMonitorEnabled();
            int extMonCounter = PersistentSettings.ExtMonitorConnectedCounter;

            if ((walEnabled || woaEnabled) && externalMonitorEnabled && (extMonCounter < 3))
            {
                OneButtonToastTemplate toast = new OneButtonToastTemplate(Guid.NewGuid(), "ProximityExternalMonitorSetting", "IProximitySensor", string.Empty, "Toast_ProximityExtMon_PrimaryMon_Notification", GenericToastAction.ReceiveData.ToString(), "Toast_ProximityExtMon_PrimaryMon_Button");
                IToast Toast = Plugin<ProximitySensor>.Instance.CommandRouter.Get<IToast>();

                ToastNotificationModel toastNotification = toast.ToToast();
                // The result of Add is not checked and nothing here catches exceptions, unlike
                // SendWOAEventToast.
                Toast.Add(toastNotification);

                // Incremented after every attempt that reaches this line, so the limit counts
                // attempts, not confirmed toasts.
                PersistentSettings.ExtMonitorConnectedCounter = extMonCounter + 1;
                _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Proximity Sensor: External monitor notification sent to user ({PersistentSettings.ExtMonitorConnectedCounter} of 3)");
            }
            else
            {
                _Logger.Info($"{Plugin<ProximitySensor>.Instance.PluginName} - Proximity Sensor: External monitor notification limit of 3 reached or either of ( WAL or WOA ) or External Monitor settings are disabled.");
            }
        }
    }
}
