/*
 * Bridges the plugin's application options to a feature service reached through a dynamically
 * typed link manager, and keeps the CameraVisionSensing BIOS setting in step with the privacy
 * option. The setters build a feature type, a property and a global access type through
 * SettingsWrapper, then pass them with the value to SetOptionByFeature on the link manager given
 * to the constructor. SetPrivacyEnabled changes the BIOS setting and the service option in an
 * order that depends on the direction of the change. GetPrivacyEnabled reads the option back
 * through the feature events object. The service stores the privacy flag inverted, and both the
 * setter and the getter negate it, so callers see matching values.
 */
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.ProximitySensor.Constants;
using RalveZa.Plugin.ProximitySensor.Extensions;
using RalveZa.Plugin.ProximitySensor.Library;
using HumanPresenceServiceClient;
using ContextSensingClient;

namespace RalveZa.Plugin.ProximitySensor.FeatureSettings
{
    /// <summary>
    /// Application settings class to set the respective application settings
    /// </summary>
    public class ApplicationSettings
    {
        /// <summary>
        /// Instance to hold back end link
        /// </summary>
        private readonly dynamic _ClientCallBackLinkManager;

        /// <summary>
        /// Instance to hold client link
        /// </summary>
        private readonly dynamic _FeatureListener;

        /// <summary>
        /// Contains all the global intel settings
        /// </summary>
        private readonly dynamic _FeatureEvents;

