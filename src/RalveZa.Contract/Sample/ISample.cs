using System.Collections.Generic;
using RalveZa.Contract.Settings;

namespace RalveZa.Contract.Sample
{
    public interface ISample : IContract
    {
        void Initialize();

        bool SampleMethod(bool sampleFlag);

        bool HelloToast(string friendlyName);

        bool RemoveToastFromActionCenterByFriendlyName(string friendlyName);

        bool SendRebootToast();

        bool SendAppPerformanceRebootToast();

        bool SendSuppressionToast(string friendlyName);

        bool SendSystemSnoozeAndDismissToast(string friendlyName);

        bool SendCustomSnoozeAndDismissToast(string friendlyName);

        bool SendToastWithHeaderAndSuppressPopup(string friendlyName, string toastHeader, bool suppressPopup);

        bool SendScenarioAndDurationToast(string friendlyName, string scenarioOption, string displayDuration);

        bool SendToastWithLogoAndHeroImage(string friendlyName, string header, string heroImage, string logoImage, string logoHintCrop);

        bool SendToastWithProgressBar(string friendlyName, string toastTitle, string titleInProgressBar, string status, double value, string valueString, bool isUpdate);

        bool SendToastWithComplexLayout(string friendlyName);

        bool SendToastWithDifferentFontStyle1(string friendlyName);

        bool SendToastWithDifferentFontStyle2(string friendlyName);

        bool SendToastWithDifferentFontStyle3(string friendlyName);

        bool SendToastWithDifferentPriority(string friendlyName, string toastPriority);

        bool SendProximityExternalMonitorSettingToast();

        bool SendAnalysisWorkloadCompleteToast();

        bool SendSystemAnalysisCompleteToast();

        bool SendDiscoverabilityToast();

        bool SendWalkAwayLockEnablementAwarenessToast();

        bool SendToastWithoutLookingUpAppResourceDictionary();

        bool SendBetterNetworkSsidToast(string ssid);

        bool SendWoaEventToast();

        bool SendBatteryExtenderChangeToast();

        bool SendDynamicChargeModeChangeToast();

        bool SendPrivacyDiscoverabilityToast(bool isCameraOrMicrophonePrivacySupported);

        bool SendUpdateAvailableToast();

        bool SendUpdateInProgressToast();

        bool SendUpdateCompletedToast();

        bool SendUpdateFailureToast();

        IReadOnlyList<SettingsItem> GetCompleteItemList();

        bool AddSamplePerformanceFeed();

        bool AddAudioMissingDriverPerformanceFeed();

        int SecuredMethod(string argument);
    }
}
