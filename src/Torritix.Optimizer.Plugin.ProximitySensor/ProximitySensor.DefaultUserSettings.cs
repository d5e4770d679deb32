/*
 * Pushes a fixed set of default human-presence options to the sensor client through one static
 * method on the partial ProximitySensor plugin class. Each option is one SetOptionByFeature call
 * that names a feature group, a property, a value and the GLOBAL access type. Every call is
 * blocked on with Wait before the next one starts, so the writes reach the client strictly in
 * source order. Options go out grouped as application, lock, wake, no-lock-on-presence and
 * adaptive dimming, and two persisted platform flags decide which optional ones are sent. The
 * first failure ends the sequence, and that failure is only logged.
 */
using Torritix.Enterprise.Client.Framework;
using System;
using System.Threading.Tasks;
using RalveZa.Plugin.ProximitySensor.Library;
using RalveZa.Plugin.ProximitySensor.Container;
using RalveZa.Plugin.ProximitySensor.Settings;

namespace RalveZa.Plugin.ProximitySensor
{
    public sealed partial class ProximitySensor : Plugin<ProximitySensor>, RalveZa.Contract.ProximitySensor.IProximitySensor
    {
        /// <summary>
        /// Assigns the default setting to the Features
        /// </summary>
        private static void AssignDefaultUserSettings()
        {
            // The whole sequence sits in one try, so the first exception from any client call or
            // flag cast abandons every option after it. Options already sent stay as they are,
            // because this method does nothing to undo them.
            try
            {
                // This line is logged before any call is made. A log that has this line but no
                // success line below means the sequence stopped partway.
                _Logger.Info(Instance.PluginName + " - Applying Torritix default settings ");
                //Data event FIDA state, it includes the following value: External monitor, walkaway lock, wake on approach
                Task task1 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.AppName),
                    "TorritixInc.RalveZa",
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // Wait blocks the calling thread until the client call completes. If the task
                // faults, Wait throws an AggregateException that wraps the cause, and control
                // jumps to the catch at the end.
                task1.Wait();

                // The MonitorApp application property is sent as false. Like every call in this
                // method, it uses the GLOBAL access type.
                Task task2 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.MonitorApp),
                    false,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // This call has to complete before LaunchOnUserLogIn is sent, because each option
                // waits for the one before it.
                task2.Wait();

                // LaunchOnUserLogIn is sent as false for the application feature.
                Task task3 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.LaunchOnUserLogIn),
                    false,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                task3.Wait();