        /// <summary>
        /// Logger object
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ApplicationSettings));

        /// <summary>
        /// Constructor to initialize the object values
        /// </summary>
        /// <param name="featureEvents">Feature events</param>
        /// <param name="featureCallback">Feature callback</param>
        /// <param name="clientBackendLinkManager">Client backend link manager</param>
        public ApplicationSettings(object featureEvents, object featureCallback, object clientBackendLinkManager)
        {
            // All three collaborators are held as dynamic, so member calls on them are bound at
            // run time. A missing member or a null target therefore surfaces as an exception at
            // the call site, not at compile time.
            _FeatureEvents = featureEvents;
            _FeatureListener = featureCallback;
            _ClientCallBackLinkManager = clientBackendLinkManager;
        }

        /// <summary>
        /// Get or set the application name
        /// </summary>
        public string ApplicationName
        {
            get
            {
                // The getter always returns this fixed name and never reads back what the setter
                // sent.
                return "TorritixInc.RalveZa";
            }
            set
            {
                dynamic featureLinkManager = _ClientCallBackLinkManager;

                // When no link manager was supplied, the value is dropped without error, yet the
                // info message below is still logged.
                if (featureLinkManager != null)
                {
                    featureLinkManager.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.AppName),
                        value, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL)
                    );
                }

                _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - Application name is updated.");
            }
        }

        /// <summary>
        /// Set the Monitor App property of Proximity Sensor plugin
        /// </summary>
        /// <param name="value">The boolean value to be set</param>
        /// <returns>ChangeResult is returned</returns>
        public Result SetMonitorApp(bool value)
        {
            dynamic featureLinkManager = _ClientCallBackLinkManager;

            // As in the ApplicationName setter, a null link manager means nothing is sent.
            if (featureLinkManager != null)
            {
                featureLinkManager.SetOptionByFeature(
                   SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION),
                   SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.MonitorApp),
                   value, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL)
                );
            }

            // Success is returned whether or not a link manager existed. The object returned by
            // SetOptionByFeature is neither awaited nor inspected, so a failure inside the service
            // is not reported here.
            return SettingsChangeResult.Success();
        }

        /// <summary>
        /// Set the Privacy Enabled property of Proximity Sensor plugin
        /// </summary>
        /// <param name="value">The boolean value to be set</param>
        /// <returns>ChangeResult is returned</returns>
        public Result SetPrivacyEnabled(bool value)
        {
            // enablingDisabling only feeds log messages, while setPrivacyValue is the string
            // written to the BIOS setting.
            string enablingDisabling = value ? "Enabling" : "Disabling";
            string setPrivacyValue;
            Result result = null;

            try
            {
                setPrivacyValue = value ? "Enabled" : "Disabled";
                // An empty or missing CameraVisionSensing value is taken to mean the BIOS
                // attribute is absent, and in that case nothing is changed in either place.
                if (string.IsNullOrEmpty(SettingsExtensions.GetSetting("IBiosAttributes.Settings.CameraVisionSensing")))
                {
                    result = SettingsChangeResult.Fail(FailCode.ProximitySensorCameraVisionSensingUnavailable);
                }
                else
                {
                    // When enabling, the BIOS setting is switched first and the service only
                    // afterwards, so a failed BIOS write leaves the service untouched. When
                    // disabling, the service goes first and the BIOS setting after it.
                    if (value)
                    {
                        Result cvsEnabledResult = SettingsExtensions.SetSetting("IBiosAttributes.Settings.CameraVisionSensing", setPrivacyValue);
                        if (SettingsChangeResultEx.IsSucceeded(cvsEnabledResult))
                        {
                            _Logger.Info("CameraVisionSensing setting in BIOSAttributes plugin is set successfully. Value set: " + setPrivacyValue);

                            // A fixed 200 ms pause separates the BIOS change from the service
                            // call.
                            System.Threading.Thread.Sleep(200);

                            dynamic settingLinkManager = _ClientCallBackLinkManager;
                            // The service receives the negated value: enabling privacy (value
                            // true) stores false, and GetPrivacyEnabled turns that back into true.
                            // There is no null check here, so a null link manager throws and the
                            // catch block returns ProximitySensorSetOptionsException.
                            dynamic appFeatures = settingLinkManager.SetOptionByFeature(
                                SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION),
                                SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.PrivacyEnabled),
                                !value, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL)
                            );
                            // The dynamic result is converted to a Task at run time, so a result
                            // of any other type throws and lands in the catch block.
                            System.Threading.Tasks.Task task = appFeatures;

                            // Only a task that has already faulted or been canceled at this
                            // instant counts as a failure here. A task still running goes to the
                            // Wait branch, where a later fault makes Wait throw and is handled by
                            // the catch block, not by this rollback.
                            if (task.Status == System.Threading.Tasks.TaskStatus.Faulted || task.Status == System.Threading.Tasks.TaskStatus.Canceled)
                            {
                                // Because the BIOS setting was already written as Enabled, it is
                                // written back as Disabled. A failed rollback is only logged, and
                                // the call still returns ProximitySensorOperationFailed.
                                setPrivacyValue = value ? "Disabled" : "Enabled";
                                Result negativeCVSEnabledResult = SettingsExtensions.SetSetting("IBiosAttributes.Settings.CameraVisionSensing", setPrivacyValue);
                                if (SettingsChangeResultEx.IsSucceeded(negativeCVSEnabledResult))
                                {
                                    _Logger.Info("CameraVisionSensing setting value in BIOSAttributes plugin is reset. Value set: " + setPrivacyValue);
                                }
                                else
                                {
                                    _Logger.Error("CameraVisionSensing setting value in BIOSAttributes plugin is not reset.");
                                }

                                result = SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for Privacy Enabled."));
                            }
                            else
                            {
                                // Wait blocks the calling thread until the service call finishes.
                                task.Wait();
                                if (task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                                {
                                    _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - " + enablingDisabling + " Privacy Enabled succeeded.");
                                }

                                result = SettingsChangeResult.Success();
                            }
                        }
                        else
                        {
                            // IsFailed supplies the error text when the failed result carries one.
                            // Without it, the BIOS attribute is reported as unavailable.
                            if (SettingsChangeResultEx.IsFailed(cvsEnabledResult, out DisplayableValue<string>? error))
                            {
                                _Logger.Error(string.Format("Failed to set CameraVisionSensing setting in BIOSAttributes plugin and so CameraBasedDetection is not set. Reason: {0}", error));
                                result = SettingsChangeResult.Fail(FailCode.ProximitySensorCameraVisionSensingSetError,
                                    new DisplayableValue<string>(string.Format("Failed to set CameraVisionSensing setting in BIOSAttributes plugin and so CameraBasedDetection is not set. Reason: {0}", error)));
                            }
                            else
                            {
                                result = SettingsChangeResult.Fail(FailCode.ProximitySensorCameraVisionSensingUnavailable, new DisplayableValue<string>("CameraVisionSensing setting in BIOSAttributes plugin is not available and so CameraBasedDetection is not set."));
                            }
                        }
                    }
                    else
                    {
                        // Disabling sends true to the service, the negation of false, before the
                        // BIOS setting is touched. If this call fails, the BIOS setting is left as
                        // it was.
                        dynamic settingLinkManager = _ClientCallBackLinkManager;
                        dynamic appFeatures = settingLinkManager.SetOptionByFeature(
                            SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION),
                            SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.PrivacyEnabled),
                            !value, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL)
                        );
                        System.Threading.Tasks.Task task = appFeatures;

                        if (task.Status == System.Threading.Tasks.TaskStatus.Faulted || task.Status == System.Threading.Tasks.TaskStatus.Canceled)
                        {
                            result = SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for Privacy Enabled."));
                        }
                        else
                        {
                            task.Wait();
                            if (task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                            {
                                _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - " + enablingDisabling + " Privacy Enabled succeeded.");
                            }

                            // The same 200 ms pause is applied, this time after the service call
                            // and before the BIOS write.
                            System.Threading.Thread.Sleep(200);
                            // setPrivacyValue is Disabled here. If this write fails, the service
                            // option stays as already changed, and the returned failure describes
                            // only the BIOS step.
                            Result cvsEnabledResult = SettingsExtensions.SetSetting("IBiosAttributes.Settings.CameraVisionSensing", setPrivacyValue);
                            if (SettingsChangeResultEx.IsSucceeded(cvsEnabledResult))
                            {
                                _Logger.Info("CameraVisionSensing setting in BIOSAttributes plugin is set successfully. Value set: " + setPrivacyValue);
                                result = SettingsChangeResult.Success();
                            }
                            else
                            {
                                if (SettingsChangeResultEx.IsFailed(cvsEnabledResult, out DisplayableValue<string>? error))
                                {
                                    _Logger.Error(string.Format("Failed to set CameraVisionSensing setting in BIOSAttributes plugin and so CameraBasedDetection is not set. Reason: {0}", error));
                                    result = SettingsChangeResult.Fail(FailCode.ProximitySensorCameraVisionSensingSetError,
                                        new DisplayableValue<string>(string.Format("Failed to set CameraVisionSensing setting in BIOSAttributes plugin and so CameraBasedDetection is not set. Reason: {0}", error)));
                                }
                                else
                                {
                                    result = SettingsChangeResult.Fail(FailCode.ProximitySensorCameraVisionSensingUnavailable, new DisplayableValue<string>("CameraVisionSensing setting in BIOSAttributes plugin is not available and so CameraBasedDetection is not set."));
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the dynamic calls, the Task conversion, Wait or the settings
                // extensions ends here. It is logged and becomes
                // ProximitySensorSetOptionsException.
                _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - " + enablingDisabling + " Privacy enabled failed due to " + Plugin<ProximitySensor>.Instance.Service.GetEnumDescription() + " exception", ex);
                result = SettingsChangeResult.Fail(FailCode.ProximitySensorSetOptionsException, new DisplayableValue<string>("Failed to set the value for Privacy enabled."));
            }

            return result;
        }

        /// <summary>
        /// Get the Privacy Enabled of Proximity sensor plugin
        /// </summary>
        /// <returns>Boolean value for Privacy mode is returned</returns>
        public bool GetPrivacyEnabled()
        {
            _FeatureListener.Reset();

            // The listener is reset first. The options are then fetched through the feature events
            // object, which receives the link manager and the application feature type.
            dynamic appSettings = _FeatureEvents.GetOptions(
                _ClientCallBackLinkManager,
                SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION));

            // Only an AppFeatures object from either client library is accepted. Any other result,
            // including null, makes the method report privacy as disabled.
            if (!((appSettings is HumanPresenceServiceClient.AppFeatures) || (appSettings is ContextSensingClient.AppFeatures)))
            {
                return false;
            }

            // The log shows the raw service value, which is the inverse of what this method
            // returns.
            _Logger.Info(string.Format("{0} - Privacy Enabled: {1}",
                 Plugin<ProximitySensor>.Instance.PluginName, (object)appSettings.PrivacyEnabled));

            // The negation undoes the inversion made in SetPrivacyEnabled: a stored false yields
            // true.
            return !appSettings.PrivacyEnabled;
        }
    }
}
