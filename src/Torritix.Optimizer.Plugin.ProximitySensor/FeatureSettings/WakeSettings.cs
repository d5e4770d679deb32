/*
 * Reads and toggles the wake-on-approach feature through whichever service client library is
 * loaded. Its fields are dynamic, so the same code binds at run time to HumanPresenceServiceClient
 * or ContextSensingClient types. SetIsEnabled refuses when the State setting is off and does
 * nothing when GetIsEnabled already reports the requested value. Otherwise it sends a global
 * FeatureEnabled option and waits for the returned task. GetIsEnabled resets the listener, then
 * asks the feature events object for the WAKE options.
 */
using System;
using System.Threading.Tasks;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.ProximitySensor.Library;
using RalveZa.Plugin.ProximitySensor.Settings;
using RalveZa.Plugin.ProximitySensor.Constants;
using static RalveZa.Plugin.ProximitySensor.Library.SettingsWrapper;

namespace RalveZa.Plugin.ProximitySensor.FeatureSettings
{
    /// <summary>
    /// CLass defines the WakeOnApproach Feature Settings
    /// </summary>
    public class WakeSettings
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(WakeSettings));

        private readonly dynamic _FeatureListener;
        private readonly dynamic _ClientCallBackLinkManager;
        private readonly dynamic _FeatureEvents;

        /// <summary>
        /// Arguments are stored as given; their runtime types decide which members bind at each
        /// call.
        /// </summary>
        public WakeSettings(dynamic featureEvents, dynamic featureCallback, dynamic clientBackendLinkManager)
        {
            _FeatureEvents = featureEvents;
            _FeatureListener = featureCallback;
            _ClientCallBackLinkManager = clientBackendLinkManager;
        }

        /// <summary>
        /// Input parameter to set the value of Wake On Approach
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Result SetIsEnabled(bool value)
        {
            string logMessageSnippet = value ? "Enabling" : "Disabling";

            try
            {
                // State.Value must hold a boxed bool; when it is false every set fails, even one
                // matching the current value.
                if (!(bool)Settings.Settings.State.Value)
                {
                    return SettingsChangeResult.Fail(FailCode.ProximitySensorStateFalseNotification);
                }

                // This reads from the service, so a request that already matches costs one query
                // and no write.
                if (GetIsEnabled() == value)
                {
                    return SettingsChangeResult.Success();
                }

                // The helpers imported from SettingsWrapper translate the plugin's enum values for
                // the loaded library; the dynamic result is cast to Task below.
                dynamic result = _ClientCallBackLinkManager.SetOptionByFeature(
                   GetIntelFeatureType(IntelFeatureType.WAKE),
                   GetIntelFeatureProperty(IntelFeatureProperty.FeatureEnabled),
                   value,
                   GetIntelSettingAccessType(IntelSettingsAccessType.GLOBAL)
                   );

                Task updateTask = (Task)result;
                // Checking first makes an already faulted or canceled task return
                // ProximitySensorOperationFailed, because Wait would throw AggregateException into
                // the catch and yield ProximitySensorSetOptionsException.
                if (updateTask.Status == TaskStatus.Faulted || updateTask.Status == TaskStatus.Canceled)
                {
                    return SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for Wake On Approach."));
                }

                updateTask.Wait();
                // A task that faults during Wait throws into the catch rather than reaching the
                // else branch.
                if (updateTask.Status == TaskStatus.RanToCompletion)
                {
                    _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - " + logMessageSnippet + " Wake On Approach succeeded.");                   
                }
                else
                {
                    _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - " + logMessageSnippet + " Wake On Approach failed.");
                    return SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for Wake On Approach."));
                }
            }
            catch (Exception exception)
            {
                // GetEnumDescription turns the plugin's Service value into its Description text
                // for the log.
                _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - " + logMessageSnippet + " Wake On Approach failed due to " + Plugin<ProximitySensor>.Instance.Service.GetEnumDescription() + " exception", exception);
                return SettingsChangeResult.Fail(FailCode.ProximitySensorSetOptionsException, new DisplayableValue<string>("Failed to set the value for Wake On Approach."));
            }

            return SettingsChangeResult.Success();
        }

        /// <summary>
        /// OUTPUT parameter to get the value of Wake On Approach
        /// </summary>
        /// <returns></returns>
        public bool GetIsEnabled()
        {
            // Clearing the listener's result first keeps an earlier call's outcome from carrying
            // into this query.
            _FeatureListener.Reset();

            dynamic getOptionResult = _FeatureEvents.GetOptions(_ClientCallBackLinkManager, GetIntelFeatureType(IntelFeatureType.WAKE));
            // Any other result, null included, reads as disabled, so a failed query looks like a
            // feature that is off; SetIsEnabled(false) then succeeds without writing.
            if (!(getOptionResult is HumanPresenceServiceClient.WakeFeatures ||
                getOptionResult is ContextSensingClient.WakeFeatures))
            {
                return false;
            }
            _Logger.Info(string.Format("{0} - WOA Enabled: {1}", Plugin<ProximitySensor>.Instance.PluginName, getOptionResult.WOAEnabled));

            // WOAEnabled is bound at run time and converted to bool here.
            bool isEnabled = getOptionResult.WOAEnabled;

            return isEnabled;
        }
    }
}
