/*
 * Shows a discoverability toast for the device's camera, microphone and privacy-screen controls at
 * most twice, using persisted counters and one-time scheduler events. OnStart probes WMI through
 * CheckPlatform and hooks the scheduler and notifications only when some privacy feature exists. A
 * first launch schedules the toast a week out, and the first privacy notification pulls it to 15
 * minutes, or to a day after an earlier display. Each expired event runs
 * ProcessDiscoverabilityEvent, which books any follow-up and shows a toast, while FindOutMore ends
 * the sequence.
 */
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Logger;
using Torritix.Obviria.Scheduler;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Notification;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.Common;
using RalveZa.Contract.Notification;
using RalveZa.Contract.Privacy;
using RalveZa.Contract.Toast;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace RalveZa.Plugin.Privacy
{
    [PluginInfo(
        Name = "PrivacyPlugin",
        Version = "1.0",
        Id = "E38C30D4-9E99-4958-B53F-88E0E35C6169",
        Description = "Privacy plugin that integrates with Torritix Optimizer.")]
    public sealed class Privacy : Plugin<Privacy>, IPrivacy
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Privacy));
        /// <summary>
        /// A display count at or above this ends the toasts, and FindOutMore sets the count to it
        /// directly.
        /// </summary>
        private const int MaxDiscoverabilityDisplayCount = 2;
        /// <summary>
        /// FirstSpan delays apply before any toast was shown and AgainSpan delays between the first
        /// and second toast. KeyPressed delays apply once a privacy notification has arrived, and
        /// NoAction delays otherwise.
        /// </summary>
        private static readonly TimeSpan KeyPressedFirstSpan = TimeSpan.FromMinutes(15);
        private static readonly TimeSpan NoActionFirstSpan = TimeSpan.FromDays(7);
        private static readonly TimeSpan KeyPressedAgainSpan = TimeSpan.FromDays(1);
        private static readonly TimeSpan NoActionAgainSpan = TimeSpan.FromDays(7);
        private Task _DiscoverabilityEventTask;
        private bool _IsCameraOrMicrophonePrivacySupported = false;
        private bool _IsSafeScreenSupported = false;
        private bool IsPrivacyFeatureSupported => _IsCameraOrMicrophonePrivacySupported || _IsSafeScreenSupported;

        public Privacy(IAgent agent) : base(agent) { }

        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[] { new StaticSettingsHandler<PersistentSettings>(true) };
        }

        protected override void OnStart()
        {
            CheckPlatform();
            // Without camera, microphone or privacy-screen support, the plugin reports a hard
            // dependency failure and returns before subscribing to scheduler events or enabling
            // notifications, so no toast logic runs.
            if (!IsPrivacyFeatureSupported)
            {
                PluginStateInfo = PluginStateInfo.HardDependencyFailure(DependencyFailCode.PrivacyPluginNotSupported);
                _Logger.Warn("OnStart " + PluginStateInfo.Reason);
                return;
            }

            Scheduler.EventExpired += Scheduler_EventExpiredAsync;
            EnableNotifying(NotifyingActivationMode.Activate, new NotifyAlways());
        }

        protected override void OnActivate()
        {
            PluginSettings.ValueChanged += PluginSettings_ValueChanged;

            // IsFirstLaunch is persisted, so the week-long event is registered only on the first
            // activation that sees it true. The flag is cleared at once, without waiting for the
            // background registration.
            if (PersistentSettings.IsFirstLaunch.Value)
            {
                Task.Run(() =>
                {
                    Scheduler.RegisterOneTimeEvent((EventID)SchedulerEvent.DiscoverabilityToast, DateTime.Now.Add(NoActionFirstSpan));
                });
                PersistentSettings.IsFirstLaunch.Value = false;
            }
        }

        protected override void OnDeactivate()
        {
            PluginSettings.ValueChanged -= PluginSettings_ValueChanged;
        }

        protected override void OnUserAction(ActionInfo actionInfo)
        {
            // Unknown action strings are logged and ignored. RemindMeLater parses but has no case,
            // so it does nothing here.
            if (!Enum.TryParse<PrivacyToastAction>(actionInfo.Action, out var action))
            {
                _Logger.Error($"OnUserAction: Invalid action '{actionInfo.Action}'");
                return;
            }

            switch (action)
            {
                case PrivacyToastAction.PrivacyDiscoverabilityFindOutMore:
                case PrivacyToastAction.PrivacySafeScreenDiscoverabilityFindOutMore:
                    _Logger.Info("OnUserAction: User Click FindOutMore");
                    // Setting the count to the maximum makes ProcessDiscoverabilityEvent and
                    // ScheduleDiscoverabilityToastOnlyOneTime skip all later toasts, and the
                    // pending event is removed as well.
                    PersistentSettings.DiscoverabilityDisplayCount.Value = MaxDiscoverabilityDisplayCount;
                    Scheduler.UnregisterEvent((EventID)SchedulerEvent.DiscoverabilityToast);
                    break;
            }
        }
        public bool IsCameraOrMicrophonePrivacySupported() => _IsCameraOrMicrophonePrivacySupported;

        public bool IsSafeScreenSupported() => _IsSafeScreenSupported;

        private async void Scheduler_EventExpiredAsync(object source, PluginSchedulerEventArgs e)
        {
            // Only the discoverability event id is handled, and any other expired event is
            // ignored.
            if (e.ScheduledEvent.EventID == (EventID)SchedulerEvent.DiscoverabilityToast)
            {
                _Logger.Info($"Event {e.ScheduledEvent.EventID} triggered for {e.ScheduledFor}");
                _DiscoverabilityEventTask = ProcessDiscoverabilityEvent();

                await _DiscoverabilityEventTask;
            }
        }

        private Task ProcessDiscoverabilityEvent()
        {
            return Task.Run(() =>
            {
                // At count 0 the next toast is booked (1 day if a privacy notification was seen,
                // else 7 days) and the first is shown, making the count 1. At count 1 the pending
                // event is dropped and the second toast is shown, making the count 2. From 2 on,
                // nothing happens.
                if (PersistentSettings.DiscoverabilityDisplayCount.Value < MaxDiscoverabilityDisplayCount)
                {
                    if (PersistentSettings.DiscoverabilityDisplayCount.Value < 1)
                    {
                        var scheduleTimeSpan = PersistentSettings.HadPrivacyFeatureTriggered.Value ? KeyPressedAgainSpan : NoActionAgainSpan;
                        ScheduleDiscoverabilityToast(DateTime.Now.Add(scheduleTimeSpan));
                    }
                    else
                    {
                        Scheduler.UnregisterEvent((EventID)SchedulerEvent.DiscoverabilityToast);
                    }

                    ShowDiscoverabilityToast();
                }
            });
        }

        protected override void OnNotification(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            _Logger.Info("OnNotification: " + eventType);

            switch (eventType)
            {
                case "Privacy_MicUnlocked":
                case "Privacy_MicLocked":
                case "Privacy_CameraUnlocked":
                case "Privacy_CameraLocked":
                case "Privacy_SafeScreenOn":
                case "Privacy_SafeScreenOff":
                    // Any of these six notifications counts as use of a privacy feature, but only
                    // the first one ever has an effect.
                    ScheduleDiscoverabilityToastOnlyOneTime();
                    break;
            }
        }

        private void CheckPlatform()
        {
            // When nothing matches, FirstOrDefault yields default(PrivacyType), which is 0 and no
            // member, so a nonzero result means the feature was reported. DevicesSupported is
            // lazy, so WMI is queried once and the result is reused.
            _IsCameraOrMicrophonePrivacySupported = ((WmiDeviceStateHandler.DevicesSupported.Value
                                                .FirstOrDefault(x => x == PrivacyType.Camera || x == PrivacyType.Microphone)) != 0 );

            _IsSafeScreenSupported = ((WmiDeviceStateHandler.DevicesSupported.Value
                                                .FirstOrDefault(x => x == PrivacyType.PrivacyScreen)) != 0 );
        }

        private void EnablePrivacyNotifications(bool isEnabled)
        {
            string[] notificationNames =
            {
                "Privacy_MicUnlocked",
                "Privacy_MicLocked",
                "Privacy_CameraUnlocked",
                "Privacy_CameraLocked",
                "Privacy_SafeScreenOn",
                "Privacy_SafeScreenOff"
            };

            // One try covers the whole loop, so an exception skips the remaining names, while a
            // false return only logs and moves on.
            try
            {
                IToast toastWrapper = CommandRouter.Get<IToast>();
                foreach (var notificationName in notificationNames)
                {
                    if (isEnabled)
                    {
                        if (!toastWrapper.EnableByFriendlyName(notificationName))
                        {
                            _Logger.Error($"Privacy: Failed to EnableByFriendlyName by Toast for {notificationName}.");
                        }
                    }
                    else
                    {
                        if (!toastWrapper.DisableByFriendlyName(notificationName, nameof(IPrivacy)))
                        {
                            _Logger.Error($"Privacy: Failed to DisableByFriendlyName by Toast for {notificationName}.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($" Exception happened in IToast Enable/DisableByFriendlyName", ex);
            }
        }

        private void PluginSettings_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            switch (e.Name.LastPart)
            {
                case "EnablePrivacyNotifications":
                    _Logger.Info($"{nameof(PluginSettings_ValueChanged)}: {e.Name} = {e.ValueTo}");
                    // ValueTo is read through its string form, and a value that does not parse as
                    // a boolean leaves the toasts unchanged.
                    if (bool.TryParse(e.ValueTo.ToString(), out var isEnabled))
                    {
                        EnablePrivacyNotifications(isEnabled);
                    }
                    break;
                // Any other setting name is logged as an error and otherwise ignored.
                default:
                    _Logger.Error($"{nameof(PluginSettings_ValueChanged)}: {e.Name} is not the setting item of Privacy");
                    break;
            }
        }

        private void ScheduleDiscoverabilityToast(DateTime time)
        {
            // Registration is skipped when a discoverability event is still pending (never
            // triggered, or last triggered before its exact time) and is due earlier than the
            // requested time. For example, a first-launch event 7 days out does not block a
            // request for now plus 15 minutes, so that one is registered, but a pending event 10
            // minutes out would block it.
            if (!Scheduler.GetEvents().Any(evt => evt.EventID == (EventID)SchedulerEvent.DiscoverabilityToast
                                                  && (evt.LastTriggeredTime == null || evt.LastTriggeredTime < evt.ExactTime)
                                                  && evt.ExactTime < time))
            {
                Scheduler.RegisterOneTimeEvent((EventID)SchedulerEvent.DiscoverabilityToast, time);
            }
        }

        private void ScheduleDiscoverabilityToastOnlyOneTime()
        {
            // The flag is persisted and set before scheduling, so later notifications do nothing
            // here. It also switches ProcessDiscoverabilityEvent to the 1-day follow-up.
            if (!PersistentSettings.HadPrivacyFeatureTriggered.Value)
            {
                PersistentSettings.HadPrivacyFeatureTriggered.Value = true;
                // Count 0 asks for a toast in 15 minutes and count 1 asks for one in a day. Count
                // 2 or more, from two displays or FindOutMore, asks for none.
                if (PersistentSettings.DiscoverabilityDisplayCount.Value == 0)
                {
                    ScheduleDiscoverabilityToast(DateTime.Now.Add(KeyPressedFirstSpan));
                }
                else if (PersistentSettings.DiscoverabilityDisplayCount.Value < MaxDiscoverabilityDisplayCount)
                {
                    ScheduleDiscoverabilityToast(DateTime.Now.Add(KeyPressedAgainSpan));
                }
            }
        }

        private void ShowDiscoverabilityToast()
        {
            // The count rises before the toast is sent, so a failed send still uses one of the two
            // displays.
            ++PersistentSettings.DiscoverabilityDisplayCount.Value;
            var toast = new GenericToastTemplate(
                Guid.NewGuid(),
                "PrivacyDiscoverabilityToast",
                nameof(IPrivacy),
                string.Empty, // no header
                _IsCameraOrMicrophonePrivacySupported ? "Toast_Privacy_Discoverability_Description" : "Toast_PrivacySafeScreen_Discoverability_Description",
                false);
            // Camera or microphone support takes precedence: only devices with just a privacy
            // screen get the SafeScreen text and action.
            toast.AddButton("Toast_Privacy_Discoverability_Button1",
                    _IsCameraOrMicrophonePrivacySupported ? PrivacyToastAction.PrivacyDiscoverabilityFindOutMore.ToString() : PrivacyToastAction.PrivacySafeScreenDiscoverabilityFindOutMore.ToString(),
                    ToastButtonType.Activate);

            // A result other than Success is only logged, and the toast is not retried.
            if (CommandRouter.Get<IToast>().Add(toast.ToToast()) != ToastAddRemoveResult.Success)
            {
                _Logger.Error($"Privacy: Failed to send Toast notification for {toast.ToToast().FriendlyName}.");
            }
        }
    }
}
