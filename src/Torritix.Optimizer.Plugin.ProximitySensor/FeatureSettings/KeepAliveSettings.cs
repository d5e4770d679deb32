/*
 * Reads and sets whether the no-lock-on-presence feature is enabled, using three dynamic objects
 * passed in at construction. SetIsEnabled only writes when the plugin-wide sensor state is on and
 * the requested value differs from what GetIsEnabled reports. The write goes through the link
 * manager's SetOptionByFeature and blocks on the returned task. Problems come back as
 * SettingsChangeResult failure codes, not exceptions.
 */
using System;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.ProximitySensor.Constants;
using System.Threading.Tasks;
using Torritix.Obviria.Logger;
using RalveZa.Plugin.ProximitySensor.Settings;
using ContextSensingClient;
using HumanPresenceServiceClient;
using RalveZa.Plugin.ProximitySensor.Library;

namespace RalveZa.Plugin.ProximitySensor.FeatureSettings
{
    public class KeepAliveSettings
    {
        /// <summary>
        /// Reset before every read in GetIsEnabled; being dynamic, its members are resolved only at
        /// run time.
        /// </summary>
        private readonly dynamic _FeatureListener;
        private readonly dynamic _ClientCallBackLinkManager;
        private readonly dynamic _FeatureEvents;

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(KeepAliveSettings));
        /// <summary>
        /// Parameterised constructor which initializes the KeepAlive settings
        /// </summary>
        /// <param name="featureEvents"></param>
        /// <param name="featureCallback"></param>
        /// <param name="clientBackendLinkManager"></param>
        public KeepAliveSettings(dynamic featureEvents, dynamic featureCallback, dynamic clientBackendLinkManager)
        {
            _FeatureEvents = featureEvents;
            _FeatureListener = featureCallback;
            _ClientCallBackLinkManager = clientBackendLinkManager;
        }

        /// <summary>
        /// SetIsEnabled method which sets the state of the KeepAlive feature
        /// </summary>
        /// <param name="value"></param>
        public Result SetIsEnabled(bool value)
        {
            string sEnableState = value ? "Enabling" : "Disabling";
            try
            {
                // A disabled sensor state refuses any change, even one that would match the
                // current value.
                if (!(bool)Settings.Settings.State.Value)
                {
                    return SettingsChangeResult.Fail(FailCode.ProximitySensorStateFalseNotification);
                }
                // Skips the write when the value already matches. For example, GetIsEnabled
                // returning true with value true returns success without calling
                // SetOptionByFeature.
                if (GetIsEnabled() != value)
                {
                    Task setOptionTask = (Task)_ClientCallBackLinkManager.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.FeatureEnabled), value, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // Checks for an already faulted or canceled task before waiting, so the
                    // failure result is returned without Wait throwing.
                    if (setOptionTask.Status == TaskStatus.Faulted
                            || setOptionTask.Status == TaskStatus.Canceled)
                    {
                        return SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for KeepAlive."));
                    }
                    // Blocks the calling thread until the option write finishes. A fault during
                    // the wait throws AggregateException, which the catch turns into the
                    // SetOptionsException code.
                    setOptionTask.Wait();

                    if (setOptionTask.Status == TaskStatus.RanToCompletion)
                    {
                        _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - " + sEnableState + " No Lock On Presence succeeded.");
                    }
                    else
                    {
                        // Any status other than RanToCompletion after Wait is logged and reported
                        // as an operation failure.
                        _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - " + sEnableState + " No Lock On Presence failed.");
                        return SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for KeepAlive."));
                    }
                }
                else
                {
                    return SettingsChangeResult.Success();
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - " + sEnableState  + " No Lock On Presence failed due to " + Plugin<ProximitySensor>.Instance.Service.GetEnumDescription() + " exception", ex);
                return SettingsChangeResult.Fail(FailCode.ProximitySensorSetOptionsException, new DisplayableValue<string>("Failed to set the value for KeepAlive."));
            }
            // Reached only after a write that ran to completion.
            return SettingsChangeResult.Success();
        }

        /// <summary>
        /// GetIsEnabled method gets the state of the KeepAlive feature
        /// </summary>
        public bool GetIsEnabled()
        {
            // Clears the listener before querying, so the options read reflects this call.
            _FeatureListener.Reset();

            dynamic nolockonPresenceFeenable = _FeatureEvents.GetOptions(_ClientCallBackLinkManager, SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE));
            // Accepts the result type from either client library. Any other result, including
            // null, yields false.
            if (nolockonPresenceFeenable is HumanPresenceServiceClient.NoLockOnPresenceFeatures || nolockonPresenceFeenable is ContextSensingClient.NoLockOnPresenceFeatures)
            {
                _Logger.Info(string.Format("{0} - No Lock On Presence: {1}", Plugin<ProximitySensor>.Instance.PluginName, nolockonPresenceFeenable.NLoPEnabled));
                return nolockonPresenceFeenable.NLoPEnabled;
            }

            return false;
        }
    }
}
