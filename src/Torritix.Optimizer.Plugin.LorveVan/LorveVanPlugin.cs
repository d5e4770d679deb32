/*
 * Copies the extracted suggestion, sticky and beta-feature files into a local configuration folder
 * when the plugin is built, and loads the suggestion and sticky lists from them. On start it binds
 * two settings classes to XML files, listens for setting changes and scheduler expiries, and
 * queues the first-launch onboarding events. Each expired scheduler event goes first to
 * TriggerPredefinedEvents, which handles the ids defined in EventId: onboarding toasts with
 * retries, the walk-away-lock awareness toast, and the telemetry settings snapshots. Any other id
 * is matched against ids hashed from each displayable element's type and id, and the matching
 * Status setting is then set to Active or Disabled. StartSSBTimer is what schedules those hashed
 * events, and the static id map ties the two sides together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Selector;
using Torritix.Obviria.Configuration.Storage;
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Notification;
using Torritix.Enterprise.Client.Framework.Settings;
using LorveVan;
using RalveZa.Contract;
using RalveZa.Contract.ClientAnnunciator;
using RalveZa.Contract.Common;
using RalveZa.Contract.LorveVan;
using RalveZa.Contract.Notification;
using RalveZa.Contract.ProximitySensor;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Telemetry;
using RalveZa.Contract.Toast;
using RalveZa.Plugin.LorveVan.DisplayableElements;
using Newtonsoft.Json;
using ConfigFile = System.IO.File;
using System.IO;
using Torritix.Enterprise.Client.Framework.Scheduler;

namespace RalveZa.Plugin.LorveVan
{
    /// <summary>
    ///  LorveVan plug-in.
    /// </summary>
    [PluginInfo(Name = "LorveVan",
                Version = "1.0",
                Id = "3a9be590-9f70-4245-8e9d-7f93fcf8ecfc",
                Description = "Configure settings and install-time policies that are not related to any specific feature plugin")]
    public sealed class LorveVan : Torritix.Enterprise.Client.Framework.Plugin<LorveVan>, ILorveVan
    {
        #region Data members
        // This entry MUST match the entry in App.config
        private const string _DiscoverabilityToastFriendlyName = "DiscoverabilityNotification";
        /// <summary>
        /// Friendly name given to the walk-away-lock awareness toast built in
        /// SendWalEnablementAwarenessToast.
        /// </summary>
        private const string _WalEnablementAwarenessToastFriendlyName = "WalEnablementAwareness";

        /// <summary>
        /// A single static logger shared by every instance and by the scheduler and notification
        /// callbacks.
        /// </summary>
        private static readonly ILog _Logger = Torritix.Obviria.Logger.LogManager.GetLogger(typeof(LorveVan));

        /// <summary>
        /// Set by the constructor only when UISuggestions.xml exists and parses; otherwise it keeps
        /// whatever value it already had.
        /// </summary>
        internal static List<DisplayableElement> SupportedSuggestions { get; set; }

        /// <summary>
        /// Set the same way as SupportedSuggestions, from UIStickies.xml.
        /// </summary>
        internal static List<DisplayableElement> SupportedStickies { get; set; }

        /// <summary>
        /// Destination folder for every copied file and for each settings file created by
        /// ConfigureSetting.
        /// </summary>
        private static readonly string _ConfigurationFolder = Path.Combine(ApplicationData.LocalFolder, "Configuration");
        /// <summary>
        /// Source folder for the three files that the constructor copies.
        /// </summary>
        private static readonly string _AppConfigExtractedFolder = Path.Combine(ApplicationData.EnvironmentFolder, "AppConfig", "Extracted");

        private static readonly string _UISuggestionsXml = "UISuggestions.xml";
        private static readonly string _UIStickiesXml = "UIStickies.xml";
        private static readonly string _BetaFeaturesCfg = "BetaFeatures.cfg";

        /// <summary>
        /// Local copies that the constructor overwrites on every construction whenever the
        /// extracted source file exists.
        /// </summary>
        private static readonly string _UISuggestionsXmlPath = Path.Combine(_ConfigurationFolder, _UISuggestionsXml);
        private static readonly string _UIStickiesXmlPath = Path.Combine(_ConfigurationFolder, _UIStickiesXml);
        private static readonly string _BetaFeaturesXmlPath = Path.Combine(_ConfigurationFolder, _BetaFeaturesCfg);

        /// <summary>
        /// Maps lower-cased keys such as "suggestions.foo" or "suggestions.foo.disable" to their
        /// generated event ids. The map is static, so ids are shared across instances and stay
        /// stable for the life of the process.
        /// </summary>
        private static readonly Dictionary<string, int> _DisplayableElementEvenIdMap = new Dictionary<string, int>();

        /// <summary>
        /// Every use passes this to AddMinutes, so each delayed or retried one-time event here is
        /// scheduled one minute ahead.
        /// </summary>
        private static readonly int _FidaOnBoardingToastDelay = 1; // seconds
        /// <summary>
        /// Upper bound on OnboardingToastRetryCount in the DiscoverabilityRetryMore case; with the
        /// one-minute delay the retries span about half an hour.
        /// </summary>
        private static readonly int _FidaOnBoardingToastMaxRetryCount = 30; // retry within 30 mins

        /// <summary>
        /// Serializes the body of TriggerPredefinedEvents, so two expiries or a notification cannot
        /// run their switch cases at once.
        /// </summary>
        private static readonly object _EventLocker = new object();
        #endregion Data members

        /// <summary>
        ///  Creates a new instance of the LorveVan class.
        /// </summary>
        /// <param name="agent">The agent used to communicate with the plug-in.</param>
        public LorveVan(IAgent agent)
            : base(agent)
        {
            // Any failure while copying or parsing is logged and rethrown, so the plugin is not
            // constructed.
            try
            {
                // Used in UWP APP, when it updates from previous version to current version.
                var path = Path.Combine(_ConfigurationFolder);
                // Ensures the destination folder exists before the copies below write into it.
                Directory.CreateDirectory(path);

                // Update UISuggestions.xml
                string fileBeiingUsed = Path.Combine(_AppConfigExtractedFolder, _UISuggestionsXml);

                // Nothing is copied or loaded when the extracted source file is absent, and any
                // earlier local copy is left untouched.
                if (ConfigFile.Exists(fileBeiingUsed))
                {
                    if (ConfigFile.Exists(_UISuggestionsXmlPath))
                    {
                        // Clears only the read-only bit of the existing copy, because the
                        // overwriting copy cannot replace a read-only destination.
                        ConfigFile.SetAttributes(_UISuggestionsXmlPath, ConfigFile.GetAttributes(_UISuggestionsXmlPath) & ~FileAttributes.ReadOnly);
                    }
                    ConfigFile.Copy(fileBeiingUsed, _UISuggestionsXmlPath, true);
                    // Replaces all attributes with ReadOnly, so the next construction has to clear
                    // the bit again first.
                    ConfigFile.SetAttributes(_UISuggestionsXmlPath, FileAttributes.ReadOnly);

                    UISuggestions uiSuggestions;
                    // ReadFromFile reports success as a bool; on failure SupportedSuggestions is
                    // left as it was.
                    if (global::LorveVan.ConfigurationFile.ReadFromFile(out uiSuggestions, _UISuggestionsXmlPath))
                    {
                        SupportedSuggestions = uiSuggestions.Group.Suggestions;
                    }
                }

                // Update UIStickies.xml
                fileBeiingUsed = Path.Combine(_AppConfigExtractedFolder, _UIStickiesXml);
                // Same copy, unlock, relock and parse sequence as for UISuggestions.xml, this time
                // for stickies.
                if (ConfigFile.Exists(fileBeiingUsed))
                {
                    if (ConfigFile.Exists(_UIStickiesXmlPath))
                    {
                        // Same read-only unlock as for the suggestions file, needed for the
                        // overwrite below.
                        ConfigFile.SetAttributes(_UIStickiesXmlPath, ConfigFile.GetAttributes(_UIStickiesXmlPath) & ~FileAttributes.ReadOnly);
                    }
                    ConfigFile.Copy(fileBeiingUsed, _UIStickiesXmlPath, true);
                    ConfigFile.SetAttributes(_UIStickiesXmlPath, FileAttributes.ReadOnly);

                    UIStickies uiStickies;
                    // A failed parse leaves SupportedStickies unchanged.
                    if (global::LorveVan.ConfigurationFile.ReadFromFile(out uiStickies, _UIStickiesXmlPath))
                    {
                        SupportedStickies = uiStickies.Group.Stickies;
                    }
                }

                // BetaFeatures.cfg is copied without read-only handling and is not parsed here;
                // OnStart later binds it through ConfigureSetting<BetaFeatures>.
                fileBeiingUsed = Path.Combine(_AppConfigExtractedFolder, _BetaFeaturesCfg);
                if (ConfigFile.Exists(fileBeiingUsed))
                {
                    ConfigFile.Copy(fileBeiingUsed, _BetaFeaturesXmlPath, true);
                }
            }
            catch (Exception ex)
            {
                // The register event is in the Start(), should not divide it to pieces, when
                // anyone of them fails, then exit whole program to avoid unknown behaviors.
                _Logger.Error("Failed to initialize LorveVan", ex);
                // Rethrows the same exception object after logging it.
                throw ex;
            }
        }

        /// <summary>
        /// Registers two handlers: one for the static Settings class with its root class name
        /// skipped, and one over ProxySettingsItems, the list that StartSSBTimer and EventExpired
        /// search for Status entries.
        /// </summary>
        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[]
            {
                new StaticSettingsHandler<Settings>(skipRootClassName: true),
                new ProxySettingsHandler(ProxySettings.ProxySettingsItems, null),
            };
        }

        #region override methods of the Plugin<T>

        /// <summary>
        /// This Load all the configuration settings and register the settings callback.
        /// </summary>
        protected override void OnStart()
        {
            // Telemetry enable and disable notifications are subscribed only when an agent is
            // present; without one, OnNotification receives nothing.
            if (Agent != null)
            {
                // Only TelemetryEvent.OnEnable and OnDisable are included, which are the two ids
                // that OnNotification branches on.
                EnableNotifying(NotifyingActivationMode.Activate,
                                new NotifyIncluding(TelemetryEvent.OnEnable,
                                                    TelemetryEvent.OnDisable));
            }

            // Subscribe for PluginSettings change notifications so that new settings values
            // can be saved to their configuration files as they change.
            PluginSettings.ValueChanged += SettingChanged;

            // Subscribe for PluginScheduler event notification so that we can check
            // we need to change the suggestion/sticky status.
            Scheduler.EventExpired += EventExpired;

            // Configure several settings that are not related to any specific plugin.
            ConfigureSetting<BetaFeatures>();
            // Both settings classes must be bound to their files before CheckForFirstLaunch reads
            // PersistentSettings.IsFirstLaunch on the next line.
            ConfigureSetting<PersistentSettings>();

            // Check whether is the first launch and set extra actions if needed.
            CheckForFirstLaunch();
        }

        /// <summary>
        /// Reacts only to the telemetry enable and disable events; every other event id is logged
        /// and ignored.
        /// </summary>
        protected override void OnNotification(Guid eventId, string source, string eventType,
                                               IReadOnlyList<NotificationArgument> args)
        {
            // Logs every received notification id before branching.
            _Logger.Info($"Received notification {eventId}");

            // On enable, the first snapshot is sent at once if none has gone out yet, and a
            // recurring 30-day send is ensured in either case.
            if (eventId == TelemetryEvent.OnEnable)
            {
                if (!(bool)PersistentSettings.InitialSettingsSent)
                {
                    // Runs synchronously through the same handler used for scheduler expiries, so
                    // the lock and the retry logic apply here as well.
                    TriggerPredefinedEvents((int)EventId.SendTelemetryMonthlySettings);
                }

                // The returned task is not awaited, so the existence check and the registration
                // finish later on the thread pool.
                RegisterEveryNumberOfDaysEventIfNotExists(EventId.SendTelemetryMonthlySettings, 30);
            }
            else if (eventId == TelemetryEvent.OnDisable)
            {
                // Unregister the scheduled event when telemetry OnDisable.
                Scheduler.UnregisterEvent((int)EventId.SendTelemetrySettings);
                // Removes both telemetry send events; GetTelemetryInitialSettings and the
                // onboarding events stay scheduled.
                Scheduler.UnregisterEvent((int)EventId.SendTelemetryMonthlySettings);
            }
        }
        #endregion override methods of the Plugin<T>

        #region Implement ILorveVan

        /// <summary>
        /// Binds settings type T to an XML file in the configuration folder. For example,
        /// ConfigureSetting&lt;BetaFeatures&gt;() gives "BetaFeatures.cfg", and a prefix "P" gives
        /// "P.BetaFeatures.cfg".
        /// </summary>
        public void ConfigureSetting<T>(string prefix = null)
        {
            // Non-generic types use their plain type name as the file name stem.
            string configName = typeof(T).Name;

            // For generic type, T.Name is like "ConfigValue`1", not unique, need to extract the inner type name.
            if (typeof(T).IsGenericType)
            {
                // Only the first generic argument is used. For example, CfgSetting<Foo> gives
                // "Foo.CfgSetting". With no argument name, configName keeps its backtick form.
                var innerType = typeof(T).GenericTypeArguments.FirstOrDefault()?.Name;
                if (!String.IsNullOrEmpty(innerType))
                {
                    // For example, settingName = "ILorveVan.Suggestions"
                    //              configName = "CfgSetting`1" -> "CfgSetting"
                    //    Return -> "CfgSetting.ILorveVan.Suggestions.cfg"
                    configName = innerType + "." + configName.Remove(configName.IndexOf('`'));
                }
            }

            try
            {
                // An empty or null prefix adds nothing, so no leading dot appears in the file
                // name.
                string configPath = Path.Combine(_ConfigurationFolder, (string.IsNullOrEmpty(prefix) ? "" : prefix + ".")  + configName + ".cfg");
                // Any failure here is logged and swallowed, unlike in the constructor, so OnStart
                // continues with later settings even if this binding fails.
                ConfigManager.Configure(typeof(T), new FirstReadLastWriteSelector(new XmlFileStorage(configPath)), true);
                // Logs the derived config name, not the full path.
                _Logger.Info($"{configName} settings file configured.");
            }
            catch (Exception ex)
            {
                // T is then left unbound to a file and nothing is retried.
                _Logger.Error($"Failed to configure {configName} settings file.", ex);
            }
        }

        public string[] RetrieveBetaFeaturesList()
        {
            // Returns the static list held by BetaFeatures, which OnStart binds to the copied
            // BetaFeatures.cfg.
            return BetaFeatures.FeatureList;
        }

        /// <summary>
        /// Set Gui OnBoarding flag to UWP App's persistent settings file
        /// </summary>
        /// <param name="value"></param>
        public void SetGUIOnboardingComplete(bool value)
        {
            // Writes straight through to PersistentSettings; the onboarding cases in
            // TriggerPredefinedEvents read this flag to cancel pending toasts.
            PersistentSettings.GUIOnboardingComplete = value;
        }

        /// <summary>
        /// Get GUI OnBoarding flag from UWP App's persistent settings file.
        /// </summary>
        /// <returns>the flag</returns>
        public bool GetGUIOnboardingComplete()
        {
            // Read by CheckForFirstLaunch and both discoverability cases to decide whether an
            // onboarding toast is still needed.
            return PersistentSettings.GUIOnboardingComplete;
        }

        #endregion Implement ILorveVan

        // Provide opportunity to display SuggestionBanner or Sticky.
        // Used to disable SuggestionBanner or Sticky temporarily
        // to avoid multipe SuggestionBanners or Stickys appears consecutively
        // causing user experience issue
        private int GetDisplayableElementEventId(string type, string id, bool enabled)
        {
            // For example, type "Suggestions", id "Foo" and enabled false give
            // "suggestions.foo.disable". Lower-casing makes the lookup ignore case, matching the
            // case-insensitive search in StartSSBTimer.
            string key = (type + "." + id + (enabled ? "" : ".disable")).ToLower();

            // A cached id is returned unchanged, so StartSSBTimer and EventExpired always agree on
            // the id for the same element.
            if (_DisplayableElementEvenIdMap.ContainsKey(key))
            {
                return _DisplayableElementEvenIdMap[key];
            }

            // Event id is not known
            // Get hashcode of the key for an integer event id
            int result = key.GetHashCode();
            // Math.Abs throws for Int32.MinValue, so that one value is mapped to MaxValue first;
            // every result is therefore non-negative.
            result = result == Int32.MinValue ? Int32.MaxValue : Math.Abs(result);

            // Convert the key into a unique Id that
            // doesn't clash with other event ids
            string hashKey = key;
            // Keeps appending "_" and rehashing until the id is unused by another key and is not
            // an EventId value. This keeps displayable ids from being taken by
            // TriggerPredefinedEvents.
            while (_DisplayableElementEvenIdMap.ContainsValue(result) || Enum.IsDefined(typeof(EventId), result))
            {
                // Value already exists, try again
                // Add "_" to key and re-hash
                hashKey += "_";
                result = hashKey.GetHashCode();
                // Same MinValue guard as above, applied to each rehash.
                result = result == Int32.MinValue ? Int32.MaxValue : Math.Abs(result);
            }

            // Caches the id under the original key, not the underscore-extended one, so later
            // lookups find it directly.
            _DisplayableElementEvenIdMap[key] = result;

            // Returns the id that was just cached.
            return result;
        }

        /// <summary>
        /// Schedules the event that later makes the matching Status setting Active, duration days
        /// from now.
        /// </summary>
        public void StartSSBTimer(string type, string id, int duration, bool overwrite = false)
        {
            // A zero duration schedules nothing; any other value continues.
            if (duration == 0)
            {
                return;
            }

            // Matches names ending in type, id and "Status", ignoring case. For example,
            // "...Suggestions.Foo.Status" matches type "Suggestions" and id "Foo". Only the first
            // match is used.
            var item = ProxySettings.ProxySettingsItems.FirstOrDefault(s => s.Name.LastPart == "Status"
                                                                         && s.Name.PartCount >= 3
                                                                         && s.Name[s.Name.PartCount - 3].Equals(type, StringComparison.InvariantCultureIgnoreCase)
                                                                         && s.Name[s.Name.PartCount - 2].Equals(id, StringComparison.InvariantCultureIgnoreCase));

            // With no matching Status setting, a warning is logged and no timer is scheduled.
            if (item == null)
            {
                // The warning names the type and id that found no Status setting.
                _Logger.Warn($"Failed to get Status for {type}.{id}");
                return;
            }
            else if (((DisplayableElementStatus)item.GetValue()) == DisplayableElementStatus.Disabled)
            {
                // A disabled element is never rescheduled by this method.
                _Logger.Info($"Status for {type}.{id} is disabled");

                // DOMonitorAnalytic is displayable element saved to RalveZa.Plugin.LorveVan\Configuration
                // when it disabled we shall not restart it
                return;
            }

            // The enable id is what EventExpired compares to set the Status to Active.
            int eventId = GetDisplayableElementEventId(type, id, true);

            // Without overwrite, an already registered enable event is left as it is, so repeated
            // calls do not push its expiry later.
            if (!overwrite && Scheduler.GetEvents().FirstOrDefault(e => e.EventID == eventId) != null)
            {
                // Leaves the existing timer and the disable event untouched.
                return; // timer is ongoing, end it early
            }

            // The paired disable id lets EventExpired tell the two kinds of expiry apart.
            int disableEventId = GetDisplayableElementEventId(type, id, false);

            // Cancels any pending disable event for this element, so it cannot expire and set the
            // element to Disabled while the new timer runs.
            Scheduler.UnregisterEvent(disableEventId);
            // For example, a duration of 7 expires one week from now, and EventExpired then sets
            // the Status to Active.
            Scheduler.RegisterOneTimeEvent(eventId, DateTime.Now.AddDays(duration));
        }

        /// <summary>
        /// Check whether launch GUI for the 1st time.
        /// </summary>
        private void CheckForFirstLaunch()
        {
            // This block runs only while IsFirstLaunch is true; it clears the flag at its end.
            if ((bool)PersistentSettings.IsFirstLaunch)
            {
                // The onboarding toast is queued only if onboarding was not completed before the
                // first start.
                if (!GetGUIOnboardingComplete())
                {
                    // Logs that the onboarding toast will be attempted after the delay.
                    _Logger.Info("The 1st launching and Gui OnBoarding is not completed, register a event to issue OnBoarding toast 1 minute later");

                    // Registration runs in the continuation so that any older event with the same
                    // id is removed first. The continuation runs however the unregister task ends.
                    UnRegisterEventIfExisted(EventId.DiscoverabilityFindoutMore).ContinueWith(t =>
                    {
                        // When this expires, the DiscoverabilityFindoutMore case checks onboarding
                        // again before sending.
                        Scheduler.RegisterOneTimeEvent((int)EventId.DiscoverabilityFindoutMore, DateTime.Now.AddMinutes(_FidaOnBoardingToastDelay));
                    });
                }

                // Get telemtry initial settings, constructor is not suitable for this operation
                Scheduler.RegisterOneTimeEvent((int)EventId.GetTelemetryInitialSettings, DateTime.Now.AddMinutes(_FidaOnBoardingToastDelay));

                // Cleared right after scheduling, so later starts skip this block even if the
                // queued events have not fired yet.
                PersistentSettings.IsFirstLaunch = false;
            }
        }

        /// <summary>
        /// Decides which names are left out of the telemetry settings snapshot.
        /// </summary>
        private bool ShouldExclude(SettingsName name)
        {
            // 4-part settings name in Plugin or Components may be Suggestions, StickyBanners, RelativeBacklightTimeout.*ModeValue
            if (name.PartCount == 4 && name[0] == nameof(ILorveVan))
            {
                // For example, the four-part name "ILorveVan.Suggestions.Foo.Status" is excluded,
                // while other four-part ILorveVan names continue to the empty-part check.
                if (name[1] == nameof(ILorveVan.Suggestions) || name[1] == nameof(ILorveVan.StickyBanners))
                {
                    return true;
                }
            }

            // Any name with an empty or null part is excluded.
            for (int i = 0; i < name.PartCount; i++)
            {
                if (String.IsNullOrEmpty(name[i]))
                    return true;
            }
            // All other names are included in the snapshot.
            return false;
        }

        /// <summary>
        /// Get all settings and its lock status
        /// </summary>
        /// <returns> a json string </returns>
        private string GetSettingsInJson()
        {
            // Builds the telemetry snapshot from every item the settings service lists.
            IReadOnlyList<SettingsItem> itemList = CommandRouter.Get<ISettings>().GetItemList();
            Dictionary<string, Dictionary<string, string>> SettingsMap = new Dictionary<string, Dictionary<string, string>>();

            foreach (SettingsItem settingsItem in itemList)
            {
                // Items with no metadata, or marked internal, never appear in the snapshot.
                if (settingsItem.Metadata == null || settingsItem.Metadata.IsInternal)
                    continue;

                // Displayable-element names and names with empty parts are skipped.
                if (ShouldExclude(settingsItem.Name.Invariant))
                    continue;

                // The key drops the first character of the invariant name's string form. Duplicate
                // keys overwrite earlier entries, and a null value is stored as null.
                SettingsMap[settingsItem.Name.Invariant.ToString().Substring(1)] = new Dictionary<string, string> {
                { "Value",      settingsItem.Value.Invariant?.ToString() },
                { "Locked",     settingsItem.Metadata.IsLocked.ToString() },
                { "ClientName", "none" },
                { "Message",    "none" },
                };
            }

            // Produces a JSON object such as
            // {"A.B":{"Value":"True","Locked":"False","ClientName":"none","Message":"none"}}.
            return JsonConvert.SerializeObject(SettingsMap);
        }

        /// <summary>
        /// Trigger telemetry or Toast event according to the event ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private bool TriggerPredefinedEvents(int id)
        {
            // Returns false for ids outside EventId, so EventExpired goes on to match
            // displayable-element ids.
            bool isPredefinedEvent = Enum.IsDefined(typeof(EventId), id);

            // Nothing is locked or logged for non-predefined ids.
            if (isPredefinedEvent == false)
            {
                return false;
            }

            // Continuations started by ContinueWith inside the lock run after it is released.
            lock (_EventLocker)
            {
                // The cast is valid here because IsDefined has already confirmed the id.
                EventId eventId = (EventId)id;
                // Logs the enum name of each predefined event as it fires.
                _Logger.Info($"Predefined event - {Enum.GetName(typeof(EventId), eventId)} triggered");

                switch (eventId)
                {
                    // Fires the onboarding toast that CheckForFirstLaunch queued.
                    case EventId.DiscoverabilityFindoutMore:
                        // If onboarding finished in the meantime, the event is removed and no
                        // toast is sent.
                        if (GetGUIOnboardingComplete())
                        {
                            // Logs why no toast is sent before removing the event.
                            _Logger.Info("OnBoarding is completed before we send OnBoarding toast, do not send it and unregister the scheduler");
                            // The unregister runs in the background and is not awaited.
                            UnRegisterEventIfExisted(EventId.DiscoverabilityFindoutMore);
                            // Skips sending the toast.
                            break;
                        }

                        // SendDiscoverabilityToast may itself queue a retry or the walk-away-lock
                        // event depending on the Add result.
                        _Logger.Info($"Discoverability Toast sent result: {SendDiscoverabilityToast()}");
                        // The one-time event removes itself after the attempt.
                        UnRegisterEventIfExisted(EventId.DiscoverabilityFindoutMore); // clear itself
                        // Ends the first-attempt case.
                        break;

                    // One retry attempt, reached when the first toast failed with AppIdNotFound.
                    case EventId.DiscoverabilityRetryMore:
                        // The count is incremented and saved before any checks, so each expiry
                        // uses up one attempt.
                        int retryCount = (int)PersistentSettings.OnboardingToastRetryCount;
                        // Incremented in memory before it is persisted below.
                        retryCount++;
                        // Persisted so the count survives restarts and is visible to the checks
                        // below.
                        PersistentSettings.OnboardingToastRetryCount = retryCount;

                        // For example, a stored count of 31 or more, or completed onboarding,
                        // stops the retries without sending.
                        if (GetGUIOnboardingComplete() || (int)PersistentSettings.OnboardingToastRetryCount > _FidaOnBoardingToastMaxRetryCount)
                        {
                            // Logs the persisted count at which retries stop.
                            _Logger.Info($"OnBoarding has been completed or reach {(int)PersistentSettings.OnboardingToastRetryCount} trials, unregister the scheduler");
                            // Removes the retry event so it does not fire again.
                            UnRegisterEventIfExisted(EventId.DiscoverabilityRetryMore);
                        }
                        else
                        {
                            // Logs the attempt number before sending.
                            _Logger.Info($"Retry {retryCount} trial discoverability toast in fida");

                            // A successful Add also starts the walk-away-lock chain inside
                            // SendDiscoverabilityToast.
                            if (SendDiscoverabilityToast()) // if success unregister itself
                            {
                                // Logs the success before removing the retry event.
                                _Logger.Info($"Retry successful, unregister the scheduler");
                                // No further retries after a successful send.
                                UnRegisterEventIfExisted(EventId.DiscoverabilityRetryMore); // clear itself
                            }
                            else if ((int)PersistentSettings.OnboardingToastRetryCount >= _FidaOnBoardingToastMaxRetryCount)
                            {
                                // For example, a stored count of 29 becomes 30 here; a failed send
                                // then stops, because 30 >= 30.
                                _Logger.Info($"Reach max retry count for discoverability toast in fida, unregister the scheduler");
                                // Removes the retry event once the limit is reached.
                                UnRegisterEventIfExisted(EventId.DiscoverabilityRetryMore); // clear itself
                            }
                            else
                            {
                                // Logs that another attempt will follow.
                                _Logger.Info("Try to send OnBoarding toast 1 min later in FIDA");
                                // The event is removed and then re-registered one minute ahead, so
                                // only one retry is pending at a time.
                                UnRegisterEventIfExisted(EventId.DiscoverabilityRetryMore).ContinueWith(t =>
                                {
                                    // Runs after the unregister finishes, so the new event is not
                                    // removed by it.
                                    Scheduler.RegisterOneTimeEvent((int)EventId.DiscoverabilityRetryMore, DateTime.Now.AddMinutes(_FidaOnBoardingToastDelay));
                                });
                            }
                        }
                        // Ends the retry case.
                        break;
                    // Fires three minutes after a successful discoverability toast.
                    case EventId.WalkAwayLockEnabledAwareness:

                        // Logs before checking whether the awareness toast applies.
                        _Logger.Info("Try to send WAL enabled awareness toast if it is nesscessary");

                        // The check and the setting change run in the continuation, on the thread
                        // pool and outside the lock.
                        UnRegisterEventIfExisted(EventId.WalkAwayLockEnabledAwareness).ContinueWith(t =>
                        {
                            // Only when the proximity and walk-away-lock settings allow it.
                            if (ShouldSendWalEnablementAwarenessToast())
                            {
                                // Switches walk-away lock on and then shows the toast.
                                UpdateWalEnabledAndSendWalEnablementAwarenessToast();
                            }
                        });

                        // Ends the walk-away-lock case without waiting for the continuation.
                        break;
                    // Captures the snapshot only once; a non-empty InitialSettings leaves it
                    // unchanged.
                    case EventId.GetTelemetryInitialSettings:
                        // An empty or null value means no snapshot has been captured yet.
                        if (string.IsNullOrEmpty(PersistentSettings.InitialSettings))
                        {
                            // The stored snapshot is what the first telemetry send uses.
                            PersistentSettings.InitialSettings = GetSettingsInJson();
                        }
                        else
                        {
                            // A snapshot already exists, so nothing is recaptured.
                            break;
                        }
                        // Ends the snapshot case.
                        break;
                    // Both ids share one send path.
                    case EventId.SendTelemetrySettings:
                    // Same handling as SendTelemetrySettings.
                    case EventId.SendTelemetryMonthlySettings:
                        // Any exception during the send is caught below and leads to a retry.
                        try
                        {
                            // The telemetry service is fetched on each send.
                            ITelemetry telemetry = CommandRouter.Get<ITelemetry>();
                            // Starts from the snapshot stored at first launch.
                            var settings = PersistentSettings.InitialSettings;

                            // The stored first snapshot is sent until one send succeeds. After
                            // that, or if nothing is stored, a fresh snapshot is built each time.
                            if ((bool)PersistentSettings.InitialSettingsSent || String.IsNullOrEmpty(settings))
                            {
                                // A fresh snapshot is built when the stored one has already gone
                                // out or is empty.
                                settings = GetSettingsInJson();
                                // Fills the stored snapshot only when it is still empty, and never
                                // replaces an existing one.
                                if (String.IsNullOrEmpty(PersistentSettings.InitialSettings))
                                {
                                    // Stores the fresh snapshot as the first snapshot.
                                    PersistentSettings.InitialSettings = settings;
                                }
                            }

                            // Sent as a scalar event tagged "DO-Monthly-Settings" whose value is
                            // the JSON snapshot.
                            if (telemetry.Send(new ScalarEvent(new EventTag("DO-Monthly-Settings"), new EventValue(settings))))
                            {
                                // From now on every send builds a fresh snapshot.
                                PersistentSettings.InitialSettingsSent = true;
                                // Logs which of the two ids produced the successful send.
                                _Logger.Info($"Settings status sent for {Enum.GetName(typeof(EventId), eventId)}");
                            }
                            else
                            {
                                // Logs the failed send before scheduling a retry.
                                _Logger.Warn($"Failed to send event ({Enum.GetName(typeof(EventId), eventId)}) for settings. Retry one minute later.");
                                // Either id retries as a one-time SendTelemetryMonthlySettings
                                // event one minute later.
                                Scheduler.RegisterOneTimeEvent((int)EventId.SendTelemetryMonthlySettings, DateTime.Now.AddMinutes(_FidaOnBoardingToastDelay));
                            }
                        }
                        catch (Exception e)
                        {
                            // Thrown failures retry the same way as a false Send result.
                            _Logger.Error($"Failed to send event ({ Enum.GetName(typeof(EventId), eventId)}) for settings. Retry one minute later.", e);
                            // Schedules the same one-minute retry as above.
                            Scheduler.RegisterOneTimeEvent((int)EventId.SendTelemetryMonthlySettings, DateTime.Now.AddMinutes(_FidaOnBoardingToastDelay));
                        }
                        // Ends the telemetry send case.
                        break;
                }
            }

            // True for any defined EventId, even one with no case here, so EventExpired does not
            // treat it as a displayable element.
            return true;
        }

        /// <summary>
        /// On Expire added event
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void EventExpired(object source, PluginSchedulerEventArgs e)
        {
            // The scheduler's id is converted through its string form into an int before the
            // predefined check.
            if (TriggerPredefinedEvents(Convert.ToInt32(e.ScheduledEvent.EventID.ToString())))
            {
                // Predefined events are not matched against displayable elements.
                return;
            }

            // Scans Status settings, computing both hashed ids for each; the first one that
            // matches the expired id decides the result.
            foreach (var item in ProxySettings.ProxySettingsItems)
            {
                // Only Status settings can correspond to displayable elements.
                if (item.Name.LastPart.Equals("Status"))
                {
                    // Type and id are read from the third-last and second-last parts, as in
                    // StartSSBTimer.
                    if (item.Name.PartCount >= 3)
                    {
                        // Used to index from the end of the name.
                        int idx = item.Name.PartCount;
                        // Display type taken from the name, such as "Suggestions".
                        string type = item.Name[idx - 3].ToString();
                        // Element id taken from the name, just before "Status".
                        string key = item.Name[idx - 2].ToString();

                        // Computing the ids here also fills the shared map for elements that were
                        // never scheduled in this process.
                        int eventId = GetDisplayableElementEventId(type, key, true);
                        // Paired disable id, used for the second comparison below.
                        int disableEventId = GetDisplayableElementEventId(type, key, false);

                        // The enable timer from StartSSBTimer has expired.
                        if ((Torritix.Obviria.Scheduler.EventID)eventId == e.ScheduledEvent.EventID)
                        {
                            // Sets the element's Status to Active.
                            item.SetValue(DisplayableElementStatus.Active);

                            // HACK - when Analytical report failed to upload, suggestion state will be hidden for 2 months
                            // since telemetry is only exist in DFP version, so implement here instead of in its own scheduler
                            if ((type == nameof(ILorveVan.Suggestions)) && (key == nameof(SuggestionId.AnalyticsReportUtilization)))
                            {
                                // For this one suggestion only, a disable event is scheduled two
                                // months out; when it expires, the branch below sets the Status to
                                // Disabled.
                                Scheduler.RegisterOneTimeEvent(disableEventId, DateTime.Now.AddMonths(2));
                            }

                            // Stops after the first matching element.
                            return;
                        }

                        // A disable event has expired.
                        if ((Torritix.Obviria.Scheduler.EventID)disableEventId == e.ScheduledEvent.EventID)
                        {
                            // Sets the element's Status to Disabled, so StartSSBTimer will not
                            // restart it.
                            item.SetValue(DisplayableElementStatus.Disabled);
                            // Stops after the first matching element.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Send Discoverability toast
        /// </summary>
        private bool SendDiscoverabilityToast()
        {
            // The description and button are passed as resource names from nameof, not as display
            // text.
            var discoverabilityToast = new OneButtonToastTemplate(
                Guid.NewGuid(),
                _DiscoverabilityToastFriendlyName,
                nameof(ILorveVan),
                string.Empty, // Default color as best practice
                $"{nameof(ToastResources.Toast_DO_Discoverability_Description)}",
                GenericToastAction.Open_Optimizer_OOBE_Dialog.ToString(),
                $"{nameof(ToastResources.Toast_DO_Discoverability_Button1)}");

            // The toast service is fetched for each send.
            var toastNotification = CommandRouter.Get<IToast>();
            // Converts the template into the toast model that is handed to Add.
            ToastNotificationModel toast = discoverabilityToast.ToToast();
            // The Add result chooses one of three follow-ups below.
            var result = toastNotification.Add(toast);

            // Only a successful Add counts as sent.
            if (result == ToastAddRemoveResult.Success)
            {
                // Logs the successful send before queuing follow-ups.
                _Logger.Info("Send discoverability OnBoarding toast successfully");

                // After success, the first-attempt event is cleared, and then the walk-away-lock
                // event is re-registered three minutes out. The chaining keeps each unregister
                // before its register.
                UnRegisterEventIfExisted(EventId.DiscoverabilityFindoutMore).ContinueWith(t =>
                {
                    // Nested so the WAL event is cleared only after the first-attempt event.
                    UnRegisterEventIfExisted(EventId.WalkAwayLockEnabledAwareness).ContinueWith(s =>
                    {
                        // Fires the walk-away-lock case in TriggerPredefinedEvents.
                        Scheduler.RegisterOneTimeEvent((int)EventId.WalkAwayLockEnabledAwareness, DateTime.Now.AddMinutes(3));
                    });
                });
            }
            else if (result == ToastAddRemoveResult.AppIdNotFound)
            {
                // AppIdNotFound starts the counted retry loop handled by the
                // DiscoverabilityRetryMore case.
                _Logger.Info("Try to send discoverability OnBoarding toast in fida environment, start to retry to send it");

                // Removes any pending retry before registering a new one.
                UnRegisterEventIfExisted(EventId.DiscoverabilityRetryMore).ContinueWith(t =>
                {
                    // The first retry is scheduled one minute ahead.
                    Scheduler.RegisterOneTimeEvent((int)EventId.DiscoverabilityRetryMore, DateTime.Now.AddMinutes(_FidaOnBoardingToastDelay));
                });
            }
            else
            {
                // Any other result is logged as an error.
                _Logger.Error("Unable to send discoverability OnBoarding toast");

                // Other failures are not retried.
                UnRegisterEventIfExisted(EventId.DiscoverabilityFindoutMore);
            }

            // Only Success returns true; AppIdNotFound returns false even though a retry was
            // queued.
            return result == ToastAddRemoveResult.Success;
        }

        /// <summary>
        /// Runs on the thread pool and registers the recurring event only when no event with this
        /// id exists yet.
        /// </summary>
        private Task RegisterEveryNumberOfDaysEventIfNotExists(EventId id, int days)
        {
            // The caller gets a task and may ignore it.
            return Task.Run(() =>
            {
                // All is true on an empty event list, so the first call always registers.
                var result = Scheduler.GetEvents().All(x => x.EventID != (int)id);

                // True only when no event with this id was found.
                if (result)
                {
                    // Uses the current time of day, so the recurrence is anchored to when this
                    // runs.
                    Scheduler.RegisterEveryNumberOfDaysEvent((int)id, days, DateTime.Now.TimeOfDay);
                }
            });
        }

        /// <summary>
        /// Removes the event only if it is present. Callers chain ContinueWith so that a new
        /// registration happens after the removal.
        /// </summary>
        private Task UnRegisterEventIfExisted(EventId id)
        {
            // Runs on the thread pool; callers that do not chain on it continue without waiting.
            return Task.Run(() =>
            {
                // Any scheduled event with this id counts.
                var result = Scheduler.GetEvents().Any(e => e.EventID == (int)id);

                // Nothing is unregistered when no matching event exists.
                if (result)
                {
                    // Removes the event with this id.
                    Scheduler.UnregisterEvent((int)id);
                }
            });
        }

        /// <summary>
        /// Returns true only when the proximity plugin is Active or Busy and the settings allow the
        /// toast; any exception gives false.
        /// </summary>
        private bool ShouldSendWalEnablementAwarenessToast()
        {
            // Failures from the proximity plugin or the settings service end in the catch below.
            try
            {
                // The proximity plugin's current state decides whether the setting checks run at
                // all.
                var pluginState = CommandRouter.Get<IProximitySensor>().GetPluginState().State;
                // Logs the plugin state used by the decision.
                _Logger.Info($"Proximity pluginState: {pluginState}");

                // check if proximity is active/busy or walk away lock is enabled
                if (pluginState == PluginState.Active || pluginState == PluginState.Busy)
                {
                    // The settings service supplies both proximity items.
                    ISettings s = CommandRouter.Get<ISettings>();
                    // Supplies the proximity on or off value and its lock state.
                    SettingsItem proximityState = s.GetItem("IProximitySensor.State");
                    // A missing value or missing metadata means no toast.
                    if (proximityState?.Value == null || proximityState?.Metadata == null)
                    {
                        // Logs why no toast is shown.
                        _Logger.Error("Unable to retrieve proximity state, do not need to show WAL enable awareness toast");
                        // No toast without the proximity state.
                        return false;
                    }

                    // The value is cast to bool; a different type throws into the catch.
                    bool isProximityStateOn = (bool)proximityState.Value.Invariant;
                    // Lock state of the proximity setting.
                    bool isProximityStateLocked = proximityState.Metadata.IsLocked;

                    // Logs both proximity inputs to the decision.
                    _Logger.Info($"ProximitySensor.State: {isProximityStateOn}, isLocked: {isProximityStateLocked}");

                    // Unlike the State item, this item is not null-checked; an exception here ends
                    // in the catch, which returns false.
                    SettingsItem WAL = s.GetItem("IProximitySensor.WalkAwayLock");
                    // Logged only; not part of the decision below.
                    bool isWALEnabled = (bool)WAL.Value.Invariant;
                    // A locked walk-away lock always prevents the toast.
                    bool isWALLocked = WAL.Metadata.IsLocked;

                    // Logs the walk-away-lock inputs.
                    _Logger.Info($"WAL value: {isWALEnabled}, isLocked: {isWALLocked}");

                    // For example, proximity off but unlocked, with walk-away lock unlocked, gives
                    // true; proximity off and locked gives false.
                    if ((isProximityStateOn || !isProximityStateLocked) && !isWALLocked)
                    {
                        // Logs that the toast will be issued.
                        _Logger.Info("Should issue a WAL enable awareness toast");

                        // The caller then enables walk-away lock and sends the toast.
                        return true;
                    }
                }
                else
                {
                    // Logs that the plugin state rules out the toast.
                    _Logger.Info("Proximity is not is Active or Busy plugin state, do not need to show WAL enable awareness toast");
                }
            }
            catch (Exception e)
            {
                // Any failure leads to no toast.
                _Logger.Error("Unable to retrieve the status of proximity", e);
            }

            // Reached when the plugin state or the settings rule out the toast, or after an
            // exception.
            return false;
        }

        /// <summary>
        /// Turns walk-away lock on and then sends the awareness toast.
        /// </summary>
        private void UpdateWalEnabledAndSendWalEnablementAwarenessToast()
        {
            // Reads and writes go through the settings service.
            ISettings s = CommandRouter.Get<ISettings>();

            // Read before the change, for logging only.
            bool isWALOn = (bool)s.GetValue("IProximitySensor.WalkAwayLock");
            // Timer value read for logging only.
            int timer = (int)s.GetValue("IProximitySensor.WalkAwayLockTimer");

            // Logs the values before the change.
            _Logger.Info($"WALEnabled: {isWALOn}, WALLockTimer: {timer}");

            // update WAL setting
            var result = s.SetValue("IProximitySensor.WalkAwayLock", true);
            // Re-read after the write so the log shows the actual resulting values.
            isWALOn = (bool)s.GetValue("IProximitySensor.WalkAwayLock");
            // Timer is re-read for the log.
            timer = (int)s.GetValue("IProximitySensor.WalkAwayLockTimer");

            // The toast below is sent whatever the outcome of SetValue.
            _Logger.Info($"WAL setting IsSucceeded: {result.IsSucceeded()}, WALEnabled: {isWALOn}, WALLockTimer: {timer}");

            // send awareness toast
            _Logger.Info($"WalEnablementAwareness Toast sent result: {SendWalEnablementAwarenessToast()}");
        }

        /// <summary>
        /// Built like the discoverability toast, but its action opens the optimizer GUI and it
        /// reuses the discoverability button resource name.
        /// </summary>
        private bool SendWalEnablementAwarenessToast()
        {
            // A new Guid is used for every awareness toast.
            var walEnablementToast = new OneButtonToastTemplate(
                Guid.NewGuid(),
                _WalEnablementAwarenessToastFriendlyName,
                nameof(ILorveVan),
                string.Empty, // Default color as best practice
                $"{nameof(ToastResources.Toast_ProximityWalAwareness_Description)}",
                GenericToastAction.Open_Optimizer_GUI.ToString(),
                $"{nameof(ToastResources.Toast_DO_Discoverability_Button1)}");

            // The toast service is fetched for each send.
            var toastNotification = CommandRouter.Get<IToast>();

            // Converts the template into the toast model.
            ToastNotificationModel toast = walEnablementToast.ToToast();
            // The Add result is only reported back; nothing is retried.
            var result = toastNotification.Add(toast);

            // True only for Success.
            return result == ToastAddRemoveResult.Success;
        }

        /// <summary>
        /// Forwards changes to Suggestions or StickyBanners to the client announcer; every other
        /// setting change is ignored.
        /// </summary>
        private void SettingChanged(object sender, ValueChangedEventArgs e)
        {
            // Matches on the last name part only, so any setting whose name ends in one of these
            // two parts is forwarded.
            switch (e.Name.LastPart)
            {
                case nameof(ILorveVan.Suggestions):
                case nameof(ILorveVan.StickyBanners):
                    // The forwarded name is always rebuilt as "ILorveVan." plus the last part,
                    // carrying the old and new values.
                    CommandRouter.Get<IClientAnnunciator>().SendMessage(new SettingsChangedMessage(typeof(ILorveVan),
                                                                                                   new[] { new ChangedSettings(new SettingsName($"{nameof(ILorveVan)}.{e.Name.LastPart}"), e.ValueFrom, e.ValueTo) }.ToList()));
                    // Ends the forwarding case.
                    break;
            }
        }
    }
}
