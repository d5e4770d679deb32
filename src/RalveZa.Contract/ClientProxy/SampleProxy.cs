/*
 * Client proxy for ISample, the widest contract here. It covers toast-sending variants,
 * performance-feed additions, a settings listing and an int-returning call. Each method forwards
 * its own name and its arguments, in declared order, to the command router under "ISample" through
 * the base Execute helpers. The proxy checks nothing itself: empty or null strings are passed
 * through unchanged, and any meaning attached to them is decided by the receiver. Most methods
 * return bool, so the router must reply with a boxed bool for those, and a null reply throws on
 * unboxing.
 */
using System.Collections.Generic;
using RalveZa.Contract.Common;
using RalveZa.Contract.Sample;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class SampleProxy : Proxy<ISample>, ISample
    {
        public SampleProxy(ClientInfo clientInfo, ICommandRouter commandRouter) : base(clientInfo, commandRouter) { }
        public void Initialize()
        {
            // With no arguments, params produces an empty array rather than null, and the router's
            // reply is ignored.
            Execute(nameof(Initialize));
        }

        public bool SampleMethod(bool sampleFlag)
        {
            return Execute<bool>(nameof(SampleMethod), sampleFlag);
        }

        public bool HelloToast(string friendlyName)
        {
            return Execute<bool>(nameof(HelloToast), friendlyName);
        }

        public bool RemoveToastFromActionCenterByFriendlyName(string friendlyName)
        {
            return Execute<bool>(nameof(RemoveToastFromActionCenterByFriendlyName), friendlyName);
        }

        public bool SendRebootToast()
        {
            return Execute<bool>(nameof(SendRebootToast));
        }

        public bool SendAppPerformanceRebootToast()
        {
            return Execute<bool>(nameof(SendAppPerformanceRebootToast));
        }

        public bool SendSuppressionToast(string friendlyName)
        {
            return Execute<bool>(nameof(SendSuppressionToast), friendlyName);
        }

        public bool SendSystemSnoozeAndDismissToast(string friendlyName)
        {
            return Execute<bool>(nameof(SendSystemSnoozeAndDismissToast), friendlyName);
        }

        public bool SendCustomSnoozeAndDismissToast(string friendlyName)
        {
            return Execute<bool>(nameof(SendCustomSnoozeAndDismissToast), friendlyName);
        }

        public bool SendToastWithHeaderAndSuppressPopup(string friendlyName, string toastHeader, bool suppressPopup)
        {
            // The boolean is boxed, giving an array of {friendlyName, toastHeader, suppressPopup};
            // swapping the two strings changes their meaning without any compile error.
            return Execute<bool>(nameof(SendToastWithHeaderAndSuppressPopup), friendlyName, toastHeader, suppressPopup);
        }

        public bool SendScenarioAndDurationToast(string friendlyName, string scenarioOption, string displayDuration)
        {
            // scenarioOption and displayDuration are plain strings, so the proxy does not check
            // whether their values are valid.
            return Execute<bool>(nameof(SendScenarioAndDurationToast), friendlyName, scenarioOption, displayDuration);
        }

        public bool SendToastWithLogoAndHeroImage(string friendlyName, string header, string heroImage, string logoImage, string logoHintCrop)
        {
            // Five strings travel by position, so the order friendlyName, header, heroImage,
            // logoImage, logoHintCrop must match what the receiver reads.
            return Execute<bool>(nameof(SendToastWithLogoAndHeroImage), friendlyName, header, heroImage, logoImage, logoHintCrop);
        }

        public bool SendToastWithProgressBar(string friendlyName, string toastTitle, string titleInProgressBar, string status, double value, string valueString, bool isUpdate)
        {
            // The seven arguments are boxed in order, with value as a boxed double and isUpdate as
            // a boxed bool; for example, value 0.5 and valueString "50%" occupy slots 5 and 6.
            return Execute<bool>(nameof(SendToastWithProgressBar), friendlyName, toastTitle, titleInProgressBar, status, value, valueString, isUpdate);
        }

        public bool SendToastWithComplexLayout(string friendlyName)
        {
            return Execute<bool>(nameof(SendToastWithComplexLayout), friendlyName);
        }

        public bool SendToastWithDifferentFontStyle1(string friendlyName)
        {
            return Execute<bool>(nameof(SendToastWithDifferentFontStyle1), friendlyName);
        }

        public bool SendToastWithDifferentFontStyle2(string friendlyName)
        {
            return Execute<bool>(nameof(SendToastWithDifferentFontStyle2), friendlyName);
        }

        public bool SendToastWithDifferentFontStyle3(string friendlyName)
        {
            return Execute<bool>(nameof(SendToastWithDifferentFontStyle3), friendlyName);
        }

        public bool SendToastWithDifferentPriority(string friendlyName, string toastPriority)
        {
            return Execute<bool>(nameof(SendToastWithDifferentPriority), friendlyName, toastPriority);
        }

        public bool SendProximityExternalMonitorSettingToast()
        {
            return Execute<bool>(nameof(SendProximityExternalMonitorSettingToast));
        }

        public bool SendAnalysisWorkloadCompleteToast()
        {
            return Execute<bool>(nameof(SendAnalysisWorkloadCompleteToast));
        }

        public bool SendSystemAnalysisCompleteToast()
        {
            return Execute<bool>(nameof(SendSystemAnalysisCompleteToast));
        }

        public bool SendDiscoverabilityToast()
        {
            return Execute<bool>(nameof(SendDiscoverabilityToast));
        }

        public bool SendWalkAwayLockEnablementAwarenessToast()
        {
            return Execute<bool>(nameof(SendWalkAwayLockEnablementAwarenessToast));
        }

        public bool SendToastWithoutLookingUpAppResourceDictionary()
        {
            return Execute<bool>(nameof(SendToastWithoutLookingUpAppResourceDictionary));
        }

        public bool SendBetterNetworkSsidToast(string ssid)
        {
            // A null ssid is sent as a null array entry, not dropped.
            return Execute<bool>(nameof(SendBetterNetworkSsidToast), ssid);
        }

        public bool SendWoaEventToast()
        {
            return Execute<bool>(nameof(SendWoaEventToast));
        }

        public bool SendBatteryExtenderChangeToast()
        {
            return Execute<bool>(nameof(SendBatteryExtenderChangeToast));
        }

        public bool SendDynamicChargeModeChangeToast()
        {
            return Execute<bool>(nameof(SendDynamicChargeModeChangeToast));
        }

        public bool SendPrivacyDiscoverabilityToast(bool isCameraOrMicrophonePrivacySupported)
        {
            return Execute<bool>(nameof(SendPrivacyDiscoverabilityToast), isCameraOrMicrophonePrivacySupported);
        }

        public bool SendUpdateAvailableToast()
        {
            return Execute<bool>(nameof(SendUpdateAvailableToast));
        }

        public bool SendUpdateInProgressToast()
        {
            return Execute<bool>(nameof(SendUpdateInProgressToast));
        }

        public bool SendUpdateCompletedToast()
        {
            return Execute<bool>(nameof(SendUpdateCompletedToast));
        }

        public bool SendUpdateFailureToast()
        {
            return Execute<bool>(nameof(SendUpdateFailureToast));
        }

        public IReadOnlyList<SettingsItem> GetCompleteItemList()
        {
            // The reply must implement IReadOnlyList<SettingsItem>, as a List<SettingsItem> does;
            // an array of a different element type fails the cast.
            return Execute<IReadOnlyList<SettingsItem>>(nameof(GetCompleteItemList));
        }

        public bool AddSamplePerformanceFeed()
        {
            return Execute<bool>(nameof(AddSamplePerformanceFeed));
        }

        public bool AddAudioMissingDriverPerformanceFeed()
        {
            return Execute<bool>(nameof(AddAudioMissingDriverPerformanceFeed));
        }

        public int SecuredMethod(string argument)
        {
            // Unboxing needs a boxed int exactly; a reply holding a boxed long, even one as small
            // as 1L, throws InvalidCastException.
            return Execute<int>(nameof(SecuredMethod), argument);
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }
    }
}