                // The string array goes to the client as a single value. It holds four names:
                // ExternalMonitor, WalkAwayLock, WakeOnApproach and ProximityDistance. Adding an
                // event means extending this array.
                Task task4 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.EnabledEvents),
                    new string[]
                        {"ExternalMonitor",
                        "WalkAwayLock",
                        "WakeOnApproach",
                        "ProximityDistance"},
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // Once this wait returns, every application-level option is in place, before any
                // lock option is sent.
                task4.Wait();

                // PrivacyEnabled is sent only on CVF platforms. The (bool) cast throws if the flag
                // is null. That exception is caught below, and every remaining option is skipped,
                // lock options included.
                if ((bool)PersistentSettings.IsCVFPlatform)
                {
                    // PrivacyEnabled is sent as true. When the flag is false, this method leaves
                    // the property untouched.
                    Task task5 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.PrivacyEnabled),
                        true,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // This is the last application-feature call. Everything after it targets a
                    // specific feature group.
                    task5.Wait();
                }

                /*WalkAwayLockManager Feature*/
                //Dim target when not present (0)
                Task task6 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.NotPresentDimTarget),
                    0,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // The lock dim target is sent as the integer 0. The lock values that follow are
                // intervals in milliseconds.
                task6.Wait();

                //Data event walkaway timer interval (25 sec)
                Task task7 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.LockAfterDimInterval),
                    25000,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // The 25000 just sent is in milliseconds, which gives the 25 seconds named in the
                // comment above. The other lock intervals use the same unit.
                task7.Wait();
                
                //Dim duration - total amount of time from 'Disengaged' to 'Away' (2 sec)
                Task task8 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.DimmingInterval),
                    2000,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // A DimmingInterval of 2000 ms gives the 2 second dim duration.
                task8.Wait();

                //Grace period before changeing to 'Not Present' state : 5 seconds
                Task task9 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.WaitInterval),
                    5000,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // WaitInterval is 5000 ms here. The no-lock-on-presence feature gets its own
                // WaitInterval of 5000 later, under its own feature type, so changing one leaves
                // the other as it is.
                task9.Wait();

                //Time to get to the Engaged state before putting the platform into Dim : 30 seconds
                Task task10 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.PreDimInterval),
                    30000,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // The lock PreDimInterval is 30000 ms, or 30 s. Adaptive dimming sends its own
                // PreDimInterval of 15000 ms further down.
                task10.Wait();

                //Data event for enable/disable with walk away lock manager (false)
                Task task11 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.FeatureEnabled),
                    false,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // FeatureEnabled is sent as false for LOCK. All the lock timing and range options
                // around it are still sent regardless.
                task11.Wait();

                //Data event for enable/disable with ext monitor (default: true)
                Task task12 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.EnableWithExtMonitor),
                    true,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // EnableWithExtMonitor is true for lock. Wake always sends the same property as
                // true, and no-lock-on-presence does so only on ICSS.
                task12.Wait();

                //Data event valid list of lid mode (default: 3, 7)
                Task task13 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.ValidLidModeList),
                    new int[] { 3, 7 },
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // The lid mode list is an int array holding 3 and 7. The wake feature gets an
                // identical but separate array in its own call.
                task13.Wait();

                //Data event valid list of hinge angle (default: [61 : 150] and [211 : 300] )
                Task task14 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.ValidHingeAngleRangeList),
                    new int[,] { { 61, 150 }, { 211, 300 } },
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // This is a rectangular int[,] with two rows, and each row holds one pair of
                // bounds: 61 to 150 and 211 to 300. Every row must hold exactly two entries, so
                // another range means another row.
                task14.Wait();



                /*WakeonApproach Manager Feature*/
                //Data event WalkawayLockManager Wake feature (true)
                Task task15 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.FeatureEnabled),
                    true,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // The wake feature is sent as enabled, while lock was sent as disabled above.
                task15.Wait();

                //Data event Wake On Low battery
                Task task16 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.WakeOnLowBattery),
                    false,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // WakeOnLowBattery is sent as false. The low-battery limits below are still sent.
                task16.Wait();

                //Data event for enable/disable with ext monitor
                Task task17 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.EnableWithExtMonitor),
                    true,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // EnableWithExtMonitor is true for wake, the same value lock received.
                task17.Wait();

                //Wake On Low Battery: Remaining mins limit
                Task task18 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.LowBatteryRemainingMinutesLimit),
                    _FidaOnBoardingToastMaxRetryCount,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // The minutes limit sent here is the value of _FidaOnBoardingToastMaxRetryCount.
                // The no-lock-on-presence minutes limit uses the same field, so changing that
                // field changes both.
                task18.Wait();

                //Data event valid list of lid mode
                Task task19 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.ValidLidModeList),
                    new int[] { 3, 7 },
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // This lid mode array has the same values as the lock one, 3 and 7, but it is a
                // separate literal.
                task19.Wait();

                //Data event valid list of hinge angle
                Task task20 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.ValidHingeAngleRangeList),
                    new int[,] { { 61, 150 }, { 211, 300 } },
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // These are the same two angle ranges the lock feature got. The two arrays are
                // separate literals, so editing one leaves the other unchanged.
                task20.Wait();

                // On ICSS, wake also gets a remaining-percentage limit of 15. Otherwise this
                // property is not sent. As with the CVF flag, the cast throws if the flag is null,
                // and every later option is then skipped.
                if ((bool)PersistentSettings.IsICSSLibrary)
                {
                    //Wake On Low Battery: Remaining percentage limit
                    Task task21 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.LowBatteryRemainingPercentageLimit),
                        15,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // The wake percentage limit is 15, while the no-lock-on-presence percentage
                    // limit sent later is 100.
                    task21.Wait();
                }

                //NoLockOnpresence Manager Feature
                //Data event for enable/disable with NoLockOnpresence manager (default: true)
                Task task22 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.FeatureEnabled),
                    true,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // The no-lock-on-presence feature is sent as enabled, just like wake.
                task22.Wait();

                //Grace period before changing to 'Not Present' state (5 sec)
                Task task23 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.WaitInterval),
                    5000,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // A WaitInterval of 5000 ms gives the 5 second grace period, matching the lock
                // feature's value.
                task23.Wait();

                //No lock on presence: Remaining mins limit
                Task task24 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.LowBatteryRemainingMinutesLimit),
                    _FidaOnBoardingToastMaxRetryCount,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // This is the same _FidaOnBoardingToastMaxRetryCount value that was sent as the
                // wake minutes limit.
                task24.Wait();

                //Data event for enable on battery power for NoLockOnpresence manager (false)
                Task task25 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                    SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE),
                    SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.EnableOnBattery),
                    false,
                    SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                // EnableOnBattery is sent as false on every platform. This feature's external
                // monitor and percentage options are sent only on ICSS.
                task25.Wait();

                // The ICSS flag is read again here. This block holds 15 calls: two more
                // no-lock-on-presence options and all 13 adaptive-dimming options. Without ICSS,
                // this method sends no adaptive-dimming defaults at all.
                if ((bool)PersistentSettings.IsICSSLibrary)
                {
                    //Data event for enable/disable with ext monitor
                    Task task26 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.EnableWithExtMonitor),
                        true,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // EnableWithExtMonitor is true for no-lock-on-presence, just as it is for lock
                    // and wake.
                    task26.Wait();

                    //No, lock on presence: Remaining percentage limit
                    Task task27 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.LowBatteryRemainingPercentageLimit),
                        100,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // The percentage limit sent here is 100, compared with 15 for wake.
                    task27.Wait();

                    /*Adaptive dimming Manager Feature*/
                    //Data event Adaptive dimming (false)
                    Task task28 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.FeatureEnabled),
                        false,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // FeatureEnabled is sent as false for adaptive dimming. The remaining
                    // adaptive-dimming values are still written.
                    task28.Wait();

                    //Data event Adaptive dimming with External monitor (false)
                    Task task29 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.ExternalMonitor),
                        false,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // The adaptive-dimming ExternalMonitor property is sent as false.
                    task29.Wait();

                    //Data event Adaptive dimming (false)
                    Task task30 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.EnableAdaptiveDimmingWithExternalMonitor),
                        false,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // EnableAdaptiveDimmingWithExternalMonitor is a separate property from the
                    // ExternalMonitor one sent just before, and it is also false.
                    task30.Wait();

                    //Data event Time to get to the Engaged state before putting the platform into Dimming (15 sec)
                    Task task31 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.PreDimInterval),
                        15000,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // The adaptive-dimming PreDimInterval is 15000 ms, half of the lock feature's
                    // 30000.
                    task31.Wait();

                    //Data event Mispredictio Face detection (false)
                    Task task32 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.MispredictionFaceDetection),
                        false,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // MispredictionFaceDetection is sent as false.
                    task32.Wait();

                    //Data event Mispredictio TimeWindow (7 sec)
                    Task task33 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.MispredictionTimeWindow),
                        7000,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // The misprediction time window is 7000 ms, or 7 seconds.
                    task33.Wait();

                    //Data event Mispredictio 1 Dim wait time (30 sec)
                    Task task34 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.Misprediction1DimWaitTime),
                        30000,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // The misprediction wait times rise level by level: 30000, 60000, 180000 and
                    // 300000 ms, which is 30 s, 1 min, 3 min and 5 min.
                    task34.Wait();

                    //Data event Mispredictio 2 Dim wait time (60 sec)
                    Task task35 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.Misprediction2DimWaitTime),
                        60000,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // Each misprediction level is its own property, so one step can be changed
                    // without touching the others.
                    task35.Wait();

                    //Data event Mispredictio 3 Dim wait time (180 sec)
                    Task task36 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.Misprediction3DimWaitTime),
                        180000,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // Level 3 waits 180000 ms, three times as long as level 2.
                    task36.Wait();

                    //Data event Mispredictio 4 Dim wait time (300 sec)
                    Task task37 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.Misprediction4DimWaitTime),
                        300000,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // Level 4 waits 300000 ms, or 5 minutes, the longest of the four.
                    task37.Wait();

                    //Data event Disengaged dimming duration (16 sec)
                    Task task38 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.DisengagedDimmingInterval),
                        16000,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // The disengaged dimming interval is 16000 ms, or 16 seconds.
                    task38.Wait();

                    //Data event Disengaged dim target (20 nits/ %)
                    Task task39 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.DisengagedDimTarget),
                        20,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // The dim target goes out as the bare integer 20. This call does not choose
                    // its unit.
                    task39.Wait();

                    //Data event Disengaged dim duration (5 sec)
                    Task task40 = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(
                        SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.ADAPTIVEDIMMING),
                        SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.DisengagedDimWaitTime),
                        5000,
                        SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    // DisengagedDimWaitTime is 5000 ms. This is the final call, and it must
                    // complete before the success message is logged.
                    task40.Wait();
                }

                // This line is reached only when every call that was sent completed without
                // throwing. The log does not record which optional blocks ran.
                _Logger.Info("Successfully assigned Torritix default values.");
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller gets no signal of failure.
                // A fault from Wait arrives as an AggregateException, with the actual cause inside
                // it.
                _Logger.Error("Exception occurred while assigning Torritix default values.", ex);
            }
        }
    }
}
