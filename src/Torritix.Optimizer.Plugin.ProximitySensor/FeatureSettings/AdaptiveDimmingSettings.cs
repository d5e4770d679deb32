/*
 * Reads and writes the adaptive dimming on/off option through three dynamically typed
 * collaborators supplied to the constructor. SetIsEnabled first requires the plugin's State
 * setting to be true. It then reads the current value through GetIsEnabled and skips the write
 * when that value already matches. Otherwise it asks the link manager to set the feature-enabled
 * property with global access and blocks on the returned task. SetIsEnabled turns every failure
 * into a SettingsChangeResult.Fail carrying a fail code.
 */
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.ProximitySensor.Constants;
using RalveZa.Plugin.ProximitySensor.Library;
using RalveZa.Plugin.ProximitySensor.Settings;
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace RalveZa.Plugin.ProximitySensor.FeatureSettings
{
    /// <summary>
    ///     Manages Adaptive Dimming Library.
    /// </summary>
    public class AdaptiveDimmingSettings
    {
        /// <summary>
        /// Calls on these dynamic fields are bound at runtime, so a missing member only shows up as
        /// an exception when called; inside SetIsEnabled that exception lands in the catch block.
        /// </summary>
        private readonly dynamic _ClientCallBackLinkManager;
        private readonly dynamic _FeatureListener;
        private readonly dynamic _FeatureEvents;

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AdaptiveDimmingSettings));
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="featureEvents"></param>
        /// <param name="featureCallback"></param>
        /// <param name="clientBackendLinkManager"></param>
        public AdaptiveDimmingSettings(object featureEvents, object featureCallback, object clientBackendLinkManager)
        {
            _FeatureEvents = featureEvents;
            _FeatureListener = featureCallback;
            _ClientCallBackLinkManager = clientBackendLinkManager;
        }

        /// <summary>
        ///     Sets Adaptive Dimming setting to OFF or ON.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Result SetIsEnabled(bool value)
        {
            string stateMessage = value ? "Enabling" : "Disabling";

            try
            {
                // If State.Value is not a boxed bool, the cast throws and the catch returns
                // ProximitySensorSetOptionsException.
                if (!(bool)Settings.Settings.State.Value)
                {
                    return Contract.Settings.SettingsChangeResult.Fail(FailCode.ProximitySensorStateFalseNotification);
                }

                // GetIsEnabled reports false when the read does not yield AdaptiveDimmingFeatures.
                // So a request for false succeeds without any write, while a request for true goes
                // on to the write.
                if (GetIsEnabled() == value)
                {
                    return Contract.Settings.SettingsChangeResult.Success();
                }

                // The dynamic call's result is converted to Task at runtime; a non-Task return
                // throws into the catch.
                Task task = _ClientCallBackLinkManager.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.FeatureEnabled), value, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));

                // Checked before waiting because Wait on a task that is already faulted or
                // canceled would throw; this returns ProximitySensorOperationFailed instead.
                if (task.Status == TaskStatus.Faulted || task.Status == TaskStatus.Canceled)
                {
                    //  Unable to set Adaptive Dimming state.
                    return Contract.Settings.SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for adaptive dimming."));
                }

                // If the task faults or is canceled during the wait, Wait throws and the catch
                // returns ProximitySensorSetOptionsException.
                task.Wait();

                if (task.Status == TaskStatus.RanToCompletion)
                {
                    _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - " + stateMessage + " Adaptive dimming succeeded.");
                }
                else
                {
                    _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - " + stateMessage + " Adaptive dimming failed.");

                    return Contract.Settings.SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for Adaptive dimming."));
                }
            }
            catch (Exception e)
            {
                // The log line includes the plugin service's enum description alongside the state
                // verb.
                _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - " + stateMessage + " Adaptive dimming failed due to " + Plugin<ProximitySensor>.Instance.Service.GetEnumDescription() + " exception", e);
                return Contract.Settings.SettingsChangeResult.Fail(FailCode.ProximitySensorSetOptionsException, new DisplayableValue<string>("Failed to set the value for Adaptive dimming."));
            }

            return Contract.Settings.SettingsChangeResult.Success();
        }

        /// <summary>
        ///     Fetch Adaptive dimming from Intel DAL
        /// </summary>
        /// <returns></returns>
        public bool GetIsEnabled()
        {
            // The listener is reset before each query, so every call issues a fresh GetOptions
            // request.
            _FeatureListener.Reset();
            var response = _FeatureEvents.GetOptions(_ClientCallBackLinkManager, SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING));

            // The type test is also false for a null response, which is reported as disabled.
            if (!(response is ContextSensingClient.AdaptiveDimmingFeatures))
            {
                return false;
            }
            _Logger.Info(string.Format("{0} - Adaptive Dimming Enabled: {1}", Plugin<ProximitySensor>.Instance.PluginName, (object)response.ADEnabled));

            return response.ADEnabled;
        }
    }
}
