/*
 * Sends every ISample call to the wrapped callee through the same guarded sequence. On first use,
 * a method finds its MethodInfo by interface, name and parameter types and caches it in a static
 * field shared by all SampleProxy instances. It passes that MethodInfo to BeforeMethod, calls
 * CalleeContract with the arguments unchanged, and gives the object BeforeMethod returned to
 * AfterMethod in a finally block. The proxy adds no argument checks and no result changes, so
 * values and nulls reach the caller as the callee returned them, and callee exceptions propagate
 * once AfterMethod finishes.
 */
using RalveZa.Contract.Sample;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RalveZa.Contract.ServiceProxy
{
    internal sealed class SampleProxy : Proxy<ISample>, ISample, IContract
    {
        /// <summary>
        /// There is one cache slot per proxied member, and each stays null until that member is
        /// first called. These fields belong to SampleProxy alone. They are separate from the
        /// same-named static fields in ProximitySensorProxy, which are looked up against
        /// IProximitySensor.
        /// </summary>
        private static MethodInfo _Initialize29154985;
        private static MethodInfo _SampleMethod65970310;
        private static MethodInfo _HelloToast53851557;
        private static MethodInfo _RemoveToastFromActionCenterByFriendlyName8228167;
        private static MethodInfo _SendRebootToast59301546;
        private static MethodInfo _SendAppPerformanceRebootToast30845199;
        private static MethodInfo _SendSuppressionToast61289399;
        private static MethodInfo _SendSystemSnoozeAndDismissToast52497888;
        private static MethodInfo _SendCustomSnoozeAndDismissToast26611403;
        private static MethodInfo _SendToastWithHeaderAndSuppressPopup48780729;
        private static MethodInfo _SendScenarioAndDurationToast51333608;
        private static MethodInfo _SendToastWithLogoAndHeroImage29137561;
        private static MethodInfo _SendToastWithProgressBar2178829;
        private static MethodInfo _SendToastWithComplexLayout13792898;
        private static MethodInfo _SendToastWithDifferentFontStyle130328889;
        private static MethodInfo _SendToastWithDifferentFontStyle210683250;
        private static MethodInfo _SendToastWithDifferentFontStyle311485038;
        private static MethodInfo _SendToastWithDifferentPriority59497323;
        private static MethodInfo _SendProximityExternalMonitorSettingToast59670186;
        private static MethodInfo _SendAnalysisWorkloadCompleteToast7280748;
        private static MethodInfo _SendSystemAnalysisCompleteToast34398191;
        private static MethodInfo _SendDiscoverabilityToast22238324;
        private static MethodInfo _SendWalkAwayLockEnablementAwarenessToast54476092;
        private static MethodInfo _SendToastWithoutLookingUpAppResourceDictionary33794437;
        private static MethodInfo _SendBetterNetworkSsidToast5173392;
        private static MethodInfo _SendWoaEventToast45068702;
        private static MethodInfo _SendBatteryExtenderChangeToast52024301;
        private static MethodInfo _SendDynamicChargeModeChangeToast42698430;
        private static MethodInfo _SendPrivacyDiscoverabilityToast13779282;
        private static MethodInfo _SendUpdateAvailableToast40878823;
        private static MethodInfo _SendUpdateInProgressToast10425022;
        private static MethodInfo _SendUpdateCompletedToast58294295;
        private static MethodInfo _SendUpdateFailureToast37462579;
        private static MethodInfo _GetCompleteItemList27940944;
        private static MethodInfo _AddSamplePerformanceFeed9947567;
        private static MethodInfo _AddAudioMissingDriverPerformanceFeed42493329;
        private static MethodInfo _SecuredMethod7856948;
        private static MethodInfo _OnUserAction11905574;
        private static MethodInfo _GetPluginState30388215;

        /// <summary>
        /// Takes the caller's contract type, the ISample implementation to forward to and an
        /// activation callback, and hands all three to the Proxy base without checking them. The
        /// methods below reach the callee only through CalleeContract.
        /// </summary>
        public SampleProxy(
            Type callerContractType,
            ISample calleeContract,
            Action<Type> activateCallee)
            : base(callerContractType, calleeContract, activateCallee)
        {
        }

        public void Initialize()
        {
            // The null test makes the lookup lazy. The first Initialize call resolves it, and
            // later calls, on this or any other SampleProxy, go straight to BeforeMethod.
            if (_Initialize29154985 == null)
            {
                // A member without parameters is looked up by interface and name alone. The other
                // methods add one typeof per parameter, in declaration order.
                _Initialize29154985 = this.GetMethodInfo(typeof (ISample), "Initialize");
            }
            // BeforeMethod runs before the callee is touched. Its return value is kept only to be
            // handed back to AfterMethod.
            object obj = this.BeforeMethod(_Initialize29154985);
            try
            {
                this.CalleeContract.Initialize();
            }
            finally
            {
                // In finally, so AfterMethod pairs with BeforeMethod whether Initialize returns or
                // throws. A callee exception continues outward afterwards unless AfterMethod
                // throws its own, which replaces it.
                this.AfterMethod(obj);
            }
        }

        public bool SampleMethod(bool sampleFlag)
        {
            if (_SampleMethod65970310 == null)
            {
                _SampleMethod65970310 = this.GetMethodInfo(typeof (ISample), "SampleMethod", typeof (bool));
            }
            object obj = this.BeforeMethod(_SampleMethod65970310);
            // result lives outside the try so the return comes after the finally block. If the
            // callee throws, the return is never reached.
            bool result;
            try
            {
                // For example, SampleMethod(true) forwards true and returns exactly the bool the
                // callee produced.
                result = this.CalleeContract.SampleMethod(sampleFlag);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool HelloToast(string friendlyName)
        {
            if (_HelloToast53851557 == null)
            {
                _HelloToast53851557 = this.GetMethodInfo(typeof (ISample), "HelloToast", typeof (string));
            }
            object obj = this.BeforeMethod(_HelloToast53851557);
            bool result;
            try
            {
                // friendlyName passes through unchanged, including null or an empty string. Any
                // validation is up to the callee.
                result = this.CalleeContract.HelloToast(friendlyName);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool RemoveToastFromActionCenterByFriendlyName(string friendlyName)
        {
            if (_RemoveToastFromActionCenterByFriendlyName8228167 == null)
            {
                // Each method must use its own slot, because reading a neighbour's field here
                // would hand BeforeMethod another member's MethodInfo.
                _RemoveToastFromActionCenterByFriendlyName8228167 = this.GetMethodInfo(typeof (ISample), "RemoveToastFromActionCenterByFriendlyName", typeof (string));
            }
            object obj = this.BeforeMethod(_RemoveToastFromActionCenterByFriendlyName8228167);
            bool result;
            try
            {
                result = this.CalleeContract.RemoveToastFromActionCenterByFriendlyName(friendlyName);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendRebootToast()
        {
            if (_SendRebootToast59301546 == null)
            {
                // No-argument senders like this one differ from each other only in name string,
                // slot and forwarded call.
                _SendRebootToast59301546 = this.GetMethodInfo(typeof (ISample), "SendRebootToast");
            }
            object obj = this.BeforeMethod(_SendRebootToast59301546);
            bool result;
            try
            {
                result = this.CalleeContract.SendRebootToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            // The caller gets the callee's result only after AfterMethod has completed.
            return result;
        }

        public bool SendAppPerformanceRebootToast()
        {
            if (_SendAppPerformanceRebootToast30845199 == null)
            {
                // The compiler does not check this string, unlike the direct call below, so
                // renaming the interface member must be repeated here by hand.
                _SendAppPerformanceRebootToast30845199 = this.GetMethodInfo(typeof (ISample), "SendAppPerformanceRebootToast");
            }
            object obj = this.BeforeMethod(_SendAppPerformanceRebootToast30845199);
            bool result;
            try
            {
                result = this.CalleeContract.SendAppPerformanceRebootToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendSuppressionToast(string friendlyName)
        {
            if (_SendSuppressionToast61289399 == null)
            {
                _SendSuppressionToast61289399 = this.GetMethodInfo(typeof (ISample), "SendSuppressionToast", typeof (string));
            }
            object obj = this.BeforeMethod(_SendSuppressionToast61289399);
            bool result;
            try
            {
                // The single argument reaches the callee as given, and the bool the callee returns
                // is passed straight back.
                result = this.CalleeContract.SendSuppressionToast(friendlyName);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendSystemSnoozeAndDismissToast(string friendlyName)
        {
            if (_SendSystemSnoozeAndDismissToast52497888 == null)
            {
                _SendSystemSnoozeAndDismissToast52497888 = this.GetMethodInfo(typeof (ISample), "SendSystemSnoozeAndDismissToast", typeof (string));
            }
            object obj = this.BeforeMethod(_SendSystemSnoozeAndDismissToast52497888);
            bool result;
            try
            {
                // Same shape as the suppression sender; only the cached slot and the forwarded
                // member differ.
                result = this.CalleeContract.SendSystemSnoozeAndDismissToast(friendlyName);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendCustomSnoozeAndDismissToast(string friendlyName)
        {
            if (_SendCustomSnoozeAndDismissToast26611403 == null)
            {
                _SendCustomSnoozeAndDismissToast26611403 = this.GetMethodInfo(typeof (ISample), "SendCustomSnoozeAndDismissToast", typeof (string));
            }
            object obj = this.BeforeMethod(_SendCustomSnoozeAndDismissToast26611403);
            bool result;
            try
            {
                result = this.CalleeContract.SendCustomSnoozeAndDismissToast(friendlyName);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendToastWithHeaderAndSuppressPopup(string friendlyName, string toastHeader, bool suppressPopup)
        {
            if (_SendToastWithHeaderAndSuppressPopup48780729 == null)
            {
                // Three parameter types in declaration order (string, string, bool). Reordering
                // them would describe a different signature.
                _SendToastWithHeaderAndSuppressPopup48780729 = this.GetMethodInfo(typeof (ISample), "SendToastWithHeaderAndSuppressPopup", typeof (string), typeof (string), typeof (bool));
            }
            object obj = this.BeforeMethod(_SendToastWithHeaderAndSuppressPopup48780729);
            bool result;
            try
            {
                // friendlyName, toastHeader and suppressPopup reach the callee in the same
                // positions the caller gave them.
                result = this.CalleeContract.SendToastWithHeaderAndSuppressPopup(friendlyName, toastHeader, suppressPopup);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendScenarioAndDurationToast(string friendlyName, string scenarioOption, string displayDuration)
        {
            if (_SendScenarioAndDurationToast51333608 == null)
            {
                // All three parameters are strings, so the type list identifies this signature
                // only by count and order.
                _SendScenarioAndDurationToast51333608 = this.GetMethodInfo(typeof (ISample), "SendScenarioAndDurationToast", typeof (string), typeof (string), typeof (string));
            }
            object obj = this.BeforeMethod(_SendScenarioAndDurationToast51333608);
            bool result;
            try
            {
                // scenarioOption and displayDuration are passed through as strings without
                // parsing. Interpreting them is up to the callee.
                result = this.CalleeContract.SendScenarioAndDurationToast(friendlyName, scenarioOption, displayDuration);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendToastWithLogoAndHeroImage(string friendlyName, string header, string heroImage, string logoImage, string logoHintCrop)
        {
            if (_SendToastWithLogoAndHeroImage29137561 == null)
            {
                // Five string types, one each for friendlyName, header, heroImage, logoImage and
                // logoHintCrop.
                _SendToastWithLogoAndHeroImage29137561 = this.GetMethodInfo(typeof (ISample), "SendToastWithLogoAndHeroImage", typeof (string), typeof (string), typeof (string), typeof (string), typeof (string));
            }
            object obj = this.BeforeMethod(_SendToastWithLogoAndHeroImage29137561);
            bool result;
            try
            {
                // Any of the image strings may arrive null or empty; the proxy forwards them
                // without inspecting them.
                result = this.CalleeContract.SendToastWithLogoAndHeroImage(friendlyName, header, heroImage, logoImage, logoHintCrop);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendToastWithProgressBar(string friendlyName, string toastTitle, string titleInProgressBar, string status, double value, string valueString, bool isUpdate)
        {
            if (_SendToastWithProgressBar2178829 == null)
            {
                // The fifth entry is typeof(double), matching value. The list must stay aligned
                // with the seven parameters: moving value after valueString, for example, would
                // require swapping typeof(double) and typeof(string) here too.
                _SendToastWithProgressBar2178829 = this.GetMethodInfo(typeof (ISample), "SendToastWithProgressBar", typeof (string), typeof (string), typeof (string), typeof (string), typeof (double), typeof (string), typeof (bool));
            }
            object obj = this.BeforeMethod(_SendToastWithProgressBar2178829);
            bool result;
            try
            {
                // value is forwarded as a raw double and valueString separately, and the proxy
                // derives neither from the other. A call with 0.5 and "50%" reaches the callee
                // exactly as given.
                result = this.CalleeContract.SendToastWithProgressBar(friendlyName, toastTitle, titleInProgressBar, status, value, valueString, isUpdate);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendToastWithComplexLayout(string friendlyName)
        {
            if (_SendToastWithComplexLayout13792898 == null)
            {
                // If GetMethodInfo throws, the assignment does not happen, so the slot stays null
                // and neither BeforeMethod nor the callee is reached. The next call tries the
                // lookup again.
                _SendToastWithComplexLayout13792898 = this.GetMethodInfo(typeof (ISample), "SendToastWithComplexLayout", typeof (string));
            }
            object obj = this.BeforeMethod(_SendToastWithComplexLayout13792898);
            bool result;
            try
            {
                result = this.CalleeContract.SendToastWithComplexLayout(friendlyName);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendToastWithDifferentFontStyle1(string friendlyName)
        {
            if (_SendToastWithDifferentFontStyle130328889 == null)
            {
                // The name string includes the trailing digit, which is all that tells the three
                // font-style members apart, since they share one string parameter.
                _SendToastWithDifferentFontStyle130328889 = this.GetMethodInfo(typeof (ISample), "SendToastWithDifferentFontStyle1", typeof (string));
            }
            object obj = this.BeforeMethod(_SendToastWithDifferentFontStyle130328889);
            bool result;
            try
            {
                result = this.CalleeContract.SendToastWithDifferentFontStyle1(friendlyName);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendToastWithDifferentFontStyle2(string friendlyName)
        {
            if (_SendToastWithDifferentFontStyle210683250 == null)
            {
                // Same single-string signature as the style-1 variant, so only the name string
                // separates the two lookups.
                _SendToastWithDifferentFontStyle210683250 = this.GetMethodInfo(typeof (ISample), "SendToastWithDifferentFontStyle2", typeof (string));
            }
            object obj = this.BeforeMethod(_SendToastWithDifferentFontStyle210683250);
            bool result;
            try
            {
                result = this.CalleeContract.SendToastWithDifferentFontStyle2(friendlyName);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendToastWithDifferentFontStyle3(string friendlyName)
        {
            if (_SendToastWithDifferentFontStyle311485038 == null)
            {
                _SendToastWithDifferentFontStyle311485038 = this.GetMethodInfo(typeof (ISample), "SendToastWithDifferentFontStyle3", typeof (string));
            }
            // Using a neighbouring slot's field here would still compile but would pass the wrong
            // MethodInfo to BeforeMethod.
            object obj = this.BeforeMethod(_SendToastWithDifferentFontStyle311485038);
            bool result;
            try
            {
                result = this.CalleeContract.SendToastWithDifferentFontStyle3(friendlyName);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendToastWithDifferentPriority(string friendlyName, string toastPriority)
        {
            if (_SendToastWithDifferentPriority59497323 == null)
            {
                _SendToastWithDifferentPriority59497323 = this.GetMethodInfo(typeof (ISample), "SendToastWithDifferentPriority", typeof (string), typeof (string));
            }
            object obj = this.BeforeMethod(_SendToastWithDifferentPriority59497323);
            bool result;
            try
            {
                // toastPriority is a plain string, so any value, known or not, passes through the
                // proxy untouched.
                result = this.CalleeContract.SendToastWithDifferentPriority(friendlyName, toastPriority);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendProximityExternalMonitorSettingToast()
        {
            if (_SendProximityExternalMonitorSettingToast59670186 == null)
            {
                _SendProximityExternalMonitorSettingToast59670186 = this.GetMethodInfo(typeof (ISample), "SendProximityExternalMonitorSettingToast");
            }
            object obj = this.BeforeMethod(_SendProximityExternalMonitorSettingToast59670186);
            bool result;
            try
            {
                // Takes no input; whatever bool the callee decides on is returned.
                result = this.CalleeContract.SendProximityExternalMonitorSettingToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendAnalysisWorkloadCompleteToast()
        {
            if (_SendAnalysisWorkloadCompleteToast7280748 == null)
            {
                _SendAnalysisWorkloadCompleteToast7280748 = this.GetMethodInfo(typeof (ISample), "SendAnalysisWorkloadCompleteToast");
            }
            // The object from BeforeMethod is a local, so concurrent calls each keep their own,
            // even though they share the static MethodInfo slot.
            object obj = this.BeforeMethod(_SendAnalysisWorkloadCompleteToast7280748);
            bool result;
            try
            {
                result = this.CalleeContract.SendAnalysisWorkloadCompleteToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendSystemAnalysisCompleteToast()
        {
            if (_SendSystemAnalysisCompleteToast34398191 == null)
            {
                _SendSystemAnalysisCompleteToast34398191 = this.GetMethodInfo(typeof (ISample), "SendSystemAnalysisCompleteToast");
            }
            object obj = this.BeforeMethod(_SendSystemAnalysisCompleteToast34398191);
            bool result;
            try
            {
                // A false from the callee is returned as false; the proxy does not retry or treat
                // it as an error.
                result = this.CalleeContract.SendSystemAnalysisCompleteToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendDiscoverabilityToast()
        {
            if (_SendDiscoverabilityToast22238324 == null)
            {
                _SendDiscoverabilityToast22238324 = this.GetMethodInfo(typeof (ISample), "SendDiscoverabilityToast");
            }
            object obj = this.BeforeMethod(_SendDiscoverabilityToast22238324);
            bool result;
            try
            {
                // An exception from the callee skips the assignment, runs AfterMethod and leaves
                // the method, so the unassigned result is never read.
                result = this.CalleeContract.SendDiscoverabilityToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendWalkAwayLockEnablementAwarenessToast()
        {
            if (_SendWalkAwayLockEnablementAwarenessToast54476092 == null)
            {
                // The lookup string must repeat the member's full name exactly as declared on
                // ISample.
                _SendWalkAwayLockEnablementAwarenessToast54476092 = this.GetMethodInfo(typeof (ISample), "SendWalkAwayLockEnablementAwarenessToast");
            }
            object obj = this.BeforeMethod(_SendWalkAwayLockEnablementAwarenessToast54476092);
            bool result;
            try
            {
                result = this.CalleeContract.SendWalkAwayLockEnablementAwarenessToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendToastWithoutLookingUpAppResourceDictionary()
        {
            if (_SendToastWithoutLookingUpAppResourceDictionary33794437 == null)
            {
                // Another parameterless lookup: interface and name are the only keys passed to
                // GetMethodInfo.
                _SendToastWithoutLookingUpAppResourceDictionary33794437 = this.GetMethodInfo(typeof (ISample), "SendToastWithoutLookingUpAppResourceDictionary");
            }
            object obj = this.BeforeMethod(_SendToastWithoutLookingUpAppResourceDictionary33794437);
            bool result;
            try
            {
                result = this.CalleeContract.SendToastWithoutLookingUpAppResourceDictionary();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendBetterNetworkSsidToast(string ssid)
        {
            if (_SendBetterNetworkSsidToast5173392 == null)
            {
                // The one parameter is a string, so typeof(string) follows the name.
                _SendBetterNetworkSsidToast5173392 = this.GetMethodInfo(typeof (ISample), "SendBetterNetworkSsidToast", typeof (string));
            }
            object obj = this.BeforeMethod(_SendBetterNetworkSsidToast5173392);
            bool result;
            try
            {
                // ssid reaches the callee unchanged, whether null, empty or any other text.
                result = this.CalleeContract.SendBetterNetworkSsidToast(ssid);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendWoaEventToast()
        {
            if (_SendWoaEventToast45068702 == null)
            {
                _SendWoaEventToast45068702 = this.GetMethodInfo(typeof (ISample), "SendWoaEventToast");
            }
            object obj = this.BeforeMethod(_SendWoaEventToast45068702);
            bool result;
            try
            {
                // The callee's bool is the method's result, unchanged.
                result = this.CalleeContract.SendWoaEventToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendBatteryExtenderChangeToast()
        {
            if (_SendBatteryExtenderChangeToast52024301 == null)
            {
                _SendBatteryExtenderChangeToast52024301 = this.GetMethodInfo(typeof (ISample), "SendBatteryExtenderChangeToast");
            }
            object obj = this.BeforeMethod(_SendBatteryExtenderChangeToast52024301);
            bool result;
            try
            {
                // Same bracketed shape as the other parameterless senders: lookup, BeforeMethod,
                // call, then AfterMethod in finally.
                result = this.CalleeContract.SendBatteryExtenderChangeToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendDynamicChargeModeChangeToast()
        {
            if (_SendDynamicChargeModeChangeToast42698430 == null)
            {
                _SendDynamicChargeModeChangeToast42698430 = this.GetMethodInfo(typeof (ISample), "SendDynamicChargeModeChangeToast");
            }
            object obj = this.BeforeMethod(_SendDynamicChargeModeChangeToast42698430);
            bool result;
            try
            {
                // Forwards with no arguments; the proxy adds no state between calls other than the
                // cached MethodInfo.
                result = this.CalleeContract.SendDynamicChargeModeChangeToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendPrivacyDiscoverabilityToast(bool isCameraOrMicrophonePrivacySupported)
        {
            if (_SendPrivacyDiscoverabilityToast13779282 == null)
            {
                // typeof(bool) matches the single flag parameter.
                _SendPrivacyDiscoverabilityToast13779282 = this.GetMethodInfo(typeof (ISample), "SendPrivacyDiscoverabilityToast", typeof (bool));
            }
            object obj = this.BeforeMethod(_SendPrivacyDiscoverabilityToast13779282);
            bool result;
            try
            {
                // true or false only changes what the callee does. BeforeMethod receives the same
                // MethodInfo either way.
                result = this.CalleeContract.SendPrivacyDiscoverabilityToast(isCameraOrMicrophonePrivacySupported);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendUpdateAvailableToast()
        {
            if (_SendUpdateAvailableToast40878823 == null)
            {
                _SendUpdateAvailableToast40878823 = this.GetMethodInfo(typeof (ISample), "SendUpdateAvailableToast");
            }
            // Each update-stage sender has its own slot, so calling one stage never fills the
            // cache of another.
            object obj = this.BeforeMethod(_SendUpdateAvailableToast40878823);
            bool result;
            try
            {
                result = this.CalleeContract.SendUpdateAvailableToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendUpdateInProgressToast()
        {
            if (_SendUpdateInProgressToast10425022 == null)
            {
                _SendUpdateInProgressToast10425022 = this.GetMethodInfo(typeof (ISample), "SendUpdateInProgressToast");
            }
            object obj = this.BeforeMethod(_SendUpdateInProgressToast10425022);
            bool result;
            try
            {
                // Forwarded with no arguments; the proxy does not track which update stage was
                // sent last.
                result = this.CalleeContract.SendUpdateInProgressToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendUpdateCompletedToast()
        {
            if (_SendUpdateCompletedToast58294295 == null)
            {
                _SendUpdateCompletedToast58294295 = this.GetMethodInfo(typeof (ISample), "SendUpdateCompletedToast");
            }
            object obj = this.BeforeMethod(_SendUpdateCompletedToast58294295);
            bool result;
            try
            {
                // The result comes from the callee alone and is returned after AfterMethod
                // completes.
                result = this.CalleeContract.SendUpdateCompletedToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool SendUpdateFailureToast()
        {
            if (_SendUpdateFailureToast37462579 == null)
            {
                _SendUpdateFailureToast37462579 = this.GetMethodInfo(typeof (ISample), "SendUpdateFailureToast");
            }
            object obj = this.BeforeMethod(_SendUpdateFailureToast37462579);
            bool result;
            try
            {
                // Same bracket as the other update-stage senders, with its own slot and name
                // string.
                result = this.CalleeContract.SendUpdateFailureToast();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public IReadOnlyList<RalveZa.Contract.Settings.SettingsItem> GetCompleteItemList()
        {
            if (_GetCompleteItemList27940944 == null)
            {
                _GetCompleteItemList27940944 = this.GetMethodInfo(typeof (ISample), "GetCompleteItemList");
            }
            object obj = this.BeforeMethod(_GetCompleteItemList27940944);
            // Declared before try with the interface's IReadOnlyList type so it can be returned
            // once AfterMethod has run.
            IReadOnlyList<RalveZa.Contract.Settings.SettingsItem> result;
            try
            {
                // The callee's list reference is handed back as is. The proxy makes no copy, so a
                // null or empty list reaches the caller unchanged.
                result = this.CalleeContract.GetCompleteItemList();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool AddSamplePerformanceFeed()
        {
            if (_AddSamplePerformanceFeed9947567 == null)
            {
                _AddSamplePerformanceFeed9947567 = this.GetMethodInfo(typeof (ISample), "AddSamplePerformanceFeed");
            }
            object obj = this.BeforeMethod(_AddSamplePerformanceFeed9947567);
            bool result;
            try
            {
                // Returns the callee's bool directly; no feed state is kept in the proxy.
                result = this.CalleeContract.AddSamplePerformanceFeed();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public bool AddAudioMissingDriverPerformanceFeed()
        {
            if (_AddAudioMissingDriverPerformanceFeed42493329 == null)
            {
                _AddAudioMissingDriverPerformanceFeed42493329 = this.GetMethodInfo(typeof (ISample), "AddAudioMissingDriverPerformanceFeed");
            }
            object obj = this.BeforeMethod(_AddAudioMissingDriverPerformanceFeed42493329);
            bool result;
            try
            {
                // Same parameterless shape as AddSamplePerformanceFeed, but with its own slot and
                // name string.
                result = this.CalleeContract.AddAudioMissingDriverPerformanceFeed();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public int SecuredMethod(string argument)
        {
            if (_SecuredMethod7856948 == null)
            {
                _SecuredMethod7856948 = this.GetMethodInfo(typeof (ISample), "SecuredMethod", typeof (string));
            }
            object obj = this.BeforeMethod(_SecuredMethod7856948);
            // Unlike the toast senders, this member returns an int, so the local takes that type.
            int result;
            try
            {
                // argument goes in and the callee's int comes out. The proxy adds no handling
                // beyond the BeforeMethod and AfterMethod bracket.
                result = this.CalleeContract.SecuredMethod(argument);
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction11905574 == null)
            {
                // Looked up on ISample even though the call below goes through IContract. The name
                // and the ActionInfo parameter type select the member.
                _OnUserAction11905574 = this.GetMethodInfo(typeof (ISample), "OnUserAction", typeof (RalveZa.Contract.Toast.ActionInfo));
            }
            object obj = this.BeforeMethod(_OnUserAction11905574);
            // The call inside is made through an IContract cast. A callee that did not implement
            // IContract would throw InvalidCastException within the try, so AfterMethod would
            // still run.
            try
            {
                ((IContract)this.CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                this.AfterMethod(obj);
            }
        }

        public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState30388215 == null)
            {
                // Like OnUserAction, this is looked up on ISample while the call goes through
                // IContract.
                _GetPluginState30388215 = this.GetMethodInfo(typeof (ISample), "GetPluginState");
            }
            object obj = this.BeforeMethod(_GetPluginState30388215);
            RalveZa.Contract.Common.PluginStateInfo result;
            try
            {
                // The PluginStateInfo is returned exactly as the callee produced it, including
                // null.
                result = ((IContract)this.CalleeContract).GetPluginState();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }
    }
}
